using System.Collections.Generic;
using UnityEngine;

namespace CapybaraServicePrototype
{
    /// <summary>
    /// One URP Lit material per key, made on first use; later calls with the key return the same
    /// material whatever colour they pass.
    /// </summary>
    public class CSMaterials
    {
        private readonly Dictionary<string, Material> cache = new Dictionary<string, Material>();

        public Material Get(string key, Color color, bool transparent = false)
        {
            Material mat;
            if (cache.TryGetValue(key, out mat) && mat != null) return mat;

            mat = new Material(Shader.Find("Universal Render Pipeline/Lit"));
            mat.name = key;
            mat.color = color;
            if (transparent)
            {
                // URP Lit transparent surface: alpha blending (SrcAlpha 5, OneMinusSrcAlpha 10),
                // no depth writes, drawn in the transparent queue.
                mat.SetFloat("_Surface", 1f);
                mat.SetFloat("_Blend", 0f);
                mat.SetFloat("_SrcBlend", 5f);
                mat.SetFloat("_DstBlend", 10f);
                mat.SetFloat("_ZWrite", 0f);
                mat.SetOverrideTag("RenderType", "Transparent");
                mat.EnableKeyword("_SURFACE_TYPE_TRANSPARENT");
                mat.renderQueue = 3000;
            }
            cache[key] = mat;
            return mat;
        }
    }
}
