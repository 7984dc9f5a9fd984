// Part of the engine stand-in: Material, MaterialPropertyBlock and Shader; property values are kept by name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        public Shader()
        {
        }

        // Any name gives a blank shader with that name, the same one each time.
        public static Shader Find(string name)
        {
            // Unity's Shader.Find returns null for a name it cannot find, but this stub never
            // returns null, and a null name is filed under the empty name.
            string key = name ?? "";
            Shader shader;
            if (!found.TryGetValue(key, out shader) || shader == null)
            {
                shader = new Shader { name = key };
                found[key] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        private readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

        // A blank material (placeholder content) has a blank shader and a white main colour.
        public Material()
            : this(Shader.Find(""))
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
            colors["_Color"] = Color.white;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var pair in source.colors) colors[pair.Key] = pair.Value;
            foreach (var pair in source.floats) floats[pair.Key] = pair.Value;
            foreach (var pair in source.textures) textures[pair.Key] = pair.Value;
            foreach (var pair in source.offsets) offsets[pair.Key] = pair.Value;
            foreach (var pair in source.scales) scales[pair.Key] = pair.Value;
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { Texture t; textures.TryGetValue("_MainTex", out t); return t; }
            set { SetTexture("_MainTex", value); }
        }

        public void SetColor(string name, Color value) { colors[name] = value; }

        public Color GetColor(string name) { Color c; colors.TryGetValue(name, out c); return c; }

        public void SetFloat(string name, float value) { floats[name] = value; }

        public void SetTexture(string name, Texture value) { textures[name] = value; }

        public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }

        public void SetTextureScale(string name, Vector2 value) { scales[name] = value; }
    }

    public class MaterialPropertyBlock
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public MaterialPropertyBlock()
        {
        }

        public void Clear()
        {
            colors.Clear();
            floats.Clear();
            textures.Clear();
        }

        public void SetColor(string name, Color value) { colors[name] = value; }

        public void AddColor(string name, Color value) { colors[name] = value; }

        public void SetFloat(string name, float value) { floats[name] = value; }

        public float GetFloat(string name) { float v; floats.TryGetValue(name, out v); return v; }

        public void SetTexture(string name, Texture value) { textures[name] = value; }

        public void AddTexture(string name, Texture value) { textures[name] = value; }

        internal void CopyFrom(MaterialPropertyBlock source)
        {
            foreach (var pair in source.colors) colors[pair.Key] = pair.Value;
            foreach (var pair in source.floats) floats[pair.Key] = pair.Value;
            foreach (var pair in source.textures) textures[pair.Key] = pair.Value;
        }
    }
}
