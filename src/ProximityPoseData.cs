/*
 * Serializable proximity pose and distance settings, with flags for which of them were given.
 */
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

[System.Serializable]
public struct ProximityPoseData
{
    [field: SerializeField] public bool HasProximityPose { get; private set; }
    [field: SerializeField] public MixedRealityPose ProximityTargetPose { get; private set; }

    [field: SerializeField] public bool HasMinMaxProximity { get; set; }

    [field: SerializeField] public Vector2 MinMaxProximityDistanceInMeanExtents { get; private set; }

    public ProximityPoseData(MixedRealityPose proximityTargetPose, Vector2 minMaxProximityDistanceInMeanExtents = default)
    {
        // Struct constructors must assign every auto-property before returning, so the pose starts
        // at default here.
        ProximityTargetPose = default;
        MinMaxProximityDistanceInMeanExtents = minMaxProximityDistanceInMeanExtents;

        // A default or ZeroIdentity pose counts as none, and ProximityTargetPose then stays
        // default.
        HasProximityPose = proximityTargetPose != default && proximityTargetPose != MixedRealityPose.ZeroIdentity;
        if (HasProximityPose)
        {
            ProximityTargetPose = proximityTargetPose;
        }

        // A (0, 0) vector counts as unset, while (0.5, 2) sets the flag.
        HasMinMaxProximity = MinMaxProximityDistanceInMeanExtents != default;
    }
}
