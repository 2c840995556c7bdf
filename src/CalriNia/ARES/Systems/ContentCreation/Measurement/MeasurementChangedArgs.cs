/*
 * Carries a changed measurement's MeasurementRoot-local points and object transform; Middle is
 * filled by angle measurements.
 */
using System;
using CalriNia.VeldeLin.Definitions.Transforms;
using UnityEngine;

namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    public class MeasurementChangedArgs
    {
        public Guid Id;
        public TransformInfo TransformInfo;
        public Vector3 Start;
        public Vector3 End;
        public Vector3 Middle;
    }
}
