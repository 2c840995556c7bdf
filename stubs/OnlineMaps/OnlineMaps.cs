// Stand-in for Infinity Code Online Maps' OnlineMaps component (map plug-in): the map view (centre, zoom, size in pixels, map type) with its corner maths and the imagery tiles it asks for; no tiles are downloaded or drawn.
using System;
using UnityEngine;

public class OnlineMaps : MonoBehaviour
{
    [SerializeField] private double _longitude;
    [SerializeField] private double _latitude;
    [SerializeField] private float _floatZoom = 3;

    public int width = 1024;
    public int height = 1024;
    public OnlineMapsRange zoomRange = new OnlineMapsRange(1, 20);
    public string mapType = "arcgis";
    public bool needRedraw;
    public bool traffic;
    public string customProviderURL = "";
    public string customTrafficProviderURL = "";

    private OnlineMapsControlBase _control;
    private OnlineMapsMarker3DManager _marker3DManager;
    private double _tlx, _tly, _brx, _bry;

    /// <summary>Raised after the map view changed and was redrawn.</summary>
    public event Action OnMapUpdated;

    public OnlineMapsControlBase control => _control != null ? _control : _control = GetComponent<OnlineMapsControlBase>();

    public OnlineMapsMarker3DManager marker3DManager =>
        _marker3DManager != null ? _marker3DManager : _marker3DManager = GetComponent<OnlineMapsMarker3DManager>() ?? gameObject.AddComponent<OnlineMapsMarker3DManager>();

    public readonly OnlineMapsTileManager tileManager = new OnlineMapsTileManager();

    public OnlineMapsProvider.MapType activeType => OnlineMapsProvider.FindMapType(mapType);

    public float floatZoom
    {
        get => _floatZoom;
        set
        {
            var fixedZoom = zoomRange != null ? zoomRange.CheckAndFix(value) : value;
            if (Math.Abs(fixedZoom - _floatZoom) < float.Epsilon) return;
            _floatZoom = fixedZoom;
            UpdateCorners();
            needRedraw = true;
        }
    }

    public int zoom
    {
        get => (int)_floatZoom;
        set => floatZoom = value;
    }

    public Vector2 position
    {
        get => new Vector2((float)_longitude, (float)_latitude);
        set => SetPosition(value.x, value.y);
    }

    public void GetPosition(out double lng, out double lat)
    {
        lng = _longitude;
        lat = _latitude;
    }

    public void SetPosition(double lng, double lat)
    {
        lng = ((lng + 180) % 360 + 360) % 360 - 180;
        lat = Math.Clamp(lat, -OnlineMapsUtils.maxLatitude, OnlineMapsUtils.maxLatitude);
        _longitude = lng;
        _latitude = lat;
        UpdateCorners();
        needRedraw = true;
    }

    internal void GetTopLeftPixel(out double px, out double py)
    {
        OnlineMapsUtils.LatLongToPixel(_longitude, _latitude, _floatZoom, out var cx, out var cy);
        px = cx - width / 2.0;
        py = cy - height / 2.0;
    }

    /// <summary>Recomputes the coordinates of the view's corners.</summary>
    public void UpdateCorners()
    {
        GetTopLeftPixel(out var px, out var py);
        OnlineMapsUtils.PixelToLatLong(px, py, _floatZoom, out _tlx, out _tly);
        OnlineMapsUtils.PixelToLatLong(px + width, py + height, _floatZoom, out _brx, out _bry);
    }

    public void GetTopLeftPosition(out double lng, out double lat)
    {
        UpdateCorners();
        lng = _tlx;
        lat = _tly;
    }

    public void GetBottomRightPosition(out double lng, out double lat)
    {
        UpdateCorners();
        lng = _brx;
        lat = _bry;
    }

    /// <summary>West longitude, north latitude, east longitude, south latitude.</summary>
    public void GetCorners(out double tlx, out double tly, out double brx, out double bry)
    {
        UpdateCorners();
        tlx = _tlx;
        tly = _tly;
        brx = _brx;
        bry = _bry;
    }

    /// <summary>Applies the view now: markers move and listeners hear of it.</summary>
    public void Redraw()
    {
        needRedraw = false;
        UpdateCorners();
        (control as OnlineMapsControlBaseDynamicMesh)?.RaiseMeshUpdated();
        if (_marker3DManager != null) _marker3DManager.UpdateMarkers();
        OnMapUpdated?.Invoke();
    }

    private void LateUpdate()
    {
        if (needRedraw) Redraw();
        tileManager.Update(this);
    }
}
