/*
 * Models a door whose readiness combines a minimum count of believing witnesses with a list of
 * required oaths. An oath counts once the manager reports it ready, or once FulfillReadyOaths has
 * stored it in this door's fulfilled set; nothing here ever removes a stored oath. RefreshVisuals
 * colours one text per oath from that state. Open disables the blocking collider and slides the
 * visual up, and separate coroutines pulse the scale for highlights and for fulfilment.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace CapybaraServicePrototype
{
    public class CSDoor : MonoBehaviour
    {
        public string doorId;
        public CSLevelManager manager;
        public CSMiraclePersistence miraclePersistence;
        /// <summary>
        /// A value of zero or less skips the witness-count check.
        /// </summary>
        public int requiredFaithCount;
        public bool isOpen;
        public bool localReady;
        public Transform visualRoot;
        public Collider blockingCollider;
        public List<CSOathType> requiredOaths = new List<CSOathType>();
        /// <summary>
        /// Texts are matched to requiredOaths by index; any text past the end of that list shows
        /// the witness-count state.
        /// </summary>
        public List<TMP_Text> oathTexts = new List<TMP_Text>();

        private readonly HashSet<CSOathType> fulfilledOaths = new HashSet<CSOathType>();
        private Coroutine flashRoutine;
        private Vector3 flashBaseScale;

        public void FlashHighlight(float seconds = 1.25f)
        {
            // Unity cannot start a coroutine on an inactive object, so the flash is skipped.
            if (!gameObject.activeInHierarchy) return;
            // A running flash has already saved the scale from before it started, so only a fresh
            // flash records the current scale; otherwise the saved base would include a pulse.
            if (flashRoutine != null) StopCoroutine(flashRoutine);
            else flashBaseScale = (visualRoot != null ? visualRoot : transform).localScale;
            flashRoutine = StartCoroutine(DoorFlashRoutine(seconds));
        }

        System.Collections.IEnumerator DoorFlashRoutine(float seconds)
        {
            Transform target = visualRoot != null ? visualRoot : transform;
            // The base scale is taken when no flash runs, so a restarted flash keeps the scale the
            // door had before the first one.
            Vector3 baseScale = flashBaseScale;
            float t = 0f;
            while (t < seconds)
            {
                t += Time.deltaTime;
                // A sine at 18 rad/s repeats about every 0.35 s, so the default 1.25 s gives
                // roughly 3.6 swings of ±8%.
                float pulse = 1f + Mathf.Sin(t * 18f) * 0.08f;
                target.localScale = baseScale * pulse;
                yield return null;
            }
            // The exact base scale is restored and the handle is cleared, so the next flash
            // records a new base.
            target.localScale = baseScale;
            flashRoutine = null;
        }

        public CSOathState GetOathState(CSOathType type)
        {
            // None stands for the witness-count requirement. It is Ready only when a positive
            // count is set and met, so a door with no count reports NotReady.
            if (type == CSOathType.None)
            {
                bool enoughWitnesses = manager != null && requiredFaithCount > 0 && manager.CountBelievingWitnesses() >= requiredFaithCount;
                return enoughWitnesses ? CSOathState.Ready : CSOathState.NotReady;
            }
            if (fulfilledOaths.Contains(type)) return CSOathState.Fulfilled;
            if (manager != null && manager.IsOathReady(type)) return CSOathState.Ready;
            return CSOathState.NotReady;
        }

        public void FulfillReadyOaths()
        {
            if (manager == null) return;
            for (int i = 0; i < requiredOaths.Count; i++)
            {
                CSOathType oath = requiredOaths[i];
                if (oath != CSOathType.None && manager.IsOathReady(oath))
                {
                    // Adding to a set makes repeated calls harmless.
                    fulfilledOaths.Add(oath);
                }
            }
        }

        public bool HasFulfilledOath(CSOathType oath)
        {
            return oath != CSOathType.None && fulfilledOaths.Contains(oath);
        }

        public void RefreshVisuals()
        {
            localReady = IsReady();
            for (int i = 0; i < oathTexts.Count; i++)
            {
                TMP_Text text = oathTexts[i];
                if (text == null) continue;
                // A door with a witness count and no oaths colours every text from that count
                // alone.
                if (requiredFaithCount > 0 && requiredOaths.Count == 0)
                {
                    bool enough = manager != null && manager.CountBelievingWitnesses() >= requiredFaithCount;
                    text.color = isOpen ? new Color(1f, .9f, .18f, 1f) : (enough ? new Color(1f, .78f, .18f, 1f) : new Color(.45f, .45f, .45f, 1f));
                }
                else
                {
                    CSOathType oath = i < requiredOaths.Count ? requiredOaths[i] : CSOathType.None;
                    CSOathState state = GetOathState(oath);
                    // Bright yellow means fulfilled or door open, amber means ready, and grey
                    // means not ready.
                    if (state == CSOathState.Fulfilled || isOpen)
                    {
                        text.color = new Color(1f, .9f, .18f, 1f);
                    }
                    else if (state == CSOathState.Ready)
                    {
                        text.color = new Color(1f, .78f, .18f, 1f);
                    }
                    else
                    {
                        text.color = new Color(.45f, .45f, .45f, 1f);
                    }
                }
            }
        }

        public bool IsReady()
        {
            // An open door counts as ready whatever the witness count or oaths.
            if (isOpen) return true;
            if (manager == null) return false;
            if (requiredFaithCount > 0 && manager.CountBelievingWitnesses() < requiredFaithCount) return false;
            for (int i = 0; i < requiredOaths.Count; i++)
            {
                CSOathType oath = requiredOaths[i];
                if (oath == CSOathType.None) continue;
                if (!fulfilledOaths.Contains(oath) && !manager.IsOathReady(oath)) return false;
            }
            return true;
        }

        /// <summary>
        /// Runs the same checks as IsReady without the open-door shortcut, so an open door still
        /// reports whether its conditions hold.
        /// </summary>
        public bool HasAllOathsFulfilledOrReady()
        {
            if (manager == null) return false;
            if (requiredFaithCount > 0 && manager.CountBelievingWitnesses() < requiredFaithCount) return false;
            for (int i = 0; i < requiredOaths.Count; i++)
            {
                CSOathType oath = requiredOaths[i];
                if (oath == CSOathType.None) continue;
                if (!fulfilledOaths.Contains(oath) && !manager.IsOathReady(oath)) return false;
            }
            return true;
        }

        public void PlayFulfilledFx()
        {
            RefreshVisuals();
            // Both calls use the string form, because stopping a coroutine by name only works on
            // one started by name. This restarts the pulse instead of stacking two.
            StopCoroutine("FulfilledFlashRoutine");
            StartCoroutine("FulfilledFlashRoutine");
        }

        System.Collections.IEnumerator FulfilledFlashRoutine()
        {
            Vector3 baseScale = transform.localScale;
            float t = 0f;
            while (t < 1f)
            {
                // The pulse lasts about 0.31 s (1/3.2) and scales this transform, not visualRoot,
                // in one hump up to 8% larger.
                t += Time.deltaTime * 3.2f;
                float pulse = 1f + Mathf.Sin(t * Mathf.PI) * 0.08f;
                transform.localScale = baseScale * pulse;
                yield return null;
            }
            transform.localScale = baseScale;
        }

        public void Open()
        {
            if (isOpen) return;
            isOpen = true;
            // The collider turns off at once, so the way is passable while the visual is still
            // rising.
            if (blockingCollider != null) blockingCollider.enabled = false;
            if (manager != null) manager.audioBank.Play(CSSfxId.DoorOpen, .9f);
            // Stops any flash or fulfilment pulse, so only the open animation moves the door from
            // here on.
            StopAllCoroutines();
            StartCoroutine(OpenRoutine());
        }

        System.Collections.IEnumerator OpenRoutine()
        {
            Vector3 start = visualRoot != null ? visualRoot.localPosition : transform.localPosition;
            Vector3 end = start + Vector3.up * 3.2f;
            float t = 0f;
            while (t < 1f)
            {
                t += Time.deltaTime * 2.2f;
                // The door rises 3.2 units over about 0.45 s, easing in and out. SmoothStep clamps
                // t, so the last frame lands exactly on the end position.
                Vector3 pos = Vector3.Lerp(start, end, Mathf.SmoothStep(0f, 1f, t));
                if (visualRoot != null)
                {
                    visualRoot.localPosition = pos;
                }
                else
                {
                    transform.localPosition = pos;
                }
                yield return null;
            }
        }
    }
}
