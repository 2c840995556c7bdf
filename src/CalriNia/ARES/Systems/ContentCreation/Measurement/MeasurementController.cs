/*
 * Builds the scene object for each measurement and links it to the manager's action delegates. The
 * controller looks up the profile option for the measurement's mode, instantiates that prefab
 * under the measurement root, and names it from the manager's counter. It then forwards
 * manipulation events and point changes to the matching update action. The manager is reached
 * through the mediator supplied by Zenject's Inject, so injection must run before any object is
 * created.
 */
using System.Linq;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    public class MeasurementController : BaseUiController, IMeasurementManagerGUIController
    {
        private MeasurementManagerGUIProfile _profile;
        private MeasurementManagerGUIActions _measurementActions;
        private MeasurementSynchronisationMediator _measurementSynchronisationMediator;

        private MeasurementPanelMediator _measurementPanelMediator;
        /// <summary>
        /// Resolved on each access, so it throws until Inject has set the mediator.
        /// </summary>
        private MeasurementManager _measurementManager => _measurementPanelMediator.MeasurementManager;

        [Inject]
        private void Inject(MeasurementPanelMediator measurementPanelMediator)
        {
            _measurementPanelMediator = measurementPanelMediator;
        }

        public MeasurementController(
            MeasurementManagerGUIProfile profile,
            CalriNiaGUIActions guiActions) : base(guiActions)
        {
            // A hard cast: passing actions of any other type throws InvalidCastException here.
            _measurementActions = (MeasurementManagerGUIActions)guiActions;
            _profile = profile;
        }

        private BaseMeasurementModeOption GetMeasurementModeFromProfile(MeasurementMode mode)
        {
            // The first option whose Mode matches wins; if none matches the result is null.
            return _profile.MeasurementModeOptions.FirstOrDefault(option => option.Mode == mode);
        }

        public BaseMeasurementObject CreateMeasurementGameObject(DistanceMeasurement measurement)
        {
            var measurementId = measurement.Id;
            var measurementRootTransform = measurement.Root;

            var newMeasurementObject = MonoBehaviour.Instantiate(
                GetMeasurementModeFromProfile(measurement.Mode).MeasurementObject,
                measurementRootTransform);

            SetMeasurementObjectName(newMeasurementObject, measurement);

            newMeasurementObject.MeasurementRoot = measurementRootTransform;
            newMeasurementObject.GetCurrentUnitsSystem = measurement.UnitsSystemFunc;
            // The lambdas pass through the actions fields as they are when the event fires, so
            // handlers assigned to the actions later are still reached.
            newMeasurementObject.ManipulationStarted += (baseMeasurementObject, eventData) =>
                _measurementActions.ManipulationStarted(baseMeasurementObject, eventData);
            newMeasurementObject.ManipulationEnded += (baseMeasurementObject, eventData) =>
                _measurementActions.ManipulationEnded(baseMeasurementObject, eventData);

            // These local functions capture measurementId, so every update from this object
            // reports the id of the measurement it was created for.
            void SyncTransformUpdate(MeasurementChangedArgs args)
            {
                _measurementActions.UpdateDistanceMeasurement(
                        measurementId, args.Start, args.End, args.TransformInfo);
            }
            
            void SyncAngleTransformUpdate(MeasurementChangedArgs args)
            {
                _measurementActions.UpdateAngleMeasurement(
                        measurementId, args.Start, args.Middle, args.End, args.TransformInfo);
            }
            
            void SyncAngleDistanceTransformUpdate(MeasurementChangedArgs args)
            {
                _measurementActions.UpdateAngleDistanceMeasurement(
                    measurementId, args.Start, args.Middle, args.End, args.TransformInfo);
            }
            
            // Angle sends start, middle and end; Distance sends only start and end; any other mode
            // falls to the angle-distance update with all three points.
            switch (measurement.Mode)
            {
                case MeasurementMode.Angle:
                {
                    newMeasurementObject.MeasurementsChanged += SyncAngleTransformUpdate;

                    break;
                }

                case MeasurementMode.Distance:
                {
                    newMeasurementObject.MeasurementsChanged += SyncTransformUpdate;

                    break;
                }
                
                default:
                {
                    newMeasurementObject.MeasurementsChanged += SyncAngleDistanceTransformUpdate;

                    break;
                }
            }
            
            // Copies the delegate currently stored, so reassigning the action afterwards does not
            // reach this object.
            newMeasurementObject.CancelMeasurementCreationAction = _measurementActions.CancelMeasurementCreationAction;
            InitializeGUI(newMeasurementObject.gameObject);
            newMeasurementObject.Measurement = measurement;
            return newMeasurementObject;
        }

        private void SetMeasurementObjectName(BaseMeasurementObject measurementObject, DistanceMeasurement measurement)
        {
            var name = measurement.Name;
            var count = _measurementManager.GetMeasurementCounter(measurement.Mode);
            measurementObject.name = $"{name} {count}";
        }

        /// <summary>
        /// Destroys the element through the base class, passing true for its flag.
        /// </summary>
        public void DestroyGUI(GameObject measurementManagerGuiElement)
        {
            base.DestroyGui(measurementManagerGuiElement, true);
        }

        /// <summary>
        /// Instantiates the profile's cursor prefab under the given parent.
        /// </summary>
        public MeasurementCursorObject InstantiateCursor(Transform parent)
        {
            return GameObject.Instantiate(_profile.Cursor, parent);
        }
    }
}
