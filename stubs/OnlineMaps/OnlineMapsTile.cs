// Stand-in for Infinity Code Online Maps' OnlineMapsTile (map plug-in): one imagery tile of the map view, of one map type, with the texture its loader gave it.
using UnityEngine;

public class OnlineMapsTile
{
    public OnlineMapsTile(int x, int y, int zoom, OnlineMapsProvider.MapType mapType)
    {
        this.x = x;
        this.y = y;
        this.zoom = zoom;
        this.mapType = mapType;
    }

    public readonly int x;
    public readonly int y;
    public readonly int zoom;
    public readonly OnlineMapsProvider.MapType mapType;
    public Texture2D texture;
    public OnlineMapsTileStatus status = OnlineMapsTileStatus.none;
}

public enum OnlineMapsTileStatus
{
    none,
    loading,
    loaded,
    error
}
