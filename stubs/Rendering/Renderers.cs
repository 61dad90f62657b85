// Stand-in for the engine's renderers and materials.
using System;

namespace UnityEngine
{
    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Color color = Color.white;

        public Material(Shader shader)
        {
        }

        public Material(Material source)
        {
            color = source.color;
        }
    }

    public class MaterialPropertyBlock
    {
    }

    public class Renderer : Component
    {
        // Copies of the object share it (the shared material).
        Material m_Material;
        [NonSerialized] bool m_Instanced;

        protected Renderer(Material material = null)
        {
            m_Material = material;
        }

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        // The first read makes this renderer's own copy, as the engine does.
        public Material material
        {
            get
            {
                if (!m_Instanced && m_Material != null)
                {
                    m_Material = new Material(m_Material);
                    m_Instanced = true;
                }
                return m_Material;
            }
            set
            {
                m_Material = value;
                m_Instanced = true;
            }
        }
    }

    // A unit cube: bounds from the object's position, rotation and scale.
    public class MeshRenderer : Renderer
    {
        public MeshRenderer() : base(new Material(Shader.Find("Standard")))
        {
        }

        public override Bounds bounds => Bounds.Enclosing(transform, Vector3.zero, Vector3.one);
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];

        // Resizing keeps the points already set.
        public int positionCount
        {
            get => m_Positions.Length;
            set => Array.Resize(ref m_Positions, value);
        }

        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;

        public Vector3 GetPosition(int index) => m_Positions[index];
    }
}
