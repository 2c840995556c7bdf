// Stand-in for Unity's UnityEngine.XR.XRDisplaySubsystem: the headset display; keeps its settings, renders nothing.
namespace UnityEngine.XR
{
    public class XRDisplaySubsystem
    {
        public enum ReprojectionMode
        {
            Unspecified,
            PositionAndOrientation,
            OrientationOnly,
            None,
        }

        public ReprojectionMode reprojectionMode { get; set; } = ReprojectionMode.Unspecified;

        public bool running { get; private set; }

        public Vector3 focusPlanePoint { get; private set; }

        public Vector3 focusPlaneNormal { get; private set; }

        public Vector3 focusPlaneVelocity { get; private set; }

        /// <summary>
        /// Only stores the values here; Unity's hands the focus plane to the display provider.
        /// </summary>
        public void SetFocusPlane(Vector3 point, Vector3 normal, Vector3 velocity)
        {
            focusPlanePoint = point;
            focusPlaneNormal = normal;
            focusPlaneVelocity = velocity;
        }

        public void Start() => running = true;

        public void Stop() => running = false;

        public void Destroy() => running = false;
    }
}
