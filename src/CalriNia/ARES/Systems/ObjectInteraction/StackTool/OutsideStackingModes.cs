/*
 * Defines the outside stacking modes, which place the stacked box beyond the base box along one
 * axis of the base box. They follow the same Apply sequence as the inside modes:
 * ApplyOffsetAndDirection sets DataModel.Offset and Direction before the stacking tool updates the
 * position, and ApplyAlignmentValues sets the alignment values used for the final shift. The only
 * change from the inside modes is the offset along the push axis, which is the base extent plus
 * the stacked extent instead of their difference. The axes, the sign choices for each down and up
 * pair, and the alignment values all match the inside modes of the same letter.
 */
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.StackTool
{
    //Stacking mode outside center
    public class OutsideStackingModeCenter : BaseStackingMode
    {
        //Stacking Mode
        public override StackingModeType Mode => StackingModeType.OutsideCenter;

        /// <summary>
        /// The centre mode clears both values, and the base ApplyAlignmentValues clears the
        /// alignment ones. SwitchSides on this mode asks the tool for InsideStackingModeCenter,
        /// because its Mode is not below OutsideCenter.
        /// </summary>
        protected override void ApplyOffsetAndDirection()
        {
            DataModel.Offset = 0f;
            DataModel.Direction = Vector3.zero;
        }
    }

    //Stacking mode outside x down
    public class OutsideStackingModeXdown : BaseStackingMode
    {
        //Stacking Mode
        public override StackingModeType Mode => StackingModeType.OutsideXDown;

        /// <summary>
        /// Uses the Right axis of the base box, read from the directions that Apply computed just
        /// before this call.
        /// </summary>
        protected override void ApplyOffsetAndDirection()
        {
            CameraToObjectDirection baseBoxDirection = GetBaseBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Right);
            CameraToObjectDirection stackedBoxDirection = GetStackedBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Right);

            // A positive base right direction keeps its sign here and is flipped in the X up mode,
            // so the two X modes point opposite ways for the same camera view.
            int invertDirection = baseBoxDirection.IsInThePositiveDirection ? 1 : -1;

            // The extents are added. Example: a base right extent of 1.0 and a stacked extent of
            // 0.25 give 1.25, where the inside X down mode gives 0.75.
            DataModel.Offset = baseBoxDirection.UpdatedBoundExtend + stackedBoxDirection.UpdatedBoundExtend;
            DataModel.Direction = baseBoxDirection.UpdatedDirection * invertDirection;
        }

        /// <summary>
        /// Up feeds AlignmentDirectionY and the y offset, and Forward feeds AlignmentDirectionX and
        /// the x offset; both offsets are still differences, as in the inside modes.
        /// </summary>
        protected override void ApplyAlignmentValues()
        {
            CameraToObjectDirection baseBoxDirection = GetBaseBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Up);
            CameraToObjectDirection stackedBoxDirectionInZ = GetStackedBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Forward);
            CameraToObjectDirection stackedBoxDirectionInY = GetStackedBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Up);
            CameraToObjectDirection baseBoxDirectionInY = GetBaseBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Forward);

            int invertDirectionInY = baseBoxDirection.IsInThePositiveDirection ? 1 : -1;
            // The x sign follows the stacked box's Forward direction, while the y sign follows the
            // base box's Up direction.
            int invertDirectionInZ = stackedBoxDirectionInZ.IsInThePositiveDirection ? 1 : -1;

            var heightAlignmentOffset = baseBoxDirection.UpdatedBoundExtend - stackedBoxDirectionInY.UpdatedBoundExtend;
            // Example: a base forward extent of 0.8 and a stacked extent of 0.3 give 0.5, which a
            // left or right horizontal alignment applies along AlignmentDirectionX.
            var depthAlignmentOffset = baseBoxDirectionInY.UpdatedBoundExtend - stackedBoxDirectionInZ.UpdatedBoundExtend;

            // The x component holds the depth value read by the horizontal alignment modes, and y
            // holds the height value.
            DataModel.AlignmentOffset = new Vector2(depthAlignmentOffset, heightAlignmentOffset);
            DataModel.AlignmentDirectionY = baseBoxDirection.UpdatedDirection * invertDirectionInY;
            DataModel.AlignmentDirectionX = stackedBoxDirectionInZ.UpdatedDirection * invertDirectionInZ;
        }
    }

    //Stacking mode outside X up
    public class OutsideStackingModeXup : BaseStackingMode
    {
        //Stacking Mode
        public override StackingModeType Mode => StackingModeType.OutsideXUp;

        /// <summary>
        /// Same axis and summed offset as the outside X down mode, with the sign of Direction
        /// reversed.
        /// </summary>
        protected override void ApplyOffsetAndDirection()
        {
            CameraToObjectDirection baseBoxDirection = GetBaseBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Right);
            CameraToObjectDirection stackedBoxDirection = GetStackedBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Right);

            // A positive base right direction is flipped here.
            int invertDirection = baseBoxDirection.IsInThePositiveDirection ? -1 : 1;

            DataModel.Offset = baseBoxDirection.UpdatedBoundExtend + stackedBoxDirection.UpdatedBoundExtend;
            DataModel.Direction = baseBoxDirection.UpdatedDirection * invertDirection;
        }

        /// <summary>
        /// Identical to the outside X down alignment values.
        /// </summary>
        protected override void ApplyAlignmentValues()
        {
            CameraToObjectDirection baseBoxDirection = GetBaseBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Up);
            CameraToObjectDirection stackedBoxDirectionInZ = GetStackedBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Forward);
            CameraToObjectDirection stackedBoxDirectionInY = GetStackedBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Up);
            CameraToObjectDirection baseBoxDirectionInY = GetBaseBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Forward);

            int invertDirectionInY = baseBoxDirection.IsInThePositiveDirection ? 1 : -1;
            int invertDirectionInZ = stackedBoxDirectionInZ.IsInThePositiveDirection ? 1 : -1;

            var heightAlignmentOffset = baseBoxDirection.UpdatedBoundExtend - stackedBoxDirectionInY.UpdatedBoundExtend;
            var depthAlignmentOffset = baseBoxDirectionInY.UpdatedBoundExtend - stackedBoxDirectionInZ.UpdatedBoundExtend;

            DataModel.AlignmentOffset = new Vector2(depthAlignmentOffset, heightAlignmentOffset);
            DataModel.AlignmentDirectionY = baseBoxDirection.UpdatedDirection * invertDirectionInY;
            DataModel.AlignmentDirectionX = stackedBoxDirectionInZ.UpdatedDirection * invertDirectionInZ;
        }
    }

    //Stacking mode outside Y down
    public class OutsideStackingModeYdown : BaseStackingMode
    {
        //Stacking Mode
        public override StackingModeType Mode => StackingModeType.OutsideYDown;

        /// <summary>
        /// Uses the Up axis of the base box for the offset and the direction.
        /// </summary>
        protected override void ApplyOffsetAndDirection()
        {
            CameraToObjectDirection baseBoxDirection = GetBaseBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Up);
            CameraToObjectDirection stackedBoxDirection = GetStackedBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Up);

            // A positive base up direction is flipped here and kept in the Y up mode.
            int invertDirection = baseBoxDirection.IsInThePositiveDirection ? -1 : 1;

            // Example: a base up extent of 0.5 plus a stacked extent of 0.3 gives 0.8.
            DataModel.Offset = baseBoxDirection.UpdatedBoundExtend + stackedBoxDirection.UpdatedBoundExtend;
            DataModel.Direction = baseBoxDirection.UpdatedDirection * invertDirection;
        }

        /// <summary>
        /// Forward feeds AlignmentDirectionY and the y offset, and Right feeds AlignmentDirectionX
        /// and the x offset.
        /// </summary>
        protected override void ApplyAlignmentValues()
        {
            // Here baseBoxDirection is the base box's Forward direction.
            CameraToObjectDirection baseBoxDirection = GetBaseBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Forward);
            CameraToObjectDirection stackedBoxDirectionInZ = GetStackedBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Right);
            CameraToObjectDirection stackedBoxDirectionInY = GetStackedBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Forward);
            // Despite its InY suffix, this is the base box's Right direction, used for the x
            // offset.
            CameraToObjectDirection baseBoxDirectionInY = GetBaseBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Right);

            int invertDirectionInY = baseBoxDirection.IsInThePositiveDirection ? 1 : -1;
            int invertDirectionInZ = stackedBoxDirectionInZ.IsInThePositiveDirection ? 1 : -1;

            var heightAlignmentOffset = baseBoxDirection.UpdatedBoundExtend - stackedBoxDirectionInY.UpdatedBoundExtend;
            var depthAlignmentOffset = baseBoxDirectionInY.UpdatedBoundExtend - stackedBoxDirectionInZ.UpdatedBoundExtend;

            DataModel.AlignmentOffset = new Vector2(depthAlignmentOffset, heightAlignmentOffset);
            DataModel.AlignmentDirectionY = baseBoxDirection.UpdatedDirection * invertDirectionInY;
            DataModel.AlignmentDirectionX = stackedBoxDirectionInZ.UpdatedDirection * invertDirectionInZ;
        }
    }

    //Stacking mode outside Y up
    public class OutsideStackingModeYup : BaseStackingMode
    {
        //Stacking Mode
        public override StackingModeType Mode => StackingModeType.OutsideYUp;

        /// <summary>
        /// Same axis and summed offset as the outside Y down mode, with the sign of Direction
        /// reversed.
        /// </summary>
        protected override void ApplyOffsetAndDirection()
        {
            CameraToObjectDirection baseBoxDirection = GetBaseBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Up);
            CameraToObjectDirection stackedBoxDirection = GetStackedBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Up);

            // A positive base up direction keeps its sign here.
            int invertDirection = baseBoxDirection.IsInThePositiveDirection ? 1 : -1;

            DataModel.Offset = baseBoxDirection.UpdatedBoundExtend + stackedBoxDirection.UpdatedBoundExtend;
            DataModel.Direction = baseBoxDirection.UpdatedDirection * invertDirection;
        }

        /// <summary>
        /// Identical to the outside Y down alignment values.
        /// </summary>
        protected override void ApplyAlignmentValues()
        {
            CameraToObjectDirection baseBoxDirection = GetBaseBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Forward);
            CameraToObjectDirection stackedBoxDirectionInZ = GetStackedBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Right);
            CameraToObjectDirection stackedBoxDirectionInY = GetStackedBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Forward);
            CameraToObjectDirection baseBoxDirectionInY = GetBaseBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Right);

            int invertDirectionInY = baseBoxDirection.IsInThePositiveDirection ? 1 : -1;
            int invertDirectionInZ = stackedBoxDirectionInZ.IsInThePositiveDirection ? 1 : -1;

            var heightAlignmentOffset = baseBoxDirection.UpdatedBoundExtend - stackedBoxDirectionInY.UpdatedBoundExtend;
            var depthAlignmentOffset = baseBoxDirectionInY.UpdatedBoundExtend - stackedBoxDirectionInZ.UpdatedBoundExtend;

            DataModel.AlignmentOffset = new Vector2(depthAlignmentOffset, heightAlignmentOffset);
            DataModel.AlignmentDirectionY = baseBoxDirection.UpdatedDirection * invertDirectionInY;
            DataModel.AlignmentDirectionX = stackedBoxDirectionInZ.UpdatedDirection * invertDirectionInZ;
        }
    }

    //Stacking mode outside z down
    public class OutsideStackingModeZdown : BaseStackingMode
    {
        //Stacking Mode
        public override StackingModeType Mode => StackingModeType.OutsideZDown;

        /// <summary>
        /// Uses the Forward axis of the base box for the offset and the direction.
        /// </summary>
        protected override void ApplyOffsetAndDirection()
        {
            CameraToObjectDirection baseBoxDirection = GetBaseBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Forward);
            CameraToObjectDirection stackedBoxDirection = GetStackedBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Forward);

            // A positive base forward direction is flipped here and kept in the Z up mode.
            int invertDirection = baseBoxDirection.IsInThePositiveDirection ? -1 : 1;

            // Example: a base forward extent of 0.6 plus a stacked extent of 0.4 gives 1.0.
            DataModel.Offset = baseBoxDirection.UpdatedBoundExtend + stackedBoxDirection.UpdatedBoundExtend;
            DataModel.Direction = baseBoxDirection.UpdatedDirection * invertDirection;
        }

        /// <summary>
        /// Up feeds AlignmentDirectionY and the y offset, and Right feeds AlignmentDirectionX and
        /// the x offset.
        /// </summary>
        protected override void ApplyAlignmentValues()
        {
            CameraToObjectDirection baseBoxDirection = GetBaseBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Up);
            // Despite its InZ suffix, this is the stacked box's Right direction, which sets both
            // the x direction and its sign.
            CameraToObjectDirection stackedBoxDirectionInZ = GetStackedBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Right);
            CameraToObjectDirection stackedBoxDirectionInY = GetStackedBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Up);
            CameraToObjectDirection baseBoxDirectionInY = GetBaseBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Right);

            int invertDirectionInY = baseBoxDirection.IsInThePositiveDirection ? 1 : -1;
            int invertDirectionInZ = stackedBoxDirectionInZ.IsInThePositiveDirection ? 1 : -1;

            var heightAlignmentOffset = baseBoxDirection.UpdatedBoundExtend - stackedBoxDirectionInY.UpdatedBoundExtend;
            // Example: a base right extent of 1.0 and a stacked extent of 0.7 give an x offset of
            // 0.3.
            var depthAlignmentOffset = baseBoxDirectionInY.UpdatedBoundExtend - stackedBoxDirectionInZ.UpdatedBoundExtend;

            DataModel.AlignmentOffset = new Vector2(depthAlignmentOffset, heightAlignmentOffset);
            DataModel.AlignmentDirectionY = baseBoxDirection.UpdatedDirection * invertDirectionInY;
            DataModel.AlignmentDirectionX = stackedBoxDirectionInZ.UpdatedDirection * invertDirectionInZ;
        }
    }
}
