/*
 * Stacking mode that places the stacked box outside the base box along the camera-forward axis. It
 * fills the shared stacking model with offset, direction and alignment values.
 * StackingTool.UpdateStackedBoxPosition later moves the stacked box to the base position plus
 * Direction times Offset.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.StackTool
{
    using UnityEngine;

    public class OutsideStackingModeZup : BaseStackingMode
    {
        public override StackingModeType Mode => StackingModeType.OutsideZUp;

        protected override void ApplyOffsetAndDirection()
        {
            var baseBoxDirectionToCamera = this.GetBaseBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Forward);
            var stackedBoxDirectionToCamera = this.GetStackedBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Forward);

            // The base box's forward result decides the sign of the direction.
            int sign = baseBoxDirectionToCamera.IsInThePositiveDirection ? 1 : -1;

            // The extents are added, so extents of 0.5 and 0.3 give an Offset of 0.8, and the
            // stacked center ends up 0.8 from the base center.
            this.DataModel.Offset = baseBoxDirectionToCamera.UpdatedBoundExtend + stackedBoxDirectionToCamera.UpdatedBoundExtend;
            this.DataModel.Direction = baseBoxDirectionToCamera.UpdatedDirection * sign;
        }

        protected override void ApplyAlignmentValues()
        {
            var baseBoxDirectionToCameraV = this.GetBaseBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Up);
            var stackedBoxDirectionToCameraH = this.GetStackedBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Right);

            var stackedBoxDirectionToCameraV = this.GetStackedBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Up);
            var baseBoxDirectionToCameraH = this.GetBaseBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Right);

            // The vertical sign comes from the base box and the horizontal sign from the stacked
            // box.
            int signV = baseBoxDirectionToCameraV.IsInThePositiveDirection ? 1 : -1;
            int signH = stackedBoxDirectionToCameraH.IsInThePositiveDirection ? 1 : -1;

            // These are differences of extents: a base vertical extent of 1.0 and a stacked one of
            // 0.4 give 0.6, which the Up and Down vertical modes use as their offset.
            float extendV = baseBoxDirectionToCameraV.UpdatedBoundExtend - stackedBoxDirectionToCameraV.UpdatedBoundExtend;
            float extendH = baseBoxDirectionToCameraH.UpdatedBoundExtend - stackedBoxDirectionToCameraH.UpdatedBoundExtend;

            this.DataModel.AlignmentOffset = new Vector2(extendH, extendV);
            this.DataModel.AlignmentDirectionY = baseBoxDirectionToCameraV.UpdatedDirection * signV;
            this.DataModel.AlignmentDirectionX = stackedBoxDirectionToCameraH.UpdatedDirection * signH;
        }
    }
}
