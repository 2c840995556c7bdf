/*
 * Connects one networked user's view camera to the follow manager. On Start it registers itself
 * under the network object's owner client id. It deregisters when that object despawns. The
 * manager turns the camera on or off and sets where it renders.
 */
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network.Utils;
using _Absorber.Core.Singleton;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using System;
using UnityEngine;

namespace _Absorber.App.Follow
{
    [AbsLog("")]
    public class UserViewHandler : MonoBehaviour
    {
        [SerializeField] private Camera userViewCamera;
        [SerializeField] private AbsNetworkBehaviour networkObject;

        public Camera Camera => userViewCamera;

        private void Start()
        {
            // Requires UserFollowManager.Instance to exist by this Start, and the owner id to be
            // the one later used by SetFollowState.
            UserFollowManager.Instance.Register(networkObject.OwnerClientId, this);
            // Deregistration runs when the network object despawns, so a followed user that leaves
            // is unfollowed first.
            networkObject.GetCancellationTokenOnDespawn().Register(() =>
            {
                UserFollowManager.Instance.Deregister(networkObject.OwnerClientId);
            });
        }

        public void SetToggleState(bool state, RenderTexture view)
        {
            // Stopping passes a null view, which clears the target texture as well as disabling
            // the camera.
            userViewCamera.enabled = state;
            userViewCamera.targetTexture = view;
        }

        #region Logger Members

        private static ILogger Logger => _loggerLazy.Value;
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<UserViewHandler>());

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            // should only read the current state here not try to start creating anything
            if (_loggerLazy.IsValueCreated)
            {
                // Same reset as in UserFollowManager: a logger created in an earlier run is not
                // reused.
                _loggerLazy =  new(() => ZLog.GetLogger<UserViewHandler>());
            }
        }

        #endregion
    }
}
