// Stand-in for the Unity engine: renderers, materials, lights, cameras and render settings, kept as records only (not Unity's code; only what the scripts call).
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }

    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
}

namespace UnityEngine
{
    public enum LightType { Spot, Directional, Point }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Renderer : Component
    {
        [NonSerialized] private Material own;

        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;

        public Material material
        {
            get
            {
                if (!(sharedMaterial is null) && !ReferenceEquals(sharedMaterial, own)) sharedMaterial = own = new Material(sharedMaterial);
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                own = null;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public int sortingOrder { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] points = new Vector3[0];

        public int positionCount { get => points.Length; set => Array.Resize(ref points, Math.Max(0, value)); }
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public bool useWorldSpace { get; set; } = true;

        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public Vector3 GetPosition(int index) => points[index];
    }

    public class Shader : Object
    {
        internal static readonly Dictionary<string, Shader> cache = new Dictionary<string, Shader>();

        /// <summary>
        /// This stub never returns null: any name, even one that matches no shader, gets a new
        /// cached Shader. Unity's Shader.Find returns null when no shader of that name exists.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!cache.TryGetValue(name, out Shader s)) cache[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        internal static Material defaultMaterial;
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly HashSet<string> keywords = new HashSet<string>();
        private readonly Dictionary<string, string> tags = new Dictionary<string, string>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name + " (Instance)";
            shader = source.shader;
            color = source.color;
            renderQueue = source.renderQueue;
            floats = new Dictionary<string, float>(source.floats);
            keywords = new HashSet<string>(source.keywords);
            tags = new Dictionary<string, string>(source.tags);
        }

        internal static Material DefaultMaterial => defaultMaterial ??= new Material(Shader.Find("Standard")) { name = "Default-Material" };
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public int renderQueue { get; set; } = 2000;

        // The stand-in has no shader property tables: a material with a shader has every property.
        public bool HasProperty(string name) => !(shader is null) || floats.ContainsKey(name);
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float f) ? f : 0f;
        public void SetInt(string name, int value) => floats[name] = value;
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
        public void SetOverrideTag(string tag, string value) => tags[tag] = value;
        /// <summary>
        /// The searchFallbacks argument is ignored, and only tags set through SetOverrideTag are
        /// found. Unity also reads the tags declared in the shader's own SubShader, so a shader tag
        /// such as RenderType gives "" here unless it was overridden.
        /// </summary>
        public string GetTag(string tag, bool searchFallbacks) => tags.TryGetValue(tag, out string v) ? v : "";
    }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
    }

    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

        public static Camera main
        {
            get
            {
                foreach (Component c in StandIn.components)
                {
                    if (c is Camera cam && cam.enabled && cam.tag == "MainCamera" && cam.gameObject.activeInHierarchy) return cam;
                }
                return null;
            }
        }
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.212f, 0.227f, 0.259f);
        public static AmbientMode ambientMode { get; set; }

        internal static void ResetDefaults()
        {
            ambientLight = new Color(0.212f, 0.227f, 0.259f);
            ambientMode = AmbientMode.Skybox;
        }
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; }
        public int height { get; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        /// <summary>
        /// The pivot is kept as passed in. Unity takes Sprite.Create's pivot relative to the rect,
        /// from 0 to 1, and reports sprite.pivot in pixels. A pivot of (0.5, 0.5) on a 64 by 64
        /// rect reads back as (0.5, 0.5) here, where Unity gives (32, 32).
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot };
    }
}
