/*
 * On enable, moves this object relative to the active map's bounds: when inside, it is pulled to
 * the closest point of the bounds and shifted back by the offset; when above or elsewhere, it is
 * lifted onto the surface below.
 */
using _Absorber.Infrastructure.Maps.ActiveMap;
using UnityEngine;
using _Absorber.Core.Utility.Bounds;
using _Absorber.Infrastructure.Maps.MapSDK;

namespace _Absorber.Infrastructure.Managers.Utility
{
    public class KeepMenuInBounds : MonoBehaviour
    {

        [SerializeField] private Vector3 offset;
        
        private void OnEnable()
        {
            var bounds = ActiveMap.Current.transform.parent.GetComponentInChildren<BoundsVertControl>(true).bounds;
            var result = BoundsRelation.LocationToBounds(bounds, transform);
            if (result == BoundsRelation.RelationToBounds.Inside)
            {
                transform.position = bounds.bounds.ClosestPoint(transform.position);
                transform.position -= offset;
            }
            else if (result == BoundsRelation.RelationToBounds.Above || result == BoundsRelation.RelationToBounds.Other)
            {
                // Casts straight down from 50 units above against the two layers, and moves the
                // object only when the hit point plus offset is higher than it is now, so this
                // branch never lowers it.
                if (Physics.Raycast(new Vector3(transform.position.x, transform.position.y + 50, transform.position.z), Vector3.down, out var hit, Mathf.Infinity, LayerMask.GetMask("FrustrumProjection", "MapBounds"))
                    && hit.point.y + offset.y > transform.position.y)
                {
                    transform.position = hit.point + offset;
                }
            }
        }

        
    }
}
