// Stand-in for Unity's UnityEngine.Gyroscope (input module): no gyro device; values the host may set.
namespace UnityEngine
{
    public class Gyroscope
    {
        public Vector3 rotationRate { get; set; }
        public Vector3 rotationRateUnbiased { get; set; }
        public Vector3 gravity { get; set; } = new Vector3(0, -1, 0);
        public Vector3 userAcceleration { get; set; }
        public Quaternion attitude { get; set; } = Quaternion.identity;
        public bool enabled { get; set; }
        public float updateInterval { get; set; }
    }
}
