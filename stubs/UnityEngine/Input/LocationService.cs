// Stand-in for Unity's UnityEngine.LocationService (input module): no location device; stays Stopped unless the host sets data.
namespace UnityEngine
{
    public class LocationService
    {
        public bool isEnabledByUser { get; set; }
        public LocationServiceStatus status { get; set; } = LocationServiceStatus.Stopped;
        public LocationInfo lastData { get; set; }

        public void Start() => Start(10f, 10f);
        public void Start(float desiredAccuracyInMeters) => Start(desiredAccuracyInMeters, 10f);
        public void Start(float desiredAccuracyInMeters, float updateDistanceInMeters)
        {
            status = isEnabledByUser ? LocationServiceStatus.Running : LocationServiceStatus.Failed;
        }

        public void Stop() => status = LocationServiceStatus.Stopped;
    }
}
