/*
 * Generic base for list rows. It builds a row holding an icon container of type TIcon, followed by
 * a localized text label, and exposes the label's localized string as LocalizedText. Two Clickable
 * manipulators raise RightClicked and DoubleClicked. Subclasses choose the icon element type and
 * can pass false to skip the prefix icon styling.
 */
using System;
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Components.Feedbacks.Label;
using _Absorber.AppUI.Utility.Element;
using _Absorber.Core.Extensions.Logging;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.Lists
{
    [UxmlElement, AbsLog("")]
    public abstract partial class ListViewElementBase<TIcon> : VisualElement,
                                                               ILocalizedStringVisualElement
        where TIcon : VisualElement, new()
    {
        /// <summary>
        /// Names given to the icon, the label and the row itself; the row element is the one named
        /// "container".
        /// </summary>
        private const string TextLabelName       = "text-label";
        private const string IconContainerName   = "icon-container";
        private const string ContentContainerName = "container";

        protected readonly LocalizedLabel TextLabel;
        protected readonly TIcon          IconContainer;

        [UxmlAttribute]
        public LocalizedString LocalizedText
        {
            get => TextLabel.LocalizedText;
            set => TextLabel.LocalizedText = value;
        }

        public event Action<EventBase> RightClicked;

        public event Action<EventBase> DoubleClicked;

        /// <summary>
        /// Subclasses with parameterless constructors reach this one, so their icon gets prefix and
        /// icon-root styling by default.
        /// </summary>
        protected ListViewElementBase() : this(true)
        {
        }

        protected ListViewElementBase(bool isIconPrefix)
        {
            IconContainer = new TIcon().SetName(IconContainerName);

            // With isIconPrefix false, the icon container keeps only its name and gets no style
            // classes.
            if (isIconPrefix)
                IconContainer.AddClass(Style_RowItem.Prefix, Style_Icon.IconRoot);

            TextLabel = new StyledLabelPlain()
                .AddClass(Style_RowItem.Description)
                .SetName(TextLabelName);

            this.AddClass(Style_RowItem.RowItemRoot)
                .AddChildren(IconContainer, TextLabel)
                .SetName(ContentContainerName);

            // Clearing the default activators and adding a right-button filter makes this
            // manipulator respond only to right clicks.
            var rightClickManipulator = new Clickable(OnRightClicked);
            rightClickManipulator.activators.Clear();
            rightClickManipulator.activators.Add(new ManipulatorActivationFilter { button = MouseButton.RightMouse });
            this.AddManipulator(rightClickManipulator);

            var doubleClickManipulator = new Clickable(OnDoubleClicked);
            doubleClickManipulator.activators.Clear();
            // clickCount = 2 requires a double left click, so a single left click does not raise
            // DoubleClicked.
            doubleClickManipulator.activators.Add(new ManipulatorActivationFilter
                { button = MouseButton.LeftMouse, clickCount = 2 });
            this.AddManipulator(doubleClickManipulator);
        }

        private void OnDoubleClicked(EventBase evt)
        {
            // With no subscribers, the null-conditional call makes the click do nothing.
            DoubleClicked?.Invoke(evt);
        }

        private void OnRightClicked(EventBase evt)
        {
            RightClicked?.Invoke(evt);
        }
    }
}
