// Stand-in for Unity's physics enums (physics module): QueryTriggerInteraction, MeshColliderCookingOptions, RigidbodyConstraints, RigidbodyInterpolation, CollisionDetectionMode, ForceMode, SimulationMode, ConfigurableJointMotion.
using System;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    [Flags]
    public enum MeshColliderCookingOptions
    {
        /// <summary>
        /// Value 1 has no name in this stub, unlike Unity, which keeps it as the obsolete
        /// InflateConvexMesh.
        /// </summary>
        None = 0, CookForFasterSimulation = 2, EnableMeshCleaning = 4, WeldColocatedVertices = 8, UseFastMidphase = 16
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
        FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }

    public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2, ContinuousSpeculative = 3 }

    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public enum SimulationMode { FixedUpdate = 0, Update = 1, Script = 2 }

    public enum ConfigurableJointMotion { Locked = 0, Limited = 1, Free = 2 }
}
