/*
 * Draws a flat freehand stroke as a Shapes Polyline on the drawn child object. Starting a stroke
 * adds the first point. ContinuousRender then appends the cursor position whenever it is more than
 * 0.0005 units from the last point, and marks the mesh out of date so Shapes rebuilds it.
 * InitializeOnData restores a saved stroke from its points and local transform. SetCollider pads
 * the mesh bounds before handing over to the base collider setup.
 */
using System.Collections.Generic;
using System.Linq;
using Shapes;
using UnityEngine;
using UtilityBox;

namespace CalriNia.ARES.Systems.ObjectInteraction.Annotation
{
    public class FreeDrawObject : BaseDrawObject
    {
        private const string FREEDRAWOBJECT_NAME = "Free Draw";

        private const AnnotationMode ANNOTATION_MODE = AnnotationMode.FreeDraw2D;


        protected override AnnotationMode _currentAnnotationMode => AnnotationMode.FreeDraw2D;

        protected override string DrawobjectName => FREEDRAWOBJECT_NAME;

        /// <summary>
        /// Fetched on each access, so the polyline component must be on _drawObject before drawing
        /// or loading.
        /// </summary>
        private Polyline _freeDrawObject => _drawObject.GetComponent<Polyline>();
        private readonly Vector3 _boundsSizeOffset = new Vector3(0.01f, 0.01f, 0.01f);


        /// <summary>
        /// Builds a new list of positions on each call; changing it does not change the stroke.
        /// </summary>
        public List<Vector3> Points => _freeDrawObject.points.Select(p => p.point).ToList();

        public override void InitializeOnData(object annotationDataItem, int drawCounter)
        {
            var data = (FreeDraw2dItem) annotationDataItem;
            var color = ColorUtil.JsonToColor(data.ColorValue);

            Id = data.Id;
            AnnotationThickness = data.Thickness;
            AnnotationColor = color;

            _freeDrawObject.SetPoints(data.Points);
            // Forces the mesh to rebuild now so the loaded stroke shows without waiting for a
            // drawing update.
            _freeDrawObject.UpdateMesh(true);

            transform.localPosition = data.TransformInfo.LocalPosition;
            transform.localRotation = data.TransformInfo.LocalRotation;
            transform.localScale = data.TransformInfo.LocalScale;

            base.InitializeOnData(annotationDataItem, drawCounter);
        }

        protected override void SetFirstPoint(Vector3 firstPoint)
        {
            var freeDrawPoint = new PolylinePoint(firstPoint);
            // Setting meshOutOfDate tells Shapes to rebuild the polyline mesh, since adding to
            // points alone does not flag it.
            _freeDrawObject.meshOutOfDate = true;
            _freeDrawObject.points.Add(freeDrawPoint);
            _isDrawing = true;
        }

        protected override void SetAnnotationColor()
        {
            _freeDrawObject.Color = _annotationColor;
        }

        protected override void SetAnnotationThickness()
        {
            _freeDrawObject.Thickness = _annotationThickness;
        }

        protected override void SetCollider()
        {
            var newBoundsCenter = _freeDrawObject.Mesh.bounds.center;
            // Adds 0.01 on each axis so a stroke lying in a plane, whose bounds are zero on one
            // axis, still gets a non-zero size before base.SetCollider runs.
            var newBoundsSize = _freeDrawObject.Mesh.bounds.size + _boundsSizeOffset;
            _freeDrawObject.Mesh.bounds = new Bounds(newBoundsCenter, newBoundsSize);
            base.SetCollider();
        }

        protected override void ContinuousRender()
        {
            // The cursor may be missing, in which case the frame adds nothing.
            if (_cursorTransform == null)
            {
                return;
            }

            var cursorPos = _cursorTransform.position;

            // Points closer than 0.0005 units to the last one are skipped, which keeps jitter of a
            // still cursor out of the stroke.
            if (Vector3.Distance(_freeDrawObject.points.LastOrDefault().point, cursorPos) > 0.0005f)
            {
                var freeDrawPoint = new PolylinePoint(cursorPos);
                _freeDrawObject.meshOutOfDate = true;
                _freeDrawObject.points.Add(freeDrawPoint);
            }
        }
    }
}
