using System.Collections.Generic;
using _Absorber.Core.Extensions;
using _Absorber.Core.Maps.GeoJson.Core;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Utility;
using MathUtils = _Absorber.Core.Utility.MathUtils;
using _Absorber.Infrastructure.Maps.GeoJson.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using NetTopologySuite.Geometries;
using Location = _Absorber.Core.Maps.Locations.Location;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.GeoJson.Impl
{
    /// <summary>
    /// Places each image point under this object and records which image id belongs to which point
    /// index.
    /// </summary>
    [AbsLog]
    public class MapillaryImageMultiPointFeatureObjectVisualizer : MultiPointFeatureObjectVisualizer
    {
        private readonly Dictionary<int, string> _indexToId = new();

        protected override void SetupPointInstance(Geometry position, int index, MultiPointFeatureObjectPointVisualizer point)
        {
            point.transform.SetParent(transform, false);
            // The geometry is a multipoint here, so its centroid is taken as the single location.
            Location location = position.Centroid.Coordinate.CoordinateToLocation(); //Point position is itself a multipoint... yeah
            point.transform.localPosition = GetLocalPoint(location);

            // Ids come from attributes named img0, img1 and so on; an index with no attribute gets
            // no entry.
            if (FeatureObject.Attributes.TryGetValue($"img{index}", out string id))
                _indexToId[index] = id;
        }

        protected override void KillVisualization()
        {
            base.KillVisualization();
            _indexToId.Clear();
        }

        protected override void UpdateVisualizationGeometry()
        {

        }

        /// <summary>
        /// This looks a bit odd, but this is done to have rotations preserved without re-projecting it. The object itself should be rotated by the six-degree of freedom of its file.
        /// </summary>
        private Vector3 GetLocalPoint(Location location)
        {
            double[] localDist = MathUtils.ConversionHelper.GetDistanceBetweenLocationsAsVector(CenterPoint, location);
            // Y is the altitude difference and Z is the north offset, which is the reverse of the
            // line visualizer's axis order.
            return new Vector3((float)localDist[0],location.Altitude - CenterPoint.Altitude, (float)localDist[1]);
        }
    }
}
