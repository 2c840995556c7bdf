/*
 * Snapshots and restores the scene layout. SaveSceneState records the world container's world
 * position and rotation with its local scale, then the map container's local transform and, when a
 * valid active map exists, its zoom, dimensions and longitude/latitude. LoadSceneState writes both
 * matrices back through MatrixUtils and reapplies the map values when a map is active. The fields
 * are private and not marked serialized, so they hold values only in memory.
 */
using _Absorber.Core.Factories.XRTools.Core;
using _Absorber.Core.Maps.Absorber;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Maps.ActiveMap;
using System;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.Absorber
{
    [Obsolete]
    public class AbsorberSceneSettings : ScriptableObject
    {

        private Matrix4x4 mapTransformSettings;
        private Matrix4x4 containerTransformSettings;
        
        private float zoomSettings;
        private Vector2 mapDim;
        private double mapLon;
        private double mapLat;

        public void SaveSceneState()
        {
            Transform containerTransform = MonoBehaviourSingleton<AbsorberSceneManager>.Instance.WorldContainer.transform;
            containerTransformSettings = Matrix4x4.TRS(containerTransform.position, containerTransform.rotation, containerTransform.localScale);
            

            Transform mapTransform = MonoBehaviourSingleton<AbsorberSceneManager>.Instance.MapContainer.transform;
            // Returning here leaves the previous map matrix and map values untouched, since only
            // the container matrix has been refreshed so far.
            if (ActiveMap.IsInvalid)
            {
                return;
            }
            AbsorberMap _currentMap = ActiveMap.Current;

            mapTransformSettings = Matrix4x4.TRS(mapTransform.localPosition, mapTransform.localRotation, mapTransform.localScale);

            zoomSettings = _currentMap.GetZoomLevel();
            mapDim = _currentMap.GetMapDimensions();
            // Longitude comes first in both GetPosition and SetPosition, matching the order in
            // which the two fields are passed.
            _currentMap.GetPosition(out mapLon, out mapLat);
        }

        public void LoadSceneState()
        {
            MatrixUtils.SetTransformFromMatrix(MonoBehaviourSingleton<AbsorberSceneManager>.Instance.WorldContainer.transform, ref containerTransformSettings);
            MatrixUtils.SetTransformFromMatrix(MonoBehaviourSingleton<AbsorberSceneManager>.Instance.MapContainer.transform, ref mapTransformSettings);
            if (ActiveMap.IsInvalid)
            {
                return;
            }

            ActiveMap.Current.SetZoomLevel(zoomSettings);
            ActiveMap.Current.SetDimensions(mapDim);

            ActiveMap.Current.SetPosition(mapLon, mapLat);
        }
    }

}
