/*
 * Controls a witness that the player can call to follow, release, or seat on a bench. Each frame,
 * Update moves a following witness to a staggered slot behind the player. It then feeds movement,
 * sitting and ritual flags to the animator and refreshes the text label and glow from the faith
 * state. Seating and following change through Interact, SitOn and StandUp, which keep the bench's
 * seatedWitness link in step and call MarkDirty on the level manager. Faith is written from
 * outside through SetFaith.
 */
using UnityEngine;

namespace CapybaraServicePrototype
{
    public class CSWitness : CSInteractable
    {
        /// <summary>
        /// SetFaith sets faithState, faithFromStatue and faithSourceWitness together. SitOn clears
        /// isFollowing, and Interact stands a witness up before it follows.
        /// </summary>
        public string witnessId; public CSLevelManager manager; public bool isFollowing; public CSBench seatedBench; public CSFaithState faithState = CSFaithState.None; public bool lastVisionBlocked; public CSWitness faithSourceWitness; public bool faithFromStatue; public Transform bodyRoot; public TMPro.TMP_Text emojiText; public GameObject glowObject; public LineRenderer visionLine; public GameObject blockedMark; public Animator animator;
        /// <summary>
        /// SmoothDamp's velocity is carried between frames. It must persist across calls, or the
        /// follow motion would restart from rest every frame.
        /// </summary>
        private Vector3 followVelocity; private int animIsMovingHash; private int animSpeedHash; private int animSitHash; private int animRitualHash;
        private bool hasIsMovingParam; private bool hasSpeedParam; private bool hasSitParam; private bool hasRitualParam;
        private void Awake(){ CacheAnimator(); }
        /// <summary>
        /// Runs again in Start so an animator that only becomes reachable after Awake is still
        /// cached.
        /// </summary>
        private void Start(){ CacheAnimator(); }
        /// <summary>
        /// Nothing runs until a manager is assigned. Follow runs first because it reports whether
        /// the witness moved this frame.
        /// </summary>
        private void Update() { if(manager == null) return; bool isMoving = UpdateFollow(); UpdateAnimator(isMoving); UpdateEmojiAndGlow(); }

        /// <summary>
        /// Searches under bodyRoot first and then under this object, including inactive children.
        /// The has-flags record which of the four parameters exist with the expected type, so
        /// UpdateAnimator skips any that are missing.
        /// </summary>
        public void CacheAnimator()
        {
            if(animator == null)
            {
                if(bodyRoot != null) animator = bodyRoot.GetComponentInChildren<Animator>(true);
                if(animator == null) animator = GetComponentInChildren<Animator>(true);
            }
            animIsMovingHash = Animator.StringToHash("IsMoving"); animSpeedHash = Animator.StringToHash("Speed"); animSitHash = Animator.StringToHash("Sit"); animRitualHash = Animator.StringToHash("Ritual");
            hasIsMovingParam = CSPlayerController.HasAnimatorParameter(animator, "IsMoving", AnimatorControllerParameterType.Bool);
            hasSpeedParam = CSPlayerController.HasAnimatorParameter(animator, "Speed", AnimatorControllerParameterType.Float);
            hasSitParam = CSPlayerController.HasAnimatorParameter(animator, "Sit", AnimatorControllerParameterType.Bool);
            hasRitualParam = CSPlayerController.HasAnimatorParameter(animator, "Ritual", AnimatorControllerParameterType.Bool);
        }

        private bool UpdateFollow()
        {
            // A seated witness never follows, even if isFollowing is set.
            if(!isFollowing || seatedBench != null || manager.player == null) return false;
            int idx = manager.GetFollowingIndex(this);
            Transform playerBody = manager.player.visualRoot != null ? manager.player.visualRoot : manager.player.transform;
            // Heading comes from the visual root when present. Both axes are flattened to the
            // ground plane, with fixed fallbacks if either becomes near zero.
            Vector3 behind = playerBody.forward; Vector3 side = playerBody.right; behind.y = 0f; side.y = 0f;
            if(behind.sqrMagnitude < 0.001f) behind = Vector3.forward;
            if(side.sqrMagnitude < 0.001f) side = Vector3.right;
            behind.Normalize(); side.Normalize();
            // With a follow distance of 1.5, slot 0 targets 1.5 behind and 0.25 to the right, and
            // slot 1 targets 3.0 behind and 0.25 to the left, so followers form an alternating
            // line.
            Vector3 target = manager.player.transform.position - behind * manager.config.witnessFollowDistance * (idx + 1) + side * ((idx % 2 == 0) ? 0.25f : -0.25f);
            Vector3 before = transform.position;
            // Eases toward the slot over about 0.18 seconds, capped at witnessFollowSpeed.
            transform.position = Vector3.SmoothDamp(transform.position, target, ref followVelocity, 0.18f, manager.config.witnessFollowSpeed);
            Vector3 look = manager.player.transform.position - transform.position; look.y = 0f;
            if(look.sqrMagnitude > 0.01f && bodyRoot != null) bodyRoot.rotation = Quaternion.Slerp(bodyRoot.rotation, Quaternion.LookRotation(look, Vector3.up), Time.deltaTime * 8f);
            // Counts as moving only if it travelled more than 0.01 units this frame, which is a
            // squared distance of 0.0001.
            return (transform.position - before).sqrMagnitude > 0.0001f;
        }

