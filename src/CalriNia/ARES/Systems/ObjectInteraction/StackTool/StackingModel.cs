/*
 * Holds the shared state of the stacking tool: offset and direction values, bounding-box alignment
 * values, a bounding-box visibility flag, and the current stacking, vertical and horizontal modes.
 * Each mode is kept twice, as the mode object and as its type enum. The enum has a private setter
 * and is written only when the mode object is assigned, and it is the enum's change notification
 * that the view models listen for.
 */
using Peppermint.DataBinding;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.StackTool
{
    public class StackingModel : BindableObject
    {
        /// <summary>
        /// These are plain public fields, so changing them notifies no listener; only the
        /// properties below go through SetProperty.
        /// </summary>
        public float Offset = 0.0f;
        public Vector3 Direction;

        //BoundingBox Alignment
        public Vector2 AlignmentOffset;
        public Vector3 AlignmentDirectionX;
        public Vector3 AlignmentDirectionY;

        private bool _isBoundingBoxVisible;
        public bool IsBoundingBoxVisible
        {
            get => _isBoundingBoxVisible;
            set
            {
                SetProperty(ref _isBoundingBoxVisible, value);
            }
        }

        private StackingModeType _stackingModeType;
        public StackingModeType StackingModeType
        {
            get => _stackingModeType;
            private set
            {
                SetProperty(ref _stackingModeType, value);
            }
        }

        private VerticalStackAlignmentType _verticalAlignmentType;
        public VerticalStackAlignmentType VerticalAlignmentType
        {
            get => _verticalAlignmentType;
            private set
            {
                SetProperty(ref _verticalAlignmentType, value);
            }
        }

        private HorizontalAlignmentType _horizontalAlignmentType;
        public HorizontalAlignmentType HorizontalAlignmentType
        {
            get => _horizontalAlignmentType;
            private set
            {
                SetProperty(ref _horizontalAlignmentType, value);
            }
        }

        private BaseHorAlignmentMode _horizontalAlignmentMode;
        /// <summary>
        /// The value must not be null, because its Mode is read at once. The object is stored
        /// before the type is set, so a listener reacting to the type change already sees the new
        /// object through HorAlignmentMode.
        /// </summary>
        public BaseHorAlignmentMode HorAlignmentMode
        {
            get => _horizontalAlignmentMode;
            set
            {
                _horizontalAlignmentMode = value;

                HorizontalAlignmentType = _horizontalAlignmentMode.Mode;
            }
        }

        private BaseVerticalAlignMode _verticalAlignMode;
        /// <summary>
        /// The same ordering applies: the mode object is stored first, then VerticalAlignmentType
        /// is set, and the view models react to that type change.
        /// </summary>
        public BaseVerticalAlignMode VerticalAlignMode
        {
            get => _verticalAlignMode;
            set
            {
                _verticalAlignMode = value;

                VerticalAlignmentType = _verticalAlignMode.Mode;
            }
        }

        private BaseStackingMode _stackMode;
        /// <summary>
        /// This is the only way to change StackingModeType. A null value throws when Mode is read,
        /// and listeners of the type change already see the new StackMode.
        /// </summary>
        public BaseStackingMode StackMode
        {
            get => _stackMode;
            set
            {
                _stackMode = value;

                StackingModeType = _stackMode.Mode;
            }
        }
    }
}
