/*
 * Reacts to changes in the VisionLib tracking data model and keeps other users in step. Zenject
 * injection subscribes to the model's PropertyChanged event, and Initialize fetches the multi-user
 * and notification services from CalnoDex; both must be in place before the first change event,
 * since the handlers use them. Reaching the Tracking state syncs every anchor at once and every
 * parent-constraint transform after two end-of-frame waits. When tracking starts running,
 * ChangeToManipulationMode(-1, false) is called, and closing the GUI while tracking still runs
 * shows an acknowledgement notification.
 */
using System.Collections;
using CalriNia.ARES.Systems.Notifications;
using CalriNia.ARES.Systems.ObjectInteraction;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.NotificationService;
using Microsoft.MixedReality.Toolkit;
using UnityEngine;
using UnityEngine.Animations;
using Zenject;

namespace CalriNia.ARES.Systems.ModelTracking
{
    public class ModelTrackingConnector : BaseCalnoDexMediator
    {
        public ARESAcknowledgementNotificationContainer TrackingStillRunningAcknowledgementContainer;
        private Services.MultiUser.MultiUserService _multiUserService;
        private ICalriNiaNotificationService _notificationService;
        private VisionLibTrackingController _visionLibTrackingController;
        private ObjectInteractionStateHandler _objectInteractionStateHandler;
        private VisionLibDTrackingDataModel _visionLibTrackingDataModel;

        [Inject]
        private void Inject(VisionLibTrackingController visionLibTrackingController,
            ObjectInteractionStateHandler objectInteractionStateHandler,
            VisionLibDTrackingDataModel visionLibDTrackingDataModel)
        {
            _visionLibTrackingController = visionLibTrackingController;
            _objectInteractionStateHandler = objectInteractionStateHandler;
            _visionLibTrackingDataModel = visionLibDTrackingDataModel;
            _visionLibTrackingDataModel.PropertyChanged += VisionLibTrackingDataModel_PropertyChanged;
        }

        private void Awake()
        {
            TrackingStillRunningAcknowledgementContainer.AssignCallbacksToButtons(() =>
            {
            });
        }

        public override void Initialize()
        {
            base.Initialize();
            // Cast to the concrete service type; any other ICalriNiaMultiUserService
            // implementation would throw InvalidCastException here.
            _multiUserService =
                (Services.MultiUser.MultiUserService)CalnoDex.GetService<ICalriNiaMultiUserService>();
            _notificationService = CalnoDex.GetService<ICalriNiaNotificationService>();
        }

        private void VisionLibTrackingDataModel_PropertyChanged(object sender, string propertyName)
        {
            // Names are compared using nameof, which yields just the member name, such as
            // "TrackingState". The model must raise events with those exact names, and any other
            // name is ignored.
            switch (propertyName)
            {
                case nameof(_visionLibTrackingDataModel.TrackingState):
                    TrackingStateChanged(_visionLibTrackingDataModel.TrackingState);
                    break;
                case nameof(_visionLibTrackingDataModel.IsTrackingRunning):
                    TrackingRunning(_visionLibTrackingDataModel.IsTrackingRunning);
                    break;
                case nameof(_visionLibTrackingDataModel.IsGuiOpen):
                    IsGuiOpenChanged(_visionLibTrackingDataModel.IsGuiOpen);
                    break;
            }
        }

        void TrackingStateChanged(ModelTrackingState modelTrackingState)
        {
            // Only the Tracking state has an action; every other state is ignored.
            switch (modelTrackingState)
            {
                case ModelTrackingState.Tracking:
                    OnTrackingFound();
                    break;
            }
        }

        void TrackingRunning(bool isRunning)
        {
            if (isRunning)
            {
                _objectInteractionStateHandler.ChangeToManipulationMode(-1, false);
            }
        }

        void IsGuiOpenChanged(bool isGuiOpen)
        {
            // The notification appears only when the GUI closes while tracking is still running.
            if (!isGuiOpen && _visionLibTrackingDataModel.IsTrackingRunning)
            {
                OnCloseTrackingWhileRunning();
            }
        }


        void OnTrackingFound()
        {
            UpdateAnchorPositions();
            // Anchors are synced at once, while the parent-constraint transforms are synced later
            // by a coroutine.
            StartCoroutine(UpdateParentContrains());
        }

        void OnCloseTrackingWhileRunning()
        {
            _notificationService.CreateNotification(TrackingStillRunningAcknowledgementContainer);
        }

        public void DisableManipulation()
        {
            _objectInteractionStateHandler.ChangeToManipulationMode(-1, false);
        }

        private void UpdateAnchorPositions()
        {
            foreach (Transform anchor in _visionLibTrackingController.AllAnchors)
            {
                _multiUserService.SyncTransformHard(anchor);
            }
        }

        IEnumerator UpdateParentContrains()
        {
            // Two end-of-frame waits pass before syncing, so the values sent are those present
            // after the constraints have run in the frames following the one in which tracking was
            // found.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            foreach (ParentConstraint constraint in _visionLibTrackingController.AllParentContraints)
            {
                _multiUserService.SyncTransformHard(constraint.transform);
            }
        }
    }
}
