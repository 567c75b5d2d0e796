// Stand-in for UnityEngine (plain stand-in of the engine): Vector4.
namespace UnityEngine
{
    /// <summary>Four floats (mesh tangents).</summary>
    public struct Vector4
    {
        public float x, y, z, w;
    }
}
