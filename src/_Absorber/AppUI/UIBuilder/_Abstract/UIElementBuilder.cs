using System;
using System.Collections.Generic;
using System.Linq;
using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Utility.EditorUtilities.SerializeInterface;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UIElements;
using ZLogger;

namespace _Absorber.AppUI.UIBuilder._Abstract
{
    /// <summary>
    /// Base for asset-driven element builders: Build creates the element, names it, adds a tooltip,
    /// applies style, lets subclasses modify it and attach logic, then appends every child
    /// builder's output in list order.
    /// </summary>
    public abstract class UIElementBuilder : SerializedScriptableObject, IUIElementBuilder
    {
        [SerializeField] private string elementName;
        [SerializeField, Tooltip("The base element to build.\nWill override the Options values.")] private VisualTreeAsset baseElement;

        [SerializeField] private LocalizedString tooltipString;

        /// <summary>
        ///     opacity: <see cref="Style.StyleExtensions.Opacity{T}(T, float)" />
        /// </summary>
        [SerializeField, Range(0f, 100f)] private float opacity = 100;

        /// <summary>
        ///     pickingMode: <see cref="VisualElementExtensions.SetPickingMode{T}(T, PickingMode)" />
        /// </summary>
        [SerializeField, Tooltip("Interactable: Position has interaction. Ignore doesn't have interaction")]
        private PickingMode pickingMode;

        /// <summary>
        ///     focusable: <see cref="VisualElementExtensions.IsFocusable{T}(T, bool)" />
        /// </summary>
        [SerializeField] private bool focusable;

        /// <summary>
        ///     display: <see cref="Style.StyleExtensions.Display{T}(T, DisplayStyle)" />
        /// </summary>
        [SerializeField] private DisplayStyle display;

        /// <summary>
        ///     visibility: <see cref="Style.StyleExtensions.SetVisibility{T}(T, Visibility)" />
        /// </summary>
        [SerializeField] private Visibility visibility;

        /// <summary>
        ///     overflow: <see cref="Style.StyleExtensions.SetOverflow{T}(T, Overflow)" />
        /// </summary>
        [SerializeField] private Overflow overflow;

        /// <summary>
        ///     flexShrink: <see cref="Style.StyleExtensions.FlexShrink{T}(T, float)" />
        /// </summary>
        [SerializeField] private float flexShrink = 1.0f;

        /// <summary>
        ///     flexGrow: <see cref="Style.StyleExtensions.FlexGrow{T}(T,float)" />
        /// </summary>
        [SerializeField] private float flexGrow;

        /// <summary>
        ///     direction: <see cref="Style.StyleExtensions.SetFlexDirection{T}(T, FlexDirection)" />
        /// </summary>
        [SerializeField] private FlexDirection direction;

        /// <summary>
        ///     wrap: <see cref="Style.StyleExtensions.SetFlexWrap{T}(T, Wrap)" />
        /// </summary>
        [SerializeField] private Wrap wrap;

        /// <summary>
        ///     alignItems: <see cref="Style.StyleExtensions.AlignItems{T}(T, Align)" />
        /// </summary>
        [SerializeField] private Align alignItems = Align.Stretch;

        /// <summary>
        ///     justifyContent: <see cref="Style.StyleExtensions.JustifyContent{T}(T, Justify)" />
        /// </summary>
        [SerializeField] private Justify justifyContent;

        /// <summary>
        ///     alignSelf: <see cref="Style.StyleExtensions.AlignSelf{T}(T, Align)" />
        /// </summary>
        [SerializeField] private Align alignSelf;

        /// <summary>
        ///     alignContent: <see cref="Style.StyleExtensions.AlignContent{T}(T, Align)" />
        /// </summary>
        [SerializeField] private Align alignContent = Align.FlexStart;

        /// <summary>
        ///     width: <see cref="Style.StyleExtensions.Width{T}(T, Length)" />
        /// </summary>
        [SerializeField] private Length width = Length.Auto();

        /// <summary>
        ///     height: <see cref="Style.StyleExtensions.Height{T}(T, Length)" />
        /// </summary>
        [SerializeField] private Length height = Length.Auto();

