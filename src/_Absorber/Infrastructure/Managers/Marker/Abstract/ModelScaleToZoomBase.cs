/*
 * Abstract base for components that are handed a min, a max, an index and a target transform
 * through SetData.
 */
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.Marker.Abstract
{
    public abstract class ModelScaleToZoomBase : MonoBehaviour
    {
        public abstract void SetData(float min, float max, int index, Transform targetTransform);
    }
}
