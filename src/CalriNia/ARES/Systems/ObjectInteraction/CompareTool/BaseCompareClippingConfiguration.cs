/*
 * Computes where to place and how to size a clipping shape that compares objects along one axis,
 * based on how the camera sees the base object. SetComparingModel stores the comparing tool. Only
 * when that tool's base element has a model does it recompute three camera-relative directions for
 * the model's transform and then call the virtual UpdateConfiguration. Each axis subclass starts
 * from one local direction, finds which direction it was remapped to, and copies rotation, scale
 * and movement axis from that entry. CreateCompareMode maps an axis to its subclass.
 */
using UnityEngine;
using CalriNia.ARES.Systems.ObjectInteraction.StackTool;

namespace CalriNia.ARES.Systems.ObjectInteraction.CompareTool
{
    public class BaseCompareClippingConfiguration
    {
        // Sets the parameters for the box, plane, sphere etc
        public Vector3 BaseRotation = Vector3.zero;
        public Vector3 Scale = Vector3.zero;
        /// <summary>
        /// MovementAxis comes from the remapped direction's data, while each subclass fixes
        /// MovementType to its own axis, so the two can differ.
        /// </summary>
        public CompareAxis MovementAxis;
        public CompareAxis MovementType;
        
        //This is the offset that is given to the plane so it can move out of the bounding box to give the transitioning effect
        public float Offset;
        
        /// <summary>
        /// Assigned only through SetComparingModel.
        /// </summary>
        public ComparingTool ComparingTool { get; private set; }
        
        /// <summary>
        /// Cached by UpdateDirection from the base model's node, so it stays null until a base
        /// model exists.
        /// </summary>
        private Transform BaseBoxTransform;
        
        /// <summary>
        /// There is one direction result per local axis: Up with Y, Forward with Z, Right with X.
        /// Calculate refills them in place, and GetBaseBoxDirectionToCamera picks among them.
        /// </summary>
        private CameraToObjectDirection _upToCameraBaseBoxDirection = new CameraToObjectDirection();
        private CameraToObjectDirection _forwardToCameraBaseBoxDirection = new CameraToObjectDirection();
        private CameraToObjectDirection _rightToCameraBaseBoxDirection = new CameraToObjectDirection();
        public bool IsRightTheForward = false;

        // Used to assign the comparing tool 
        public void SetComparingModel(ComparingTool stackingDataModel)
        {
            ComparingTool = stackingDataModel;
            // These early returns leave the direction objects and the configuration fields as they
            // were, either the defaults or the last computed values.
            if (ComparingTool.BaseElement == null)
            {
                return;
            }
                
            if (ComparingTool.BaseElement.Model == null)
            {
                return;
            }
            
            // The order matters because UpdateConfiguration reads the direction objects, so they
            // must first be recomputed for the current camera pose.
            UpdateDirection();
            UpdateConfiguration();
        }

        // Update the vector that indicates the direction of the view of the base object
        private void UpdateDirection()
        {
            BaseBoxTransform = ComparingTool.BaseElement.Model.ModelNode.transform;
            // This needs a camera tagged MainCamera, because Camera.main is null when there is
            // none.
            Transform cameraTransform = Camera.main.transform;
            var upDirectionData = new CameraToObjectDirectionData(BaseBoxTransform, cameraTransform,
                CameraToObjectDirection.NewDirection.Up, CompareAxis.YAxis);
            
            _upToCameraBaseBoxDirection.Calculate(upDirectionData);
            
            var forwardDirectionData = new CameraToObjectDirectionData(BaseBoxTransform, cameraTransform,
                CameraToObjectDirection.NewDirection.Forward, CompareAxis.ZAxis);
            
            _forwardToCameraBaseBoxDirection.Calculate(forwardDirectionData);
            
            var rightDirectionData = new CameraToObjectDirectionData(BaseBoxTransform, cameraTransform,
                CameraToObjectDirection.NewDirection.Right, CompareAxis.XAxis);
            
            _rightToCameraBaseBoxDirection.Calculate(rightDirectionData);
        }
        
        /// <summary>
        /// Compares the requested direction with the DefaultDirectionType of the up entry, then of
        /// the forward entry. Any other value, including Right, returns the right entry.
        /// </summary>
        public CameraToObjectDirection GetBaseBoxDirectionToCamera(CameraToObjectDirection.NewDirection direction)
        {
            if (_upToCameraBaseBoxDirection.DefaultDirectionType == direction)
                return _upToCameraBaseBoxDirection;

            if (_forwardToCameraBaseBoxDirection.DefaultDirectionType == direction)
                return _forwardToCameraBaseBoxDirection;

            return _rightToCameraBaseBoxDirection;
        }

        /// <summary>
        /// The base version does nothing, so a plain base instance keeps zero rotation and scale.
        /// </summary>
        public virtual void UpdateConfiguration()
        {
            // This is the base class for the clipping configuration.s
            // The parameters are defined in the derived classes.

        }
        
        public static BaseCompareClippingConfiguration CreateCompareMode(CompareAxis compareType)
        {
            switch (compareType)
            {
                case CompareAxis.XAxis:
                    return new CompareXAxis();
                case CompareAxis.YAxis:
                    return new CompareYAxis();
                case CompareAxis.ZAxis:
                    return new CompareZAxis();
                // Any enum value that is not listed also yields the X-axis configuration.
                default:
                    return new CompareXAxis();
            }
        }
    }

    public class CompareXAxis : BaseCompareClippingConfiguration
    {
        public override void UpdateConfiguration()
        {
            MovementType = CompareAxis.XAxis;
            
            // The lookup takes two steps. The Right entry's UpdatedDirectionType names the
            // direction the object's right axis maps to, and the entry for that direction then
            // supplies rotation, scale and movement axis for that same type. Example: if Right was
            // updated to Forward, all three values come from the forward entry queried with
            // Forward.
            CameraToObjectDirection data = GetBaseBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Right);

            CameraToObjectDirection calcData = GetBaseBoxDirectionToCamera(data.UpdatedDirectionType);

            BaseRotation = calcData.Data.GetRotation(data.UpdatedDirectionType);
            Scale = calcData.Data.GetScale(data.UpdatedDirectionType);
            MovementAxis = calcData.Data.MovementAxis;
        }
    }

    public class CompareYAxis : BaseCompareClippingConfiguration
    {
        public override void UpdateConfiguration()
        {
            MovementType = CompareAxis.YAxis;

            // This is the same two-step lookup as the X variant, starting from Up.
            CameraToObjectDirection data = GetBaseBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Up);

            CameraToObjectDirection calcData = GetBaseBoxDirectionToCamera(data.UpdatedDirectionType);

            BaseRotation = calcData.Data.GetRotation(data.UpdatedDirectionType);
            Scale = calcData.Data.GetScale(data.UpdatedDirectionType);
            MovementAxis = calcData.Data.MovementAxis;
        }
    }

    public class CompareZAxis : BaseCompareClippingConfiguration
    {
        public override void UpdateConfiguration()
        {
            MovementType = CompareAxis.ZAxis;

            // This is the same two-step lookup, starting from Forward.
            CameraToObjectDirection data = GetBaseBoxDirectionToCamera(CameraToObjectDirection.NewDirection.Forward);

            CameraToObjectDirection calcData = GetBaseBoxDirectionToCamera(data.UpdatedDirectionType);

            BaseRotation = calcData.Data.GetRotation(data.UpdatedDirectionType);
            Scale = calcData.Data.GetScale(data.UpdatedDirectionType);
            MovementAxis = calcData.Data.MovementAxis;
        }
    }
}
