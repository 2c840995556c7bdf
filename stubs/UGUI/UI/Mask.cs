// Stand-in for Unity's UnityEngine.UI.Mask (uGUI): clips its children to its graphic (no drawing).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [DisallowMultipleComponent]
    public class Mask : UIBehaviour
    {
        public RectTransform rectTransform => transform as RectTransform;

        public bool showMaskGraphic { get; set; } = true;

        public Graphic graphic => GetComponent<Graphic>();

        public virtual bool MaskEnabled() => IsActive() && graphic != null;
    }
}
