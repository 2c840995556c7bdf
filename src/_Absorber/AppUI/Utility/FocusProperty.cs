/*
 * Tracks whether focus is on any of a set of UI Toolkit elements, optionally counting their
 * descendants, and raises FocusChanged when that changes. The constructor reads the current focus
 * once. It then hooks trickle-down FocusIn and FocusOut callbacks on every target, and only those
 * callbacks update the shared flag. The IsFocused setter just asks the first target to take or
 * drop focus, so the flag and event follow once the focus events arrive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Utility
{
    public class FocusProperty
    {
        private readonly List<VisualElement> _targets;
        private readonly bool _includeChildren;

        public bool IsFocused
        {
            get => _isFocused;
            set
            {
                if (_targets.Count == 0) return;

                if (value)
                {
                    if (_targets.Count > 0)
                    {
                        _targets[0].Focus();
                    }
                }
                else if (_isFocused)
                {
                    // Blurs whatever element holds focus in the first target's panel. The FocusOut
                    // handler clears the flag afterwards.
                    if (_targets[0].focusController.focusedElement is VisualElement ve)
                        ve.Blur();
                }
            }
        }

        private bool _isFocused;

        public event Action<bool> FocusChanged;

        public FocusProperty(bool includeChildren, params VisualElement[] targets)
        {
            _targets = targets.ToList();
            _includeChildren = includeChildren;
            Initialize();
        }

        public FocusProperty(params VisualElement[] targets) : this(false, targets) { }

        private void Initialize()
        {
            _isFocused = false;

            if (_targets.Count == 0) return;

            // focusController is null while the element is not attached to a panel, and the
            // initial state then stays false.
            if (_targets[0].focusController?.focusedElement is VisualElement currentFocus)
            {
                _isFocused = IsElementFocused(_targets, currentFocus, _includeChildren);
            }

            _targets.ForEach(
                target =>
                {
                    target.RegisterCallback<FocusOutEvent>(
                        evt =>
                        {
                            if (!_isFocused) return;

                            var anyFocused = false;
                            // relatedTarget is the element receiving focus. When focus moves
                            // between two tracked elements, the state stays true and no event
                            // fires.
                            if (evt.relatedTarget is VisualElement ve)
                                anyFocused = IsElementFocused(_targets, ve, _includeChildren);

                            if (!anyFocused)
                                FocusChanged?.Invoke(_isFocused = anyFocused);
                        },
                        TrickleDown.TrickleDown
                    );

                    target.RegisterCallback<FocusInEvent>(
                        evt =>
                        {
                            if (_isFocused) return;

                            var localFocus = false;
                            if (evt.target is VisualElement ve)
                                localFocus = IsElementFocused(_targets, ve, _includeChildren);

                            if (localFocus) FocusChanged?.Invoke(_isFocused = localFocus);
                        },
                        TrickleDown.TrickleDown
                    );
                }
            );
        }

        /// <summary>
        /// The &amp;&amp; binds before ||, so Contains is only checked when descendants are
        /// included.
        /// </summary>
        private static bool IsElementFocused(List<VisualElement> roots, VisualElement target, bool includeChildren) { return roots.Any(root => root == target || includeChildren && root.Contains(target)); }
    }
}
