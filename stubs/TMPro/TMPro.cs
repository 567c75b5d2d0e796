// Stand-in for TextMesh Pro (the TMPro namespace): three game files import it and use none of its types.
namespace TMPro
{
    /// <summary>
    /// A namespace is only seen from another assembly through a type in it, so this empty internal
    /// class makes `using TMPro;` resolve.
    /// </summary>
    internal static class NamespaceAnchor
    {
    }
}
