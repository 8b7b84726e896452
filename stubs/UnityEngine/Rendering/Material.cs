// Stand-in for Unity's UnityEngine.Material: a shader with its named properties, keywords, override tags and render queue, held as state.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        [SerializeField] private Shader m_Shader;
        [SerializeField] private int m_CustomRenderQueue = 2000;
        private Dictionary<int, object> properties = new Dictionary<int, object>();
        private HashSet<string> keywords = new HashSet<string>();
        private Dictionary<string, string> tags = new Dictionary<string, string>();

        private Material() { }

        public Material(Shader shader) { m_Shader = shader; name = ""; }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }

        /// <summary>Geometry (2000) unless set.</summary>
        public int renderQueue { get { return m_CustomRenderQueue; } set { m_CustomRenderQueue = value; } }

        public Texture mainTexture { get { return Get<Texture>("_MainTex"); } set { SetTexture("_MainTex", value); } }

        /// <summary>Whether the property has been given a value (the shaders' own lists are not known).</summary>
        public bool HasProperty(string name) { return properties.ContainsKey(Shader.PropertyToID(name)); }

        private T Get<T>(string name)
        {
            object value;
            return properties.TryGetValue(Shader.PropertyToID(name), out value) && value is T ? (T)value : default(T);
        }

        public float GetFloat(string name) { return Get<float>(name); }
        public Color GetColor(string name) { return Get<Vector4>(name); }

        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { properties[nameID] = value; }
        public void SetInt(string name, int value) { SetFloat(name, value); }
        public void SetColor(string name, Color value) { SetVector(name, value); }
        public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }
        public void SetVector(int nameID, Vector4 value) { properties[nameID] = value; }
        public void SetTexture(string name, Texture value) { properties[Shader.PropertyToID(name)] = value; }

        public void EnableKeyword(string keyword) { keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { keywords.Remove(keyword); }

        /// <summary>An empty value drops the override.</summary>
        public void SetOverrideTag(string tag, string val)
        {
            if (string.IsNullOrEmpty(val)) tags.Remove(tag); else tags[tag] = val;
        }

        /// <summary>The override set for the tag, else defaultValue (the shaders' own tags are not known).</summary>
        public string GetTag(string tag, bool searchFallbacks, string defaultValue)
        {
            string value;
            return tags.TryGetValue(tag, out value) ? value : defaultValue;
        }

        /// <summary>Nothing is drawn; whether there is a shader to draw with.</summary>
        public bool SetPass(int pass) { return m_Shader != null; }

        internal override Object Clone()
        {
            var copy = (Material)base.Clone();
            copy.properties = new Dictionary<int, object>(properties);
            copy.keywords = new HashSet<string>(keywords);
            copy.tags = new Dictionary<string, string>(tags);
            return copy;
        }
    }
}
