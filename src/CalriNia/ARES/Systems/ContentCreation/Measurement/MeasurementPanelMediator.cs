/*
 * Panel side of measurements: relays GUI actions to the MeasurementManager or to its own events,
 * and listens to the manager's events to redraw the panel and forward locally made adds and
 * deletes to the synchronisation mediator. Opening the panel turns measuring on only when it was
 * not already open; closing always turns it off, as does a QR realignment starting while the panel
 * is open. Initialize must run first to select the GUI container and controller and subscribe to
 * the manager.
 */
namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    using System;
    using System.Collections.Generic;
    using Cysharp.Threading.Tasks;
    using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
    using CalriNia.ARES.Systems.SpatialAwareness.ImageTracking;
    using CalriNia.VeldeLin.Core.GUI;
    using CalriNia.VeldeLin.Utilities.FloatUtilities;
    using Zenject;
    using UnityEngine;

    public class MeasurementPanelMediator : BasePanelMediator
    {
        public event Action<DistanceMeasurement> MeasurementDeleted;

        public event EventHandler<DistanceMeasurement> MeasurementRenamed;

        public bool IsOpen => _isOpen;

        public MeasurementManager MeasurementManager => _measurementManager;
        
        private IMeasurementPanelGUIController _measurementGuiController;
        private MeasurementPanelGUIContainer _activeGUIContainer;
        private bool _isOpen;

        [SerializeField]
        private MeasurementManager _measurementManager;

        [SerializeField]
        private ImageTrackingHandler _imageTrackingHandler;

        [Inject]
        private MeasurementSynchronisationMediator _measurementSynchronisationMediator;

        [Tooltip("List of GUIContainers for configuring different GUI settings for different target devices")]
        [Header("Settings")]
        [SerializeField]
        private List<MeasurementPanelGUIContainer> _GUIContainers;

        public override void PassContentToController(Transform contentParent)
        {
            _measurementGuiController.PassContentBody(contentParent);
        }

        public override void Initialize()
        {
            base.Initialize();

            InitializeGuiParameters(_GUIContainers, 
                out _activeGUIContainer, 
                out MeasurementGUIActions guiActions,
                out _measurementGuiController);

            // Manager events are subscribed only when one is assigned; otherwise an error is
            // logged and the rest of initialisation continues.
            if (_measurementManager)
            {
                _measurementManager.MeasurementUpdated += MeasurementManager_MeasurementsUpdated;
                _measurementManager.IsCreatingMeasurement += MeasurementManager_CreatingMeasurement;
                _measurementManager.UnitsSystemChanged += MeasurementManager_UnitsSystemChanged;
            }
            else
            {
                Debug.LogError("No MeasurementManager specified for the MeasurementPanelMediator!");
            }

            _imageTrackingHandler.RealignByQrStarted += ImageTrackingHandler_RealignByQrStarted;
        }

        private void ImageTrackingHandler_RealignByQrStarted()
        {
            // Ignored while the panel is closed; otherwise measuring is switched off for the
            // realignment.
            if (!_isOpen)
            {
                return;
            }

            ToggleCanMeasure(false);
        }

        private async void MeasurementManager_MeasurementsUpdated(MeasurementUpdateArgs args)
        {
            // The panel is redrawn first, then the change is forwarded to other users.
            UpdateMeasurements(args);
            await SyncMeasurementToMultiuser(args);
        }

        private void MeasurementManager_CreatingMeasurement(object sender, bool value)
        {
            // The header is hidden while a measurement is being created and shown again on false.
            _measurementGuiController.EnableHeader(!value);
        }

        private void MeasurementManager_UnitsSystemChanged(FloatUtilities.System system)
        {
            _measurementGuiController.UpdateUnitsSystem(system);
        }

        public override CalriNiaGUIActions SetGuiActions()
        {
            var guiActions = new MeasurementGUIActions()
            {
                CloseGUI = Gui_Closed,
                DeleteMeasurement = Gui_MeasurementDeleted,
                RenameMeasurement = Gui_MeasurementRenamed,
                ToggleCanMeasure = Gui_MeasurementToggled,
                ChangeMeasurementMode = Gui_MeasurementModeChanged,
                GetCurrentUnitsSystem = Gui_CurrentUnitSystem
            };

            return guiActions;
        }

        public override void OpenGUI()
        {
            // Captured before base.OpenGUI so a repeated open does not call Activate a second
            // time.
            bool wasOpen = _isOpen;
            base.OpenGUI();
            _isOpen = true;
            _measurementGuiController.OpenGUI();
            _measurementGuiController.UpdateHeaderLocaID();
            _measurementGuiController.SetHeaderDefaultTab(0);
            _measurementManager.EnableMeasurementObjectManipulation(true);

            if (!wasOpen)
            {
                // First open starts measuring; delete buttons are then shown and the toggle
                // reflects the manager's actual state.
                ToggleCanMeasure(true);
            }

            SetDeleteButtonsVisible(true);
            _measurementGuiController.SetMeasurementActiveState(_measurementManager.IsMeasurementModeActive);
        }

        private void SetDeleteButtonsVisible(bool visible)
        {
            foreach (var measurementObjectPair in _measurementManager.Measurements.MeasurementObjects)
            {
                measurementObjectPair.SetDeleteButtonVisible(visible);
            }
        }

        private void Gui_Closed()
        {
            CloseGUI();
        }

        public override void CloseGUI()
        {
            base.CloseGUI();
            _isOpen = false;
            _measurementGuiController.CloseGui();
            // Closing always deactivates measuring and hides delete buttons, whether or not it was
            // active.
            _measurementManager.EnableMeasurementObjectManipulation(false);
            ToggleCanMeasure(false);
            SetDeleteButtonsVisible(false);
        }

        private void UpdateMeasurements(MeasurementUpdateArgs args)
        {
            _measurementGuiController.UpdateMeasurement(args);
            _measurementGuiController.SetMeasurementActiveState(_measurementManager.IsMeasurementModeActive);

        }

        private async UniTask SyncMeasurementToMultiuser(MeasurementUpdateArgs args)
        {
            // Changes that came from a remote user are not sent back out.
            if (args.IsRemoteUser)
            {
                return;
            }

            DistanceMeasurement measurement = args.UpdatedMeasurement;

            // An add sends a one-element list; a delete sends a deletion; position updates are not
            // forwarded here.
            if (args.Mode == UpdateMode.Add)
            {
                await _measurementSynchronisationMediator.RPC_SendMeasurementObjects(new List<DistanceMeasurement>() { measurement });
            }
            else if (args.Mode == UpdateMode.Delete)
            {
                _measurementSynchronisationMediator.RPC_SyncMeasurementDeletion(measurement);
            }
        }

        private FloatUtilities.System Gui_CurrentUnitSystem() => _measurementManager.GetCurrentUnitsSystem();

        private void Gui_MeasurementDeleted(DistanceMeasurement container)
        {
            // Only raises the event; the actual removal is left to subscribers.
            MeasurementDeleted?.Invoke(container);
        }

        private void Gui_MeasurementRenamed(DistanceMeasurement container)
        {
            MeasurementRenamed?.Invoke(this, container);
        }

        private void Gui_MeasurementToggled(bool isToggled)
        {
            ToggleCanMeasure(isToggled);
        }

        /// <summary>
        /// After Activate or Deactivate the toggle shows the manager's resulting mode flag rather
        /// than the requested value.
        /// </summary>
        private void ToggleCanMeasure(bool value)
        {
            if (value)
            {
                _measurementManager.Activate();
            }
            else
            {
                _measurementManager.Deactivate();
            }

            _measurementGuiController.SetMeasurementActiveState(_measurementManager.IsMeasurementModeActive);
        }

        private void Gui_MeasurementModeChanged(int index)
        {
            _measurementManager.SetMeasurementMode(index);
        }
    }
}
