/*
 * Hides a set of objects when the width left after indentation is at or below MinWidth, and
 * changes them only when that visible state flips. ElementObjectScaler pushes the depth and the
 * multiplier before calling SetScale.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CalriNia.ARES.Systems.Hierarchy
{
    public class ElementObjectHideIfSmall : MonoBehaviour
    {
        public float MinWidth = 32.0f;
        public float CurrentDepth { get; set; }
        public List<GameObject> HidableObjects = new();

        [SerializeField] private float _childrenOffset = 10.0f;
        [SerializeField] private float _depthMultiplier = 30.0f;
        /// <summary>
        /// When false, the property setters ignore values pushed from outside and keep the
        /// serialized ones.
        /// </summary>
        [SerializeField] private bool OverrideValuesAllowed = true;

        private bool _currentState = false;

        public float ChildrenOffset
        {
            get => _childrenOffset;
            set => SetChildrenOffset(value);
        }

        public float DepthMultiplier
        {
            get => _depthMultiplier;
            set => SetDepthMultiplier(value);
        }

        /// <summary>
        /// Remaining width is scroll + scale.x − depth × multiplier; for example, 0 + 100 − 2 × 30
        /// = 40, which is above 32, so the objects are shown. _currentState starts false, so a
        /// first call at or below MinWidth changes nothing.
        /// </summary>
        public void SetScale(Vector2 scale, float horizontalValue)
        {
            var sizeLeftSideValue = CurrentDepth * _depthMultiplier;
            var newScale = horizontalValue + scale.x - sizeLeftSideValue;

            if (_currentState != (newScale > MinWidth))
            {
                _currentState = newScale > MinWidth;
                foreach (var gObj in HidableObjects)
                {
                    gObj.SetActive(_currentState);
                }
            }
        }

        private void SetChildrenOffset(float value)
        {
            if (OverrideValuesAllowed)
            {
                _childrenOffset = value;
            }
        }

        private void SetDepthMultiplier(float value)
        {
            if (OverrideValuesAllowed)
            {
                _depthMultiplier = value;
            }
        }
    }
}
