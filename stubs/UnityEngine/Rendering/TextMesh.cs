// Stand-in for UnityEngine (plain stand-in of the engine): TextMesh.
namespace UnityEngine
{
    /// <summary>3D text: the string its MeshRenderer shows.</summary>
    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }
}
