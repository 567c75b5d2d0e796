// Stand-in for UnityEngine (plain stand-in of the engine): Vector4.
namespace UnityEngine
{
    /// <summary>Four floats (mesh tangents).</summary>
    public struct Vector4
    {
        public float x, y, z, w;

        public Vector4(float x, float y, float z, float w)
        {
            this.x = x; this.y = y; this.z = z; this.w = w;
        }
    }
}
