// Stand-in for Infinity Code Online Maps' OnlineMapsMarker3DManager (map plug-in): creates and keeps the 3D markers of a map.
using System.Collections.Generic;
using UnityEngine;

public class OnlineMapsMarker3DManager : MonoBehaviour
{
    private readonly List<OnlineMapsMarker3D> _items = new List<OnlineMapsMarker3D>();
    private Transform _container;

    public IReadOnlyList<OnlineMapsMarker3D> items => _items;

    /// <summary>Parent of the marker objects, created under the map on first use.</summary>
    public Transform container
    {
        get
        {
            if (_container == null)
            {
                _container = new GameObject("Markers").transform;
                _container.SetParent(transform, false);
            }
            return _container;
        }
    }

    public OnlineMapsMarker3D CreateFromExistGameObject(double lng, double lat, GameObject markerGameObject)
    {
        var marker = new OnlineMapsMarker3D(GetComponent<OnlineMaps>(), markerGameObject, lng, lat);
        var instance = markerGameObject.GetComponent<OnlineMapsMarker3DInstance>() ?? markerGameObject.AddComponent<OnlineMapsMarker3DInstance>();
        instance.marker = marker;
        _items.Add(marker);
        marker.Update();
        return marker;
    }

    public bool Remove(OnlineMapsMarker3D marker) => _items.Remove(marker);

    internal void UpdateMarkers()
    {
        _items.RemoveAll(m => m.instance == null);
        foreach (var marker in _items) marker.Update();
    }
}
