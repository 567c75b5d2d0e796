// Stand-in for UnityEngine (plain stand-in of the engine): Renderer, MeshRenderer, SpriteRenderer, ParticleSystemRenderer, LineRenderer.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Draws its object with a list of materials. As in Unity, reading material/materials gives the
    /// renderer its own copies of the assigned materials (made once, named "... (Instance)");
    /// sharedMaterial(s) read and write the assigned ones as they are.
    /// </summary>
    public class Renderer : Component
    {
        private bool m_Enabled = true;
        private Material[] m_Materials = new Material[0];
        private List<Material> m_Instances = new List<Material>();

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public int sortingOrder { get; set; }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { SetFirst(value); }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++)
                {
                    Instantiated(i);
                }
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; }
        }

        public Material material
        {
            get { return m_Materials.Length > 0 ? Instantiated(0) : null; }
            set { SetFirst(value); }
        }

        private Material Instantiated(int index)
        {
            Material m = m_Materials[index];
            if (m != null && !m_Instances.Contains(m))
            {
                Material copy = new Material(m);
                copy.name = m.name + " (Instance)";
                // A new array, so a copy of this renderer keeps its own list.
                Material[] list = (Material[])m_Materials.Clone();
                list[index] = copy;
                m_Materials = list;
                m_Instances = new List<Material>(m_Instances) { copy };
                return copy;
            }
            return m;
        }

        private void SetFirst(Material value)
        {
            Material[] list = m_Materials.Length > 0 ? (Material[])m_Materials.Clone() : new Material[1];
            list[0] = value;
            m_Materials = list;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class ParticleSystemRenderer : Renderer
    {
        public float lengthScale { get; set; } = 2f;
    }

    /// <summary>A polyline kept as data: its points and colours.</summary>
    public class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = new Vector3[0];

        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;

        public int positionCount
        {
            get { return m_Positions.Length; }
            set
            {
                Vector3[] list = new Vector3[Math.Max(0, value)];
                Array.Copy(m_Positions, list, Math.Min(list.Length, m_Positions.Length));
                m_Positions = list;
            }
        }

        public void SetVertexCount(int count) { positionCount = count; }

        public void SetColors(Color start, Color end)
        {
            startColor = start;
            endColor = end;
        }

        /// <summary>An index outside positionCount is logged and ignored.</summary>
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds: " + index);
                return;
            }
            Vector3[] list = (Vector3[])m_Positions.Clone();
            list[index] = position;
            m_Positions = list;
        }

        public Vector3 GetPosition(int index) { return m_Positions[index]; }
    }
}
