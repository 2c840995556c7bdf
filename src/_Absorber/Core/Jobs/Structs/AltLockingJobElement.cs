/*
 * Pairs a visual transform with a real transform and a geographic location; IsValid reports
 * whether both transforms are set.
 */
using Microsoft.Geospatial;
using Unity.Collections;
using UnityEngine;

namespace _Absorber.Core.Jobs.Structs
{
    public struct AltLockingJobElement
    {
        public Transform VisualsTransform;
        public Transform RealTransform;
        public LatLonAlt Location;

        public bool IsValid()
        {
            return VisualsTransform != null && RealTransform != null;
        }
    }
}
