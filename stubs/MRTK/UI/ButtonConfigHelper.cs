// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.ButtonConfigHelper: sets a button's label, icon and click event.
using UnityEngine;
using UnityEngine.Events;

namespace Microsoft.MixedReality.Toolkit.UI
{
    public class ButtonConfigHelper : MonoBehaviour
    {
        [SerializeField]
        private string mainLabelText = string.Empty;

        [SerializeField]
        private Interactable interactable = null;

        private Texture quadIcon;
        private string spriteIconName;

        /// <summary>
        /// In this stub, setting the label or an icon only stores the value, while MRTK's helper
        /// also updates the button's text and icon renderers.
        /// </summary>
        public string MainLabelText
        {
            get => mainLabelText;
            set => mainLabelText = value;
        }

        public UnityEvent OnClick
        {
            get
            {
                if (interactable == null) interactable = GetComponent<Interactable>();
                return interactable != null ? interactable.OnClick : null;
            }
        }

        public Texture QuadIcon => quadIcon;

        public string SpriteIconName => spriteIconName;

        public void SetQuadIcon(Texture newIcon)
        {
            quadIcon = newIcon;
        }

        public void SetSpriteIconByName(string iconName)
        {
            spriteIconName = iconName;
        }
    }
}
