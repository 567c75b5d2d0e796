// Stand-in for UnityEngine.UI (plain stand-in of the engine's UI): Graphic, MaskableGraphic, Text, Image.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Something the canvas draws: a colour and an optional material (no default material here).</summary>
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public virtual Material material { get; set; }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public bool supportRichText { get; set; } = true;
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }
}
