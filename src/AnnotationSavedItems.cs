/*
 * Plain data holders for saved annotation items. Each drawing item pairs an Id, a Thickness and a
 * colour kept as a string with one or more TransformInfo poses and its own geometry: two points, a
 * radius or a point list. The stamp item stores two poses, a name and texture data as a string
 * instead of stroke settings.
 */
using System.Collections.Generic;
using UnityEngine;
using CalriNia.ARES.Systems;
using CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking;

using CalriNia.VeldeLin.Definitions.Transforms;


using CalriNia.ARES.Systems.ObjectInteraction.Annotation;

/// <summary>
/// list of text fields which would be our information we need to save for drawing objects 
/// </summary>

public class ArrowDrawItem
{
    public string Id;
    
    public float Thickness;
    
    public string ColorValue;

    public TransformInfo ObjectTransformInfo;
     
    /// <summary>
    /// Stored apart from ObjectTransformInfo, so the arrow keeps a pose of its own next to the
    /// object's pose.
    /// </summary>
    public TransformInfo ArrowTransformInfo;

    public Vector3 FirstLinePoint;

    public Vector3 LastLinePoint;

}

public class CircleDrawItem
{
    public string Id;
    
    public float Thickness;
    
    public string ColorValue;

    public TransformInfo TransformInfo;
    
    public float Radius;
}

public class FreeDraw2dItem
{
    public string Id;
    
    public float Thickness;
    
    public string ColorValue;

    public TransformInfo TransformInfo;

    /// <summary>
    /// The point list is an ordinary List, so a restored stroke keeps its points in order; a null
    /// or empty list gives no shape to rebuild.
    /// </summary>
    public List<Vector3> Points;
}

public class FreeDraw3dItem
{
    public string Id;
    
    public float Thickness;
    
    public string ColorValue;

    public TransformInfo TransformInfo;

    public List<Vector3> Points;
}

public class LineDrawItem
{
    public string Id;
     
    public float Thickness;
    
    public string ColorValue;

    public TransformInfo TransformInfo;

    public Vector3 FirstPoint;

    public Vector3 LastPoint;
}

/// <summary>
/// The only item here with no Thickness or ColorValue; its look comes from TextureData and
/// StampName.
/// </summary>
public class StampsNotationItem
{
    
    public string Id;
    
    public TransformInfo StampTransform;
    
    public TransformInfo StampObjectTransform;
    
    public string TextureData;

    public string StampName;
    
}
