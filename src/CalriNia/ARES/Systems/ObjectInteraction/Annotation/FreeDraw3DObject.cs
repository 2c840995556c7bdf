/*
 * Draws a freehand stroke in 3D as a tube mesh built by a PipeGenerator on the drawn child object.
 * While drawing, ContinuousRender adds a cursor position once the cursor has moved at least one
 * thickness from the last point and regenerates the pipe data. LateUpdate then rebuilds the mesh
 * each frame while _isDrawing is set. InitializeOnData restores a saved stroke by loading its
 * points, building data and mesh at once, then applying the saved local transform.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UtilityBox;

namespace CalriNia.ARES.Systems.ObjectInteraction.Annotation
{
    public class FreeDraw3DObject : BaseDrawObject
    {
        private const string FREEDRAW3DOBJECT_NAME = "Free Draw 3D";

        private AnnotationMode _annotationMode;

        /// <summary>
        /// Looked up on every access, so _drawObject must already exist before any member that uses
        /// it runs.
        /// </summary>
        private PipeGenerator _freeDraw3DObject => _drawObject.GetComponent<PipeGenerator>();
        protected override string DrawobjectName => FREEDRAW3DOBJECT_NAME;
        protected override AnnotationMode _currentAnnotationMode => _annotationMode;
        public List<Vector3> Points => _freeDraw3DObject.points;

        public override void InitializeOnData(object annotationDataItem, int drawCounter)
        {
            var data = (FreeDraw3dItem) annotationDataItem;
            var color = ColorUtil.JsonToColor(data.ColorValue);

            Id = data.Id;
            AnnotationThickness = data.Thickness;
            AnnotationColor = color;

            // Data must be regenerated before ModifyMesh so the mesh reflects the loaded points
            // rather than the previous ones.
            _freeDraw3DObject.points = data.Points;
            _freeDraw3DObject.GeneratePipeData();
            _freeDraw3DObject.ModifyMesh();

            transform.localPosition = data.TransformInfo.LocalPosition;
            transform.localRotation = data.TransformInfo.LocalRotation;
            transform.localScale = data.TransformInfo.LocalScale;

            base.InitializeOnData(annotationDataItem, drawCounter);
        }

        protected override void SetFirstPoint(Vector3 firstPoint)
        {
            _isDrawing = true;
            _freeDraw3DObject.points.Add(firstPoint);
        }

        protected override void SetAnnotationColor()
        {
            // Copies the material before tinting, so the colour change does not reach other pipes
            // still sharing the original material.
            var newMat = new Material(_freeDraw3DObject.pipeMaterial);
            _freeDraw3DObject.pipeMaterial = newMat;
            _freeDraw3DObject.pipeMaterial.color = _annotationColor;
        }

        protected override void SetAnnotationThickness()
        {
            // Thickness is a diameter and the pipe takes a radius: thickness 0.02 gives radius
            // 0.01.
            _freeDraw3DObject.pipeRadius = _annotationThickness / 2f;
        }

        protected override void ContinuousRender()
        {
            var cursorPos = _cursorTransform.position;

            // On an empty list LastOrDefault gives Vector3.zero, so distance is measured from the
            // origin. With thickness 0.01 a point is added once the cursor is 1 cm or more from
            // the last one.
            if (Vector3.Distance(_freeDraw3DObject.points.LastOrDefault(), cursorPos) >= _annotationThickness)
            {
                _freeDraw3DObject.points.Add(cursorPos);
                _freeDraw3DObject.GeneratePipeData();
            }
        }

        /// <summary>
        /// Mesh rebuild is kept to LateUpdate, once per frame, while ContinuousRender only updates
        /// the pipe data.
        /// </summary>
        private void LateUpdate()
        {
            if(_isDrawing)
            {
                _freeDraw3DObject.ModifyMesh();
            }
        }
    }
}
