// Stand-in for Unity's UnityEngine.CullingGroup (core module): bounding spheres sorted into distance bands against a reference point when queried; visibility is always true (no renderer).
using System;

namespace UnityEngine
{
    public class CullingGroup : IDisposable
    {
        public delegate void StateChanged(CullingGroupEvent sphere);

        BoundingSphere[] m_Spheres = new BoundingSphere[0];
        int m_Count;
        float[] m_Distances = new float[0];
        Transform m_Reference;
        Vector3 m_ReferencePoint;
        int[] m_Bands = new int[0];

        public StateChanged onStateChanged { get; set; }
        public bool enabled { get; set; } = true;
        public Camera targetCamera { get; set; }

        public void Dispose() { m_Spheres = new BoundingSphere[0]; m_Count = 0; }

        public void SetBoundingSpheres(BoundingSphere[] array)
        {
            m_Spheres = array ?? new BoundingSphere[0];
            m_Bands = new int[m_Spheres.Length];
            m_Count = m_Spheres.Length;
        }

        public void SetBoundingSphereCount(int count) => m_Count = count;
        public void EraseSwapBack(int index) { if (index < m_Count) { m_Spheres[index] = m_Spheres[m_Count - 1]; m_Count--; } }
        public void SetBoundingDistances(float[] distances) => m_Distances = distances ?? new float[0];
        public void SetDistanceReferencePoint(Vector3 point) { m_ReferencePoint = point; m_Reference = null; }
        public void SetDistanceReferencePoint(Transform transform) => m_Reference = transform;

        public int GetDistance(int index)
        {
            Vector3 reference = m_Reference != null ? m_Reference.position : m_ReferencePoint;
            float d = Math.Max(0f, Vector3.Distance(reference, m_Spheres[index].position) - m_Spheres[index].radius);
            for (int i = 0; i < m_Distances.Length; i++) if (d < m_Distances[i]) return i;
            return m_Distances.Length;
        }

        /// <summary>
        /// Every sphere within the current count reports visible, whereas Unity tests each one
        /// against the camera's frustum.
        /// </summary>
        public bool IsVisible(int index) => index < m_Count;

        /// <summary>Recomputes distance bands and raises onStateChanged for spheres whose band changed.</summary>
        public void Update()
        {
            // Unity has no public Update and raises these events itself during culling; here
            // events come only when this is called, and wasVisible and isVisible are always true.
            if (!enabled) return;
            for (int i = 0; i < m_Count; i++)
            {
                int band = GetDistance(i);
                if (band != m_Bands[i])
                {
                    var evt = new CullingGroupEvent(i, m_Bands[i], band, true, true);
                    m_Bands[i] = band;
                    onStateChanged?.Invoke(evt);
                }
            }
        }

        public int QueryIndices(bool visible, int[] result, int firstIndex)
        {
            int n = 0;
            // Asking for invisible spheres always gives 0, since every sphere counts as visible
            // here, whereas Unity returns the ones its culling found hidden.
            for (int i = firstIndex; i < m_Count && n < result.Length; i++) if (visible) result[n++] = i;
            return n;
        }

        public int QueryIndices(int distanceIndex, int[] result, int firstIndex)
        {
            int n = 0;
            for (int i = firstIndex; i < m_Count && n < result.Length; i++) if (GetDistance(i) == distanceIndex) result[n++] = i;
            return n;
        }
    }

    public struct CullingGroupEvent
    {
        internal CullingGroupEvent(int index, int previousDistance, int currentDistance, bool wasVisible, bool isVisible)
        {
            this.index = index;
            this.previousDistance = previousDistance;
            this.currentDistance = currentDistance;
            this.wasVisible = wasVisible;
            this.isVisible = isVisible;
        }

        public int index { get; }
        public bool isVisible { get; }
        public bool wasVisible { get; }
        public bool hasBecomeVisible => isVisible && !wasVisible;
        public bool hasBecomeInvisible => !isVisible && wasVisible;
        public int currentDistance { get; }
        public int previousDistance { get; }
    }

    public struct BoundingSphere
    {
        public Vector3 position;
        public float radius;

        public BoundingSphere(Vector3 pos, float rad) { position = pos; radius = rad; }
        public BoundingSphere(Vector4 packedSphere) { position = new Vector3(packedSphere.x, packedSphere.y, packedSphere.z); radius = packedSphere.w; }
    }
}
