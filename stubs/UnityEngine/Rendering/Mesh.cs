// Stand-in for UnityEngine (plain stand-in of the engine): Mesh, MeshFilter.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Geometry kept as data. As in Unity, the array getters return copies and the setters store
    /// copies; triangles are split in sub-meshes.
    /// </summary>
    public class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector3[] m_Normals = new Vector3[0];
        private Vector4[] m_Tangents = new Vector4[0];
        private Color[] m_Colors = new Color[0];
        private Vector2[] m_Uv = new Vector2[0];
        private List<int[]> m_SubMeshes = new List<int[]> { new int[0] };

        public Vector3[] vertices { get { return Copy(m_Vertices); } set { m_Vertices = Copy(value); } }
        public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }
        public Vector4[] tangents { get { return Copy(m_Tangents); } set { m_Tangents = Copy(value); } }
        public Color[] colors { get { return Copy(m_Colors); } set { m_Colors = Copy(value); } }
        public Vector2[] uv { get { return Copy(m_Uv); } set { m_Uv = Copy(value); } }
        public int vertexCount { get { return m_Vertices.Length; } }

        /// <summary>All sub-meshes' triangles in order; setting makes one sub-mesh.</summary>
        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                foreach (int[] t in m_SubMeshes)
                {
                    all.AddRange(t);
                }
                return all.ToArray();
            }
            set { m_SubMeshes = new List<int[]> { Copy(value) }; }
        }

        public int subMeshCount
        {
            get { return m_SubMeshes.Count; }
            set
            {
                List<int[]> list = new List<int[]>(m_SubMeshes);
                while (list.Count < value) list.Add(new int[0]);
                if (value >= 0 && list.Count > value) list.RemoveRange(value, list.Count - value);
                m_SubMeshes = list;
            }
        }

        public int[] GetTriangles(int submesh) { return Copy(m_SubMeshes[submesh]); }

        public void SetTriangles(int[] triangles, int submesh)
        {
            List<int[]> list = new List<int[]>(m_SubMeshes);
            list[submesh] = Copy(triangles);
            m_SubMeshes = list;
        }

        /// <summary>Only channel 0 (uv) is kept.</summary>
        public void SetUVs(int channel, List<Vector2> uvs)
        {
            if (channel == 0)
            {
                m_Uv = uvs.ToArray();
            }
        }

        /// <summary>Box around the vertices.</summary>
        public Bounds bounds
        {
            get
            {
                if (m_Vertices.Length == 0)
                {
                    return new Bounds();
                }
                Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
                foreach (Vector3 v in m_Vertices)
                {
                    b.Encapsulate(v);
                }
                return b;
            }
        }

        private static T[] Copy<T>(T[] source)
        {
            return source == null ? new T[0] : (T[])source.Clone();
        }
    }

    /// <summary>Holds the mesh drawn by the object's MeshRenderer; mesh and sharedMesh are the same slot here.</summary>
    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }
}
