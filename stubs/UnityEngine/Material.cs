// Stand-in for UnityEngine's Material, MaterialPropertyBlock and Shader: properties round-trip by name and by id; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    // Values by Shader.PropertyToID, so a name and its id reach the same value.
    internal sealed class PropertyStore
    {
        internal Dictionary<int, object> m_Values = new Dictionary<int, object>();

        internal PropertyStore Copy()
        {
            PropertyStore copy = new PropertyStore();
            copy.m_Values = new Dictionary<int, object>(m_Values);
            return copy;
        }

        internal void Set(int id, object value)
        {
            m_Values[id] = value;
        }

        internal float GetFloat(int id)
        {
            object value;
            if (m_Values.TryGetValue(id, out value))
            {
                if (value is float)
                {
                    return (float)value;
                }
                if (value is int)
                {
                    return (int)value;
                }
            }
            return 0f;
        }

        internal Color GetColor(int id)
        {
            object value;
            if (m_Values.TryGetValue(id, out value))
            {
                if (value is Color)
                {
                    return (Color)value;
                }
                if (value is Vector4)
                {
                    Vector4 v = (Vector4)value;
                    return new Color(v.x, v.y, v.z, v.w);
                }
            }
            return Color.white;
        }

        internal Vector4 GetVector(int id)
        {
            object value;
            if (m_Values.TryGetValue(id, out value))
            {
                if (value is Vector4)
                {
                    return (Vector4)value;
                }
                if (value is Color)
                {
                    Color c = (Color)value;
                    return new Vector4(c.r, c.g, c.b, c.a);
                }
            }
            return new Vector4(0f, 0f, 0f, 0f);
        }

        internal Texture GetTexture(int id)
        {
            object value;
            m_Values.TryGetValue(id, out value);
            return value as Texture;
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        public Shader()
        {
        }

        // The same shader object for the same name.
        public static Shader Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            Shader shader;
            // Any name other than null gets a shader here. The shader is made on first request and
            // made again after the old one is destroyed. Unity's Shader.Find gives null for a
            // shader it cannot find.
            if (!s_Shaders.TryGetValue(name, out shader) || !IsAlive(shader))
            {
                shader = new Shader();
                shader.name = name;
                s_Shaders[name] = shader;
            }
            return shader;
        }

        public static int PropertyToID(string name)
        {
            // The id is the same hash that Animator.StringToHash gives for the name. Unity hands
            // out its own property ids for each session, and those need not equal this hash.
            return Animator.StringToHash(name);
        }

        /// <summary>
        /// Does nothing here, while Unity's call makes the shaders ready for drawing.
        /// </summary>
        public static void WarmupAllShaders()
        {
        }
    }

    public class Material : Object
    {
        internal PropertyStore m_Properties = new PropertyStore();
        internal Dictionary<int, Vector2> m_Offsets = new Dictionary<int, Vector2>();
        // The renderer that made this material its own instance (Renderer.material).
        internal Renderer m_InstanceOf;

        public Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            if ((object)source != null)
            {
                shader = source.shader;
                name = source.name;
                m_Properties = source.m_Properties.Copy();
                m_Offsets = new Dictionary<int, Vector2>(source.m_Offsets);
            }
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public bool HasProperty(string propertyName)
        {
            // Every name counts as a property here. Unity answers by whether the material's shader
            // declares that property.
            return true;
        }

        public void SetFloat(string name, float value)
        {
            m_Properties.Set(Shader.PropertyToID(name), value);
        }

        public void SetFloat(int nameID, float value)
        {
            m_Properties.Set(nameID, value);
        }

        public float GetFloat(string name)
        {
            return m_Properties.GetFloat(Shader.PropertyToID(name));
        }

        public float GetFloat(int nameID)
        {
            return m_Properties.GetFloat(nameID);
        }

        public void SetInt(int nameID, int value)
        {
            m_Properties.Set(nameID, value);
        }

        public void SetColor(string name, Color value)
        {
            m_Properties.Set(Shader.PropertyToID(name), value);
        }

        public Color GetColor(string name)
        {
            return m_Properties.GetColor(Shader.PropertyToID(name));
        }

        public void SetVector(string name, Vector4 value)
        {
            m_Properties.Set(Shader.PropertyToID(name), value);
        }

        public Vector4 GetVector(string name)
        {
            return m_Properties.GetVector(Shader.PropertyToID(name));
        }

        public void SetTexture(string name, Texture value)
        {
            m_Properties.Set(Shader.PropertyToID(name), value);
        }

        public void SetTexture(int nameID, Texture value)
        {
            m_Properties.Set(nameID, value);
        }

        public Texture GetTexture(string name)
        {
            return m_Properties.GetTexture(Shader.PropertyToID(name));
        }

        public Texture GetTexture(int nameID)
        {
            return m_Properties.GetTexture(nameID);
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            // Offsets are kept apart from the vector properties here, so GetVector of the
            // texture's "_ST" name does not see them. Unity stores tiling and offset in that
            // vector.
            m_Offsets[Shader.PropertyToID(name)] = value;
        }

        public Vector2 GetTextureOffset(string name)
        {
            Vector2 value;
            m_Offsets.TryGetValue(Shader.PropertyToID(name), out value);
            return value;
        }

        internal override void EngineObjectCloned(Object original)
        {
            Material source = (Material)original;
            m_Properties = source.m_Properties.Copy();
            m_Offsets = new Dictionary<int, Vector2>(source.m_Offsets);
            m_InstanceOf = null;
        }
    }

    public sealed class MaterialPropertyBlock
    {
        internal PropertyStore m_Properties = new PropertyStore();

        public MaterialPropertyBlock()
        {
        }

        public void SetFloat(string name, float value)
        {
            m_Properties.Set(Shader.PropertyToID(name), value);
        }

        public void SetFloat(int nameID, float value)
        {
            m_Properties.Set(nameID, value);
        }

        public void SetTexture(string name, Texture value)
        {
            m_Properties.Set(Shader.PropertyToID(name), value);
        }

        public void SetVector(int nameID, Vector4 value)
        {
            m_Properties.Set(nameID, value);
        }
    }
}
