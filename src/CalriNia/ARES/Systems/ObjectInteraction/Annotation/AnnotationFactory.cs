/*
 * Converts the live annotation objects in a scene into one serialisable AnnotationsData. Each
 * object is routed by its CurrentAnnotationMode to a private builder, which casts it to the
 * matching concrete type and copies its values into a plain item. The values copied are the id,
 * thickness, colour, shape geometry and local transform values. Colours are stored as JsonUtility
 * JSON strings, and stamp textures as base64 PNG text. ArrowDrawObject.InitializeOnData reverses
 * this for arrows: it reads the colour back with JsonUtility.FromJson<Color> and restores both
 * stored transforms.
 */
using CalriNia.VeldeLin.Definitions;
using CalriNia.VeldeLin.Definitions.Transforms;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Annotation
{
    public static class AnnotationFactory
    {
        /// <summary>
        /// Walks the list once and appends each item to the list for its mode, so the order inside
        /// each output list follows the input order. An empty input returns a fresh AnnotationsData
        /// with nothing added. A null input makes the foreach throw NullReferenceException.
        /// </summary>
        public static AnnotationsData CreateAnnotationsData(List<BaseDrawObject> allAnnotationObjects)
        {
            AnnotationsData annotationData = new AnnotationsData();

            foreach (BaseDrawObject currentAnnotationObject in allAnnotationObjects)
            {
                // The mode alone picks the builder, so it must agree with the object's concrete
                // type; the builder's direct cast throws InvalidCastException if, say, a
                // FreeDraw2D mode is reported by an object that is not a FreeDrawObject.
                switch (currentAnnotationObject.CurrentAnnotationMode)
                {
                    case AnnotationMode.FreeDraw2D:
                        FreeDraw2dItem drawObject = CreateFreeDraw2dItem(currentAnnotationObject);
                        annotationData.FreeDraw2dData.Add(drawObject);
                        break;
                    case AnnotationMode.LineDraw:
                        LineDrawItem lineObject = CreateLineDrawItem(currentAnnotationObject);
                        annotationData.LineDrawData.Add(lineObject);
                        break;
                    case AnnotationMode.FreeDraw3D:
                        FreeDraw3dItem freeDrawObject = CreateFreeDraw3dItem(currentAnnotationObject);
                        annotationData.FreeDraw3dData.Add(freeDrawObject);
                        break;
                    case AnnotationMode.ArrowDraw:
                        ArrowDrawItem arrowObject = CreateArrowDrawItem(currentAnnotationObject);
                        annotationData.ArrowDrawData.Add(arrowObject);
                        break;
                    case AnnotationMode.CircleDraw:
                        CircleDrawItem circleObject = CreateCircleDrawItem(currentAnnotationObject);
                        annotationData.CircleDrawData.Add(circleObject);
                        break;
                    case AnnotationMode.SquareDraw:
                        SquareDrawItem squareObject = CreateSquareDrawItem(currentAnnotationObject);
                        annotationData.SquareDrawData.Add(squareObject);
                        break;
                    case AnnotationMode.StampsNotation:
                        StampsNotationItem stampsNotationObject = CreateStampsNotationItem(currentAnnotationObject);
                        annotationData.StampsNotationData.Add(stampsNotationObject);
                        break;
                    case AnnotationMode.TextBoxNotation:
                        TextBoxNotationItem textboxObject = CreateTextboxNotationItem(currentAnnotationObject);
                        annotationData.TextBoxNotationData.Add(textboxObject);
                        break;
                    // Modes without a case here are skipped without error and produce no item.
                    default:
                        break;
                }
            }

            return annotationData;
        }

        /// <summary>
        /// Only local position, rotation and scale are stored, so the saved transform is meaningful
        /// relative to the object's parent and not in world space.
        /// </summary>
        private static LineDrawItem CreateLineDrawItem(BaseDrawObject annotationObject)
        {
            var lineDrawObject = (LineDrawObject)annotationObject;

            // The colour is written as a JSON string rather than as a Color value, so the loading
            // side must parse it with JsonUtility.FromJson<Color>.
            var lineDrawItem = new LineDrawItem
            {
                Id = lineDrawObject.Id,
                Thickness = lineDrawObject.AnnotationThickness,
                ColorValue = JsonUtility.ToJson(lineDrawObject.AnnotationColor),
                FirstPoint = lineDrawObject.FirstPoint,
                LastPoint = lineDrawObject.LastPoint,
                TransformInfo = new TransformInfo()
                {
                    LocalPosition = lineDrawObject.transform.localPosition,
                    LocalRotation = lineDrawObject.transform.localRotation,
                    LocalScale = lineDrawObject.transform.localScale
                }
            };

            return lineDrawItem;
        }

        /// <summary>
        /// Arrows keep two transforms: the whole object's transform and the separate arrow head's
        /// transform. The line itself is reduced to its first and last polyline points.
        /// </summary>
        private static ArrowDrawItem CreateArrowDrawItem(BaseDrawObject annotationObject)
        {
            var arrowDrawObject = (ArrowDrawObject)annotationObject;

            var arrowDrawItem = new ArrowDrawItem
            {
                Id = arrowDrawObject.Id,
                Thickness = arrowDrawObject.AnnotationThickness,
                ColorValue = JsonUtility.ToJson(arrowDrawObject.AnnotationColor),
                FirstLinePoint = arrowDrawObject.FirstLinePoint,
                LastLinePoint = arrowDrawObject.LastLinePoint,
                ObjectTransformInfo = new TransformInfo()
                {
                    LocalPosition = arrowDrawObject.transform.localPosition,
                    LocalRotation = arrowDrawObject.transform.localRotation,
                    LocalScale = arrowDrawObject.transform.localScale
                },
                ArrowTransformInfo = new TransformInfo()
                {
                    LocalPosition = arrowDrawObject.ArrowTransform.localPosition,
                    LocalRotation = arrowDrawObject.ArrowTransform.localRotation,
                    LocalScale = arrowDrawObject.ArrowTransform.localScale
                }
            };

            return arrowDrawItem;
        }

        /// <summary>
        /// The 2D free-draw item takes the full Points collection from the object, in addition to
        /// the common id, thickness, colour and transform values.
        /// </summary>
        private static FreeDraw2dItem CreateFreeDraw2dItem(BaseDrawObject annotationObject)
        {
            var freeDrawObject = (FreeDrawObject)annotationObject;

            var freeDrawItem = new FreeDraw2dItem
            {
                Id = freeDrawObject.Id,
                Thickness = freeDrawObject.AnnotationThickness,
                ColorValue = JsonUtility.ToJson(freeDrawObject.AnnotationColor),
                TransformInfo = new TransformInfo()
                {
                    LocalPosition = freeDrawObject.transform.localPosition,
                    LocalRotation = freeDrawObject.transform.localRotation,
                    LocalScale = freeDrawObject.transform.localScale
                },
                Points = freeDrawObject.Points
            };

            return freeDrawItem;
        }

        /// <summary>
        /// Same shape as the 2D builder, but it casts to FreeDraw3DObject.
        /// </summary>
        private static FreeDraw3dItem CreateFreeDraw3dItem(BaseDrawObject annotationObject)
        {
            var freeDrawObject = (FreeDraw3DObject)annotationObject;

            var freeDrawItem = new FreeDraw3dItem
            {
                Id = freeDrawObject.Id,
                Thickness = freeDrawObject.AnnotationThickness,
                ColorValue = JsonUtility.ToJson(freeDrawObject.AnnotationColor),
                TransformInfo = new TransformInfo()
                {
                    LocalPosition = freeDrawObject.transform.localPosition,
                    LocalRotation = freeDrawObject.transform.localRotation,
                    LocalScale = freeDrawObject.transform.localScale
                },
                Points = freeDrawObject.Points
            };

            return freeDrawItem;
        }

        /// <summary>
        /// A circle is described by its transform plus a single Radius value.
        /// </summary>
        private static CircleDrawItem CreateCircleDrawItem(BaseDrawObject annotationObject)
        {
            var circleDrawObject = (CircleDrawObject)annotationObject;

            var circleDrawItem = new CircleDrawItem
            {
                Id = circleDrawObject.Id,
                Thickness = circleDrawObject.AnnotationThickness,
                ColorValue = JsonUtility.ToJson(circleDrawObject.AnnotationColor),
                TransformInfo = new TransformInfo()
                {
                    LocalPosition = circleDrawObject.transform.localPosition,
                    LocalRotation = circleDrawObject.transform.localRotation,
                    LocalScale = circleDrawObject.transform.localScale
                },
                Radius = circleDrawObject.Radius
            };

            return circleDrawItem;
        }

        /// <summary>
        /// A square is also stored through a Radius value, read from the SquareDrawObject, rather
        /// than through corner points.
        /// </summary>
        private static SquareDrawItem CreateSquareDrawItem(BaseDrawObject annotationObject)
        {
            var squareDrawObject = (SquareDrawObject)annotationObject;

            var squareDrawItem = new SquareDrawItem
            {
                Id = squareDrawObject.Id,
                Thickness = squareDrawObject.AnnotationThickness,
                ColorValue = JsonUtility.ToJson(squareDrawObject.AnnotationColor),
                TransformInfo = new TransformInfo()
                {
                    LocalPosition = squareDrawObject.transform.localPosition,
                    LocalRotation = squareDrawObject.transform.localRotation,
                    LocalScale = squareDrawObject.transform.localScale
                },
                Radius = squareDrawObject.Radius
            };

            return squareDrawItem;
        }

        /// <summary>
        /// Stamps carry no thickness or colour; instead they store the stamp texture as text, the
        /// stamp name and two transforms.
        /// </summary>
        private static StampsNotationItem CreateStampsNotationItem(BaseDrawObject annotationObject)
        {
            var stampDrawObject = (StampsNotationObject)annotationObject;
            // NotationStampTexture must actually be a Texture2D. Otherwise the as-cast yields null
            // and the EncodeToPNG call throws before any item is built.
            var convertedTexture = Convert.ToBase64String((stampDrawObject.NotationStampTexture as Texture2D).EncodeToPNG());

            var stampsNotationItem = new StampsNotationItem
            {
                Id = stampDrawObject.Id,
                StampObjectTransform = new TransformInfo(stampDrawObject.transform)
                {
                    LocalPosition = stampDrawObject.transform.localPosition,
                    LocalRotation = stampDrawObject.transform.localRotation,
                    LocalScale = stampDrawObject.transform.localScale
                },
                StampTransform = new TransformInfo()
                {
                    LocalPosition = stampDrawObject.StampsTransform.transform.localPosition,
                    LocalRotation = stampDrawObject.StampsTransform.transform.localRotation,
                    LocalScale = stampDrawObject.StampsTransform.transform.localScale
                },
                TextureData = convertedTexture,
                StampName = stampDrawObject.StampsName
            };

            return stampsNotationItem;
        }

        /// <summary>
        /// Textboxes store the colour and the input field text but no thickness. They also keep two
        /// transforms: the root object's and the text bar's.
        /// </summary>
        private static TextBoxNotationItem CreateTextboxNotationItem(BaseDrawObject annotationObject)
        {
            var textbarObject = (TextbarNotationObject)annotationObject;
            var objectTransform = textbarObject.transform;
            var textbarTransform = textbarObject.TextbarTransform.transform;

            // Both TransformInfo values are built before the item so that the object initializer
            // below only assigns finished values.
            var textbarTransformInfo = new TransformInfo()
            {
                LocalPosition = textbarTransform.localPosition,
                LocalRotation = textbarTransform.localRotation,
                LocalScale = textbarTransform.localScale
            };
            var textbarObjectTransformInfo = new TransformInfo()
            {
                LocalPosition = objectTransform.localPosition,
                LocalRotation = objectTransform.localRotation,
                LocalScale = objectTransform.localScale
            };

            var textboxNotationItem = new TextBoxNotationItem
            {
                Id = textbarObject.Id,
                ColorValue = JsonUtility.ToJson(textbarObject.AnnotationColor),
                Text = textbarObject.InputfieldText,
                TextbarTransform = textbarTransformInfo,
                TextbarObjectTransform = textbarObjectTransformInfo
            };

            return textboxNotationItem;
        }
    }
}
