/*
 * Resizes or moves one piece of a hierarchy row horizontally to fit the width left after
 * indentation. It also enables the listed colliders only while the piece sits strictly inside the
 * row's width. ElementObjectScaler sets the depth and multipliers and then calls
 * SetHorizontalScrollValue, which recomputes at once. The serialized HorizontalBehaviour picks
 * whether the transform's scale, the RectTransform's size, or a position is changed, or whether
 * the position is only read.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CalriNia.ARES.Systems.Hierarchy
{
    public class ElementObjectSubObject : MonoBehaviour
    {
        /// <summary>
        /// When false, the ChildrenOffset and DepthMultiplier setters ignore pushed values.
        /// </summary>
        [SerializeField] private bool OverrideValuesAllowed = true;
        private Vector2 _currentScale;
        [SerializeField] private List<Collider> _maskedColliders = new();
        [SerializeField] private bool _clampValue;
        [SerializeField] private bool _useHasChildren = true;
        [SerializeField] private float _childrenOffset = 10.0f;
        [SerializeField] private float _additionalOffset = 30.0f;
        [SerializeField] private float _additionalScale = 30.0f;
        [SerializeField] private float _depthMultiplier = 30.0f;
        [SerializeField] private HorizontalBehaviour _horizontalBehaviour = HorizontalBehaviour.NotDefined;
        /// <summary>
        /// Last applied collider state; it starts false, so colliders are first touched when the
        /// state becomes true.
        /// </summary>
        private bool _colliderEnabled;

        public float HorizontalScrollValue { get; private set; }
        public float CurrentDepth { get; set; }
        public bool HasChildren { get; set; }


        private RectTransform _rectTransform => transform as RectTransform;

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

        public void SetHorizontalScrollValue(float value, Vector2 currentScale)
        {
            HorizontalScrollValue = value;
            _currentScale = currentScale;
            UpdateScale();
        }

        /// <summary>
        /// NotDefined returns before any change, colliders included. _useHasChildren only decides
        /// whether the depth term is subtracted. For example, scroll 0, width 200, depth 2,
        /// multiplier 30 and additional scale 30 give 200 − 60 − 30 = 110, and clamping keeps the
        /// result within 0 to the width.
        /// </summary>
        private void UpdateScale()
        {
            if (_horizontalBehaviour == HorizontalBehaviour.NotDefined)
            {
                return;
            }

            var newChildrenOffset = _useHasChildren ? CurrentDepth * _depthMultiplier : 0.0f;
            var newSize = HorizontalScrollValue + _currentScale.x - newChildrenOffset - _additionalScale;
            newSize = _clampValue ? Mathf.Clamp(newSize, 0.0f, _currentScale.x) : newSize;
            var currentAbsoluteX = 0.0f;
            switch (_horizontalBehaviour)
            {
                case HorizontalBehaviour.ScaleTransform:
                    transform.localScale = new Vector3(newSize, transform.localScale.y, transform.localScale.z);
                    currentAbsoluteX = Mathf.Abs(transform.localPosition.x);
                    break;
                case HorizontalBehaviour.ScaleRectTransform:
                    _rectTransform.sizeDelta = new Vector2(newSize, _rectTransform.sizeDelta.y);
                    _rectTransform.anchoredPosition =
                        new Vector2(_additionalOffset, _rectTransform.anchoredPosition.y);
                    currentAbsoluteX = Mathf.Abs(_rectTransform.anchoredPosition.x);
                    break;
                // Moves the piece left by the computed size; 110 with an additional offset of 30
                // gives x = −80.
                case HorizontalBehaviour.MoveRectTransform:
                    _rectTransform.anchoredPosition = new Vector2(-newSize + _additionalOffset,
                        _rectTransform.anchoredPosition.y);
                    currentAbsoluteX = Mathf.Abs(_rectTransform.anchoredPosition.x);
                    break;
                case HorizontalBehaviour.MoveTransform:
                    transform.localPosition = new Vector3(-newSize + _additionalOffset,
                        transform.localPosition.y, transform.localPosition.z);
                    currentAbsoluteX = Mathf.Abs(transform.localPosition.x);
                    break;
                case HorizontalBehaviour.NoneRectTransform:
                    currentAbsoluteX = Mathf.Abs(_rectTransform.anchoredPosition.x);
                    break;
                case HorizontalBehaviour.NoneTransform:
                    currentAbsoluteX = Mathf.Abs(transform.localPosition.x);
                    break;
            }

            // Colliders are on only for 0 < |x| < |width|, so x = −80 in a 200 wide row enables
            // them, while x exactly 0 disables them.
            var newColliderState = currentAbsoluteX < Mathf.Abs(_currentScale.x) && currentAbsoluteX > 0.0f;
            if (newColliderState != _colliderEnabled)
            {
                _colliderEnabled = newColliderState;
                foreach (var drag in _maskedColliders)
                {
                    drag.enabled = _colliderEnabled;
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

        /// <summary>
        /// The None variants leave the piece in place and only read its position for the collider
        /// check.
        /// </summary>
        internal enum HorizontalBehaviour
        {
            ScaleTransform,
            ScaleRectTransform,
            MoveTransform,
            MoveRectTransform,
            NoneTransform,
            NoneRectTransform,
            NotDefined
        }
    }
}