        private void UpdateAnimator(bool moving)
        {
            if(animator == null) return;
            if(hasIsMovingParam) animator.SetBool(animIsMovingHash, moving);
            if(hasSpeedParam) animator.SetFloat(animSpeedHash, moving ? 1f : 0f);
            if(hasSitParam) animator.SetBool(animSitHash, seatedBench != null);
            // The ritual pose is shown only while the ritual plays and this witness believes.
            if(hasRitualParam) animator.SetBool(animRitualHash, manager != null && manager.ritualState == CSRitualState.RitualPlaying && IsBelievingPreviewOrActive());
        }

        public override string GetPrompt(CSPlayerController player)
        {
            if(seatedBench != null) return "забрать свидетеля";
            if(!isFollowing) return "позвать свидетеля";
            return "отпустить свидетеля";
        }

        public override void Interact(CSPlayerController player)
        {
            if(manager == null) return;
            // Taking a seated witness back always makes it follow, without checking
            // maxFollowingWitnesses.
            if(seatedBench != null) { StandUp(); isFollowing = true; manager.MarkDirty(); return; }
            if(isFollowing) isFollowing = false;
            else if(manager.CountFollowingWitnesses() < manager.config.maxFollowingWitnesses) isFollowing = true;
            // Marks dirty even when the follow cap refused the request.
            manager.MarkDirty();
        }

        public void SitOn(CSBench bench)
        {
            if(bench == null) return;
            // Releases the previous bench so it no longer points at this witness.
            if(seatedBench != null) seatedBench.seatedWitness = null;
            seatedBench = bench; bench.seatedWitness = this; isFollowing = false;
            transform.position = bench.GetSeatPosition(); if(bodyRoot != null) bodyRoot.rotation = bench.transform.rotation;
            manager.MarkDirty();
        }

        public void StandUp()
        {
            if(seatedBench != null) { seatedBench.seatedWitness = null; transform.position = seatedBench.transform.position + seatedBench.transform.right * 1.2f; }
            // Standing up drops faith to None, so belief returns only through a later SetFaith.
            // The witness is placed 1.2 units along the bench's right axis.
            seatedBench = null; faithState = CSFaithState.None; HideVisionLine(); if(manager != null) manager.MarkDirty();
        }

        public bool IsBelievingPreviewOrActive() { return faithState == CSFaithState.Preview || faithState == CSFaithState.Active; }
        public void SetFaith(CSFaithState state, bool fromStatue, CSWitness source) { faithState = state; faithFromStatue = fromStatue; faithSourceWitness = source; }
        /// <summary>
        /// Uses a height of 0.65 when there is no manager to supply visionRayHeight.
        /// </summary>
        public Vector3 GetEyePosition() { return transform.position + Vector3.up * (manager != null ? manager.config.visionRayHeight : 0.65f); }

        public void DrawVisionLine(Vector3 end, Color color, bool blocked)
        {
            if(visionLine == null) return;
            visionLine.enabled = true; visionLine.positionCount = 2;
            visionLine.SetPosition(0, GetEyePosition()); visionLine.SetPosition(1, end);
            visionLine.startColor = color; visionLine.endColor = color;
            visionLine.startWidth = manager != null ? manager.config.visionRayWidth : 0.05f; visionLine.endWidth = manager != null ? manager.config.visionRayWidth : 0.05f;
            // The blocked marker floats 0.15 above the ray's end and is shown only when blocked.
            if(blockedMark != null) { blockedMark.SetActive(blocked); blockedMark.transform.position = end + Vector3.up * 0.15f; }
        }

        public void HideVisionLine()
        {
            if(visionLine != null) visionLine.enabled = false;
            if(blockedMark != null) blockedMark.SetActive(false);
        }

        /// <summary>
        /// Checked in priority order. A playing ritual wins, then follow or idle for unseated
        /// witnesses. Seated witnesses show a blocked view, then a bench needed by a bridge, then
        /// their faith. A seated, unblocked witness with no faith gets "?".
        /// </summary>
        public string GetStateLabel()
        {
            if(manager != null && manager.ritualState == CSRitualState.RitualPlaying && IsBelievingPreviewOrActive()) return "RIT";
            if(seatedBench == null && isFollowing) return "FOLLOW";
            if(seatedBench == null) return "IDLE";
            if(lastVisionBlocked) return "BLOCK";
            if(manager != null && manager.IsBenchRequiredByAnyBridge(seatedBench) && IsBelievingPreviewOrActive()) return "BRIDGE";
            if(faithState == CSFaithState.Active) return "ACTIVE";
            if(faithState == CSFaithState.Preview) return "READY";
            return "?";
        }

        private void UpdateEmojiAndGlow()
        {
            if(emojiText != null) emojiText.text = GetStateLabel();
            // The glow is on while the witness believes, whether in Preview or Active.
            if(glowObject != null) glowObject.SetActive(IsBelievingPreviewOrActive());
        }
    }
}
