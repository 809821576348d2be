// Stand-in for the Unity engine (UnityEngine): Material and Shader. Nothing is drawn: a material keeps its shader and
// its property values by name; a shader is found by name and lists the properties it declares with their defaults
// (the built-in shaders below, or those the host registers).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Material : Object, IPlaceholderArt
    {
        Shader m_Shader;
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>(); // float, Vector4 (colors too), or Texture
        int m_RenderQueue = -1; // -1: the shader's

        public Material(Shader shader)
        {
            m_Shader = shader;
        }
        public Material(Material source)
        {
            if (Object.IsNull(source)) throw new ArgumentNullException(nameof(source));
            m_Shader = source.m_Shader;
            name = source.name;
            CopyPropertiesFromMaterial(source);
            m_RenderQueue = source.m_RenderQueue;
        }
        // Placeholders for missing art are made by Resources.
        Material() { m_Shader = Shader.Find("Standard"); }
        void IPlaceholderArt.MakePlaceholder(string resourcePath) { }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        /// <summary>True when the shader declares the property or a value was set under that name.</summary>
        public bool HasProperty(string name) => name != null && (m_Values.ContainsKey(name) || (m_Shader != null && m_Shader.m_Properties.ContainsKey(name)));

        object Value(string name)
        {
            if (name == null) return null;
            if (m_Values.TryGetValue(name, out var v)) return v;
            if (m_Shader != null && m_Shader.m_Properties.TryGetValue(name, out var d)) return d;
            return null;
        }

        public float GetFloat(string name) => Value(name) is float f ? f : 0f;
        public void SetFloat(string name, float value) { if (name != null) m_Values[name] = value; }
        public Color GetColor(string name) => Value(name) is Vector4 v ? (Color)v : new Color(0f, 0f, 0f, 0f);
        public void SetColor(string name, Color value) { if (name != null) m_Values[name] = (Vector4)value; }
        public Texture GetTexture(string name) => Value(name) as Texture;
        public void SetTexture(string name, Texture value) { if (name != null) m_Values[name] = value; }

        /// <summary>Copies the other material's property values; the shader stays.</summary>
        public void CopyPropertiesFromMaterial(Material mat)
        {
            if (Object.IsNull(mat)) throw new ArgumentNullException(nameof(mat));
            if (ReferenceEquals(mat, this)) return;
            m_Values.Clear();
            foreach (var pair in mat.m_Values) m_Values[pair.Key] = pair.Value;
        }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>(StringComparer.Ordinal);
        /// <summary>The properties the shader declares, with their default values (float, Vector4 or null for a texture).</summary>
        internal readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();
        internal int m_RenderQueue = 2000;

        Shader(string name) { this.name = name; }

        /// <summary>The shader of that name: the same object every time.</summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            if (s_Shaders.TryGetValue(name, out var s) && !Object.IsNull(s)) return s;
            s = new Shader(name);
            if (s_BuiltIn.TryGetValue(name, out var builtIn)) { s.Declare(builtIn.properties); s.m_RenderQueue = builtIn.queue; }
            return s_Shaders[name] = s;
        }

        internal void Declare(IDictionary<string, object> properties)
        {
            if (properties == null) return;
            foreach (var p in properties)
                m_Properties[p.Key] = p.Value switch
                {
                    Color c => (Vector4)c,
                    Vector4 v => v,
                    int i => (float)i,
                    double d => (float)d,
                    float f => f,
                    Texture t => t,
                    _ => null,
                };
        }

        static readonly Dictionary<string, (Dictionary<string, object> properties, int queue)> s_BuiltIn = new Dictionary<string, (Dictionary<string, object>, int)>
        {
            ["Standard"] = (new Dictionary<string, object> { ["_Color"] = Color.white, ["_MainTex"] = null, ["_Cutoff"] = 0.5f, ["_Glossiness"] = 0.5f, ["_Metallic"] = 0f, ["_BumpScale"] = 1f, ["_BumpMap"] = null, ["_EmissionColor"] = Color.black, ["_EmissionMap"] = null }, 2000),
            ["Sprites/Default"] = (new Dictionary<string, object> { ["_MainTex"] = null, ["_Color"] = Color.white, ["PixelSnap"] = 0f }, 3000),
            ["UI/Default"] = (new Dictionary<string, object> { ["_MainTex"] = null, ["_Color"] = Color.white, ["_StencilComp"] = 8f, ["_Stencil"] = 0f, ["_StencilOp"] = 0f, ["_StencilWriteMask"] = 255f, ["_StencilReadMask"] = 255f, ["_ColorMask"] = 15f }, 3000),
            ["Unlit/Texture"] = (new Dictionary<string, object> { ["_MainTex"] = null }, 2000),
            ["Unlit/Color"] = (new Dictionary<string, object> { ["_Color"] = Color.white }, 2000),
            ["Unlit/Transparent"] = (new Dictionary<string, object> { ["_MainTex"] = null }, 3000),
        };

        internal static void Reset() => s_Shaders.Clear();
    }

    public static partial class Host
    {
        /// <summary>
        /// Declares a shader's properties with their defaults (float, Color, Vector4, or null for a texture) and its render
        /// queue; Shader.Find returns it, and materials made with it report these properties in HasProperty.
        /// </summary>
        public static Shader RegisterShader(string name, IDictionary<string, object> properties, int renderQueue = 2000)
        {
            var s = Shader.Find(name);
            s.Declare(properties);
            s.m_RenderQueue = renderQueue;
            return s;
        }
    }
}
