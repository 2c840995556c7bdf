/*
 * Defines the inside stacking modes, which keep the stacked box within the base box's extents
 * along one axis of the base box. Apply first refreshes the camera-relative axis directions of
 * both boxes. Each mode's ApplyOffsetAndDirection then writes DataModel.Offset and
 * DataModel.Direction, and the stacking tool updates the stacked box position. After that,
 * ApplyAlignmentValues writes AlignmentOffset, AlignmentDirectionX and AlignmentDirectionY for the
 * final alignment shift. The X modes use the Right axis, the Y modes Up and the Z modes Forward.
 * Each down and up pair differs only in the sign of Direction, and the offset along the axis is
 * the base extent minus the stacked extent.
 */
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.StackTool
{
    //Stacking mode inside center
    public class InsideStackingModeCenter : BaseStackingMode
    {
        //Stacking Mode
        public override StackingModeType Mode => StackingModeType.InsideCenter;

        /// <summary>
        /// The centre mode has no axis to push along, so it clears both values. It keeps the base
        /// ApplyAlignmentValues, which also clears AlignmentOffset and both alignment directions,
        /// so a left or right horizontal alignment has nothing to shift by here.
        /// </summary>
        protected override void ApplyOffsetAndDirection()
        {
            // Both values are written on every Apply, so an offset left in the shared data model
            // by a previous mode is overwritten with zero.
            DataModel.Offset = 0f;
            DataModel.Direction = Vector3.zero;
        }
    }

    //Stacking mode inside x down
    public class InsideStackingModeXdown : BaseStackingMode
    {
        //Stacking Mode
        public override StackingModeType Mode => StackingModeType.InsideXDown;

        /// <summary>
        /// Uses the Right axis of the base box. The direction objects are filled by
        /// UpdateDirection, which Apply runs just before this method, so a call outside Apply reads
        /// whatever the last Apply computed.
        /// </summary>
        protected override void ApplyOffsetAndDirection()
        {
            // The lookups match on DefaultDirectionType; a type that matches neither the up nor
            // the forward object falls back to the right one.
            CameraToObjectDirection baseBoxDirection = GetBaseBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Right);
            CameraToObjectDirection stackedBoxDirection = GetStackedBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Right);

            // A positive base right direction keeps its sign and a negative one is flipped.
            // InsideStackingModeXup uses the opposite pair, so for the same camera view the two
            // modes point opposite ways.
            int invertDirection = baseBoxDirection.IsInThePositiveDirection ? 1 : -1;

            // Example: a base right extent of 1.0 and a stacked extent of 0.25 give an offset of
            // 0.75. A stacked box wider than the base on this axis gives a negative offset, e.g.
            // 0.5 − 1.0 = −0.5.
            DataModel.Offset = baseBoxDirection.UpdatedBoundExtend - stackedBoxDirection.UpdatedBoundExtend;
            // With IsInThePositiveDirection true, a base UpdatedDirection d stays d here and
            // becomes −d in the X up mode.
            DataModel.Direction = baseBoxDirection.UpdatedDirection * invertDirection;
        }

        /// <summary>
        /// Runs after the stacking tool has placed the box. The Up axis feeds AlignmentDirectionY
        /// and the y offset, and the Forward axis feeds AlignmentDirectionX and the x offset; these
        /// are the two axes other than the Right push axis.
        /// </summary>
        protected override void ApplyAlignmentValues()
        {
            CameraToObjectDirection baseBoxDirection = GetBaseBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Up);
            CameraToObjectDirection stackedBoxDirectionInZ = GetStackedBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Forward);
            CameraToObjectDirection stackedBoxDirectionInY = GetStackedBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Up);
            // Despite its InY suffix, this is the base box's Forward direction, paired with the
            // stacked box's Forward direction for the x component.
            CameraToObjectDirection baseBoxDirectionInY = GetBaseBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Forward);

            // The y sign follows the base box's Up direction, while the x sign below follows the
            // stacked box's Forward direction rather than the base box's.
            int invertDirectionInY = baseBoxDirection.IsInThePositiveDirection ? 1 : -1;
            int invertDirectionInZ = stackedBoxDirectionInZ.IsInThePositiveDirection ? 1 : -1;

            // Example: a base up extent of 1.0 and a stacked extent of 0.4 give a height offset of
            // 0.6.
            var heightAlignmentOffset = baseBoxDirection.UpdatedBoundExtend - stackedBoxDirectionInY.UpdatedBoundExtend;
            // Example: a base forward extent of 0.8 and a stacked extent of 0.3 give a depth
            // offset of 0.5.
            var depthAlignmentOffset = baseBoxDirectionInY.UpdatedBoundExtend - stackedBoxDirectionInZ.UpdatedBoundExtend;

            // The x component holds the depth value and y the height value. HorAlignmentModeLeft
            // and HorAlignmentModeRight read x with AlignmentDirectionX, so with the numbers above
            // a right alignment moves the box 0.5 along AlignmentDirectionX and a left alignment
            // 0.5 the other way.
            DataModel.AlignmentOffset = new Vector2(depthAlignmentOffset, heightAlignmentOffset);
            DataModel.AlignmentDirectionY = baseBoxDirection.UpdatedDirection * invertDirectionInY;
            DataModel.AlignmentDirectionX = stackedBoxDirectionInZ.UpdatedDirection * invertDirectionInZ;
        }
    }

    //Stacking mode inside X up
    public class InsideStackingModeXup : BaseStackingMode
    {
        //Stacking Mode
        public override StackingModeType Mode => StackingModeType.InsideXUp;

        /// <summary>
        /// Same axis and offset as the X down mode, but with the sign of Direction reversed.
        /// </summary>
        protected override void ApplyOffsetAndDirection()
        {
            CameraToObjectDirection baseBoxDirection = GetBaseBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Right);
            CameraToObjectDirection stackedBoxDirection = GetStackedBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Right);

            // The sign pair is swapped from X down: a positive base right direction is flipped
            // here.
            int invertDirection = baseBoxDirection.IsInThePositiveDirection ? -1 : 1;

            DataModel.Offset = baseBoxDirection.UpdatedBoundExtend - stackedBoxDirection.UpdatedBoundExtend;
            DataModel.Direction = baseBoxDirection.UpdatedDirection * invertDirection;
        }

        /// <summary>
        /// Identical to the X down alignment values, so both ends of the X axis align the same way.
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

    //Stacking mode inside Y down
    public class InsideStackingModeYdown : BaseStackingMode
    {
        //Stacking Mode
        public override StackingModeType Mode => StackingModeType.InsideYDown;

        /// <summary>
        /// Uses the Up axis of the base box for both the offset and the direction.
        /// </summary>
        protected override void ApplyOffsetAndDirection()
        {
            CameraToObjectDirection baseBoxDirection = GetBaseBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Up);
            CameraToObjectDirection stackedBoxDirection = GetStackedBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Up);

            // A positive base up direction is flipped here and kept in the Y up mode. Example: an
            // UpdatedDirection u with IsInThePositiveDirection true becomes −u.
            int invertDirection = baseBoxDirection.IsInThePositiveDirection ? -1 : 1;

            // Example: a base up extent of 1.2 minus a stacked extent of 0.2 gives an offset of
            // 1.0.
            DataModel.Offset = baseBoxDirection.UpdatedBoundExtend - stackedBoxDirection.UpdatedBoundExtend;
            DataModel.Direction = baseBoxDirection.UpdatedDirection * invertDirection;
        }

        /// <summary>
        /// With Up as the push axis, Forward feeds AlignmentDirectionY and the y offset, and Right
        /// feeds AlignmentDirectionX and the x offset.
        /// </summary>
        protected override void ApplyAlignmentValues()
        {
            // Here baseBoxDirection is the base box's Forward direction, not Up as in the X modes.
            CameraToObjectDirection baseBoxDirection = GetBaseBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Forward);
            CameraToObjectDirection stackedBoxDirectionInZ = GetStackedBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Right);
            CameraToObjectDirection stackedBoxDirectionInY = GetStackedBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Forward);
            // Despite its InY suffix, this is the base box's Right direction, paired with the
            // stacked box's Right direction for the x component.
            CameraToObjectDirection baseBoxDirectionInY = GetBaseBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Right);

            int invertDirectionInY = baseBoxDirection.IsInThePositiveDirection ? 1 : -1;
            // The x sign comes from the stacked box's Right direction.
            int invertDirectionInZ = stackedBoxDirectionInZ.IsInThePositiveDirection ? 1 : -1;

            var heightAlignmentOffset = baseBoxDirection.UpdatedBoundExtend - stackedBoxDirectionInY.UpdatedBoundExtend;
            var depthAlignmentOffset = baseBoxDirectionInY.UpdatedBoundExtend - stackedBoxDirectionInZ.UpdatedBoundExtend;

            DataModel.AlignmentOffset = new Vector2(depthAlignmentOffset, heightAlignmentOffset);
            DataModel.AlignmentDirectionY = baseBoxDirection.UpdatedDirection * invertDirectionInY;
            DataModel.AlignmentDirectionX = stackedBoxDirectionInZ.UpdatedDirection * invertDirectionInZ;
        }
    }

    //Stacking mode inside Y up
    public class InsideStackingModeYup : BaseStackingMode
    {
        //Stacking Mode
        public override StackingModeType Mode => StackingModeType.InsideYUp;

        /// <summary>
        /// Same axis and offset as the Y down mode, but with the sign of Direction reversed.
        /// </summary>
        protected override void ApplyOffsetAndDirection()
        {
            CameraToObjectDirection baseBoxDirection = GetBaseBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Up);
            CameraToObjectDirection stackedBoxDirection = GetStackedBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Up);

            // A positive base up direction keeps its sign here.
            int invertDirection = baseBoxDirection.IsInThePositiveDirection ? 1 : -1;

            DataModel.Offset = baseBoxDirection.UpdatedBoundExtend - stackedBoxDirection.UpdatedBoundExtend;
            DataModel.Direction = baseBoxDirection.UpdatedDirection * invertDirection;
        }

        /// <summary>
        /// Identical to the Y down alignment values.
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

    //Stacking mode inside z down
    public class InsideStackingModeZdown : BaseStackingMode
    {
        //Stacking Mode
        public override StackingModeType Mode => StackingModeType.InsideZDown;

        /// <summary>
        /// Uses the Forward axis of the base box for both the offset and the direction.
        /// </summary>
        protected override void ApplyOffsetAndDirection()
        {
            CameraToObjectDirection baseBoxDirection = GetBaseBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Forward);
            CameraToObjectDirection stackedBoxDirection = GetStackedBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Forward);

            // A positive base forward direction is flipped here and kept in the Z up mode.
            int invertDirection = baseBoxDirection.IsInThePositiveDirection ? -1 : 1;

            DataModel.Offset = baseBoxDirection.UpdatedBoundExtend - stackedBoxDirection.UpdatedBoundExtend;
            DataModel.Direction = baseBoxDirection.UpdatedDirection * invertDirection;
        }

        /// <summary>
        /// With Forward as the push axis, Up feeds AlignmentDirectionY and the y offset, and Right
        /// feeds AlignmentDirectionX and the x offset.
        /// </summary>
        protected override void ApplyAlignmentValues()
        {
            CameraToObjectDirection baseBoxDirection = GetBaseBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Up);
            CameraToObjectDirection stackedBoxDirectionInX = GetStackedBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Right);
            CameraToObjectDirection stackedBoxDirectionInY = GetStackedBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Up);
            CameraToObjectDirection baseBoxDirectionInY = GetBaseBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Right);

            int invertDirectionInY = baseBoxDirection.IsInThePositiveDirection ? 1 : -1;
            // Despite its InZ suffix, this is the sign of the stacked box's Right direction.
            int invertDirectionInZ = stackedBoxDirectionInX.IsInThePositiveDirection ? 1 : -1;

            var heightAlignmentOffset = baseBoxDirection.UpdatedBoundExtend - stackedBoxDirectionInY.UpdatedBoundExtend;
            // Example: a base right extent of 0.9 and a stacked extent of 0.4 give an x offset of
            // 0.5.
            var depthAlignmentOffset = baseBoxDirectionInY.UpdatedBoundExtend - stackedBoxDirectionInX.UpdatedBoundExtend;

            DataModel.AlignmentOffset = new Vector2(depthAlignmentOffset, heightAlignmentOffset);
            DataModel.AlignmentDirectionY = baseBoxDirection.UpdatedDirection * invertDirectionInY;
            DataModel.AlignmentDirectionX = stackedBoxDirectionInX.UpdatedDirection * invertDirectionInZ;
        }
    }

    //Stacking mode inside Z up
    public class InsideStackingModeZup : BaseStackingMode
    {
        //Stacking Mode
        public override StackingModeType Mode => StackingModeType.InsideZUp;

        /// <summary>
        /// Same axis and offset as the Z down mode, but with the sign of Direction reversed.
        /// </summary>
        protected override void ApplyOffsetAndDirection()
        {
            CameraToObjectDirection baseBoxDirection = GetBaseBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Forward);
            CameraToObjectDirection stackedBoxDirection = GetStackedBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Forward);

            // A positive base forward direction keeps its sign here.
            int invertDirection = baseBoxDirection.IsInThePositiveDirection ? 1 : -1;

            DataModel.Offset = baseBoxDirection.UpdatedBoundExtend - stackedBoxDirection.UpdatedBoundExtend;
            DataModel.Direction = baseBoxDirection.UpdatedDirection * invertDirection;
        }

        /// <summary>
        /// Identical to the Z down alignment values.
        /// </summary>
        protected override void ApplyAlignmentValues()
        {
            CameraToObjectDirection baseBoxDirection = GetBaseBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Up);
            CameraToObjectDirection stackedBoxDirectionInX = GetStackedBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Right);
            CameraToObjectDirection stackedBoxDirectionInY = GetStackedBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Up);
            CameraToObjectDirection baseBoxDirectionInY = GetBaseBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Right);

            int invertDirectionInY = baseBoxDirection.IsInThePositiveDirection ? 1 : -1;
            int invertDirectionInZ = stackedBoxDirectionInX.IsInThePositiveDirection ? 1 : -1;

            var heightAlignmentOffset = baseBoxDirection.UpdatedBoundExtend - stackedBoxDirectionInY.UpdatedBoundExtend;
            var depthAlignmentOffset = baseBoxDirectionInY.UpdatedBoundExtend - stackedBoxDirectionInX.UpdatedBoundExtend;

            DataModel.AlignmentOffset = new Vector2(depthAlignmentOffset, heightAlignmentOffset);
            DataModel.AlignmentDirectionY = baseBoxDirection.UpdatedDirection * invertDirectionInY;
            DataModel.AlignmentDirectionX = stackedBoxDirectionInX.UpdatedDirection * invertDirectionInZ;
        }
    }
}
