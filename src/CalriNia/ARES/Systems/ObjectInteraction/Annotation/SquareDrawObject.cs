/*
 * Draws a square outline, centred where drawing starts, as a Shapes Rectangle that grows as the
 * cursor moves away. The distance from the centre to the cursor is kept as _radius, and the
 * square's side is twice that. At the first point the object is moved to the point and turned by
 * FaceToCamera. EndDrawing refreshes the mesh and sets the renderer bounds from the box collider.
 * InitializeOnData restores a saved square from its radius, style and local transform.
 */
using UnityEngine;
using Microsoft.MixedReality.Toolkit.Utilities;
using Shapes;
using UtilityBox;

namespace CalriNia.ARES.Systems.ObjectInteraction.Annotation
{
    public class SquareDrawObject : BaseDrawObject
    {
        private const string CIRCLEDRAWOBJECT_NAME = "Square Draw";

        private AnnotationMode _annotationMode = AnnotationMode.SquareDraw;
        private const float COLLIDER_SIZE_OFFSET = 0.0065f;
        /// <summary>
        /// Distance from centre to cursor; half the side of the square.
        /// </summary>
        private float _radius = 0.001f;

        protected override string DrawobjectName => CIRCLEDRAWOBJECT_NAME;
        protected override AnnotationMode _currentAnnotationMode => _annotationMode;

        private Rectangle _squareDrawObject => _drawObject.GetComponent<Rectangle>();
        public float Radius => _radius;

        /// <summary>
        /// Last cursor position that changed the size, used to skip small moves.
        /// </summary>
        private Vector3 _previousPos;
        private Vector3 _centerPos;

        public override void InitializeOnData(object annotationDataItem, int drawCounter)
        {
            var data = (SquareDrawItem) annotationDataItem;
            var color = ColorUtil.JsonToColor(data.ColorValue);

            Id = data.Id;
            AnnotationThickness = data.Thickness;
            AnnotationColor = color;
            _radius = data.Radius;

            // Mathf.Sin(PI/2) is 1, so the side is twice the radius: radius 0.05 gives a 0.1
            // square.
            var size = _radius * 2 * Mathf.Sin(Mathf.PI / 2);
            _squareDrawObject.Height = size;
            _squareDrawObject.Width = size;

            transform.localPosition = data.TransformInfo.LocalPosition;
            transform.localRotation = data.TransformInfo.LocalRotation;
            transform.localScale = data.TransformInfo.LocalScale;

            base.InitializeOnData(annotationDataItem, drawCounter);
        }

        protected override void SetFirstPoint(Vector3 firstPoint)
        {
            // Placing the object at the first point makes it the centre, which is why the collider
            // later sits at local (0,0,0).
            transform.position = firstPoint;
            _centerPos = firstPoint;
            _previousPos = firstPoint;
            _isDrawing = true;
            FaceToCamera();
        }

        protected override void SetAnnotationColor()
        {
            _squareDrawObject.Color = _annotationColor;
        }

        protected override void SetAnnotationThickness()
        {
            _squareDrawObject.Thickness = _annotationThickness;
        }

        protected override void SetCollider()
        {
            base.SetCollider();
            var boxCenter = new Vector3(0f, 0f, 0f);
            // Box is the square plus 0.0065 on each side direction and 0.001 deep: radius 0.05
            // gives 0.1065 x 0.1065 x 0.001.
            var boxSize = new Vector3(_radius * 2 + COLLIDER_SIZE_OFFSET, _radius * 2 + COLLIDER_SIZE_OFFSET,
                0.001f);
            var boxCollider = _drawObject.GetComponent<BoxCollider>();
            boxCollider.center = boxCenter;
            boxCollider.size = boxSize;
        }

        public override void EndDrawing()
        {
            // Runs after base.EndDrawing so bounds come from the collider and size in their final
            // state.
            base.EndDrawing();
            RecalculateBound();
        }

        public override void RecalculateBound()
        {
            // Mesh is rebuilt first so the renderer bounds set below are not replaced by a later
            // rebuild.
            _squareDrawObject.UpdateMesh(true);
            var collider = _drawObject.GetComponent<BoxCollider>();
            Bounds bounds;
            bounds = default;
            // Takes the collider's world-space centre but its local size, and assigns the result
            // to the renderer bounds.
            bounds.center = collider.bounds.center;
            bounds.size = collider.size;
            bounds.extents = bounds.size / 2;
            _squareDrawObject.rnd.bounds = bounds;
        }

        protected override void ContinuousRender()
        {
            var cursorPos = _cursorTransform.position;

            if (Vector3.Distance(_previousPos, cursorPos) > 0.0005f)
            {
                // The new radius is measured from the fixed centre, not from the last position:
                // cursor 0.03 away gives a 0.06 square.
                var newRadius = Vector3.Distance(_centerPos, cursorPos);
                _previousPos = cursorPos;
                _radius = newRadius;

                var size = _radius * 2 * Mathf.Sin(Mathf.PI / 2);
                _squareDrawObject.Height = size;
                _squareDrawObject.Width = size;
            }
        }

        private void FaceToCamera()
        {
            var rotation = transform.rotation;
            // The look vector points from the camera to the object, and it is multiplied onto the
            // current rotation rather than replacing it.
            rotation *= Quaternion.LookRotation(-(CameraCache.Main.transform.position- transform.position));
            transform.rotation = rotation;
        }
    }
}
