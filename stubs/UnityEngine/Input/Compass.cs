// Stand-in for Unity's UnityEngine.Compass (input module): no compass device; values the host may set.
namespace UnityEngine
{
    public class Compass
    {
        public float magneticHeading { get; set; }
        public float trueHeading { get; set; }
        public float headingAccuracy { get; set; }
        public Vector3 rawVector { get; set; }
        public double timestamp { get; set; }
        public bool enabled { get; set; }
    }
}
