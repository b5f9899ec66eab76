// Stand-in for UnityEngine renderers, Material, Shader, Texture and Sprite (UnityEngine.CoreModule): plain data holders.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material m_Material;
        [SerializeField] private ShadowCastingMode m_ShadowCastingMode = ShadowCastingMode.On;
        // Whether m_Material is this renderer's own instance (never copied by Instantiate).
        [NonSerialized] private bool m_OwnsMaterial;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        // The first read gives the renderer its own copy of the shared material; later reads return that copy.
        public Material material
        {
            get
            {
                if (!m_OwnsMaterial || m_Material == null)
                {
                    m_Material = m_Material != null
                        ? new Material(m_Material) { name = m_Material.name + " (Instance)" }
                        : new Material("Default-Material");
                    m_OwnsMaterial = true;
                }
                return m_Material;
            }
            set
            {
                m_Material = value;
                m_OwnsMaterial = true;
            }
        }

        // For the host: assign a shared material (asset) without making it this renderer's own.
        internal Material sharedMaterial
        {
            get { return m_Material; }
            set
            {
                m_Material = value;
                m_OwnsMaterial = false;
            }
        }

        public ShadowCastingMode shadowCastingMode
        {
            get { return m_ShadowCastingMode; }
            set { m_ShadowCastingMode = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Color m_Color = Color.white;

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    public class LineRenderer : Renderer
    {
        /// <summary>
        /// Always two points: this stub has no positionCount, unlike Unity's LineRenderer, whose
        /// point count can change.
        /// </summary>
        [SerializeField] private Vector3[] m_Positions = new Vector3[2];
        [SerializeField] private Gradient m_Gradient = new Gradient();

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            m_Positions[index] = position;
        }

        // Start and end colours are the two ends of the colour gradient.
        public Color startColor
        {
            get { return m_Gradient.Evaluate(0f); }
            set { m_Gradient = TwoKeys(value, endColor); }
        }

        public Color endColor
        {
            get { return m_Gradient.Evaluate(1f); }
            set { m_Gradient = TwoKeys(startColor, value); }
        }

        public Gradient colorGradient
        {
            get { return m_Gradient; }
            set { m_Gradient = value ?? new Gradient(); }
        }

        private static Gradient TwoKeys(Color start, Color end)
        {
            Gradient g = new Gradient();
            g.SetKeys(
                new[] { new GradientColorKey(start, 0f), new GradientColorKey(end, 1f) },
                new[] { new GradientAlphaKey(start.a, 0f), new GradientAlphaKey(end.a, 1f) });
            return g;
        }
    }

    public class TrailRenderer : Renderer
    {
        [SerializeField] private float m_Time = 5f;

        public float time
        {
            get { return m_Time; }
            set { m_Time = value; }
        }
    }

    // Shader properties by name; colours and vectors share one table, as in Unity.
    public class Material : Object
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

        internal Material(string name)
        {
            this.name = name;
        }

        public Material(Material source)
        {
            name = source.name;
            floats = new Dictionary<string, float>(source.floats);
            vectors = new Dictionary<string, Vector4>(source.vectors);
        }

        // For the host: declare a property the shader has, with its default value.
        internal Material Declare(string property, float value)
        {
            floats[property] = value;
            return this;
        }

        internal Material Declare(string property, Vector4 value)
        {
            vectors[property] = value;
            return this;
        }

        public Color color
        {
            get { return GetVector("_Color"); }
            set { SetColor("_Color", value); }
        }

        public void SetColor(string name, Color value)
        {
            vectors[name] = value;
        }

        public void SetVector(string name, Vector4 value)
        {
            vectors[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public void SetInt(string name, int value)
        {
            floats[name] = value;
        }

        public Vector4 GetVector(string name)
        {
            return vectors.TryGetValue(name, out Vector4 v) ? v : Vector4.zero;
        }

        public float GetFloat(string name)
        {
            return floats.TryGetValue(name, out float f) ? f : 0f;
        }

        public bool HasFloat(string name)
        {
            return floats.ContainsKey(name);
        }

        public bool HasVector(string name)
        {
            return vectors.ContainsKey(name);
        }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        private Shader()
        {
        }

        // One stable id per property name.
        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name, out int id))
                {
                    // Ids count up from 1 in the order names are first asked for; Unity's ids are
                    // other numbers and hold only within one session.
                    id = ids.Count + 1;
                    ids[name] = id;
                }
                return id;
            }
        }
    }

    public class Texture : Object
    {
        internal Texture(string name)
        {
            this.name = name;
        }
    }

    public class Sprite : Object
    {
        internal Sprite(string name)
        {
            this.name = name;
        }
    }
}
