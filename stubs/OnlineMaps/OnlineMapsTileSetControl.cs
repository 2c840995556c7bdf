// Stand-in for Infinity Code Online Maps' OnlineMapsTileSetControl (map plug-in): the tileset mesh in the scene, with Web Mercator conversions between coordinates and world positions; nothing is drawn.
using System;
using UnityEngine;

public class OnlineMapsTileSetControl : OnlineMapsControlBaseDynamicMesh
{
    /// <summary>Size of the map plane in local units; it grows from its top-left corner at the origin along -x (east) and
    /// +z (south), so x spans [-x, 0] and z [0, y] (the map's controller turns it half round about y).</summary>
    public Vector2 sizeInScene = new Vector2(1024, 1024);

    public int elevationResolution = 32;

    /// <summary>Local point of a coordinate at the current map view, on the ground plane.</summary>
    private Vector3 LocalPoint(double lng, double lat)
    {
        var m = map;
        OnlineMapsUtils.LatLongToPixel(lng, lat, m.floatZoom, out var px, out var py);
        m.GetTopLeftPixel(out var tlx, out var tly);
        var x = (px - tlx) / m.width * sizeInScene.x;
        var y = (py - tly) / m.height * sizeInScene.y;
        return new Vector3((float)-x, 0, (float)y);
    }

    public Vector3 GetWorldPosition(double lng, double lat) => transform.TransformPoint(LocalPoint(lng, lat));

    /// <summary>World position with the terrain height of the active elevation manager added.</summary>
    public Vector3 GetWorldPositionWithElevation(double lng, double lat)
    {
        var local = LocalPoint(lng, lat);
        local.y = OnlineMapsElevationManagerBase.GetElevation(lng, lat) * OnlineMapsElevationManagerBase.GetBestElevationYScale(map);
        return transform.TransformPoint(local);
    }

    /// <summary>World position of a point <paramref name="altitude"/> metres above the ellipsoid.</summary>
    public Vector3 GetWorldPositionWithElevation(double lng, double lat, double altitude)
    {
        var local = LocalPoint(lng, lat);
        local.y = (float)altitude * OnlineMapsElevationManagerBase.GetBestElevationYScale(map);
        return transform.TransformPoint(local);
    }

    /// <summary>The coordinate (x = longitude, y = latitude) under a world position.</summary>
    public Vector2 GetCoordsByWorldPosition(Vector3 position)
    {
        GetCoordsByWorldPosition(position, out var lng, out var lat);
        return new Vector2((float)lng, (float)lat);
    }

    public bool GetCoordsByWorldPosition(Vector3 position, out double lng, out double lat)
    {
        var m = map;
        var local = transform.InverseTransformPoint(position);
        m.GetTopLeftPixel(out var tlx, out var tly);
        var px = tlx - local.x / sizeInScene.x * m.width;
        var py = tly + local.z / sizeInScene.y * m.height;
        OnlineMapsUtils.PixelToLatLong(px, py, m.floatZoom, out lng, out lat);
        return -local.x >= 0 && -local.x <= sizeInScene.x && local.z >= 0 && local.z <= sizeInScene.y;
    }
}
