/*
 * Holds the prototype's tuning values as a ScriptableObject. CSLevelManager creates a default
 * instance in Awake when none is assigned, so the initializers below are the values used without
 * an asset. The player controller reads the move speed and interact radius. The level manager
 * reads the vision angle and the service timings. CSVisualEnvironment reads the two colours.
 */
using UnityEngine;

namespace CapybaraServicePrototype
{
    /// <summary>
    /// Tuning for the whole prototype. The level manager makes a default instance when none is
    /// assigned; unset prefabs, controllers and icons make the code fall back to primitives.
    /// </summary>
    public class CSConfig : ScriptableObject
    {
        [Header("Player")]
        public float playerMoveSpeed = 4.5f;
        /// <summary>
        /// FindNearest starts its best distance at this value and accepts a candidate at exactly
        /// this distance. Distances are measured from a probe point 0.8 units in front of the
        /// player.
        /// </summary>
        public float interactRadius = 1.6f;

        [Header("Benches and vision")]
        public float benchRotationStep = 45f;
        public float visionRayHeight = 0.65f;
        public float visionRayWidth = 0.05f;
        [Tooltip("Degrees either side of a bench's forward in which a target is seen.")]
        public float visionAngle = 6f;

        [Header("Service")]
        public float faithWaveStepDelay = 0.35f;
        /// <summary>
        /// How long the Error state lasts before the manager returns to Preparation.
        /// </summary>
        public float ritualErrorDuration = 1.2f;
        /// <summary>
        /// The wait between completing a level and loading the next one.
        /// </summary>
        public float levelCompleteDelay = 1.5f;
        public float bridgeWarningDuration = 2f;

        [Header("Witnesses")]
        public float witnessFollowDistance = 1.2f;
        public float witnessFollowSpeed = 7f;
        public int maxFollowingWitnesses = 3;

        [Header("Camera and environment")]
        public Vector3 cameraOffset = new Vector3(7f, 8.5f, -8f);
        public Vector3 cameraFocusOffset = new Vector3(0f, 0.6f, 0f);
        public float cameraFollowSpeed = 12f;
        public bool useOrthographic = true;
        public float orthographicSize = 7f;
        public float perspectiveFov = 40f;
        public bool enableCinemachine = true;
        /// <summary>
        /// CSVisualEnvironment applies this as the main camera's solid clear colour.
        /// </summary>
        public Color backgroundColor = new Color(0.11f, 0.12f, 0.14f, 1f);
        public Color ambientColor = new Color(0.62f, 0.6f, 0.56f, 1f);

        [Header("Witness state icons")]
        public Sprite witnessRitualIcon;
        public Sprite witnessFollowIcon;
        public Sprite witnessIdleIcon;
        public Sprite witnessBlockedIcon;
        public Sprite witnessBridgeSupportIcon;
        public Sprite witnessBelieveIcon;
        public Sprite witnessSitIcon;
        public Sprite witnessConfusedIcon;

        [Header("Optional visuals")]
        public GameObject playerCapybaraPrefab;
        public GameObject witnessCapybaraPrefab;
        public GameObject holyCapybaraStatuePrefab;
        public RuntimeAnimatorController playerAnimatorController;
        public RuntimeAnimatorController witnessAnimatorController;
        public Vector3 playerVisualLocalPosition;
        public Vector3 playerVisualLocalEuler;
        public Vector3 playerVisualLocalScale;
        public Vector3 witnessVisualLocalPosition;
        public Vector3 witnessVisualLocalEuler;
        public Vector3 witnessVisualLocalScale;
        public Vector3 statueVisualLocalPosition;
        public Vector3 statueVisualLocalEuler;
        public Vector3 statueVisualLocalScale;
    }
}
