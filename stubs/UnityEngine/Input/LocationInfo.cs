// Stand-in for Unity's UnityEngine.LocationInfo (input module): one location fix.
namespace UnityEngine
{
    public struct LocationInfo
    {
        public float latitude { get; set; }
        public float longitude { get; set; }
        public float altitude { get; set; }
        public float horizontalAccuracy { get; set; }
        public float verticalAccuracy { get; set; }
        public double timestamp { get; set; }
    }
}
