// Stand-in for Infinity Code Online Maps' OnlineMapsTiledElevationManager<T> (map plug-in, in the project's form with cancellable tiles): elevation held in tiles that a subclass downloads, asked for as the view or a height read needs them; heights are read from the loaded tiles.
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public abstract class OnlineMapsTiledElevationManager<T> : OnlineMapsElevationManagerBase where T : OnlineMapsTiledElevationManager<T>
{
    public class Tile
    {
        public int x;
        public int y;
        public int zoom;
        public int width;
        public int height;
        public short[] elevations;
        public bool loaded;
        public CancellationTokenSource TokenSource;
    }

    private readonly Dictionary<(int, int, int), Tile> _tiles = new Dictionary<(int, int, int), Tile>();
    private readonly Dictionary<string, short[]> _cache = new Dictionary<string, short[]>();

    /// <summary>Tiles are requested this many zoom levels below the map zoom.</summary>
    public int zoomOffset = 3;

    protected abstract int tileWidth { get; }
    protected abstract int tileHeight { get; }
    protected abstract string cachePrefix { get; }

    protected abstract void StartDownloadElevationTile(Tile tile);

    protected virtual void Start()
    {
    }

    private int TileZoom(OnlineMaps map) => Mathf.Clamp((map != null ? map.zoom : 0) - zoomOffset, 0, 20);

    /// <summary>Requests the tile holding a coordinate at the tile zoom of the map, once.</summary>
    public Tile RequestTile(double lng, double lat)
    {
        var z = TileZoom(GetComponent<OnlineMaps>());
        OnlineMapsUtils.LatLongToPixel(lng, lat, z, out var px, out var py);
        return RequestTile(((int)(px / OnlineMapsUtils.tileSize), (int)(py / OnlineMapsUtils.tileSize), z));
    }

    /// <summary>Requests the elevation tiles that cover the map's view while its zoom is in range, as the map does for its imagery tiles.</summary>
    protected virtual void LateUpdate()
    {
        var map = GetComponent<OnlineMaps>();
        if (map == null || !zoomRange.InRange(map.zoom)) return;
        var z = TileZoom(map);
        map.GetCorners(out var west, out var north, out var east, out var south);
        OnlineMapsUtils.LatLongToPixel(west, north, z, out var left, out var top);
        OnlineMapsUtils.LatLongToPixel(east, south, z, out var right, out var bottom);
        var last = (1 << z) - 1;
        int Index(double pixel) => Math.Clamp((int)Math.Floor(pixel / OnlineMapsUtils.tileSize), 0, last);
        for (var x = Index(left); x <= Index(right); x++)
        for (var y = Index(top); y <= Index(bottom); y++)
            RequestTile((x, y, z));
    }

    private Tile RequestTile((int, int, int) key)
    {
        if (_tiles.TryGetValue(key, out var tile)) return tile;
        tile = new Tile { x = key.Item1, y = key.Item2, zoom = key.Item3, width = tileWidth, height = tileHeight };
        _tiles[key] = tile;
        if (_cache.TryGetValue(CacheKey(tile), out var cached)) SetElevationData(tile, cached);
        else StartDownloadElevationTile(tile);
        return tile;
    }

    protected void SetElevationData(Tile tile, short[] data)
    {
        if (tile == null) return;
        tile.elevations = data;
        tile.loaded = data != null;
        _tiles[(tile.x, tile.y, tile.zoom)] = tile;
    }

    protected void SetElevationToCache(Tile tile, short[] elevations, CancellationToken token)
    {
        if (tile == null || elevations == null || token.IsCancellationRequested) return;
        _cache[CacheKey(tile)] = elevations;
    }

    /// <summary>Fills the tile's elevations from the cache; false when the cache has none for it.</summary>
    protected Cysharp.Threading.Tasks.UniTask<bool> TryLoadFromCacheAsync(Tile tile, CancellationToken token)
    {
        if (tile == null || token.IsCancellationRequested || !_cache.TryGetValue(CacheKey(tile), out var cached))
            return Cysharp.Threading.Tasks.UniTask.FromResult(false);
        tile.elevations = cached;
        return Cysharp.Threading.Tasks.UniTask.FromResult(true);
    }

    private string CacheKey(Tile tile) => $"{cachePrefix}{tile.zoom}_{tile.x}_{tile.y}";

    protected override float GetElevationValue(double lng, double lat)
    {
        var tile = RequestTile(lng, lat);
        if (!tile.loaded || tile.elevations == null || tile.width <= 0 || tile.height <= 0) return 0f;
        OnlineMapsUtils.LatLongToPixel(lng, lat, tile.zoom, out var px, out var py);
        var fx = (px / OnlineMapsUtils.tileSize - tile.x) * (tile.width - 1);
        var fy = (py / OnlineMapsUtils.tileSize - tile.y) * (tile.height - 1);
        var ix = Math.Clamp((int)fx, 0, tile.width - 1);
        var iy = Math.Clamp((int)fy, 0, tile.height - 1);
        var index = iy * tile.width + ix;
        return index < tile.elevations.Length ? tile.elevations[index] : 0f;
    }
}
