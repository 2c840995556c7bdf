/*
 * Keeps a client's app world height consistent with the host's in a multi-user session. When a
 * client joins, or after a realignment reported by RealignmentMediator, the client asks the host
 * for its state; the host replies with a vertical offset and its device type. Remote calls reach
 * every device and each handler filters by role, so only the host answers requests and only
 * clients on a different device type apply replies. A host realignment also pushes the state
 * without waiting for a request.
 */
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.Services.MultiUser;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.AppWorldManager
{
    public class RealignmentSynchronisationMediator : BaseCalnoDexMediator
    {
        #region FIELDS AND PROPERTIES

        #region SERIALIZED

        // private SerializedField
        [SerializeField] private RealignmentMediator _realignmentMediator;

        #endregion

        #region SERVICES

        private MultiUserService _multiUserService;

        #endregion

        #region PROPERTIES

        private Transform _appWorldTransform => CalnoDex.AppWorldService.AppWorld.transform;

        private bool _isArDevice => CalnoDex.AppWorldService.CurrentDeviceType == Isar.Native.IsarDeviceType.AR;

        #endregion

        #endregion

        #region UNITY METHODS

        /// <summary>
        /// Base class function for initialization of mediator, this function is called when service container and application initializing sequence is done.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            _multiUserService = CalnoDex.GetService<ICalriNiaMultiUserService>() as MultiUserService;

            // Subscribed only after the service is resolved, so OnDestroy can treat a non-null
            // service as a sign that both subscriptions exist.
            _multiUserService.SessionJoined += MultiUserService_SessionJoined;
            _realignmentMediator.OnReAlignedDone += RealignmentMediator_OnReAlignedDone;
        }

        /// <summary>
        /// Unity event function
        /// </summary>
        protected void OnDestroy()
        {
            if (_multiUserService is not null)
            {
                _multiUserService.SessionJoined -= MultiUserService_SessionJoined;
                _realignmentMediator.OnReAlignedDone -= RealignmentMediator_OnReAlignedDone;
            }
        }

        #endregion

        #region METHODS

        #region PRIVATE METHODS

        private bool IsCanSendRPC()
        {
            return _multiUserService is not null && _multiUserService.IsInSession;
        }

        private void MultiUserService_SessionJoined(SessionInfo sessionInfo)
        {
            // A connecting client requests the AppWorld position from the host.
            if (_multiUserService.Role != MultiUserRole.Client)
            {
                return;
            }

            var parameters = new object[]
            {
                _multiUserService.LocalConnectionId
            };

            _multiUserService.RemoteMethod(this, nameof(RPC_RequestStateFromHost), parameters);
        }

        /// <summary>
        /// This function is executed locally on all devices
        /// </summary>
        /// <param name="issuerId"></param>
        private void RPC_RequestStateFromHost(int issuerId)
        {
            // Only host will accept
            if (_multiUserService.Role != MultiUserRole.Host)
            {
                return;
            }

            SendCurrentStateToClient();
        }

        private void SendCurrentStateToClient()
        {
            float offset = GetDistanceBetweenHeadAndAnchor();

            var parameters = new object[]
            {
                offset,
                _isArDevice,
                _multiUserService.LocalConnectionId
            };

            _multiUserService.RemoteMethod(this, nameof(RPC_ReceiveCurrentStateFromHost), parameters);
        }

        /// <summary>
        /// AR devices send the app world's absolute Y; other devices send it relative to the head.
        /// Example: app world at y 0 and camera at y 1.6 give -1.6.
        /// </summary>
        private float GetDistanceBetweenHeadAndAnchor()
        {
            if (_isArDevice)
            {
                return _appWorldTransform.position.y;
            }

            return _appWorldTransform.position.y - CameraCache.Main.transform.position.y;
        }

        /// <summary>
        /// This function is executed locally on all devices.
        /// </summary>
        /// <param name="offset">distance between master head and anchor.</param>
        /// <param name="isHololensHost"> Specifies the hololens type of the host device </param>
        /// <param name="issuerId"></param>
        private void RPC_ReceiveCurrentStateFromHost(float offset, bool isHololensHost, int issuerId) // remote
        {
            // ignore on master
            if (_multiUserService.Role != MultiUserRole.Client)
            {
                return;
            }

            // True whenever host and client report the same device type, AR or not, and then the
            // app world is left unchanged.
            if (CheckIfBothHololens(isHololensHost))
            {
                return;
            }

            // Example: an AR host with its app world at y 0.5 sends 0.5, and a non-AR client whose
            // camera is at y 1.7 sets its app world Y to 2.2; a non-AR host sending -1.6 makes an
            // AR client set Y to -1.6.
            float newYPosition = GetAppWorldPositionY(offset);

            Vector3 currentPosition = _appWorldTransform.position;
            // Only Y is replaced; the app world's X and Z are kept.
            currentPosition.y = newYPosition;

            _appWorldTransform.position = currentPosition;
        }

        private float GetAppWorldPositionY(float offset)
        {
            if (_isArDevice)
            {
                return offset;
            }

            return CameraCache.Main.transform.position.y + offset;
        }

        private bool CheckIfBothHololens(bool isHololensHost)
        {
            return isHololensHost == _isArDevice;
        }

        /// <summary>
        /// Also runs when OnReAlignedDone is raised by the remote RPC_OnReAlignConfirmationOk, so
        /// after a host realignment each client, on receiving that call, requests the state again.
        /// </summary>
        private void RealignmentMediator_OnReAlignedDone(Transform referenceTransform)
        {
            if (IsCanSendRPC() is false)
            {
                return;
            }

            if (_multiUserService.Role == MultiUserRole.Host)
            {
                SendCurrentStateToClient();
            }
            else if (_multiUserService.Role == MultiUserRole.Client)
            {
                var parameters = new object[]
                {
                    _multiUserService.LocalConnectionId
                };

                _multiUserService.RemoteMethod(this, nameof(RPC_RequestStateFromHost), parameters);
            }
        }

        #endregion

        #endregion
    }
}
