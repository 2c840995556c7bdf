/*
 * Keeps a rounded-corner shader radius visually constant while the object's world scale changes.
 * Start records the material's radius and the starting world scale. LateUpdate, when the scale
 * changes, divides the starting radius by how much the smallest axis has grown and writes the
 * result through a property block.
 */
using UnityEngine;

namespace _Absorber.MRTK2App.Utility
{
    [RequireComponent(typeof(Renderer))]
    [AddComponentMenu("Scripts/MRTK/Core/MaintainCornerWidth")]
    public class MaintainCornerWidth : MonoBehaviour
    {
        private static readonly int CornerRadius = Shader.PropertyToID("_RoundCornerRadius");
        
        private float initialRadius = 1f;
        private Vector3 initialScale = Vector3.one;
        
        private Renderer targetRenderer;
        private MaterialPropertyBlock properties;

        private Vector3 prevScale;
        
        // Use this for initialization
        private void Start()
        {
            targetRenderer = GetComponent<Renderer>();
            properties = new MaterialPropertyBlock();
            
            initialRadius = targetRenderer.sharedMaterial.GetFloat(CornerRadius);
            initialScale = transform.lossyScale;
            prevScale = initialScale;
            
            // Zero axes become 1 so the later division by initialScale can never divide by zero.
            for (var i = 0; i < 3; i++)
            {
                if (initialScale[i].Equals(0))
                {
                    initialScale[i] = 1;
                }
            }
        }
        
        private void LateUpdate()
        {
            if (prevScale != transform.lossyScale && targetRenderer != null)
            {
                prevScale = transform.lossyScale;
                var minIndex = 0;
                var minValue = float.MaxValue;
                for (var i = 0; i < 3; i++)
                {
                    var currentMin = Mathf.Abs(transform.lossyScale[i]);
                    if (currentMin < minValue)
                    {
                        minIndex = i;
                        minValue = currentMin;
                    }
                }
                // Starting at (2, 1, 1) with radius 0.1 and scaled to (4, 0.5, 1), the smallest
                // axis is y, the factor is 0.5 / 1 = 0.5, and the radius becomes 0.2.
                var newFactor = minValue / initialScale[minIndex];

                // A flattened axis gives factor 0, which is treated as 1 so the radius returns to
                // its starting value.
                if (newFactor.Equals(0))
                {
                    newFactor = 1;
                }

                // Reading the existing block first keeps other properties already set on the
                // renderer.
                targetRenderer.GetPropertyBlock(properties);
                properties.SetFloat(CornerRadius, initialRadius / newFactor);
                targetRenderer.SetPropertyBlock(properties);
            }
        }
    }
}
