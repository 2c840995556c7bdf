/*
 * Builds an absolutely positioned popup that holds one list view with fixed 20-pixel rows, styled
 * as both a context-menu root and an item list; the nested serialized-data class lets UXML create
 * it through the parameterless constructor.
 */
using System;
using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.Popup
{
    [UxmlElement, Obsolete]
    public class ContextOptionsPopupElement : VisualElement
    {
        private const float ItemSize = 20f;

        public readonly ListView View;
        public ContextOptionsPopupElement()
        {
            // The list view is not focusable, so key focus stays with whatever element opened the
            // popup.
            View = new ListView()
            {
                fixedItemHeight = ItemSize,
                focusable = false
            };
            this.AbsolutePosition()
                .AddClass(Style_ContextMenu.ContextMenuRoot, Style_ItemList.ItemListRoot)
                .AddChild(View);
        }

        [Serializable]
        [Obsolete]
        // ReSharper disable once ClassNeverInstantiated.Global
        public new class UxmlSerializedData : VisualElement.UxmlSerializedData
        {
            public override object CreateInstance() => new ContextOptionsPopupElement();
        }
    } 
}
