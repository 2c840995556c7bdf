// Stand-in for Infinity Code Online Maps' OnlineMapsMarker3DInstance (map plug-in): the component linking a GameObject to its 3D marker.
using UnityEngine;

public class OnlineMapsMarker3DInstance : MonoBehaviour
{
    public OnlineMapsMarker3D marker;
}
