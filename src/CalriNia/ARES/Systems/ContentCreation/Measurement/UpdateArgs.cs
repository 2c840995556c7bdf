/*
 * Defines the payload for one measurement change (its Guid, transform info and three points), plus
 * enums that name the kind of measurement and the kind of change.
 */
using System;
using CalriNia.VeldeLin.Definitions.Transforms;
using UnityEngine;

namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    public struct UpdateArgs
    {
        public Guid MeasurementId;
        public TransformInfo TransformInfo;
        public Vector3 Start;
        public Vector3 Middle;
        public Vector3 End;
    }
    
    public enum MeasurementMode
    {
        Distance,
        Angle,
        AngleAndDistance,
        /// <summary>
        /// AngleDistance shares the value of AngleAndDistance, so the two names compare equal.
        /// </summary>
        AngleDistance = AngleAndDistance,
    }
    
    public enum UpdateMode
    {
        Added,
        Deleted,
        Updated,
        Reload,
        /// <summary>
        /// Add and Create share Added's value, and the other aliases share theirs, so a switch
        /// cannot list an alias and its target as separate cases.
        /// </summary>
        Add = Added,
        Create = Added,
        Delete = Deleted,
        Remove = Deleted,
        Update = Updated,
    }
}
