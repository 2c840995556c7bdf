/*
 * Implements one row of a drop-down's scrollable list. Value takes a DropDownItemContainer and
 * ListItemActionContainer takes a DropDownActions. UpdateItem fills in text and icon, ShowItem
 * toggles the visible parts, and RefreshScale lays out the background, press collider, icon and
 * text from the row's RectTransform size. Picking the row sends its item through the action's
 * DropDownElementSelected. Awake makes a per-row icon material, so each row can show its own
 * texture.
 */
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit.Input;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;

namespace CalriNia.ARES.GlobalGUI.DropDowns
{
    [RequireComponent(typeof(RectTransform))]
    public class DropDownListItem : CalriNiaGUIElement, IListItem
    {
        private DropDownItemContainer _value;

        private DropDownActions _actions;
        /// <summary>
        /// The share of the row height that the background covers; the icon is a square as tall as
        /// the background.
        /// </summary>
        [SerializeField] private float _relativeBackgroundHeight = 0.9f;

        [SerializeField] private Transform _background;
        [SerializeField] private Transform _buttonVisuals;
        [SerializeField] protected Transform _iconObject;
        [SerializeField] private MeshRenderer _iconRenderer;
        [SerializeField] private RectTransform _textObject;
        [SerializeField] private TextMeshPro _textMesh;
        [SerializeField] private TextMeshPro _textMeshNoLoca;
        [SerializeField] private BoxCollider _pressableButtonHoloLens;
        /// <summary>
        /// The shader property that receives the item's Icon texture.
        /// </summary>
        [SerializeField] private string MainTextureName = "_MainTex";
        private Material _iconMat;

        public object Value
        {
            get => _value;
            // The cast throws for any object other than a DropDownItemContainer or null.
            set => _value = (DropDownItemContainer)value;
        }

        GameObject IListItem.gameObject => base.gameObject;

        public CalriNiaScrollableListActionsContainer ListItemActionContainer
        {
            get => _actions;
            // Only DropDownActions or null are accepted; any other container throws on the cast.
            set => _actions = (DropDownActions)value;
        }

        public bool IsEnabled
        {
            // Row enablement is the enabled flag of the HoloLens press collider.
            get => _pressableButtonHoloLens.enabled;
            set => _pressableButtonHoloLens.enabled = value;
        }

        public Vector2 Scale => (transform as RectTransform).sizeDelta;

        public bool IsMergeButtonActive { get; set; }

        public bool IsDestroyed { get; private set; }

        public bool IsEmpty { get; set; }

        public void Destroy()
        {
            // The flag is set first because Unity destroys the object only at the end of the
            // frame, so code running in the meantime can check IsDestroyed.
            IsDestroyed = true;
            Destroy(gameObject);
        }

        public virtual void RefreshScale()
        {
            // Example: a 200 by 40 row gives a 200 by 36 background, a 36 by 36 icon at x = -82
            // flush left, and a text area 164 wide anchored 18 to the right. Without an icon, the
            // icon scale is zero and the text takes the full 200.
            var scale = _background.localScale;
            scale.x = Scale.x;
            scale.y = Scale.y * _relativeBackgroundHeight;
            _background.localScale = scale;

            var buttonScale = scale;
            // The collider keeps its own depth; only width and height follow the background.
            buttonScale.z = _pressableButtonHoloLens.size.z;

            _pressableButtonHoloLens.size = buttonScale;
            _buttonVisuals.localScale = buttonScale;

            Vector3 iconScale = (_value.UseIcon ? new Vector3(scale.y, scale.y, _iconObject.localScale.z) : Vector3.zero);
            _iconObject.localScale = iconScale;
            _iconObject.localPosition = Vector3.left * (scale.x / 2 - iconScale.x / 2);

            var textScale = new Vector2(scale.x - iconScale.x, scale.y);
            _textObject.sizeDelta = textScale;
            _textObject.anchoredPosition = Vector2.right * iconScale.x / 2;

            // The touchable is pointed at the resized collider again so near touches use the new
            // bounds.
            _pressableButtonHoloLens.GetComponent<NearInteractionTouchable>()
                .SetTouchableCollider(_pressableButtonHoloLens);			
        }
        
        public void ShowItem(bool value)
        {
            _pressableButtonHoloLens.gameObject.SetActive(value);
            _background.gameObject.SetActive(value);
            // Icon and text show only when the row is shown and the item uses them. The localized
            // and plain text meshes are exclusive, chosen by UseLocaID.
            _iconRenderer.enabled = value && _value.UseIcon;
            _textObject.gameObject.SetActive(value && (_value.UseText || _value.UseLocaID));
            if (_textMesh != null)
            {
                _textMesh.gameObject.SetActive(value && _value.UseLocaID);
            }
            else
            {
                Debug.LogError("_textMesh is null");
            }
            if (_textMeshNoLoca != null)
            {
                _textMeshNoLoca.gameObject.SetActive(value && _value.UseLocaID == false);
            }
            else
            {
                Debug.LogError("_textMesh is null");
            }
        }
        
    
        private void Awake() {
            // Copying the material gives this row its own instance, so setting the icon texture
            // changes no other row.
            _iconMat = new Material(_iconRenderer.material) {name = "Icon"};
        }

        public void UpdateItem() {
            // A localized string takes priority over plain text; with neither flag set, the text
            // meshes keep whatever they held.
            if (_value.UseLocaID == true)
            {
                AddLocaIDToLocalizedContent(_textMesh.gameObject, _value.LocalizedString);
            }
            else if (_value.UseText == true)
            {
                _textMeshNoLoca.text = _value.Text;
            }
            if (_value.UseIcon == true)
            {
                _iconMat.SetTexture(MainTextureName, _value.Icon);
                _iconRenderer.material = _iconMat;
            }
           
        }

        /// <summary>
        /// Both null checks log and return, so a row without actions or a handler does nothing when
        /// picked.
        /// </summary>
        public void SelectDropDownListItem()
        {
              if (_actions == null) {
            Debug.LogError("_actions is null.");
            return;
              }
              if (_actions.DropDownElementSelected == null) {
               Debug.LogError("DropDownElementSelected is null.");
               return;
              }
           
            _actions.DropDownElementSelected?.Invoke(_value);
        }
    }
}
