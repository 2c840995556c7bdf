/*
 * Collects fluent extension helpers for UI Toolkit elements, most of which return the element they
 * act on so that calls chain. They cover attaching and creating children, class list edits in
 * which the string overloads skip null or empty names, scheduling one-shot or repeating callbacks
 * on an element's scheduler, tooltips and manipulators, and layout direction checks. A lazily
 * created logger is read only when FindElement misses. A startup hook replaces that logger if it
 * was already built.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using _Absorber.AppUI.Builder.Elements.Visual;
using _Absorber.AppUI.Builder.Manipulators;
using _Absorber.AppUI.Components.Button.Manipulators;
using _Absorber.AppUI.Utility.Style;
using _Absorber.Core.Extensions.Logging;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.UIElements;
using ZLogger;
using Object = UnityEngine.Object;

namespace _Absorber.AppUI.Utility.Element
{
    [AbsLog]
    public static class VisualElementExtensions
    {
        /// <summary>
        /// Null entries are skipped rather than added, so optional children can be passed inline.
        /// The result is typed as VisualElement, which loses the parent's derived type, unlike
        /// AddChild.
        /// </summary>
        public static VisualElement AddChildren(this VisualElement parent, params VisualElement[] children)
        {
            foreach (var element in children)
            {
                if (element != null)
                {
                    parent.Add(element);
                }
            }

            return parent;
        }

        /// <summary>
        /// Keeps the parent's own type T for further chaining. Unlike AddChildren, it does not
        /// filter out a null child.
        /// </summary>
        public static T AddChild<T>(this T parent, VisualElement child) where T : VisualElement
        {
            parent.Add(child);
            return parent;
        }

        /// <summary>
        /// Creates an empty VisualElement, applies only the non-empty class names and attaches it
        /// to parent. It returns the new child rather than the parent, so callers can keep building
        /// inside it.
        /// </summary>
        public static VisualElement CreateChild(this VisualElement parent, params string[] classes)
        {
            var element = new VisualElement();
            element.AddClass(classes).AddTo(parent);
            return element;
        }

        /// <summary>
        /// Generic form of CreateChild for any element type that has a parameterless constructor,
        /// with the same class filtering and attachment steps.
        /// </summary>
        public static T CreateChild<T>(this VisualElement parent, params string[] classes) where T : VisualElement, new()
        {
            var element = new T();
            element.AddClass(classes).AddTo(parent);
            return element;
        }

        /// <summary>
        /// Returns the child, not the parent, so one expression can both attach a new element and
        /// keep hold of it. That is why ignoring the result is flagged.
        /// </summary>
        [MustUseReturnValue]
        public static T AddTo<T>(this T child, VisualElement parent) where T : VisualElement
        {
            parent.Add(child);
            return child;
        }

        /// <summary>
        /// Returns nothing, so it can only end a chain.
        /// </summary>
        public static void RemoveFrom<T>(this T child, VisualElement parent) where T : VisualElement
        {
            parent.Remove(child);
        }

        public static T SetPickingMode<T>(this T element, PickingMode pickingMode) where T : VisualElement
        {
            element.pickingMode = pickingMode;

            return element;
        }

        public static T IsFocusable<T>(this T element, bool focusable) where T : VisualElement
        {
            element.focusable = focusable;
            return element;
        }

        public static T SetName<T>(this T target, string name) where T : VisualElement
        {
            target.name = name;
            return target;
        }

        /// <summary>
        /// Sets the sprite as the inline background image, which takes precedence over any
        /// background image coming from stylesheet classes.
        /// </summary>
        public static T SetImageFromSprite<T>(this T imageContainer, Sprite sprite) where T : VisualElement
        {
            imageContainer.style.backgroundImage = new StyleBackground(sprite);
            return imageContainer;
        }

        /// <summary>
        /// Uses Q to find the first element of type T with that name in root's hierarchy. On a miss
        /// it logs a warning naming the element and the root, then still returns null, so callers
        /// must check the result.
        /// </summary>
        public static T FindElement<T>(this VisualElement root, string elementName) where T : VisualElement
        {
            var element = root.Q<T>(elementName);

            if (element == null)
            {
                Logger.ZLogWarning($"Failed to find element {elementName} in {root.name}");
            }

            return element;
        }
        

        /// <summary>
        /// The element itself is never read; only the selected locale's culture decides. With no
        /// localization settings or no selected locale it falls back to left-to-right. Example:
        /// with an Arabic locale, IsRightToLeft is true, so this returns false.
        /// </summary>
        public static bool IsLtr(this VisualElement element)
        {
            if (LocalizationSettings.HasSettings && LocalizationSettings.SelectedLocale != null)
            {
                return !LocalizationSettings.SelectedLocale.Identifier.CultureInfo.TextInfo.IsRightToLeft;
            }

            return true;
        }

        /// <remarks>
        ///     Unity internally suppresses this event before triggering if the ChangeEvent.value doesn't actually change.
        /// </remarks>
        /// <seealso cref="INotifyValueChangedExtensions.RegisterValueChangedCallback{T}" />
        public static TTarget OnValueChange<TTarget, TValue>(this TTarget target,
            EventCallback<ChangeEvent<TValue>> onChange)
            where TTarget : INotifyValueChanged<TValue>
        {
            // Works on any INotifyValueChanged target, not only VisualElements, and returns that
            // target for chaining.
            target.RegisterValueChangedCallback(onChange);
            return target;
        }

        /// <summary>
        /// Focus is requested only once the element is attached to a panel. RegisterCallbackOnce
        /// drops the handler after its first run, so detaching and re-attaching the element does
        /// not focus it again.
        /// </summary>
        public static T IsDefaultFocus<T>(this T element) where T : VisualElement
        {
            element.RegisterCallbackOnce<AttachToPanelEvent>(_ => element.Focus());
            return element;
        }

        public static T WithManipulator<T>(this T visualElement, IManipulator manipulator) where T : VisualElement
        {
            visualElement.AddManipulator(manipulator);
            return visualElement;
        }

        /// <summary>
        /// An empty LocalizedString adds no manipulator, so unset inspector fields can be passed
        /// without checks. Otherwise a TooltipManipulator tied to this element is added.
        /// </summary>
        public static T AddTooltip<T>(this T visualElement, LocalizedString tooltipText) where T : VisualElement
        {
            if (!tooltipText.IsEmpty)
            {
                return visualElement.WithManipulator(new TooltipManipulator(visualElement, tooltipText));
            }

            return visualElement;
        }

        public static void MakeResizable(this VisualElement element, float minWidth = 1f,
            float maxWidth = float.PositiveInfinity, float minHeight = 1f, float maxHeight = float.PositiveInfinity)
        {
        }

        /// <summary>
        /// Applies AbsolutePosition first and then adds a DragManipulator bound to the element
        /// itself; nothing is returned, so this ends a chain.
        /// </summary>
        public static void MakeDraggable(this VisualElement element) =>
            element.AbsolutePosition().WithManipulator(new DragManipulator(element));

        public static ToggleManipulator WithToggleManipulator<TButton>(this TButton button, bool isManaged = false)
            where TButton : UnityEngine.UIElements.Button
        {
            // Remove the default manipulator, as it conflicts with the custom toggle one.
            button.clickable = null!;

            // Returns the manipulator rather than the button, so callers can work with the toggle
            // through it; isManaged is passed on unchanged.
            var toggleManipulator = new ToggleManipulator(isManaged);
            button.WithManipulator(toggleManipulator);

            return toggleManipulator;
        }
        
        /// <summary>
        /// One-shot schedule on the next frame.
        /// </summary>
        public static T DelayOneFrame<T>(this T element, Action callback)
            where T : VisualElement
        {
            // StartingIn(0) makes the callback run on a later scheduler update instead of inside
            // this call. The scheduled item is not returned, so callers cannot pause or cancel it.
            element.schedule.Execute(callback).StartingIn(0); // one-shot
            return element;
        }

        /// <summary>
        /// One-shot schedule after a delay (in ms).
        /// </summary>
        public static IVisualElementScheduledItem DelayTimespan<T>(this T element, TimeSpan timeSpan, Action callback) where T : VisualElement
        {
            // The long cast truncates fractional milliseconds, so a 1.9 ms span starts after 1 ms.
            // Returning the item lets callers pause or reschedule it.
            return element.schedule.Execute(callback).StartingIn((long)timeSpan.TotalMilliseconds); // one-shot
        }


        /// <summary>
        /// Repeating schedule every interval (in ms).
        /// </summary>
        public static IVisualElementScheduledItem DelayTimespanRepeat<T>(this T element, TimeSpan timeSpan, Action callback, TimeSpan? initialDelay = null) where T : VisualElement
        {
            // The interval and the first delay are both truncated to whole milliseconds. Without
            // initialDelay the first run waits one full interval. Example: a 500 ms interval with
            // no initial delay runs at about 500 and 1000 ms, while an initial delay of zero runs
            // at about 0, 500 and 1000 ms.
            return element.schedule.Execute(callback).Every((long)timeSpan.TotalMilliseconds).StartingIn((long)(initialDelay?.TotalMilliseconds ?? timeSpan.TotalMilliseconds));
        }

        /// <summary>
        /// Stops and delays the operation by a specified amount of time.
        /// </summary>
        /// <param name="scheduledItem">The scheduled item to stop and delay.</param>
        /// <param name="timeSpan">The duration to delay the operation by.</param>
        /// <returns>The modified scheduled item.</returns>
        public static IVisualElementScheduledItem StopAndDelayTimespan(this IVisualElementScheduledItem scheduledItem, TimeSpan timeSpan)
        {
            // ExecuteLater cancels the pending run and schedules the same item again after the
            // truncated delay; that is what gives the stop-then-delay behavior.
            scheduledItem.ExecuteLater((long)timeSpan.TotalMilliseconds); // one-shot
            return scheduledItem;
        }

        public static ScrollView ScrollMode(this ScrollView scrollView, ScrollViewMode mode)
        {
            scrollView.mode = mode;
            return scrollView;
        }

        /// <summary>
        /// Takes and returns TextElement, so the caller's derived type is lost for any further
        /// chaining.
        /// </summary>
        public static TextElement SetText(this TextElement target, string text)
        {
            target.text = text;
            return target;
        }

        /// <summary>
        /// Null or empty names are skipped, so optional classes can be passed without checks.
        /// </summary>
        public static T AddClass<T>(this T visualElement, params string[] classes) where T : VisualElement
        {
            foreach (var @class in classes)
            {
                if (!string.IsNullOrEmpty(@class))
                {
                    visualElement.AddToClassList(@class);
                }
            }

            return visualElement;
        }

        /// <summary>
        ///     If the given class list contains any class, it will be removed. Otherwise, is added.
        /// </summary>
        public static T ToggleClassInList<T>(this T visualElement, params string[] classes) where T : VisualElement
        {
            // Each non-empty name is flipped on its own, not as a group. Example: an element with
            // class a, given names a and b, ends with b and without a.
            foreach (var @class in classes)
            {
                if (!string.IsNullOrEmpty(@class))
                {
                    visualElement.ToggleInClassList(@class);
                }
            }

            return visualElement;
        }

        /// <summary>
        /// The StyleEntry overloads pass each entry's Class straight through, without the
        /// empty-name filter that the string overloads apply.
        /// </summary>
        public static T AddClass<T>(this T visualElement, params StyleEntry[] classes) where T : VisualElement
        {
            foreach (var @class in classes)
            {
                visualElement.AddToClassList(@class.Class);
            }

            return visualElement;
        }

        public static T RemoveClass<T>(this T visualElement, params StyleEntry[] classes) where T : VisualElement
        {
            foreach (var @class in classes)
            {
                visualElement.RemoveFromClassList(@class.Class);
            }

            return visualElement;
        }

        public static T RemoveClass<T>(this T visualElement, params string[] classes) where T : VisualElement
        {
            foreach (var @class in classes)
            {
                if (!string.IsNullOrEmpty(@class))
                {
                    visualElement.RemoveFromClassList(@class);
                }
            }

            return visualElement;
        }

        public static bool HasClass(this VisualElement visualElement, StyleEntry styleEntry)
        {
            return visualElement.ClassListContains(styleEntry.Class);
        }

        /// <summary>
        /// Clears every class, including any that the element type adds for its own built-in
        /// styling, not only those added through these helpers.
        /// </summary>
        public static T RemoveAllClasses<T>(this T visualElement) where T : VisualElement
        {
            visualElement.ClearClassList();
            return visualElement;
        }

        /// <summary>
        /// Only the entry's Selected class is applied. A null entry or an empty Selected value
        /// leaves the element unchanged.
        /// </summary>
        public static T AddStyleClass<T>(this T element, StyleClassEntry? entry) where T : VisualElement
        {
            if (entry != null && !string.IsNullOrEmpty(entry.Selected))
            {
                element.AddToClassList(entry.Selected);
            }

            return element;
        }


        /// <summary>
        /// Mirrors AddStyleClass, but returns VisualElement rather than the derived type.
        /// </summary>
        public static VisualElement RemoveStyleClass(this VisualElement element, StyleClassEntry? entry)
        {
            if (entry != null && !string.IsNullOrEmpty(entry.Selected))
            {
                element.RemoveFromClassList(entry.Selected);
            }

            return element;
        }

        /// <summary>
        /// Applies the field label, label root and H4 classes first and then any extraStyles. The
        /// result is typed VisualElement, so the label's own type is lost for chaining.
        /// </summary>
        public static VisualElement ApplyFieldLabelStyle(this VisualElement label, params StyleEntry[] extraStyles)
        {
            label.AddClass(
                Style_Field.Label,
                Style_Label.LabelRoot,
                Style_Label.H4
            ).AddClass(extraStyles);
            return label;
        }

        /// <summary>
        /// Applies a hack to prevent the tree view MakeItem method on the bottom-left tree-view to make child items laid out in row, instead of column.
        /// </summary>
        /// <remarks>
        /// https://forum.unity.com/threads/changing-uitoolkit-treeview-layout-horizontally-instead-of-vertically.1549012/
        /// </remarks>
        public static TElement ApplyTreeMakeItemHack<TElement>(this TElement element) where TElement : VisualElement
        {
           
            // Deferred by one frame so that the element is already placed inside the tree before
            // its ancestors are walked.
            DelayOneFrame(element, () =>
            {
                var parent = element.parent;

                // Walks up to the first ancestor carrying the tree item class and clears that
                // ancestor's inline flexDirection, so stylesheet layout applies again, then stops.
                // If no such ancestor exists, nothing changes.
                while (parent is not null)
                {
                    if (parent.ClassListContains(BaseTreeView.itemUssClassName))
                    {
                        parent.style.flexDirection = StyleKeyword.Null;
                        return;
                    }

                    parent = parent.parent;
                }
            });

            return element;
        }

        /// <remarks>
        /// Remove when <c>languageDirection</c> is implemented by UGUI.
        /// </remarks>
        [Obsolete]
        public static TElement ApplyPseudoRtlSupport<TElement>(this TElement element) where TElement : VisualElement
        {
            // Forces left-to-right language direction and tags the element with
            // Style_Global.FakeRtl, so any right-to-left appearance has to come from rules for
            // that class.
            element.languageDirection = LanguageDirection.LTR;
            element.AddClass(Style_Global.FakeRtl);
            return element;
        }

        /// <summary>
        /// We use lazy logger to support registering callbacks on load before Logger has been initialized.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new (() => ZLog.GetLogger(nameof(VisualElementExtensions)));
        
        /// <summary>
        /// The logger is first created on first read, and only FindElement reads it in this class.
        /// </summary>
        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Refresh logger reference to the new instance after being reloaded on startup.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Re-create the lazy logger to ensure it refresh logger reference.
            if (_loggerLazy.IsValueCreated)
            {
                // Only a logger that has already been built gets replaced. A lazy that has never
                // been read is kept, since it will still create a fresh logger on its first use.
                _loggerLazy = new(() => ZLog.GetLogger(nameof(VisualElementExtensions)));
            }
        }
    }
}
