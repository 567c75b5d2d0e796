// Stand-in for UnityEngine (plain stand-in of the engine): Material, Shader, Texture, Texture2D, Sprite.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>A placeholder shader carrying the name (shaders are engine assets).</summary>
        public static Shader Find(string name)
        {
            // Always returns a new Shader carrying the name. Unity's Shader.Find returns null when
            // no shader of that name is available.
            return new Shader { name = name };
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Only records the size. Unity's constructor also creates an empty RGBA32 texture with
        /// mipmaps.
        /// </summary>
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
    }

    /// <summary>
    /// A shader plus its named properties, kept in dictionaries. A property never set reads as
    /// the type's default (texture scale (1,1)). color is "_Color", mainTexture "_MainTex".
    /// </summary>
    public class Material : Object
    {
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
        private readonly Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();

        public Shader shader { get; set; }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader == null ? "" : shader.name;
        }

        /// <summary>A copy of source with its shader, name and property values.</summary>
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
            m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
            m_Scales = new Dictionary<string, Vector2>(source.m_Scales);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) { return Get(m_Floats, name, 0f); }
        public void SetColor(string name, Color value) { m_Colors[name] = value; }
        public Color GetColor(string name) { return Get(m_Colors, name, new Color(0f, 0f, 0f, 0f)); }
        public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
        public Texture GetTexture(string name) { return Get(m_Textures, name, null); }
        public void SetTextureOffset(string name, Vector2 value) { m_Offsets[name] = value; }
        public Vector2 GetTextureOffset(string name) { return Get(m_Offsets, name, Vector2.zero); }
        public void SetTextureScale(string name, Vector2 value) { m_Scales[name] = value; }
        public Vector2 GetTextureScale(string name) { return Get(m_Scales, name, Vector2.one); }

        private static T Get<T>(Dictionary<string, T> values, string name, T fallback)
        {
            T value;
            return values.TryGetValue(name, out value) ? value : fallback;
        }
    }
}
