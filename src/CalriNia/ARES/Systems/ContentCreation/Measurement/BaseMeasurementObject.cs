/*
 * Shared base for measurement objects. It holds the measurement data and its root transform and
 * counts overlapping manipulations. It redraws every frame while any manipulation is active or
 * ContinuousReRender is set. When the last active manipulation ends it calls the subclass's
 * OnMeasurementsChanged, which builds the arguments and raises MeasurementsChanged. Most other
 * members are empty virtual hooks that subclasses fill in.
 */
using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    public class BaseMeasurementObject : CalriNiaGUIElement
    {
        public DistanceMeasurement Measurement { get; set; }
        public Transform MeasurementRoot;

        protected Action BaseCancelMeasurementCreationAction;
        public event Action<BaseMeasurementObject, ManipulationEventData> ManipulationStarted;
        public event Action<BaseMeasurementObject, ManipulationEventData> ManipulationEnded;
        /// <summary>
        /// Starts with an empty handler, so raising it works even with no subscribers.
        /// </summary>
        public event Action<MeasurementChangedArgs> MeasurementsChanged = (a) => { };

        public virtual List<GameObject> LineObjects { get; set; }

        public virtual void OnMeasurementsChanged()
        {
        }

        protected void OnMeasurementsChanged(MeasurementChangedArgs args)
        {
            MeasurementsChanged?.Invoke(args);
        }


        public virtual Action CancelMeasurementCreationAction { get; set; }
        public bool ContinuousReRender { get; set; }

        /// <summary>
        /// Number of manipulations in progress; several can overlap.
        /// </summary>
        private int _isManipulating;

        public void OnManipulationStarted(ManipulationEventData data)
        {
            _isManipulating++;
            ManipulationStarted?.Invoke(this, data);
        }

        /// <summary>
        /// The counter is clamped at zero, so an unmatched end cannot push it negative; with two
        /// overlapping manipulations only the second end reports the change.
        /// </summary>
        public virtual void OnManipulationEnded(ManipulationEventData data)
        {
            _isManipulating = Mathf.Clamp(_isManipulating - 1, 0, int.MaxValue);
            if (_isManipulating == 0)
            {
                OnMeasurementsChanged();
            }

            ManipulationEnded?.Invoke(this, data);
        }

        public virtual void EnableManipulation(bool enable)
        {
        }

        public virtual void InitializeMeasurement(DistanceMeasurement measurement)
        {
        }

        public virtual void SetDeleteButtonVisible(bool visible)
        {
        }

        protected virtual void Update()
        {
            if (_isManipulating > 0 || ContinuousReRender)
            {
                ReRender();
            }
        }

        public virtual void ReRender()
        {
        }

        public virtual void UpdateTextOnUnitSystemChanged()
        {
            
        }

        /// <summary>
        /// Stretches a line between two world points: its centre goes to the midpoint, its forward
        /// axis along the segment, and its local z scale becomes the world length divided by this
        /// object's world x scale (length 0.3 at scale 2 gives 0.15). Identical points leave the
        /// line unchanged, because there is no direction to face.
        /// </summary>
        protected void UpdateLine(Vector3 start, Vector3 end, Transform line)
        {
            if (start == end) return;

            var vLine = end - start;
            line.position = start + (vLine / 2f);
            line.forward = end - start;
            var currentLineScale = line.localScale;

            currentLineScale.z = vLine.magnitude / this.transform.lossyScale.x;
            line.localScale = currentLineScale;
        }

        public virtual void SetPreviewVisible(bool isVisible)
        {
        }

        public virtual void AddStartPoint(Vector3 startPoint, Transform cursorTransform)
        {
        }

        public virtual void AddEndPoint(Vector3 pointPosition)
        {
        }

        /// <summary>
        /// Supplies the unit system for distance text; it must be assigned before a
        /// DistanceMeasurementObject redraws.
        /// </summary>
        public Func<CalriNia.VeldeLin.Utilities.FloatUtilities.FloatUtilities.System> GetCurrentUnitsSystem;

        public virtual void SetPointsOnRemoteManipulation(Vector3[] points)
        {
        }
    }
}
