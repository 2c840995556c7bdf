/*
 * Draws an arrow as a two-point Shapes Polyline plus a separate arrow head GameObject.
 * SetFirstPoint seeds the line with two copies of the start point, and ContinuousRender then keeps
 * swapping the last point for the cursor position. ContinuousRender also moves the arrow head to
 * the cursor and rotates it along the line. EndDrawing and InitializeOnData rebuild the polyline
 * mesh. InitializeOnData restores a saved ArrowDrawItem: the two line points, colour, thickness
 * and both the object and arrow head transforms.
 */
using System.Collections.Generic;
using System.Linq;
using Shapes;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Annotation
{
    public class ArrowDrawObject : BaseDrawObject
    {
        [SerializeField]
        private GameObject _arrowObject;

        protected override AnnotationMode _currentAnnotationMode => _annotationMode;
        protected override string DrawobjectName => ARROWDRAWOBJECT_NAME;

        private AnnotationMode _annotationMode = AnnotationMode.ArrowDraw;
        private const string ARROWDRAWOBJECT_NAME = "Arrow Draw";

        /// <summary>
        /// Padding added to the polyline mesh bounds in SetCollider, 0.01 on each axis.
        /// </summary>
        private readonly Vector3 _boundsSizeOffset = new Vector3(0.01f, 0.01f, 0.01f);

        /// <summary>
        /// Looked up with GetComponent on every access, so each use of the line points or the line
        /// colour repeats the lookup.
        /// </summary>
        private Polyline _arrowLineDrawObject => _drawObject.GetComponent<Polyline>();

        public Vector3 FirstLinePoint => _arrowLineDrawObject.points.FirstOrDefault().point;
        public Vector3 LastLinePoint => _arrowLineDrawObject.points.LastOrDefault().point;
        public Transform ArrowTransform => _arrowObject.transform;

        /// <summary>
        /// Restores state from an ArrowDrawItem, the type AnnotationFactory builds for arrows. The
        /// base initialisation runs only after the points, colour, thickness and both transforms
        /// are set.
        /// </summary>
        public override void InitializeOnData(object annotationDataItem, int drawCounter)
        {
            ArrowDrawItem arrowDrawItem = (ArrowDrawItem)annotationDataItem;
            Color currentAnnotationColor = JsonUtility.FromJson<Color>(arrowDrawItem.ColorValue);
            List<Vector3> linePoints = new List<Vector3> { arrowDrawItem.FirstLinePoint, arrowDrawItem.LastLinePoint };

            Id = arrowDrawItem.Id;
            AnnotationThickness = arrowDrawItem.Thickness;
            AnnotationColor = currentAnnotationColor;
            // The restored line always has exactly two points, because only the first and last
            // points are saved.
            _arrowLineDrawObject.SetPoints(linePoints);
            _arrowLineDrawObject.UpdateMesh();

            transform.localPosition = arrowDrawItem.ObjectTransformInfo.LocalPosition;
            transform.localRotation = arrowDrawItem.ObjectTransformInfo.LocalRotation;
            transform.localScale = arrowDrawItem.ObjectTransformInfo.LocalScale;
            _arrowObject.transform.localPosition = arrowDrawItem.ArrowTransformInfo.LocalPosition;
            _arrowObject.transform.localRotation = arrowDrawItem.ArrowTransformInfo.LocalRotation;
            _arrowObject.transform.localScale = arrowDrawItem.ArrowTransformInfo.LocalScale;

            base.InitializeOnData(annotationDataItem, drawCounter);
        }

        /// <summary>
        /// Adds the start point twice, so the line already has a last point that ContinuousRender
        /// can replace while the first point stays as the anchor.
        /// </summary>
        protected override void SetFirstPoint(Vector3 firstPoint)
        {
            _arrowLineDrawObject.AddPoint(firstPoint);
            _arrowLineDrawObject.AddPoint(firstPoint);
            _isDrawing = true;
        }

        protected override void SetAnnotationColor()
        {
            Material arrowMaterial = _arrowObject.GetComponent<MeshRenderer>().material;

            _arrowLineDrawObject.Color = _annotationColor;
            arrowMaterial.color = _annotationColor;
        }

        protected override void SetAnnotationThickness()
        {
            // The head scale grows by three times the thickness; for example, a thickness of 0.01
            // adds 0.03 to the head's local x and y scale and leaves z unchanged.
            var arrowScaleOffset = _annotationThickness * 3;

            _arrowLineDrawObject.Thickness = _annotationThickness;
            _arrowObject.transform.localScale += new Vector3(arrowScaleOffset, arrowScaleOffset, 0);
        }

        protected override void SetCollider()
        {
            // The bounds keep their centre but grow by the offset; each face moves out by 0.005
            // because size is the full extent. This happens before base.SetCollider is called.
            Vector3 center = _arrowLineDrawObject.Mesh.bounds.center;
            Vector3 size = _arrowLineDrawObject.Mesh.bounds.size + _boundsSizeOffset;
            _arrowLineDrawObject.Mesh.bounds = new Bounds(center, size);

            base.SetCollider();
        }

        public override void EndDrawing()
        {
            base.EndDrawing();

            // The mesh is rebuilt after the base end-of-drawing logic has run.
            _arrowLineDrawObject.UpdateMesh();
        }

        /// <summary>
        /// Replaces the moving end of the line with the cursor position and keeps the arrow head on
        /// it.
        /// </summary>
        protected override void ContinuousRender()
        {
            Vector3 cursorPosition = _cursorTransform.position;
            // Last() throws on an empty list, so SetFirstPoint must have run before this is
            // called.
            PolylinePoint previousPoint = _arrowLineDrawObject.points.Last();

            // Cursor moves of 0.0005 units or less are ignored, so the line and the head only
            // update on a real movement.
            if (Vector3.Distance(_arrowLineDrawObject.points.LastOrDefault().point, cursorPosition) > 0.0005f)
            {
                PolylinePoint currentPoint = new PolylinePoint(cursorPosition);
                _arrowLineDrawObject.points.Remove(previousPoint);
                _arrowLineDrawObject.points.Add(currentPoint);
                // Flags the Shapes polyline so its mesh is regenerated with the new end point.
                _arrowLineDrawObject.meshOutOfDate = true;

                Vector3 arrowDirection = LastLinePoint - FirstLinePoint;
                // Turns the head's local up axis toward the line direction; for example, a line
                // running along +x turns the head's up axis to +x.
                Quaternion arrowRotation = Quaternion.FromToRotation(Vector3.up, arrowDirection);
                _arrowObject.transform.position = cursorPosition;
                _arrowObject.transform.rotation = arrowRotation;
            }
        }
    }
}
