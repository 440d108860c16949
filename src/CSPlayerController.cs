using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace CapybaraServicePrototype
{
    /// <summary>
    /// Walks the player capybara on the XZ plane and acts on what stands in front of it: E on the
    /// focused interactable, R on the nearest bench.
    /// </summary>
    public class CSPlayerController : MonoBehaviour
    {
        public CSLevelManager manager;
        public Transform visualRoot;
        public Animator animator;
        public TMP_Text promptText;
        /// <summary>
        /// The focus prompt; the manager's HUD shows it when there is no promptText.
        /// </summary>
        public string currentPrompt = "";

        private CharacterController controller;
        private CSInteractable focus;
        private int animIsMovingHash; private int animSpeedHash;
        private bool hasIsMovingParam; private bool hasSpeedParam;

        void Awake()
        {
            controller = GetComponent<CharacterController>();
            CacheAnimator();
        }

        void Update()
        {
            if (manager == null) return;
            if (!manager.CanInteract())
            {
                SetFocus(null);
                UpdateAnimator(false);
                return;
            }

            UpdateAnimator(Move());
            Vector3 probe = GetProbePoint();
            SetFocus(FindNearest(manager.interactables, probe, true));

            if (CSInput.InteractPressed && focus != null) focus.Interact(this);
            if (CSInput.RotatePressed)
            {
                CSBench bench = FindNearest(manager.benches, probe, false);
                if (bench != null) bench.RotateBench();
            }
        }

        public void CacheAnimator()
        {
            if (animator == null && visualRoot != null) animator = visualRoot.GetComponentInChildren<Animator>(true);
            animIsMovingHash = Animator.StringToHash("IsMoving"); animSpeedHash = Animator.StringToHash("Speed");
            hasIsMovingParam = HasAnimatorParameter(animator, "IsMoving", AnimatorControllerParameterType.Bool);
            hasSpeedParam = HasAnimatorParameter(animator, "Speed", AnimatorControllerParameterType.Float);
        }

        /// <summary>
        /// The manager's witnesses that follow and are not seated, in list order.
        /// </summary>
        public List<CSWitness> GetFollowingWitnesses()
        {
            List<CSWitness> result = new List<CSWitness>();
            if (manager == null) return result;
            for (int i = 0; i < manager.witnesses.Count; i++)
            {
                CSWitness w = manager.witnesses[i];
                if (w != null && w.isFollowing && w.seatedBench == null) result.Add(w);
            }
            return result;
        }

        /// <summary>
        /// False with no animator or no controller, so missing parameters are never written.
        /// </summary>
        public static bool HasAnimatorParameter(Animator animator, string name, AnimatorControllerParameterType type)
        {
            if (animator == null || animator.runtimeAnimatorController == null) return false;
            AnimatorControllerParameter[] parameters = animator.parameters;
            for (int i = 0; i < parameters.Length; i++)
            {
                if (parameters[i].name == name && parameters[i].type == type) return true;
            }
            return false;
        }

        bool Move()
        {
            Vector2 input = CSInput.Move;
            // D is +x and W is +z on the floor plane.
            Vector3 motion = new Vector3(input.x, 0f, input.y);
            if (motion.sqrMagnitude < 0.0001f) return false;
            controller.Move(motion * manager.config.playerMoveSpeed * Time.deltaTime);
            if (visualRoot != null) visualRoot.rotation = Quaternion.LookRotation(motion, Vector3.up);
            return true;
        }

        Vector3 GetProbePoint()
        {
            Transform body = visualRoot != null ? visualRoot : transform;
            return body.position + body.forward * 0.8f;
        }

        /// <summary>
        /// The candidate nearest the probe point within interactRadius; with availableOnly, only
        /// those that are available to this player.
        /// </summary>
        T FindNearest<T>(List<T> candidates, Vector3 probe, bool availableOnly) where T : CSInteractable
        {
            T best = null;
            float bestDistance = manager.config.interactRadius;
            for (int i = 0; i < candidates.Count; i++)
            {
                T candidate = candidates[i];
                if (candidate == null || (availableOnly && !candidate.IsAvailable(this))) continue;
                float d = Vector3.Distance(candidate.transform.position, probe);
                if (d <= bestDistance)
                {
                    bestDistance = d;
                    best = candidate;
                }
            }
            return best;
        }

        void SetFocus(CSInteractable next)
        {
            if (next != focus)
            {
                if (focus != null) focus.SetHighlighted(false);
                if (next != null) next.SetHighlighted(true);
                focus = next;
            }
            currentPrompt = focus != null ? "E: " + focus.GetPrompt(this) : "";
            if (promptText != null) promptText.text = currentPrompt;
        }

        void UpdateAnimator(bool moving)
        {
            if (animator == null) return;
            if (hasIsMovingParam) animator.SetBool(animIsMovingHash, moving);
            if (hasSpeedParam) animator.SetFloat(animSpeedHash, moving ? 1f : 0f);
        }
    }
}
