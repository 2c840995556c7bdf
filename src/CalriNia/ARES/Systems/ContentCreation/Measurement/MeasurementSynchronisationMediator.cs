/*
 * Mirrors measurement changes between the users of a multi-user session through remote method
 * calls on this mediator. Local code calls the public methods when a measurement is created,
 * deleted, cleared or finishes being manipulated. These methods serialize the measurements or
 * their id and send them together with the local connection id. Every receiver drops calls that
 * carry its own connection id. When a client joins, it asks the host, which answers by sending all
 * its current measurements. Initialize must run before any send, because it fetches the multi-user
 * service and subscribes to session joins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.Services.MultiUser;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Services;
using Cysharp.Threading.Tasks;
using Sirenix.Serialization;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    /// <summary>
    /// Keeps the measurements of all users of a session alike. New measurements, deletions and the
    /// end of a manipulation are sent as remote method calls to the other users; a client that joins
    /// asks the host for the measurements it already has.
    /// </summary>
    public class MeasurementSynchronisationMediator : BaseCalnoDexMediator
    {
        /// <summary>
        /// Injected. It is the source of the current measurements and the target of every received
        /// change.
        /// </summary>
        [Inject] private MeasurementManager _measurementManager;

        /// <summary>
        /// Set in Initialize by casting the service registered for ICalriNiaMultiUserService; the
        /// cast throws if that service is another implementation. While null, CanSendRPC is false.
        /// </summary>
        private MultiUserService _multiUserService;

        /// <summary>
        /// Measurement object under manipulation between a Start call and the matching End call. It
        /// is cleared before the result is sent.
        /// </summary>
        private BaseMeasurementObject _currentManipulatingObject;

        public override void Initialize()
        {
            base.Initialize();

            _multiUserService = (MultiUserService) CalnoDex.GetService<ICalriNiaMultiUserService>();
            _multiUserService.SessionJoined += MultiUserService_SessionJoined;
        }

        /// <summary>
        /// The null check covers destruction before Initialize has run.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (_multiUserService != null)
            {
                _multiUserService.SessionJoined -= MultiUserService_SessionJoined;
            }
        }

        /// <summary>
        /// The property pattern is false when the service is null or not in a session, so every
        /// send outside a session does nothing.
        /// </summary>
        private bool CanSendRPC => _multiUserService is {IsInSession: true};

        /// <summary>
        /// Each remote call carries its issuer's connection id. Receivers compare it with their own
        /// id and ignore a match, so a change is not applied twice on the user who made it.
        /// </summary>
        private bool IsSameRPCSender(int originalIssuerId) => originalIssuerId == _multiUserService.LocalConnectionId;

        #region Session set-up

        /// <summary>
        /// Only a client asks for state; for any other role nothing is sent.
        /// </summary>
        private void MultiUserService_SessionJoined(SessionInfo sessionInfo)
        {
            if (_multiUserService.Role != MultiUserRole.Client)
                return;

            _multiUserService.RemoteMethod(this, nameof(RPC_RequestStateFromHost), _multiUserService.LocalConnectionId);
        }

        private void RPC_RequestStateFromHost(int issuerId)
        {
            // Only the host answers, and only once the manager has a measurement collection.
            // Objects without a measurement are left out. Example: three objects, one with a null
            // Measurement, send two items.
            if (_multiUserService.Role != MultiUserRole.Host || _measurementManager.Measurements == null)
                return;

            List<DistanceMeasurement> measurements = _measurementManager.Measurements.MeasurementObjects
                .Select(o => o.Measurement).Where(m => m != null).ToList();
            SendMeasurements(measurements);
        }

        #endregion

        #region Sending

        /// <summary>
        /// Task-returning wrapper around SendMeasurements. The work is synchronous, so the returned
        /// task is already complete.
        /// </summary>
        public UniTask RPC_SendMeasurementObjects(List<DistanceMeasurement> measurements)
        {
            SendMeasurements(measurements);
            return UniTask.CompletedTask;
        }

        /// <summary>
        /// The id travels as a string and is turned back into a Guid by Guid.Parse on the receiver.
        /// </summary>
        public void RPC_SyncMeasurementDeletion(DistanceMeasurement measurement)
        {
            if (!CanSendRPC || measurement == null)
                return;

            _multiUserService.RemoteMethod(this, nameof(ReceiveMeasurementDeletion), measurement.Id.ToString(),
                _multiUserService.LocalConnectionId);
        }

        public void RPC_RemoveAllMeasurements()
        {
            if (!CanSendRPC)
                return;

            _multiUserService.RemoteMethod(this, nameof(ReceiveRemoveAllMeasurements), _multiUserService.LocalConnectionId);
        }

        /// <summary>
        /// Start methods only remember the object; nothing is sent until the matching End call.
        /// </summary>
        public void StartObjectManipulation(BaseMeasurementObject measurementObject) => _currentManipulatingObject = measurementObject;

        public void StartPointManipulation(BaseMeasurementObject measurementObject) => _currentManipulatingObject = measurementObject;

        public void EndObjectManipulation(BaseMeasurementObject measurementObject) => SendManipulationResult(measurementObject);

        public void EndPointManipulation(BaseMeasurementObject measurementObject) => SendManipulationResult(measurementObject);

        /// <summary>
        /// Clears the manipulation marker first, so it is reset even when nothing is sent. The
        /// final state then goes as a one-item list through the same path as new measurements.
        /// </summary>
        private void SendManipulationResult(BaseMeasurementObject measurementObject)
        {
            _currentManipulatingObject = null;
            if (measurementObject == null || measurementObject.Measurement == null)
                return;

            SendMeasurements(new List<DistanceMeasurement> { measurementObject.Measurement });
        }

        /// <summary>
        /// Converts the measurements to DistanceItemMultiuser items and serializes them in binary,
        /// so the whole payload is one byte array. A null or empty list, or a call outside a
        /// session, sends nothing.
        /// </summary>
        private void SendMeasurements(List<DistanceMeasurement> measurements)
        {
            if (!CanSendRPC || measurements == null || measurements.Count == 0)
                return;

            List<DistanceItemMultiuser> items = MeasurementFactory.CreateMeasurementItemsMultiuser(measurements);
            byte[] serializedData = SerializationUtility.SerializeValue(items, DataFormat.Binary);
            _multiUserService.RemoteMethod(this, nameof(ReceiveMeasurementObjects), serializedData,
                _multiUserService.LocalConnectionId);
        }

        #endregion

        #region Receiving

        /// <summary>
        /// This is an async void method, so no caller observes its exceptions. Every failure is
        /// therefore caught and logged here.
        /// </summary>
        private async void ReceiveMeasurementObjects(byte[] serializedData, int originalIssuerId)
        {
            if (IsSameRPCSender(originalIssuerId))
                return;

            try
            {
                var items = SerializationUtility.DeserializeValue<List<DistanceItemMultiuser>>(serializedData, DataFormat.Binary);
                foreach (DistanceItemMultiuser item in items)
                {
                    DistanceMeasurement measurement = MeasurementFactory.CreateMeasurementsMultiuser(item);
                    // Items the factory cannot turn back into a measurement are skipped, and the
                    // rest of the list is still applied.
                    if (measurement == null)
                        continue;

                    // A measurement that is already here was moved by its owner: it is replaced.
                    if (_measurementManager.Measurements != null &&
                        _measurementManager.Measurements.MeasurementObjects.Any(o => o.Measurement?.Id == measurement.Id))
                    {
                        // The old copy is awaited away before the new one is added, so the new
                        // measurement never sits beside an old one with the same id.
                        await _measurementManager.DeleteMeasurementAsync(measurement.Id, true);
                    }

                    _measurementManager.AddMeasurement(measurement, true);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// An id that is not a valid Guid makes Guid.Parse throw, and that is logged like any other
        /// failure.
        /// </summary>
        private async void ReceiveMeasurementDeletion(string measurementId, int originalIssuerId)
        {
            if (IsSameRPCSender(originalIssuerId))
                return;

            try
            {
                await _measurementManager.DeleteMeasurementAsync(Guid.Parse(measurementId), true);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Clears the local measurements with the flag false, unlike the true passed on single
        /// deletions and replacements.
        /// </summary>
        private async void ReceiveRemoveAllMeasurements(int originalIssuerId)
        {
            if (IsSameRPCSender(originalIssuerId))
                return;

            try
            {
                await _measurementManager.RemoveAllMeasurementsAsync(false);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        #endregion
    }
}
