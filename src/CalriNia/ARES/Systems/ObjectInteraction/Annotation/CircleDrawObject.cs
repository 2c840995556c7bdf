/*
 * Draws a circle annotation with a Shapes Disc. The first point fixes the center and turns the
 * disc toward the camera, and cursor movement then sets the radius. Ending the draw sizes a thin
 * square collider around the circle and matches the renderer and bounds-control bounds to it.
 * InitializeOnData rebuilds the same state from a saved CircleDrawItem.
 */
using Microsoft.MixedReality.Toolkit.Utilities;
using Shapes;
using UnityEngine;
using UtilityBox;


namespace CalriNia.ARES.Systems.ObjectInteraction.Annotation
{
    /// <summary>
    /// ExecuteAlways makes the Unity callbacks, Update included, also run in edit mode.
    /// </summary>
    [ExecuteAlways]
    public class CircleDrawObject : BaseDrawObject
    {
        #region Private Variables

        private const string CIRCLEDRAWOBJECT_NAME = "Circle Draw";
        private const AnnotationMode CIRCLE_ANNOTATION_MODE = AnnotationMode.CircleDraw;
        private const float COLLIDER_SIZE_OFFSET = 0.0065f;

        private Vector3 _previousPos;
        private Vector3 _centerPos;

        /// <summary>
        /// A small starting radius that stays until the cursor first moves.
        /// </summary>
        private float _radius = 0.001f;

        #endregion

        #region Properties

        protected override string DrawobjectName => CIRCLEDRAWOBJECT_NAME;
        protected override AnnotationMode _currentAnnotationMode => AnnotationMode.CircleDraw;

        private Disc _circleDrawObject => _drawObject.GetComponent<Disc>();
        public float Radius => _radius;

        #endregion

        #region Methods

        /// <summary>
        /// The cast throws InvalidCastException for data that is not a CircleDrawItem. _radius must
        /// be set before the base call, because that call ends in EndDrawing, which sizes the
        /// collider from it.
        /// </summary>
        public override void InitializeOnData(object annotationDataItem, int drawCounter)
        {
            var data = (CircleDrawItem)annotationDataItem;
            var color = ColorUtil.JsonToColor(data.ColorValue, default(Color));

            Id = data.Id;

            AnnotationThickness = data.Thickness;
            AnnotationColor = color;

            _radius = data.Radius;
            _circleDrawObject.Radius = data.Radius;
            _circleDrawObject.Thickness = data.Thickness;

            transform.localPosition = data.TransformInfo.LocalPosition;
            transform.localRotation = data.TransformInfo.LocalRotation;
            transform.localScale = data.TransformInfo.LocalScale;

            base.InitializeOnData(annotationDataItem, drawCounter);
        }

        /// <summary>
        /// The disc center stays at this point, and setting _isDrawing makes Update start calling
        /// ContinuousRender.
        /// </summary>
        protected override void SetFirstPoint(Vector3 firstPoint)
        {
            transform.position = firstPoint;
            _centerPos = firstPoint;
            _previousPos = firstPoint;
            _isDrawing = true;
            FaceToCamera();
        }

        protected override void SetAnnotationColor()
        {
            _circleDrawObject.Color = _annotationColor;
        }

        protected override void SetAnnotationThickness()
        {
            _circleDrawObject.Thickness = _annotationThickness;
        }

        /// <summary>
        /// A square collider centered on the disc, 2 × radius + 0.0065 per side and 0.001 deep; a
        /// radius of 0.05 gives 0.1065.
        /// </summary>
        protected override void SetCollider()
        {
            base.SetCollider();

            var centerColliderSize = new Vector3(0f, 0f, 0f);
            var boundsSize = new Vector3(
                (_radius * 2f) + COLLIDER_SIZE_OFFSET,
                (_radius * 2f) + COLLIDER_SIZE_OFFSET,
                0.001f);

            var box = _drawObject.GetComponent<BoxCollider>();

            box.center = centerColliderSize;
            box.size = boundsSize;
        }

        public override void EndDrawing()
        {
            base.EndDrawing();
            RecalculateBound();
        }

        /// <summary>
        /// The mesh is rebuilt first. The renderer bounds then take the collider's world center and
        /// size, and the bounds control refreshes so its handles match.
        /// </summary>
        public override void RecalculateBound()
        {
            _circleDrawObject.UpdateMesh(true);

            var collider = _drawObject.GetComponent<BoxCollider>();

            var bound = new Bounds
            {
                center = collider.bounds.center,
                size = collider.size,
                extents = collider.size / 2
            };

            _circleDrawObject.rnd.bounds = bound;

            _boundsControl.UpdateBounds();
        }

        protected override void ContinuousRender()
        {
            var curPos = _cursorTransform.position;

            // Moves of 0.0005 or less are ignored. The radius is the distance from center to
            // cursor: center (0,0,0) and cursor (0.03,0.04,0) give 0.05.
            if (Vector3.Distance(_previousPos, curPos) > 0.0005f)
            {
                var radius = Vector3.Distance(_centerPos, curPos);
                _previousPos = curPos;

                _radius = radius;

                _circleDrawObject.Radius = _radius;
            }
        }

        /// <summary>
        /// After ResetTransform the rotation is identity, so the result is a look rotation whose
        /// forward axis points from the camera toward the disc.
        /// </summary>
        private void FaceToCamera()
        {
            var transformRotation = transform.rotation;

            var lookRotation = Quaternion.LookRotation(-(CameraCache.Main.transform.position - transform.position));

            transformRotation *= lookRotation;
            transform.rotation = transformRotation;
        }

        #endregion
    }
}
