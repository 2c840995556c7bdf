/*
 * Holds the action delegates through which measurement objects report to the manager: delete
 * requests, point and transform updates per mode, cancelling creation, and manipulation start and
 * end.
 */
using System;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.Transforms;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    internal class MeasurementManagerGUIActions : CalriNiaGUIActions
    {
        public Action<Guid> RequestDeleteMeasurement;
    
        /// <summary>
        /// The distance update carries start and end; both angle variants carry start, middle and
        /// end.
        /// </summary>
        public Action<Guid, Vector3, Vector3, TransformInfo> UpdateDistanceMeasurement;
        public Action<Guid, Vector3, Vector3, Vector3, TransformInfo> UpdateAngleMeasurement;
        public Action<Guid, Vector3, Vector3, Vector3, TransformInfo> UpdateAngleDistanceMeasurement;
        
        public Action CancelMeasurementCreationAction;
        public Action<BaseMeasurementObject, ManipulationEventData> ManipulationStarted;
        public Action<BaseMeasurementObject, ManipulationEventData> ManipulationEnded;
    }
}
