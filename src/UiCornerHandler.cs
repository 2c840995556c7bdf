/*
 * Scales the pixels-per-unit multiplier of the listed Images with the object's world scale, on
 * enable or on request.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.Utilities;

public class UiCornerHandler : MonoBehaviour
{
    #region SerializedFields
    [SerializeField]
    private List<Image> _images;
    #endregion // SerializedFields

    #region Unity functions
    private void OnEnable()
    {
        UpdateCorners();
    }
    #endregion // Unity functions

    public void UpdateCorners()
    {
        if (_images.IsNullOrEmpty())
        {
            return;
        }

        float trueScale = transform.lossyScale.x * 1000;

        foreach(Image image in _images)
        {
            if(image == null)
            {
                continue;
            }

            // Only the x scale is used: a lossy x scale of 0.001 gives 35, and 0.002 gives 70.
            image.pixelsPerUnitMultiplier = 35 * trueScale;
        }
    }
}
