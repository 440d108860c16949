/*
 * Models a bench that a witness can sit on, that turns in fixed steps and that shows an oath
 * symbol. Interact either seats the nearest following witness or sends the seated one back to
 * following the player. Each rotation marks the level dirty and asks the manager to recalculate
 * faith. The label and the pulse objects mirror the state the manager reports for this bench's
 * oath type.
 */
using TMPro;
using UnityEngine;

namespace CapybaraServicePrototype
{
    public class CSBench : CSInteractable
    {
        public string benchId;
        public CSOathType oathType;
        public CSLevelManager manager;
        public CSWitness seatedWitness;
        public TMP_Text labelText;
        public GameObject readyPulse;
        public GameObject fulfilledFlash;

        public override string GetPrompt(CSPlayerController player)
        {
            // The prompt matches IsAvailable. An occupied bench offers pickup, and a free one
            // offers seating only while the player has followers; otherwise a plain label shows.
            if (seatedWitness != null) return "забрать";
            if (player != null && player.GetFollowingWitnesses().Count > 0) return "посадить";
            return "лавочка";
        }

        public override bool IsAvailable(CSPlayerController player)
        {
            if (seatedWitness != null) return true;
            return player != null && player.GetFollowingWitnesses().Count > 0;
        }

        public override void Interact(CSPlayerController player)
        {
            if (manager == null || player == null) return;
            if (seatedWitness != null)
            {
                // The seated witness is flagged as following before StandUp, then the level is
                // marked dirty so it gets re-evaluated.
                seatedWitness.isFollowing = true;
                seatedWitness.StandUp();
                manager.MarkDirty();
                return;
            }

            System.Collections.Generic.List<CSWitness> following = player.GetFollowingWitnesses();
            if (following.Count > 0)
            {
                CSWitness closest = following[0];
                float best = Vector3.Distance(closest.transform.position, transform.position);
                for (int i = 1; i < following.Count; i++)
                {
                    CSWitness candidate = following[i];
                    if (candidate == null) continue;
                    float d = Vector3.Distance(candidate.transform.position, transform.position);
                    // The strict comparison keeps the earlier witness on ties. With followers at 3
                    // and 1.5 units, the second one is seated.
                    if (d < best)
                    {
                        best = d;
                        closest = candidate;
                    }
                }
                closest.SitOn(this);
            }
        }

        public void RotateBench()
        {
            if (manager == null || !manager.CanInteract()) return;
            // The bench turns about the world up axis by the configured step. The seated body then
            // takes the bench's rotation, so it faces the same way.
            transform.Rotate(0f, manager.config.benchRotationStep, 0f, Space.World);
            if (seatedWitness != null && seatedWitness.bodyRoot != null)
            {
                seatedWitness.bodyRoot.rotation = transform.rotation;
            }
            manager.audioBank.Play(CSSfxId.BenchRotate, .65f);
            manager.MarkDirty();
            // Faith is recalculated before the check below, so the success chime reflects the
            // bench's new facing.
            manager.RecalculateFaith(false);
            if (seatedWitness != null && seatedWitness.IsBelievingPreviewOrActive())
            {
                manager.audioBank.Play(CSSfxId.BenchAlignSuccess, .55f);
            }
        }

        public Vector3 GetSeatPosition()
        {
            return transform.position + Vector3.up * .15f;
        }

        public Vector3 GetEyePosition()
        {
            // Eye height comes from config, or is 0.65 above the seat when no manager is linked.
            return GetSeatPosition() + Vector3.up * (manager != null ? manager.config.visionRayHeight : .65f);
        }

        public void UpdateLabel()
        {
            if (labelText != null)
            {
                labelText.text = oathType == CSOathType.None ? "" : CSOathUtility.GetSymbol(oathType);
            }
        }

        public void RefreshOathFx()
        {
            if (oathType == CSOathType.None || manager == null)
            {
                if (readyPulse != null) readyPulse.SetActive(false);
                if (fulfilledFlash != null) fulfilledFlash.SetActive(false);
                return;
            }
            CSOathState state = manager.GetOathState(oathType);
            if (readyPulse != null)
            {
                readyPulse.SetActive(state == CSOathState.Ready);
                if (state == CSOathState.Ready)
                {
                    // The scale changes only when this method runs, so the pulse animates only if
                    // it is called every frame. X and Z swing between 1.85 × 0.94 ≈ 1.74 and 1.85
                    // × 1.06 ≈ 1.96.
                    float pulse = 1f + Mathf.Sin(Time.time * 4f) * .06f;
                    readyPulse.transform.localScale = new Vector3(1.85f * pulse, 0.025f, 1.85f * pulse);
                }
            }
            if (fulfilledFlash != null)
            {
                fulfilledFlash.SetActive(state == CSOathState.Fulfilled);
            }
        }
    }
}
