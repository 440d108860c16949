/*
 * Completes the current level when the player reaches the exit. The player is detected by trigger
 * events or by a per-frame distance check that covers missed triggers. Every path goes through
 * TryComplete, which completes the level at most once per enable if the manager allows the exit.
 * Otherwise it sets a closed-exit message, no more often than the cooldown allows.
 */
using UnityEngine;

namespace CapybaraServicePrototype
{
    [DisallowMultipleComponent]
    public class CSExitTrigger : MonoBehaviour
    {
        public CSLevelManager manager;

        [Header("Robust Exit Check")]
        [Tooltip("Fallback radius around the exit center. Used if trigger events miss the player.")]
        public float fallbackCompleteRadius = 2.25f;

        [Tooltip("Extra flat expansion for collider bounds check on X/Z.")]
        public float boundsPadding = 0.85f;

        [Tooltip("Cooldown to avoid repeated error text spam while the exit is still closed.")]
        public float closedExitMessageCooldown = 0.35f;

        private Collider cachedCollider;
        private float nextClosedExitMessageTime;
        private bool completing;

        void Awake()
        {
            cachedCollider = GetComponent<Collider>();
            EnsureTriggerCollider();
        }

        void OnEnable()
        {
            // Clearing the flag lets the exit complete again after it is disabled and re-enabled.
            completing = false;
            EnsureTriggerCollider();
        }

        void Update()
        {
            if (manager == null || completing) return;
            CSPlayerController player = manager.player;
            if (player == null || !player.gameObject.activeInHierarchy) return;

            if (!IsPlayerCloseEnough(player)) return;
            TryComplete(player);
        }

        void OnTriggerEnter(Collider other)
        {
            TryCompleteFromCollider(other);
        }

        void OnTriggerStay(Collider other)
        {
            TryCompleteFromCollider(other);
        }

        void TryCompleteFromCollider(Collider other)
        {
            if (other == null || completing) return;

            CSPlayerController player = other.GetComponent<CSPlayerController>();
            // The player component may sit on the collider's object, on a parent or on a child, so
            // all three are searched.
            if (player == null) player = other.GetComponentInParent<CSPlayerController>();
            if (player == null) player = other.GetComponentInChildren<CSPlayerController>();
            if (player == null) return;

            TryComplete(player);
        }

        bool IsPlayerCloseEnough(CSPlayerController player)
        {
            Vector3 pp = player.transform.position;

            if (cachedCollider != null)
            {
                Bounds b = cachedCollider.bounds;
                // Expand adds to the total size, so X and Z grow by boundsPadding on each side and
                // Y by 1 on each side. A 2.2-wide box with padding 0.85 becomes 3.9 wide.
                b.Expand(new Vector3(boundsPadding * 2f, 2f, boundsPadding * 2f));
                if (b.Contains(pp)) return true;

                Vector3 closest = b.ClosestPoint(pp);
                Vector2 playerFlat = new Vector2(pp.x, pp.z);
                Vector2 closestFlat = new Vector2(closest.x, closest.z);
                // This check ignores height, so a player within boundsPadding of the grown box on
                // X/Z counts even above or below it. That reaches up to twice the padding beyond
                // the collider's edge.
                if (Vector2.Distance(playerFlat, closestFlat) <= boundsPadding) return true;
            }

            Vector2 playerXZ = new Vector2(pp.x, pp.z);
            Vector2 exitXZ = new Vector2(transform.position.x, transform.position.z);
            // Used when there is no collider or both box checks fail, measured on X/Z from the
            // exit's pivot.
            return Vector2.Distance(playerXZ, exitXZ) <= fallbackCompleteRadius;
        }

        void TryComplete(CSPlayerController player)
        {
            if (manager == null || player == null || completing) return;

            if (manager.CanUseExit())
            {
                // The flag is set before the call, so any later call from the trigger or Update
                // paths returns early.
                completing = true;
                manager.CompleteCurrentLevel();
                return;
            }

            // Unscaled time keeps the cooldown running even when the time scale is zero.
            if (Time.unscaledTime >= nextClosedExitMessageTime)
            {
                manager.lastError = "Выход ещё закрыт: сначала проведи службу через Space.";
                nextClosedExitMessageTime = Time.unscaledTime + closedExitMessageCooldown;
            }
        }

        void EnsureTriggerCollider()
        {
            cachedCollider = GetComponent<Collider>();
            if (cachedCollider == null)
            {
                // A missing collider is replaced by a 2.2 × 1.4 × 2.2 box whose base sits at the
                // object's origin.
                BoxCollider box = gameObject.AddComponent<BoxCollider>();
                box.size = new Vector3(2.2f, 1.4f, 2.2f);
                box.center = Vector3.up * 0.7f;
                cachedCollider = box;
            }

            cachedCollider.isTrigger = true;
            // Box colliders are widened to at least that size and lifted so their centre is at
            // least 0.65 up; other collider types are only made triggers.
            BoxCollider bx = cachedCollider as BoxCollider;
            if (bx != null)
            {
                Vector3 size = bx.size;
                size.x = Mathf.Max(size.x, 2.2f);
                size.y = Mathf.Max(size.y, 1.4f);
                size.z = Mathf.Max(size.z, 2.2f);
                bx.size = size;

                Vector3 center = bx.center;
                center.y = Mathf.Max(center.y, 0.65f);
                bx.center = center;
            }
        }
    }
}
