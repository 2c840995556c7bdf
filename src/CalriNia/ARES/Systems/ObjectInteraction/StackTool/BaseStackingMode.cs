using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.StackTool
{
    //This class is the base class for all the different kinds of stacking modes.
    public class BaseStackingMode : System.IEquatable<BaseStackingMode>
    {
        #region Public Values

        //Return the stacking mode
        public virtual StackingModeType Mode => StackingModeType.None;

        //StackingService
        public StackingTool _stackingTool { get; set; } = null;

        //Data model of the stacking tool
        public StackingModel DataModel => _stackingTool.DataModel;

        //References to vertical and horizontal alignment modes
        public BaseVerticalAlignMode VerticalAlignmentMode => DataModel.VerticalAlignMode;
        public BaseHorAlignmentMode HorizontalAlignmentMode => DataModel.HorAlignmentMode;

        //References to stacked and base boxes
        public Transform StackedBoxTransform => _stackingTool.StackedBox.transform;
        /// <summary>
        /// These and the properties above dereference _stackingTool on every access.
        /// SetStackingService must run before Apply, Reset or SwitchSides, or these throw a null
        /// reference.
        /// </summary>
        public Vector3 BaseBoxExtents => _stackingTool.BaseBox.BoundsExtents;
        public Vector3 StackedBoxExtents => _stackingTool.StackedBox.BoundsExtents;
        public Transform BaseBoxTransform => _stackingTool.BaseBox.transform;

        //Helper vectors
        public bool IsCloseToRightVector = false;
        public Vector3 VectorUp = Vector3.zero;
        public Vector3 VectorForward = Vector3.zero;
        public Vector3 VectorRight = Vector3.zero;

        //Auxiliary Values
        private CameraToObjectDirection _upToCameraBaseBoxDirection = new CameraToObjectDirection();
        private CameraToObjectDirection _forwardToCameraBaseBoxDirection = new CameraToObjectDirection();
        private CameraToObjectDirection _rightToCameraBaseBoxDirection = new CameraToObjectDirection();
        private CameraToObjectDirection _upToCameraStackedBoxDirection = new CameraToObjectDirection();
        private CameraToObjectDirection _forwardToCameraStackedBoxDirection = new CameraToObjectDirection();
        private CameraToObjectDirection _rightToCameraStackedBoxDirection = new CameraToObjectDirection();

        public bool isForwardPositive = false;

        public int ForwardDirectionForward = 0;
        public int ForwardDirectionBackward = 0;

        public int RightDirectionRight = 0;
        public int RightDirectionLeft = 0;

        #endregion

        #region Private Values
        // cache the camera transform
        private Transform cameraTransform;

        private Vector3 heading;
        #endregion

        #region Public Functions

        //Switches sides of the stacked box
        public void SwitchSides()
        {
            // Asks for the centre mode of the side opposite to this mode's side.
            if (Mode >= StackingModeType.OutsideCenter)
            {
                _stackingTool.UpdateStackingMode(new InsideStackingModeCenter());
            }
            else
            {
                _stackingTool.UpdateStackingMode(new OutsideStackingModeCenter());
            }
        }

        //Resets stacking box to default position
        public void Reset()
        {
            // The centre alignment modes return a zero vector and a zero offset, so after a reset
            // the shift in ShiftStackedBox adds nothing.
            _stackingTool.UpdateStackingMode(new InsideStackingModeCenter());
            _stackingTool.UpdateVerticalAlignmentMode(new VerticalAlignModeCenter());
            _stackingTool.UpdateHorizontalAlignmentMode(new HorAlignmentModeCenter());
        }

        //Applies the calculated modifications to the stacked box
        public void Apply()
        {
            // Order matters. UpdateDirection fills the six camera-relative axis records that
            // ApplyOffsetAndDirection and ApplyAlignmentValues read. Without it they would use the
            // records from the previous Apply.
            UpdateDirection();
            ApplyOffsetAndDirection();
            // Taken after Offset and Direction are written. ApplyAlignment adds its shift to this
            // returned position, not to the box's earlier position.
            var workingPosition = _stackingTool.UpdateStackedBoxPosition();
            ApplyAlignment(workingPosition);
        }

        //Applies the alignemnt to the stacked box
        private void ApplyAlignment(Vector3 sentPosition)
        {
            // Alignment values must reach the data model first, because the left and right
            // horizontal modes read them when ShiftStackedBox asks for direction and offset.
            ApplyAlignmentValues();
            ShiftStackedBox(sentPosition);
        }

        //Sets the alignment values; the centre modes use this default, the other modes override it
        protected virtual void ApplyAlignmentValues()
        {
            // Clears the alignment offset and directions so nothing from a previous mode carries
            // into left or right horizontal alignment.
            DataModel.AlignmentOffset = Vector2.zero;
            DataModel.AlignmentDirectionY = Vector3.zero;
            DataModel.AlignmentDirectionX = Vector3.zero;
        }

        //Shift the stacked box on both the horizontal and vertical axis
        private void ShiftStackedBox(in Vector3 sentPosition)
        {
            var verticalAlignment = GetVerticalAlignment();
            var verticalAlignmentOffset = GetVerticalAlignmentOffset();

            var horAlignment = GetHorizontalAlignment();
            var horAlignmentOffset = GetHorizontalAlignmentOffset();

            // Each alignment is a direction scaled by its offset, and a centre mode contributes
            // zero. Example: vertical (0,1,0) with offset 0.2 and horizontal centre gives
            // sentPosition + (0,0.2,0).
            var vertDirectionWithOffset = verticalAlignment * verticalAlignmentOffset;
            var horDirectionWithOffset = horAlignment * horAlignmentOffset;

            var newPosition = sentPosition + vertDirectionWithOffset + horDirectionWithOffset;
            // Only the position changes; the stacked box keeps its current rotation.
            _stackingTool.StackedBox.UpdatePosition(newPosition, _stackingTool.StackedBox.Rotation);
        }

        //Method should update direction and offset
        protected virtual void ApplyOffsetAndDirection()
        {
            // Clears both values so nothing from an earlier mode carries into the position.
            DataModel.Offset = 0f;
            DataModel.Direction = Vector3.zero;
        }

        //Getter for vertical alignment vector
        private Vector3 GetVerticalAlignment()
        {
            return VerticalAlignmentMode.VerticalAlignment;
        }

        //Getter for vertical alignment offset
        private float GetVerticalAlignmentOffset()
        {
            return VerticalAlignmentMode.VerticalAlignmentOffset;
        }

        //Getter for horizontal alignment mode
        private Vector3 GetHorizontalAlignment()
        {
            return HorizontalAlignmentMode.HorizontalAlignment;
        }

        //Getter for horizontal alignment offset
        private float GetHorizontalAlignmentOffset()
        {
            return HorizontalAlignmentMode.HorizontalAlignmentOffset;
        }

        //StackingService Setter
        public void SetStackingService(StackingTool stackingTool)
        {
            _stackingTool = stackingTool;
        }

        //Return the hashcode
        public override int GetHashCode()
        {
            // Hash and equality use only Mode. Two instances of the same mode class are equal even
            // when tied to different stacking tools.
            return Mode.GetHashCode();
        }

        public bool Equals(BaseStackingMode other)
        {
            // A null argument never equals a mode.
            if (other == null)
            {
                return false;
            }

            return Mode.Equals(other.Mode);
        }

        //Return if same as object
        public override bool Equals(object obj)
        {
            // Anything that is not a BaseStackingMode becomes null through the cast and so
            // compares unequal.
            return Equals(obj as BaseStackingMode);
        }
        #endregion

        #region Private methods

        //Update direction vectors 
        private void UpdateDirection()
        {

            // Camera.main is looked up on each call. With no camera tagged MainCamera it is null
            // and this line throws.
            var cameraTransform = Camera.main.transform;

            // Calculate Base Box directions.
            var upBaseCameraData = new CameraToObjectDirectionData(BaseBoxTransform, cameraTransform, CameraToObjectDirection.NewDirection.Up, BaseBoxExtents);
            // Each box is measured with its own extents. All six records are recomputed on every
            // Apply, so the chosen faces follow the viewer.
            _upToCameraBaseBoxDirection.Calculate(upBaseCameraData);

            var forwardBaseCameraData = new CameraToObjectDirectionData(BaseBoxTransform, cameraTransform, CameraToObjectDirection.NewDirection.Forward, BaseBoxExtents);
            _forwardToCameraBaseBoxDirection.Calculate(forwardBaseCameraData);

            var rightBaseCameraData = new CameraToObjectDirectionData(BaseBoxTransform, cameraTransform, CameraToObjectDirection.NewDirection.Right, BaseBoxExtents);
            _rightToCameraBaseBoxDirection.Calculate(rightBaseCameraData);

            // Calculate stacked Box Directions.
            var upStackedCameraData = new CameraToObjectDirectionData(StackedBoxTransform, cameraTransform, CameraToObjectDirection.NewDirection.Up, StackedBoxExtents);
            _upToCameraStackedBoxDirection.Calculate(upStackedCameraData);

            var forwardStackedCameraData = new CameraToObjectDirectionData(StackedBoxTransform, cameraTransform, CameraToObjectDirection.NewDirection.Forward, StackedBoxExtents);
            _forwardToCameraStackedBoxDirection.Calculate(forwardStackedCameraData);

            var rightStackedCameraData = new CameraToObjectDirectionData(StackedBoxTransform, cameraTransform, CameraToObjectDirection.NewDirection.Right, StackedBoxExtents);
            _rightToCameraStackedBoxDirection.Calculate(rightStackedCameraData);
        }

        //Returns axis direction of base box
        public CameraToObjectDirection GetBaseBoxDirectionToCamera(CameraToObjectDirection.NewDirection direction)
        {
            // Matches on each record's DefaultDirectionType. Any direction matching neither the up
            // nor the forward record returns the right record.
            if (_upToCameraBaseBoxDirection.DefaultDirectionType == direction)
            {
                return _upToCameraBaseBoxDirection;
            }

            if (_forwardToCameraBaseBoxDirection.DefaultDirectionType == direction)
            {
                return _forwardToCameraBaseBoxDirection;
            }

            return _rightToCameraBaseBoxDirection;
        }

        //Returns axis direction of stacked box
        public CameraToObjectDirection GetStackedBoxDirectionToCamera(CameraToObjectDirection.NewDirection direction)
        {
            // Same lookup as for the base box, over the stacked box records.
            if (_upToCameraStackedBoxDirection.DefaultDirectionType == direction)
            {
                return _upToCameraStackedBoxDirection;
            }

            if (_forwardToCameraStackedBoxDirection.DefaultDirectionType == direction)
            {
                return _forwardToCameraStackedBoxDirection;
            }

            return _rightToCameraStackedBoxDirection;
        }

        #endregion
    }
}
