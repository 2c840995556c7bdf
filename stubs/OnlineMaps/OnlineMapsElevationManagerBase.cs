// Stand-in for Infinity Code Online Maps' OnlineMapsElevationManagerBase (map plug-in): terrain heights for the map, answered by the active elevation manager.
using UnityEngine;

public abstract class OnlineMapsElevationManagerBase : MonoBehaviour
{
    protected static OnlineMapsElevationManagerBase _instance;

    public OnlineMapsRange zoomRange = new OnlineMapsRange(11, 20);

    /// <summary>Vertical exaggeration of the terrain.</summary>
    public float scale = 1f;

    public static OnlineMapsElevationManagerBase instance => _instance;

    protected virtual void OnEnable() => _instance = this;

    protected virtual void OnDisable()
    {
        if (_instance == this) _instance = null;
    }

    /// <summary>Height in metres at a coordinate, as far as it is known; 0 without data.</summary>
    protected abstract float GetElevationValue(double lng, double lat);

    public virtual void CancelCurrentElevationRequest()
    {
    }

    internal static float GetElevation(double lng, double lat) => _instance != null && _instance.isActiveAndEnabled ? _instance.GetElevationValue(lng, lat) * _instance.scale : 0f;

    /// <summary>Height in metres without the scale applied.</summary>
    public static float GetUnscaledElevation(double lng, double lat) => _instance != null && _instance.isActiveAndEnabled ? _instance.GetElevationValue(lng, lat) : 0f;

    /// <summary>Scene units per metre for the current view of <paramref name="map"/>.</summary>
    internal static float GetBestElevationYScale(OnlineMaps map)
    {
        if (map == null) return 1f;
        map.GetCorners(out var tlx, out var tly, out var brx, out var bry);
        return Scale(map, tlx, tly, brx, bry);
    }

    /// <summary>Scene units per metre for a view spanning the given corners (west, north, east, south).</summary>
    public static float GetBestElevationYScale(double tlx, double tly, double brx, double bry)
    {
        var map = _instance != null ? _instance.GetComponent<OnlineMaps>() : FindObjectOfType<OnlineMaps>();
        return Scale(map, tlx, tly, brx, bry);
    }

    private static float Scale(OnlineMaps map, double tlx, double tly, double brx, double bry)
    {
        var control = map != null ? map.control as OnlineMapsTileSetControl : null;
        if (control == null) return 1f;
        // Ground width of the view in metres at its middle latitude.
        var midLat = (tly + bry) / 2 * System.Math.PI / 180;
        var widthMeters = System.Math.Abs(brx - tlx) / 360 * 40075016.686 * System.Math.Cos(midLat);
        return widthMeters <= 0 ? 1f : (float)(control.sizeInScene.x / widthMeters);
    }
}
