/*
 * Tracks committed measurement objects and drives the creation of a new one point by point. While
 * _currentMeasurementObject is null, the next point starts a measurement. It is created through
 * the manager's name update, MeasurementFactory and the controller's CreateMeasurementGameObject.
 * A distance takes two points and an angle three. Placing the last point adds the object to the
 * list, reports it to the manager with UpdateMode.Add, and resets the in-progress state. While a
 * measurement is in progress, the preview follows the cursor's visibility through an event
 * subscription that is added at the start point and removed at the end point or in CleanUp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.Application;
using UnityEngine;

namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    public class MeasurementMap
    {
        private MeasurementManager _manager;

        public BaseMeasurementModeOption CurrentMeasurementMode;

        public BaseMeasurementModeOption[] AvailableMeasurementModes;

        /// <summary>
        /// The measurement being built; null means the next point starts a new measurement.
        /// </summary>
        private BaseMeasurementObject _currentMeasurementObject;

        private GameObject _measurementsRoot => CalnoDex.AppWorldService.MeasurementRoot;

        private readonly List<BaseMeasurementObject> _measurementObjects = new();

        /// <summary>
        /// Builds a new list on each access, so changes to the result do not affect the map.
        /// </summary>
        public List<DistanceMeasurement> Measurements => _measurementObjects.Select(meas => meas.Measurement).ToList();
        public List<BaseMeasurementObject> MeasurementObjects => _measurementObjects;
        public int Count => _measurementObjects.Count;

        public bool HasMeasurements => _measurementObjects.Count > 0;

        public MeasurementMap(MeasurementManager manager)
        {
            _manager = manager;
        }

        public void Add(BaseMeasurementObject measurementObject)
        {
            _measurementObjects.Add(measurementObject);
        }

        public BaseMeasurementObject GetById(Guid measurementId)
        {
            // Returns the first object whose measurement has the given id, or null.
            return _measurementObjects.FirstOrDefault(obj => obj.Measurement.Id == measurementId);
        }

        /// <summary>
        /// Does nothing when no object has that id; only the list entry is removed and the
        /// GameObject is left in place.
        /// </summary>
        public void Remove(DistanceMeasurement measurement)
        {
            var baseMeasurementObject = GetById(measurement.Id);
            if (baseMeasurementObject != null)
                _measurementObjects.Remove(baseMeasurementObject);
        }

        /// <summary>
        /// Also tells the manager that creation has ended.
        /// </summary>
        private void ResetCurrentMeasurement()
        {
            _currentMeasurementObject = null;
            _manager.OnIsCreatingMeasurement(false);
        }

        /// <summary>
        /// Only empties the list; the GameObjects stay in the scene.
        /// </summary>
        public void Clear()
        {
            _measurementObjects.Clear();
        }

        private void SetMeasurementPreviewVisible(bool isVisible)
        {
            _currentMeasurementObject.SetPreviewVisible(isVisible);
        }

        /// <summary>
        /// Subscribed only while a measurement is in progress, since SetMeasurementPreviewVisible
        /// dereferences _currentMeasurementObject.
        /// </summary>
        private void Cursor_VisibilityChanged(object sender, bool isVisible)
        {
            SetMeasurementPreviewVisible(isVisible);
        }

        /// <summary>
        /// An unfinished measurement is destroyed and the creation state reset. Unsubscribing is
        /// harmless even when no handler is attached.
        /// </summary>
        public void CleanUp()
        {
            if (_currentMeasurementObject != null)
            {
                _manager.DestroyGui(_currentMeasurementObject.gameObject);
                ResetCurrentMeasurement();
            }

            _manager.CursorObject.OnCursorVisibilityChanged -= Cursor_VisibilityChanged;
        }

        /// <summary>
        /// The first call starts a measurement and the second completes it; for example two clicks
        /// at A and B yield one committed A–B distance.
        /// </summary>
        public void AddDistancePoint(Vector3 pointPosition)
        {
            if (_currentMeasurementObject == null)
            {
                AddDistanceStartPoint(pointPosition);
            }
            else
            {
                AddDistanceEndPoint(pointPosition);
            }
        }

        private void AddDistanceEndPoint(Vector3 pointPosition)
        {
            // Unsubscribes first, before the reset, so a later cursor visibility change does not
            // reach a null current object.
            _manager.CursorObject.OnCursorVisibilityChanged -= Cursor_VisibilityChanged;
            _currentMeasurementObject.AddEndPoint(pointPosition);

            var distanceMeasurement = _currentMeasurementObject.Measurement;
            // Assumes the current object is a DistanceMeasurementObject; the cast throws
            // otherwise.
            var distanceMeasurementObject = ((DistanceMeasurementObject)_currentMeasurementObject);
            _measurementObjects.Add(distanceMeasurementObject);
            
            _manager.OnMeasurementUpdated(distanceMeasurement, distanceMeasurementObject.name, UpdateMode.Add);
            ResetCurrentMeasurement();
        }

        /// <summary>
        /// Three calls build an angle: start, then middle, then end. If an existing object reports
        /// neither a start nor a middle point, the call does nothing.
        /// </summary>
        public void AddAnglePoint(Vector3 pointPosition, MeasurementMode angleMode)
        {
            if (_currentMeasurementObject == null)
            {
                AddAngleStartPoint(pointPosition, angleMode);
            }
            else
            {
                var angleMeasurementObject = (AngleMeasurementObject)_currentMeasurementObject;
                var currentMeasurement = angleMeasurementObject.AngleMeasurement;

                if (currentMeasurement.HasStartPoint
                    && !currentMeasurement.HasMiddlePoint)
                {
                    angleMeasurementObject.AddMiddlePoint(pointPosition);
                }
                else if (currentMeasurement.HasMiddlePoint)
                {
                    AddAngleEndPoint(pointPosition, currentMeasurement);
                }
            }
        }

        private void AddDistanceStartPoint(Vector3 pointPosition)
        {
            _currentMeasurementObject = CreateEmptyMeasurement(MeasurementMode.Distance);

            var cursor = _manager.CursorObject;

            // The start point is given the cursor transform, so the preview can track the cursor
            // until the end point is placed.
            _currentMeasurementObject.AddStartPoint(pointPosition, cursor.transform);
            SetMeasurementPreviewVisible(true);

            cursor.OnCursorVisibilityChanged += Cursor_VisibilityChanged;
        }

        private void AddAngleStartPoint(Vector3 pointPosition, MeasurementMode angleMode)
        {
            _currentMeasurementObject = CreateEmptyMeasurement(angleMode);
            _currentMeasurementObject.AddStartPoint(pointPosition, _manager.CursorObject.transform);

            SetMeasurementPreviewVisible(true);

            _manager.CursorObject.OnCursorVisibilityChanged += Cursor_VisibilityChanged;
        }

        private void AddAngleEndPoint(Vector3 pointPosition, AngleMeasurement currentMeasurement)
        {
            _manager.CursorObject.OnCursorVisibilityChanged -= Cursor_VisibilityChanged;
            var angleMeasurementObject = (AngleMeasurementObject)_currentMeasurementObject;

            angleMeasurementObject.AddEndPoint(pointPosition);

            _measurementObjects.Add(angleMeasurementObject);

            _manager.OnMeasurementUpdated(
                currentMeasurement, angleMeasurementObject.name, UpdateMode.Add);

            ResetCurrentMeasurement();
        }

        /// <summary>
        /// The manager's name update for this mode runs before the controller reads
        /// GetMeasurementCounter for that mode to name the new object.
        /// </summary>
        private BaseMeasurementObject CreateEmptyMeasurement(MeasurementMode mode)
        {
            var measurementObjectParent = _measurementsRoot.transform;

            _manager.UpdateMeasurementName(mode);

            var newMeasurement = MeasurementFactory.CreateMeasurementByMode(
                mode, measurementObjectParent, _manager.GetCurrentUnitsSystem);

            return _manager.Controller.CreateMeasurementGameObject(newMeasurement);
        }

        /// <summary>
        /// Re-renders committed measurements only; an in-progress one is not in the list yet.
        /// </summary>
        public void UpdateUnitsSystem()
        {
            foreach (var measurementObject in _measurementObjects)
            {
                measurementObject.ReRender();
            }
        }
    }
}
