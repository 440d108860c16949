/*
 * Moves one bridge between Hidden, Preview, Active, Fading and Disabled, based on whether every
 * listed bench has a seated witness that is believing, in preview or active. Tick reads the level
 * manager's ritual state on each call, changes the bridge state, then calls UpdateVisual to apply
 * it to the collider and renderer. Activate switches the bridge on directly.
 */
using System.Collections.Generic;
using UnityEngine;
using CapybaraServicePrototype;

namespace CapybaraServicePrototype
{
    public class CSBridge : MonoBehaviour
    {
        public string bridgeId;
        public CSLevelManager manager;
        public CSBridgeState state;
        public Collider bridgeCollider;
        public Renderer bridgeRenderer;
        /// <summary>
        /// Seconds left before a Fading bridge becomes Disabled. It starts at
        /// config.bridgeWarningDuration and drops by Time.deltaTime on each Tick, so a 2 second
        /// duration at 60 Ticks a second runs out after about 120 calls.
        /// </summary>
        public float fadingTimer;
        public CSMiraclePersistence miraclePersistence = CSMiraclePersistence.Maintained;
        /// <summary>
        /// With an empty list, IsRequirementReady is true whenever a manager is set.
        /// </summary>
        public List<string> requiredBenchIds = new List<string>();

        public bool IsRequirementReady()
        {
            // A bench that is missing, empty, or has a witness in any other state makes the
            // requirement fail at once.
            if (manager == null) return false;
            for (int i = 0; i < requiredBenchIds.Count; i++)
            {
                CSBench bench = manager.FindBench(requiredBenchIds[i]);
                if (bench == null || bench.seatedWitness == null || !bench.seatedWitness.IsBelievingPreviewOrActive())
                {
                    return false;
                }
            }
            return true;
        }

        public void Activate()
        {
            state = CSBridgeState.Active;
            fadingTimer = 0f;
            if (manager != null) manager.audioBank.Play(CSSfxId.BridgeActive, 0.8f);
            UpdateVisual();
        }

        public void Tick()
        {
            bool ready = IsRequirementReady();
            if (manager == null) return;

            // Before the service starts, the bridge only shows whether it would stand: Preview if
            // ready, otherwise Hidden. There is no sound or countdown here.
            if (manager.ritualState == CSRitualState.Preparation || manager.ritualState == CSRitualState.Ready)
            {
                state = ready ? CSBridgeState.Preview : CSBridgeState.Hidden;
                UpdateVisual();
                return;
            }

            // In any other ritual state, the bridge keeps its current state and visuals.
            if (manager.ritualState != CSRitualState.ServiceActive)
            {
                return;
            }

            // During the service, Hidden and Preview have no branch here, so only Activate moves
            // them to Active.
            if (state == CSBridgeState.Active)
            {
                if (!ready)
                {
                    state = CSBridgeState.Fading;
                    // The countdown starts here, and the collider stays on while the bridge is
                    // Fading.
                    fadingTimer = manager.config.bridgeWarningDuration;
                    manager.audioBank.Play(CSSfxId.BridgeFading, 0.85f);
                }
            }
            else if (state == CSBridgeState.Fading)
            {
                if (ready)
                {
                    state = CSBridgeState.Active;
                    fadingTimer = 0f;
                    manager.audioBank.Play(CSSfxId.BridgeActive, 0.6f);
                }
                else
                {
                    fadingTimer -= Time.deltaTime;
                    if (fadingTimer <= 0f)
                    {
                        state = CSBridgeState.Disabled;
                        // A player the manager finds on this bridge's unsafe area is sent back to
                        // the safe point, because UpdateVisual below turns the collider off.
                        if (manager.IsPlayerOnUnsafeBridgeArea(this))
                        {
                            manager.ReturnPlayerToSafePoint();
                        }
                    }
                }
            }
            else if (state == CSBridgeState.Disabled)
            {
                // A Disabled bridge goes straight back to Active once ready, with no sound.
                if (ready) state = CSBridgeState.Active;
            }

            UpdateVisual();
        }

        public void UpdateVisual()
        {
            if (bridgeCollider != null)
            {
                // Only Active and Fading bridges have collision; a Preview bridge is visible but
                // cannot be stood on.
                bridgeCollider.enabled = state == CSBridgeState.Active || state == CSBridgeState.Fading;
            }
            if (bridgeRenderer == null) return;
            if (state == CSBridgeState.Hidden || state == CSBridgeState.Disabled)
            {
                // Hidden turns the renderer off, while Disabled is still drawn in translucent
                // grey.
                bridgeRenderer.enabled = state == CSBridgeState.Disabled;
                bridgeRenderer.material.color = new Color(0.2f, 0.2f, 0.2f, 0.25f);
                return;
            }
            bridgeRenderer.enabled = true;
            if (state == CSBridgeState.Preview)
            {
                bridgeRenderer.material.color = new Color(0.7f, 0.95f, 1f, 0.25f);
            }
            else if (state == CSBridgeState.Active)
            {
                bridgeRenderer.material.color = new Color(0.95f, 0.82f, 0.25f, 0.95f);
            }
            else if (state == CSBridgeState.Fading)
            {
                // The pulse goes from 0 to 1 and back every 0.25 seconds. At Time.time 0.0625 it
                // is 0.5, halfway between the two colours.
                float pulse = Mathf.PingPong(Time.time * 8f, 1f);
                bridgeRenderer.material.color = Color.Lerp(new Color(0.95f, 0.82f, 0.25f, 0.95f), new Color(1f, 0.25f, 0.18f, 0.45f), pulse);
            }
        }
    }
}
