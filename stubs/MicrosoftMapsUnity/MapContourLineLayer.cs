// Stand-in for the Bing Maps SDK's Microsoft.Maps.Unity.MapContourLineLayer (map SDK): the contour line settings of a map; nothing is drawn.
using UnityEngine;

namespace Microsoft.Maps.Unity
{
    public class MapContourLineLayer : MonoBehaviour
    {
        [SerializeField] private float _majorIntervalAltitudeInMeters = 100f;
        [SerializeField] private int _numMinorIntervalSections = 4;

        public float MajorIntervalAltitudeInMeters
        {
            get => _majorIntervalAltitudeInMeters;
            set => _majorIntervalAltitudeInMeters = value;
        }

        public int NumMinorIntervalSections
        {
            get => _numMinorIntervalSections;
            set => _numMinorIntervalSections = value;
        }
    }
}
