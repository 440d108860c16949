/*
 * Sends the player back to the manager's safe point while they touch the water and no bridge is
 * active. The stay check catches a bridge that ends beneath them.
 */
using UnityEngine;

namespace CapybaraServicePrototype
{
    public class CSWaterHazard : MonoBehaviour
    {
        public CSLevelManager manager;

        void OnTriggerEnter(Collider other)
        {
            TryReturnUnsafePlayer(other);
        }

        void OnTriggerStay(Collider other)
        {
            TryReturnUnsafePlayer(other);
        }

        void TryReturnUnsafePlayer(Collider other)
        {
            if (manager == null) return;
            if (other.GetComponent<CSPlayerController>() != null && !manager.HasAnyActiveBridge())
            {
                manager.ReturnPlayerToSafePoint();
            }
        }
    }
}
