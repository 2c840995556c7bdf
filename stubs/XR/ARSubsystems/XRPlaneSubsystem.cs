// Stand-in for Unity's UnityEngine.XR.ARSubsystems.XRPlaneSubsystem: the plane detection subsystem (detection mode and running state;
// no camera here, so it detects no plane).
using Unity.Collections;

namespace UnityEngine.XR.ARSubsystems
{
    public class XRPlaneSubsystem
    {
        public bool running { get; private set; }

        public PlaneDetectionMode requestedPlaneDetectionMode { get; set; } = PlaneDetectionMode.Horizontal | PlaneDetectionMode.Vertical;

        public PlaneDetectionMode currentPlaneDetectionMode => running ? requestedPlaneDetectionMode : PlaneDetectionMode.None;

        public virtual void Start() => running = true;

        public virtual void Stop() => running = false;

        public virtual void Destroy() => running = false;

        /// <summary>The planes added, updated and removed since the last call: none here.</summary>
        public virtual TrackableChanges<BoundedPlane> GetChanges(Allocator allocator)
        {
            return new TrackableChanges<BoundedPlane>(0, 0, 0, allocator);
        }

        /// <summary>Fills the boundary polygon of a plane (resizing the array as needed); no plane is known here, so it is empty.</summary>
        public virtual void GetBoundary(TrackableId trackableId, Allocator allocator, ref NativeArray<Vector2> boundary)
        {
            if (boundary.IsCreated && boundary.Length == 0)
            {
                return;
            }

            if (boundary.IsCreated)
            {
                boundary.Dispose();
            }

            boundary = new NativeArray<Vector2>(0, allocator);
        }
    }
}
