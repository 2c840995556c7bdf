// Stand-in for Infinity Code Online Maps' OnlineMapsTileManager (map plug-in): the imagery tiles that cover the map view at its zoom; a tile
// the view needs is handed to OnStartDownloadTile (the stand-in downloads nothing itself), and tiles off the view or of another type are dropped.
using System;
using System.Collections.Generic;
using System.Linq;

public class OnlineMapsTileManager
{
    /// <summary>Loads a tile the view needs; the loader sets its texture and status.</summary>
    public static Action<OnlineMapsTile> OnStartDownloadTile;

    private readonly Dictionary<(int x, int y, int zoom), OnlineMapsTile> _tiles = new Dictionary<(int, int, int), OnlineMapsTile>();
    private OnlineMapsProvider.MapType _type;

    public IEnumerable<OnlineMapsTile> tiles => _tiles.Values;

    internal void Update(OnlineMaps map)
    {
        var type = map.activeType;
        if (type != _type) _tiles.Clear();
        _type = type;
        if (type == null) return;

        var zoom = map.zoom;
        map.GetCorners(out var west, out var north, out var east, out var south);
        OnlineMapsUtils.LatLongToPixel(west, north, zoom, out var left, out var top);
        OnlineMapsUtils.LatLongToPixel(east, south, zoom, out var right, out var bottom);
        var last = (1 << zoom) - 1;
        int Tile(double pixel) => Math.Clamp((int)Math.Floor(pixel / OnlineMapsUtils.tileSize), 0, last);
        var needed = new HashSet<(int, int, int)>();
        for (var x = Tile(left); x <= Tile(right); x++)
        for (var y = Tile(top); y <= Tile(bottom); y++)
            needed.Add((x, y, zoom));

        foreach (var key in _tiles.Keys.Where(k => !needed.Contains(k)).ToList()) _tiles.Remove(key);
        foreach (var key in needed.Where(k => !_tiles.ContainsKey(k)))
        {
            var tile = new OnlineMapsTile(key.Item1, key.Item2, key.Item3, type) { status = OnlineMapsTileStatus.loading };
            _tiles[key] = tile;
            if (OnStartDownloadTile != null) OnStartDownloadTile(tile);
            else tile.status = OnlineMapsTileStatus.error;
        }
    }
}
