using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.MRTK.BoundingBox
{
    /// <summary>
    /// Bounding box rig of the manipulation widget: the box around the target with its edges,
    /// scale handles and rotation handles. The widget resizes the rig when the manipulated
    /// objects or the viewing distance change.
    /// </summary>
    public class CalriNiaBoundingBox : Microsoft.MixedReality.Toolkit.UI.BoundingBox
    {
        [SerializeField] private BoundingBoxActivationType _activation = BoundingBoxActivationType.ActivateOnStart;
        [SerializeField] private BoundsCalculationMethod _boundsCalculationMethod = BoundsCalculationMethod.RendererOverCollider;
        [SerializeField] private FlattenModeType _flattenAxis = FlattenModeType.DoNotFlatten;
        [SerializeField] private WireframeType _wireframeShape = WireframeType.Cubic;

        [SerializeField] private float _wireframeEdgeRadius = 0.001f;
        [SerializeField] private float _scaleHandleSize = 0.016f;
        [SerializeField] private float _rotationHandleSize = 0.016f;

        public BoundingBoxActivationType Activation => _activation;
        public BoundsCalculationMethod BoundsCalculationMethod => _boundsCalculationMethod;
        public FlattenModeType FlattenAxis => _flattenAxis;
        public WireframeType WireframeShape => _wireframeShape;

        public float WireframeEdgeRadius => _wireframeEdgeRadius;
        public float ScaleHandleSize => _scaleHandleSize;
        public float RotationHandleSize => _rotationHandleSize;

        /// <summary>
        /// Sets edge radius and both handle sizes at once.
        /// </summary>
        public void UpdateRig(float edgeRadius, float scaleHandleSize, float rotationHandleSize)
        {
            _wireframeEdgeRadius = edgeRadius;
            UpdateHandle(scaleHandleSize, rotationHandleSize);
        }

        /// <summary>
        /// Sets the size of the scale and the rotation handles; the edges stay as they are.
        /// </summary>
        public void UpdateHandle(float scaleHandleSize, float rotationHandleSize)
        {
            _scaleHandleSize = scaleHandleSize;
            _rotationHandleSize = rotationHandleSize;
        }
    }
}
