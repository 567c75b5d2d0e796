// Stand-in for UnityEngine (plain stand-in of the engine): Physics.Raycast and RaycastHit.
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        /// <summary>
        /// Nearest hit, within maxDistance, of the ray with the bounds of the enabled colliders on
        /// active objects.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            float best = maxDistance;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                float d;
                if (c == null || !c.enabled || !c.gameObject.activeInHierarchy || !c.Hit(ray, out d) || d > best)
                {
                    continue;
                }
                best = d;
                found = true;
                hitInfo = new RaycastHit { collider = c, point = ray.GetPoint(d), distance = d };
            }
            return found;
        }
    }
}
