/*
 * Draws a straight two-point line as a Shapes Polyline. SetFirstPoint puts the start point in
 * twice so the list holds a start and an end from the first frame. ContinuousRender then replaces
 * only the end point with the cursor position, so the list keeps two points while drawing.
 * InitializeOnData rebuilds the line from saved first and last points plus a saved local
 * transform, and SetCollider pads the mesh bounds before the base collider setup.
 */
using System.Collections.Generic;
using System.Linq;
using Shapes;
using UnityEngine;
using UtilityBox;

namespace CalriNia.ARES.Systems.ObjectInteraction.Annotation
{
    public class LineDrawObject : BaseDrawObject
    {
        private const string LINEDRAWOBJECT_NAME = "Line Draw";

        private const AnnotationMode LINE_ANNOTATION_MODE = AnnotationMode.LineDraw;

        protected override string DrawobjectName => LINEDRAWOBJECT_NAME;
        protected override AnnotationMode _currentAnnotationMode => AnnotationMode.LineDraw;

        private Polyline _lineDrawObject => _drawObject.GetComponent<Polyline>();
        private readonly Vector3 _boundsSizeOffset = new Vector3(0.01f, 0.01f, 0.01f);

        /// <summary>
        /// On an empty list these give the default point, so both read as the origin.
        /// </summary>
        public Vector3 FirstPoint => _lineDrawObject.points.FirstOrDefault().point;

        public Vector3 LastPoint => _lineDrawObject.points.LastOrDefault().point;

        public override void InitializeOnData(object annotationDataItem, int drawCounter)
        {
            var data = (LineDrawItem) annotationDataItem;
            var color = ColorUtil.JsonToColor(data.ColorValue);

            // Saved data holds only the two ends, so the polyline is rebuilt from exactly those.
            var points = new List<Vector3>() {data.FirstPoint, data.LastPoint};

            Id = data.Id;
            AnnotationThickness = data.Thickness;
            AnnotationColor = color;

            _lineDrawObject.SetPoints(points);
            _lineDrawObject.UpdateMesh(true);

            transform.localPosition = data.TransformInfo.LocalPosition;
            transform.localRotation = data.TransformInfo.LocalRotation;
            transform.localScale = data.TransformInfo.LocalScale;

            base.InitializeOnData(annotationDataItem, drawCounter);
        }

        protected override void SetFirstPoint(Vector3 firstPoint)
        {
            var pointStart = new PolylinePoint(firstPoint);
            _lineDrawObject.points.Add(pointStart);
            // Same point added twice: index 0 stays as the anchored start and the last entry is
            // the end that ContinuousRender keeps replacing.
            _lineDrawObject.points.Add(pointStart);
            _lineDrawObject.meshOutOfDate = true;
            _isDrawing = true;
        }

        protected override void SetAnnotationColor()
        {
            _lineDrawObject.Color = _annotationColor;
        }

        protected override void SetAnnotationThickness()
        {
            _lineDrawObject.Thickness = _annotationThickness;
        }

        protected override void SetCollider()
        {
            var newBoundsCenter = _lineDrawObject.Mesh.bounds.center;
            var newBoundsSize = _lineDrawObject.Mesh.bounds.size + _boundsSizeOffset;
            // Padding of 0.01 per axis keeps a line's bounds from being zero on the axes it does
            // not span.
            _lineDrawObject.Mesh.bounds = new Bounds(newBoundsCenter, newBoundsSize);
            base.SetCollider();
        }

        protected override void ContinuousRender()
        {
            var cursorPos = _cursorTransform.position;
            // Last() throws on an empty list, so SetFirstPoint must have run before this.
            var lastPoint = _lineDrawObject.points.Last();

            // The end is moved only when the cursor is more than 0.0005 units from it, so tiny
            // movements cost no mesh rebuild.
            if (Vector3.Distance(_lineDrawObject.points.LastOrDefault().point, cursorPos) > 0.0005f)
            {
                var nextPointCursor = new PolylinePoint(cursorPos);

                // Removing then adding keeps the count at two: for start (0,0,0) and cursor
                // (0.1,0,0) the list becomes [start, (0.1,0,0)].
                _lineDrawObject.points.Remove(lastPoint);
                _lineDrawObject.points.Add(nextPointCursor);

                _lineDrawObject.meshOutOfDate = true;
            }
        }
    }
}
