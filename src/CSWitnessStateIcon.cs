/*
 * Billboard sprite above a witness that shows an icon for the witness's current state, taken from
 * the manager's config. Witness and manager are looked up in Awake, and again each frame while
 * missing. The icon therefore works whether or not it was linked during setup.
 */
using UnityEngine;

namespace CapybaraServicePrototype
{
    [RequireComponent(typeof(Transform))]
    public class CSWitnessStateIcon : MonoBehaviour
    {
        private CSWitness witness;
        private CSLevelManager manager;
        private SpriteRenderer sr;

        void Awake()
        {
            witness = GetComponentInParent<CSWitness>();
            if (witness != null)
            {
                manager = witness.manager;
            }

            // Safety fallback if the child wasn't initialized directly by CSLevelManager
            if (manager == null) manager = CSUnityFind.First<CSLevelManager>(true);

            sr = GetComponent<SpriteRenderer>();
            if (sr == null)
            {
                sr = gameObject.AddComponent<SpriteRenderer>();
            }

            // Make it render above map tiles and wall
            sr.sortingOrder = 1000;
            sr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            sr.receiveShadows = false;

            transform.localScale = Vector3.one * 0.65f;
        }

        void Update()
        {
            // Retried every frame, because the parent witness or its manager link may be set after
            // Awake.
            if (witness == null) witness = GetComponentInParent<CSWitness>();
            if (manager == null && witness != null) manager = witness.manager;

            if (manager == null || witness == null || manager.config == null) return;

            Sprite desair = GetSpriteForWitnessState(witness);
            // A state with no sprite in config hides the renderer.
            sr.enabled = (desair != null);

            if (sr.sprite != desair)
            {
                sr.sprite = desair;
            }

            // Always face the main camera so it always looks straight and readable
            Camera cam = Camera.main;
            if (cam != null)
            {
                // The forward axis points away from the camera, along its view, so the sprite's
                // face is turned toward it from any angle.
                transform.rotation = Quaternion.LookRotation(transform.position - cam.transform.position, Vector3.up);
            }
        }

        private Sprite GetSpriteForWitnessState(CSWitness w)
        {
            string label = w.GetStateLabel();

            switch (label)
            {
                case "RIT": return manager.config.witnessRitualIcon;
                case "FOLLOW": return manager.config.witnessFollowIcon;
                case "IDLE": return manager.config.witnessIdleIcon;
                case "BLOCK": return manager.config.witnessBlockedIcon;
                case "BRIDGE": return manager.config.witnessBridgeSupportIcon;
                // ACTIVE and READY share the believe icon.
                case "ACTIVE": return manager.config.witnessBelieveIcon;
                case "READY": return manager.config.witnessBelieveIcon;
                // Any other label is resolved in order: a believing faith state first, then a
                // seated bench, then the confused icon.
                default:
                    // Fallback to local object state
                    if (w.faithState == CSFaithState.Active || w.faithState == CSFaithState.Preview)
                        return manager.config.witnessBelieveIcon;
                    if (w.seatedBench != null)
                        return manager.config.witnessSitIcon;
                    return manager.config.witnessConfusedIcon;
            }
        }
    }
}
