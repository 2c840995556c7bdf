/*
 * Places an image stamp that the user sizes by dragging. The object itself sits at the first
 * point, while the child _drawObject carries the image mesh, its scale and its facing. At the
 * first point the child is scaled from the texture size in pixels and turned by FaceToCamera.
 * ContinuousRender then rescales it from the cursor's offset. InitializeOnData decodes a base64
 * image into a texture and restores both the outer and child transforms. DrawobjectName and
 * StampsName read NotationStampTexture, so a texture must be set before either is used.
 */
using System;
using UnityEngine;
using Microsoft.MixedReality.Toolkit.Utilities;

namespace CalriNia.ARES.Systems.ObjectInteraction.Annotation
{
    public class StampsNotationObject : BaseDrawObject
    {
        private const string STAMPSOBJECT_NAME = "Stamp";

        private AnnotationMode _annotationMode = AnnotationMode.StampsNotation;
        protected override string DrawobjectName => NotationStampTexture.name;

        protected override AnnotationMode _currentAnnotationMode => _annotationMode;

        private GameObject _notationObject => _drawObject;
        public Texture NotationStampTexture;
        public Transform StampsTransform => _notationObject.transform;
        public string StampsName => NotationStampTexture.name;

        /// <summary>
        /// Last cursor position that rescaled the stamp, used to skip small moves.
        /// </summary>
        private Vector3 _previousPos;

        public override void InitializeOnData(object annotationDataItem, int drawCounter)
        {
            var data = (StampsNotationItem) annotationDataItem;

            var imageDataBytes = Convert.FromBase64String(data.TextureData);
            // 2 x 2 is only a starting size; LoadImage resizes the texture to the decoded image.
            var texture = new Texture2D(2, 2);
            texture.LoadImage(imageDataBytes);
            texture.name = data.StampName;

            Id = data.Id;
            NotationStampTexture = texture;
            GetComponentInChildren<MeshRenderer>().material.mainTexture = NotationStampTexture;

            // Two transforms are kept: this one places the stamp, the child one holds its facing
            // and scale.
            transform.localPosition = data.StampObjectTransform.LocalPosition;
            transform.localRotation = data.StampObjectTransform.LocalRotation;
            transform.localScale = data.StampObjectTransform.LocalScale;

            _notationObject.transform.localPosition = data.StampTransform.LocalPosition;
            _notationObject.transform.localRotation = data.StampTransform.LocalRotation;
            _notationObject.transform.localScale = data.StampTransform.LocalScale;

            base.InitializeOnData(annotationDataItem, drawCounter);
        }


        protected override void SetFirstPoint(Vector3 firstPoint)
        {
            // Starting size is 0.00001 per pixel, so a 512 x 256 texture starts at 0.00512 x
            // 0.00256.
            _notationObject.transform.localScale = new Vector3(
                NotationStampTexture.width * 0.00001f, NotationStampTexture.height * 0.00001f,
                1);
            transform.position = firstPoint;
            _previousPos = firstPoint;
            _isDrawing = true;
            // Texture is assigned to the child renderer's own material instance here, since
            // SetStampsTexture only stores it.
            GetComponentInChildren<MeshRenderer>().material.mainTexture = NotationStampTexture;
            FaceToCamera();
        }

        private void FaceToCamera()
        {
            // Turns only the child, composing with its current rotation, while the outer object
            // keeps its orientation.
            var rotation = _notationObject.transform.rotation;
            rotation *=
                Quaternion.LookRotation(-(CameraCache.Main.transform.position - transform.position));
            _notationObject.transform.rotation = rotation;
        }

        protected override void ContinuousRender()
        {
            var cursorPos = _cursorTransform.position;

            if (Vector3.Distance(_previousPos, cursorPos) > 0.0005f)
            {
                ScaleNotationObject(cursorPos);
                _previousPos = cursorPos;
            }
        }

        public override void EndDrawing()
        {
            base.EndDrawing();
            // The child mesh's bounds are recomputed after drawing ends, once the final scale is
            // set.
            _notationObject.GetComponent<MeshFilter>().mesh.RecalculateBounds();
        }

        private void ScaleNotationObject(Vector3 cursorPos)
        {
            var distance = Vector3.Distance(transform.position, cursorPos);
            // Angle from world up, folded into 0 to 90 degrees so cursor positions above and below
            // the centre give the same size.
            var angle = Vector3.Angle(cursorPos - transform.position,
                Vector3.up);

            if (angle > 90)
            {
                angle = 180 - angle;
            }

            float width = NotationStampTexture.width;
            float height = NotationStampTexture.height;
            // Height is twice the vertical part of the offset: a cursor 0.1 straight above gives
            // height 0.2, and at 60 degrees gives 0.1.
            var newHeight = Mathf.Cos(Mathf.Deg2Rad * angle) * distance * 2f;

            var textureAspectRatio = width / height;
            // Width follows the texture's aspect ratio: a 200 x 100 texture with height 0.2 gets
            // width 0.4.
            var newWidth = newHeight * textureAspectRatio;

            _notationObject.transform.localScale = new Vector3(newWidth, newHeight, 1);
        }

        public void SetStampsTexture(Texture texture)
        {
            NotationStampTexture = texture;
        }
    }
}