        /// <summary>
        ///     minWidth: <see cref="Style.StyleExtensions.MinWidth{T}(T, Length)" />
        /// </summary>
        [SerializeField] private Length minWidth = Length.Auto();

        /// <summary>
        ///     maxWidth: <see cref="Style.StyleExtensions.MaxWidth{T}(T, Length)" />
        /// </summary>
        [SerializeField] private Length maxWidth = Length.Auto();

        /// <summary>
        ///     minHeight: <see cref="Style.StyleExtensions.MinHeight{T}(T, Length)" />
        /// </summary>
        [SerializeField] private Length minHeight = Length.Auto();

        /// <summary>
        ///     maxHeight: <see cref="Style.StyleExtensions.MaxHeight{T}(T, Length)" />
        /// </summary>
        [SerializeField] private Length maxHeight = Length.Auto();

        /// <summary>
        /// Child builders, built and appended in list order after this element's own setup.
        /// </summary>
        [SerializeField] protected List<InterfaceReference<IUIElementBuilder>> Builders;
        protected Lazy<ILogger> Logger = new (ZLog.GetLogger<UIElementBuilder>);

        /// <summary>
        /// The initial giver of an element to apply additional transforms to.<br/>
        /// <remarks>Not to add logic to</remarks>
        /// </summary>
        /// <returns>A visual element</returns>
        protected virtual VisualElement CreateElement() => baseElement is not null ? baseElement.Instantiate() : new VisualElement();

        protected virtual void ModifyElement(VisualElement root) { }
        protected virtual void SetLogic(VisualElement root) { }
        protected virtual void PostBuildLogic(VisualElement root) { }

        /// <summary>
        /// Sets all of styling modifiers for the Visual Element.
        /// <remarks>Not used if <see cref="baseElement"/> is assigned.</remarks>
        /// </summary>
        /// <param name="root">The element to style.</param>
        private void SetStyle(VisualElement root)
        {
            // A template element carries its own styling from the asset, so none of the serialized
            // style fields are applied when baseElement is set.
            if (baseElement is not null) return;

            root.IsFocusable(focusable).SetPickingMode(pickingMode)
                .Display(display).Opacity(opacity).SetVisibility(visibility)
                .SetOverflow(overflow).FlexShrink(flexShrink).FlexGrow(flexGrow)
                .SetFlexDirection(direction).SetFlexWrap(wrap).AlignItems(alignItems)
                .JustifyContent(justifyContent).AlignSelf(alignSelf).AlignContent(alignContent)
                .Width(width).Height(height).MinWidth(minWidth).MaxWidth(maxWidth)
                .MinHeight(minHeight).MaxHeight(maxHeight);
        }


        public VisualElement Build()
        {
            // Falls back to the asset name only when elementName is null; an empty string from the
            // inspector is kept as the name.
            VisualElement root = CreateElement().SetName(elementName ?? name);

            // Failures in styling or logic are logged, not thrown, so a partly built element is
            // still returned and children are still added.
            try
            {
                // Adds a tooltip only when a localized string is assigned and not empty; a null
                // reference skips it.
                if (!tooltipString?.IsEmpty ?? false)
                    root.AddTooltip(tooltipString);

                SetStyle(root);
                ModifyElement(root);
                // SetLogic runs after ModifyElement so logic binds to the element in its final
                // shape.
                SetLogic(root); // Close to the last
            }
            catch (Exception e)
            {
                Logger.Value.ZLogError($"{name} failed to build UI element: {e}");
            }

            // Kept in a separate try so a child failure does not undo the parent setup; one
            // failing child stops the loop and the later children are not added.
            try
            {
                // OfType drops null entries from the list; a reference whose Value is null still
                // throws here and ends the loop.
                foreach (InterfaceReference<IUIElementBuilder> element in Builders.OfType<InterfaceReference<IUIElementBuilder>>())
                    root.Add(element.Value.Build());
            }
            catch (Exception e)
            {
                Logger.Value.ZLogError($"{name} failed to build its children: {e}");
            }

            return root;
        }
    }
}
