/*
 * Keeps the camera at a fixed world offset from its target, aimed at a point just above it. It
 * snaps on the first frame or on request, and eases toward the target otherwise.
 */
using UnityEngine;

namespace CapybaraServicePrototype
{
    public class CSCameraFollow : MonoBehaviour
    {
        public Transform target;
        public Vector3 offset = new Vector3(7f, 8.5f, -8f);
        public Vector3 focusOffset = new Vector3(0f, .6f, 0f);
        public float followSpeed = 12f;
        public bool snapOnNextFrame = true;

        /// <summary>
        /// LateUpdate runs after Update, so the target has already moved this frame.
        /// </summary>
        void LateUpdate()
        {
            if (target == null) return;
            ApplyCamera(snapOnNextFrame);
            snapOnNextFrame = false;
        }

        public void SnapToTarget()
        {
            if (target == null) return;
            ApplyCamera(true);
            snapOnNextFrame = false;
        }

        void ApplyCamera(bool snap)
        {
            Vector3 desiredPosition = target.position + offset;
            Vector3 focusPoint = target.position + focusOffset;
            Vector3 lookDirection = focusPoint - desiredPosition;
            // A fixed down-and-forward view is used when the offset and the focus point coincide,
            // because LookRotation needs a non-zero direction.
            if (lookDirection.sqrMagnitude < .001f) lookDirection = Vector3.forward + Vector3.down;
            Quaternion desiredRotation = Quaternion.LookRotation(lookDirection.normalized, Vector3.up);

            if (snap)
            {
                transform.position = desiredPosition;
                transform.rotation = desiredRotation;
                return;
            }

            // At 60 fps with speed 12, t is 0.2, so each frame closes a fifth of the gap. Lerp
            // clamps t above 1, which turns into a snap.
            float t = Time.deltaTime * followSpeed;
            transform.position = Vector3.Lerp(transform.position, desiredPosition, t);
            transform.rotation = Quaternion.Slerp(transform.rotation, desiredRotation, t);
        }
    }
}
