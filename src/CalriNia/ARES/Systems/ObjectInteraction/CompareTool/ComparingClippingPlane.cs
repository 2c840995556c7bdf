/*
 * MRTK Graphics Tools clipping primitive that clips registered renderers against a plane. Before
 * each update, the plane is built from the transform's up vector and its distance along that
 * normal. It is then written to the shader's "_ClipPlane" property through material property
 * blocks.
 */
using Microsoft.MixedReality.GraphicsTools;
using UnityEngine;
using UnityEngine.Rendering;

namespace CalriNia.ARES.Systems.ObjectInteraction.CompareTool
{

public class ComparingClippingPlane : ClippingPrimitive
{
    protected int clipPlaneID;
    private Vector4 clipPlane;
    
    protected override string Keyword { get { return "_CLIPPING_PLANE"; } }
    protected override string ClippingSideProperty { get {return "_ClipPlaneSide"; } }
    
    /// <summary>
    /// Draws the plane graphic in the editor.
    /// </summary>
    protected void OnDrawGizmosSelected()
    {
        if (enabled)
        {
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.DrawWireCube(Vector3.zero, new Vector3(1f, 0f, 1f));
            Gizmos.DrawLine(Vector3.zero, Vector3.up * -0.5f);
        }
    }

    protected override void Initialize()
    {
        base.Initialize();
        
        // The property id is cached after base initialization and reused on every update.
        clipPlaneID = Shader.PropertyToID("_ClipPlane");
    }

    protected override void BeginUpdateShaderProperties()
    {
        Vector3 planeNormal = transform.up;
        // Example: normal (0, 1, 0) at position (0, 2, 0) gives (0, 1, 0, 2).
        clipPlane = new Vector4(planeNormal.x, planeNormal.y, planeNormal.z, Vector3.Dot(planeNormal, transform.position));
        
        base.BeginUpdateShaderProperties();
    }

    protected override void UpdateShaderProperties(MaterialPropertyBlock materialPropertyBlock)
    {
        materialPropertyBlock.SetVector(clipPlaneID, clipPlane);
    }

    /// <summary>
    /// Left empty, so only the property-block path receives the plane.
    /// </summary>
    protected override void UpdateShaderProperties(Material material)
    {
    }
    
    /// <summary>
    /// Hides the base method with a public one so ComparingBoundBox can switch clipping on and off.
    /// </summary>
    public new void ToggleClippingFeature(bool keywordOn)
    {
        base.ToggleClippingFeature(keywordOn);
    }
} 

}
