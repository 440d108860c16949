using UnityEngine;

namespace CapybaraServicePrototype
{
    /// <summary>
    /// Applies the config's flat ambient light and the main camera's solid background.
    /// </summary>
    public static class CSVisualEnvironment
    {
        public static void Apply(CSConfig config)
        {
            if (config == null) return;
            RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;
            RenderSettings.ambientLight = config.ambientColor;

            Camera cam = Camera.main;
            if (cam == null) return;
            cam.clearFlags = CameraClearFlags.SolidColor;
            cam.backgroundColor = config.backgroundColor;
        }
    }
}
