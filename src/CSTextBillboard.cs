using UnityEngine;

namespace CapybaraServicePrototype
{
    /// <summary>
    /// Turns a world-space text to face the main camera after everything has moved this frame.
    /// </summary>
    public class CSTextBillboard : MonoBehaviour
    {
        void LateUpdate()
        {
            Camera cam = Camera.main;
            if (cam == null) return;
            // Looks along the camera-to-text direction, so the text's front faces the camera.
            Vector3 look = transform.position - cam.transform.position;
            if (look.sqrMagnitude < 0.0001f) return;
            transform.rotation = Quaternion.LookRotation(look, Vector3.up);
        }
    }
}
