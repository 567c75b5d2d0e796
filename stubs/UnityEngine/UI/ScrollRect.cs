// Stand-in for UnityEngine.UI (plain stand-in of the engine's UI): ScrollRect.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
    }
}
