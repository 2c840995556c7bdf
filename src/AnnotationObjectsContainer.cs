/*
 * Holds a designer-created asset that groups the prefab-like annotation objects: the draw tools
 * (2D and 3D free draw, measurement cursor, line, circle, square, arrow) and two notation objects
 * typed as the shared BaseDrawObject base.
 */
using CalriNia.ARES.Systems.ContentCreation.Measurement;
using CalriNia.ARES.Systems.ObjectInteraction.Annotation;
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
[CreateAssetMenu(fileName = "AnnotationObjectsContainer", menuName = "CalriNia/ARES/Content Creator/Annotation Objects Container")]
public class AnnotationObjectsContainer : ScriptableObject
{
    /// <summary>
    /// The two FormerlySerializedAs names map data saved under earlier field names onto
    /// FreeDraw2DObject, so existing assets keep their reference.
    /// </summary>
    [Header("Draw Objects")]
    [FormerlySerializedAs("FreeDrawObject")]
    [FormerlySerializedAs("_freeDrawObject")]
    public FreeDrawObject FreeDraw2DObject;
    public MeasurementCursorObject _cursorObject;
    public LineDrawObject LineDrawObject;
    public CircleDrawObject CircleDrawObject;
    public SquareDrawObject SquareDrawObject;
    public ArrowDrawObject ArrowDrawObject;
    public FreeDraw3DObject FreeDraw3DObject;

    [Header("Notation Objects")]
    public BaseDrawObject ConfirmNotationObject;
    public BaseDrawObject TextbarNotationObject;

}
