// Stand-in for UnityEngine (plain stand-in of the engine): Canvas.
namespace UnityEngine
{
    /// <summary>Root of a UI tree. Layout is not computed here, so a forced update changes nothing.</summary>
    public class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases()
        {
        }
    }
}
