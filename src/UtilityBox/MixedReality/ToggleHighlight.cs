/*
 * Reflects an Interactable's toggle state on a UI Image in one of two modes. SingleIcon shows the
 * image while toggled and hides it otherwise. DoubleIcon swaps between an on sprite and an off
 * sprite. The image is updated in Start and after every click. Reset and OnValidate fill the image
 * and on sprite in the editor when they are empty.
 */
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UtilityBox.MixedReality
{
    public class ToggleHighlight : MonoBehaviour
    {
        enum HighlightType
        {
            SingleIcon,
            DoubleIcon
        }
        
        [SerializeField] Image _toggleImage;
        [SerializeField] Sprite _toggleOnSprite;
        
        [Tooltip("Only required when [HighlightType] set to [DoubleIcon]")]
        [SerializeField] Sprite _toggleOffSprite;
        /// <summary>
        /// Selects which branch UpdateToggleState takes. SingleIcon never reads either sprite.
        /// </summary>
        [SerializeField] HighlightType _highlightType;

        Interactable _interactable;
        Interactable GetInteractable => _interactable ?? (_interactable = GetComponent<Interactable>());

        void Start()
        {
            GetInteractable.OnClick.AddListener(Interactable_OnButtonClick);
            UpdateToggleState();
        }

        void Interactable_OnButtonClick()
        {
            UpdateToggleState();
        }

        void UpdateToggleState()
        {
            //! WARNING: this need to be execute before [IsToggled] has been changed!
            bool enableHighlight = GetInteractable.IsToggled;

            if (_highlightType == HighlightType.SingleIcon)
            {
                _toggleImage?.gameObject.SetActive(enableHighlight);
                return;
            }

            // In DoubleIcon mode, an unassigned off sprite sets the image's sprite to null when
            // toggled off.
            var targetSprite = enableHighlight ? _toggleOnSprite : _toggleOffSprite;
            
            if (_toggleImage != null)
            {
                _toggleImage.sprite = targetSprite;   
            }
        }

        void Reset()
        {
            // Reset runs in the editor on adding or resetting the component. It only fills an
            // empty image field, from the named child path.
            if (_toggleImage == null)
            {
                var childToggle = transform.Find("Background/InnerBackground"); //this only applies with our current background-picker prefab

                if (childToggle != null)
                {
                    var img = childToggle.GetComponent<Image>();

                    if (img != null)
                    {
                        _toggleImage = img;
                    }
                }
            }
        }

        void OnValidate()
        {
            // OnValidate runs on inspector edits. It adopts the image's current sprite as the on
            // sprite when none is set, so the authored sprite is shown while toggled on.
            if (_toggleImage != null && _toggleOnSprite == null)
            {
                _toggleOnSprite = _toggleImage.sprite;
            }
        }
    }
}
