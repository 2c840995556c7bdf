// Stand-in for Unity's UnityEngine.Cloth (cloth module): settings as data; no cloth simulation.
namespace UnityEngine
{
    public sealed class Cloth : Component
    {
        public bool enabled { get; set; } = true;
        public float stretchingStiffness { get; set; } = 1f;
        public float bendingStiffness { get; set; }
        public float damping { get; set; }
        public float friction { get; set; } = 0.5f;
        public Vector3 externalAcceleration { get; set; }
        public Vector3 randomAcceleration { get; set; }
        public bool useGravity { get; set; } = true;
        public float worldVelocityScale { get; set; } = 0.5f;
        public float worldAccelerationScale { get; set; } = 1f;
        /// <summary>
        /// Gives the shared mesh's rest vertices, not Unity's simulated positions, and an empty
        /// array without a SkinnedMeshRenderer.
        /// </summary>
        public Vector3[] vertices => GetComponent<SkinnedMeshRenderer>()?.sharedMesh?.vertices ?? new Vector3[0];
        public Vector3[] normals => GetComponent<SkinnedMeshRenderer>()?.sharedMesh?.normals ?? new Vector3[0];
        public CapsuleCollider[] capsuleColliders { get; set; } = new CapsuleCollider[0];

        public void ClearTransformMotion() { }
        public void SetEnabledFading(bool enabled) => this.enabled = enabled;
        public void SetEnabledFading(bool enabled, float interpolationTime) => this.enabled = enabled;
    }
}
