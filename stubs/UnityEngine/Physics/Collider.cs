// Stand-in for UnityEngine (plain stand-in of the engine): Collider, BoxCollider, MeshCollider.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A collider is its world-space bounding box: Physics.Raycast tests rays against it. There is no
    /// simulation; trigger and collision messages are sent by the host.
    /// </summary>
    public abstract class Collider : Component
    {
        private bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        /// <summary>World-space box around the collider's local box.</summary>
        public Bounds bounds { get { return ToWorld(LocalBounds()); } }

        protected abstract Bounds LocalBounds();

        /// <summary>Whether a ray starting inside is hit where it leaves (an inside-out mesh such as a surrounding sphere).</summary>
        protected virtual bool HitFromInside { get { return false; } }

        private Bounds ToWorld(Bounds local)
        {
            Matrix4x4 m = transform.localToWorldMatrix;
            Vector3 min = local.min, max = local.max;
            Bounds world = new Bounds(m.MultiplyPoint3x4(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
                world.Encapsulate(m.MultiplyPoint3x4(corner));
            }
            return world;
        }

        /// <summary>Distance along the ray (direction normalised) to where it enters the bounds; false if it misses.</summary>
        internal bool Hit(Ray ray, out float distance)
        {
            Bounds b = bounds;
            Vector3 o = ray.origin, d = ray.direction, lo = b.min, hi = b.max;
            double tNear = double.NegativeInfinity, tFar = double.PositiveInfinity;
            distance = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                    {
                        return false;
                    }
                    continue;
                }
                double t1 = (lo[i] - o[i]) / (double)d[i];
                double t2 = (hi[i] - o[i]) / (double)d[i];
                tNear = Math.Max(tNear, Math.Min(t1, t2));
                tFar = Math.Min(tFar, Math.Max(t1, t2));
            }
            if (tNear > tFar || tFar < 0)
            {
                return false;
            }
            if (tNear >= 0)
            {
                distance = (float)tNear;
                return true;
            }
            distance = (float)tFar;
            return HitFromInside;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        protected override Bounds LocalBounds() { return new Bounds(center, size); }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        /// <summary>The mesh's bounds, or a unit cube without a mesh.</summary>
        protected override Bounds LocalBounds()
        {
            return sharedMesh != null && sharedMesh.vertexCount > 0 ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
        }

        protected override bool HitFromInside { get { return true; } }
    }
}
