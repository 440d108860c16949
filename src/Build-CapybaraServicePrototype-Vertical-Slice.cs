/*
 * Declares the shared enums for the prototype: ritual progress, oath kinds and readiness,
 * per-witness faith, bridge visibility, how long a miracle lasts, and the sound-effect
 * identifiers.
 */
namespace CapybaraServicePrototype
{
    // ===== Enums =====
    public enum CSRitualState { Preparation, Ready, Error, RitualPlaying, ServiceActive, Completed }
    public enum CSOathType { None, Water, Sun, Leaf, Stone, Carrot }
    public enum CSOathState { NotReady, Ready, Fulfilled }
    /// <summary>
    /// Preview and Active both count as believing for a witness's glow, label and ritual pose.
    /// </summary>
    public enum CSFaithState { None, Preview, Active }
    public enum CSBridgeState { Hidden, Preview, Active, Fading, Disabled }
    public enum CSMiraclePersistence { OneShot, Maintained, RitualLocked }
    public enum CSSfxId { BenchRotate, BenchAlignSuccess, FaithBlockedPuff, OathReady, OathFulfilled, RitualStart, FaithWaveStep, BridgeActive, BridgeFading, DoorOpen, RitualSuccessMmm, RitualErrorSoft }
}
