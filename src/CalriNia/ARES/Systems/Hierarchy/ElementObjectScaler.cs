/*
 * Relays a row's depth, child flag, size and horizontal scroll to each listed
 * ElementObjectSubObject and ElementObjectHideIfSmall, so they resize, move or hide in step.
 * UpdateHasChildrenAndDepth runs when the row's data changes, and SetHorizontalScrollValue runs
 * when its size or scroll changes. Both store their inputs and then recompute every child from the
 * latest stored values. While an override flag is true, the scaler's own DepthMultiplier or
 * ChildrenOffset is pushed into each child, and a child may still refuse it.
 */
using System.Collections.Generic;
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using UnityEngine;

namespace CalriNia.ARES.Systems.Hierarchy
{
    public class ElementObjectScaler : MonoBehaviour, IScrollableListHorizontalItem
    {
        public List<ElementObjectSubObject> SubObjects = new();
        public List<ElementObjectHideIfSmall> SubHideObjects = new();
        /// <summary>
        /// With the default of 0 and the override on, children subtract no width for depth.
        /// </summary>
        public float DepthMultiplier = 0.0f;
        public float ChildrenOffset = 0.0f;
        public bool OverrideDepthMultiplier = true;
        public bool OverrideChildrenOffset = true;
        public GameObject CollapsedButton;

        public float HorizontalScrollValue { get; set; }
        public Vector2 CurrentScale { get; private set; }

        public bool HasChildren { get; private set; }
        public int CurrentDepth { get; private set; }

        public void UpdateHasChildrenAndDepth(bool hasChildren, int currentDepth)
        {
            HasChildren = hasChildren;
            CurrentDepth = currentDepth;
            CollapsedButton.SetActive(HasChildren);
            UpdateBackgroundScale();
        }

        /// <summary>
        /// Each child gets its depth, flags and multipliers before its recompute call, because the
        /// recompute reads those values.
        /// </summary>
        private void UpdateBackgroundScale()
        {
            foreach (var obj in SubObjects)
            {
                obj.CurrentDepth = CurrentDepth;
                obj.HasChildren = HasChildren;

                if (OverrideDepthMultiplier)
                {
                    obj.DepthMultiplier = DepthMultiplier;
                }

                if (OverrideChildrenOffset)
                {
                    obj.ChildrenOffset = ChildrenOffset;
                }

                obj.SetHorizontalScrollValue(HorizontalScrollValue, CurrentScale);
            }

            foreach (var obj in SubHideObjects)
            {
                obj.CurrentDepth = CurrentDepth;

                if (OverrideDepthMultiplier)
                {
                    obj.DepthMultiplier = DepthMultiplier;
                }

                if (OverrideChildrenOffset)
                {
                    obj.ChildrenOffset = ChildrenOffset;
                }

                obj.SetScale(CurrentScale, HorizontalScrollValue);
            }
        }

        /// <summary>
        /// The scroll value defaults to 0, which is what ElementObjectBehaviour.RefreshScale relies
        /// on.
        /// </summary>
        public void SetHorizontalScrollValue(Vector2 currentScale, float value = 0.0f)
        {
            HorizontalScrollValue = value;
            CurrentScale = currentScale;
            UpdateBackgroundScale();
        }
    }
}
