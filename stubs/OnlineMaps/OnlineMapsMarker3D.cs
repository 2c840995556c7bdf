// Stand-in for Infinity Code Online Maps' OnlineMapsMarker3D (map plug-in): a GameObject placed at a coordinate on the map.
using UnityEngine;

public class OnlineMapsMarker3D
{
    public enum SizeType
    {
        scene,
        realWorld,
        automatic
    }

    internal OnlineMapsMarker3D(OnlineMaps map, GameObject instance, double lng, double lat)
    {
        this.map = map;
        this.instance = instance;
        position = new Vector2((float)lng, (float)lat);
    }

    public OnlineMaps map { get; }
    public GameObject instance { get; }

    /// <summary>x = longitude, y = latitude.</summary>
    public Vector2 position;

    /// <summary>Metres; null keeps the marker on the ground.</summary>
    public float? altitude;

    public OnlineMapsAltitudeType altitudeType = OnlineMapsAltitudeType.relative;
    public SizeType sizeType = SizeType.scene;
    public bool checkMapBoundaries = true;

    /// <summary>Moves the instance to its coordinate; outside the view it is hidden when boundaries are checked.</summary>
    public void Update()
    {
        if (instance == null || map == null || !(map.control is OnlineMapsTileSetControl control)) return;
        var ground = control.GetWorldPositionWithElevation(position.x, position.y);
        var world = ground;
        if (altitude.HasValue)
        {
            world = altitudeType == OnlineMapsAltitudeType.absolute
                ? control.GetWorldPositionWithElevation(position.x, position.y, altitude.Value)
                : ground + control.transform.up * (altitude.Value * OnlineMapsElevationManagerBase.GetBestElevationYScale(map));
        }
        instance.transform.position = world;
        if (checkMapBoundaries)
        {
            map.GetCorners(out var west, out var north, out var east, out var south);
            var inside = position.x >= west && position.x <= east && position.y <= north && position.y >= south;
            instance.SetActive(inside);
        }
    }
}
