// Stand-in for Infinity Code Online Maps' OnlineMapsControlBase (map plug-in): the component that shows a map; here only its map reference.
using UnityEngine;

public abstract class OnlineMapsControlBase : MonoBehaviour
{
    private OnlineMaps _map;

    public OnlineMaps map => _map != null ? _map : _map = GetComponent<OnlineMaps>();
}
