/*
 * Bindable state for the compare tool. The position, scale, axis and transform members are plain
 * fields and raise no change notification when written. The three bool properties go through
 * SetProperty, which raises change notifications under their own names.
 */
using Peppermint.DataBinding;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.CompareTool
{
    public class ComparingModel : BindableObject
    {
        public Vector3 BoundPosition;
        public Vector3 BoundScale;
        public Vector3 BoundPositionBaseElement;
        public Vector3 BoundScaleBaseElement;
        public Vector3 BoundPositionStackedElement;
        public Vector3 BoundScaleStackedElement;
        public CompareAxis Axis;
        public Transform BoundTransform;

        private bool _isBoundingBoxVisible;
        private bool _isAtoBMode;
        private bool _isRevert;
        /// <summary>
        /// Writing these properties, and not the backing fields, is what lets data bindings see the
        /// change.
        /// </summary>
        public bool IsBoundingBoxVisible { get => _isBoundingBoxVisible; set => SetProperty(ref _isBoundingBoxVisible, value, nameof(IsBoundingBoxVisible)); }
        public bool IsAtoBMode { get => _isAtoBMode; set => SetProperty(ref _isAtoBMode, value, nameof(IsAtoBMode)); }
        public bool IsRevert { get => _isRevert; set => SetProperty(ref _isRevert, value, nameof(IsRevert)); }
    }
}
