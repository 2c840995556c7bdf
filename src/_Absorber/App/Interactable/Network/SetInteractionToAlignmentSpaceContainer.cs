/*
 * Redirects this object's ObjectManipulator so that grabbing it moves the scene's alignment space
 * container instead. The manipulator stays disabled until the scene manager exposes the container.
 * Then its HostTransform points at the container, and manipulation start and end request and
 * return network ownership through the container's NetworkObjectOwnershipManager.
 */
using System.Threading;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.Absorber;
using _Absorber.Infrastructure.Managers.Network.Utility;
using _Absorber.Infrastructure.Network;
using Cysharp.Threading.Tasks;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.Serialization;

namespace _Absorber.App.Interactable.Network
{
    [RequireComponent(typeof(ObjectManipulator))]
    public class SetInteractionToAlignmentSpaceContainer : MonoBehaviour
    {
        private ObjectManipulator                   _manipulator;
        private NetworkObjectOwnershipManager          _ownershipManager;
    
        private void Awake()
        {
            // Tied to the destroy token, so the wait below stops if this object is destroyed
            // before the container appears.
            Init(this.GetCancellationTokenOnDestroy()).Forget();
        }
    
        private async UniTaskVoid Init(CancellationToken token)
        {
            _manipulator        = GetComponent<ObjectManipulator>();
            // Disabled first so the object cannot be moved on its own while the container is
            // missing.
            _manipulator.enabled = false;
            
            // Polled once per frame at EarlyUpdate.
            await UniTask.WaitUntil(()=> MonoBehaviourSingleton<AbsorberSceneManager>.Instance.AlignmentSpaceContainer != null, PlayerLoopTiming.EarlyUpdate, token);
            
            if (token.IsCancellationRequested)
                return;
            
            _ownershipManager    = MonoBehaviourSingleton<AbsorberSceneManager>.Instance.AlignmentSpaceContainer.GetComponent<NetworkObjectOwnershipManager>();

            _manipulator.enabled     = true;
            _manipulator.HostTransform = MonoBehaviourSingleton<AbsorberSceneManager>.Instance.AlignmentSpaceContainer.transform;

            _manipulator.OnManipulationStarted.AddListener(RequestAuthorityOnMovement);
            _manipulator.OnManipulationEnded.AddListener(ReturnAuthorityOnMovement);
        }

        void RequestAuthorityOnMovement(ManipulationEventData data)
        {
            _ownershipManager.RequestOwnership(this);
        }

        void ReturnAuthorityOnMovement(ManipulationEventData data)
        {
            // Requesting checks nothing, but returning does: ownership is handed back only if this
            // peer currently owns the container.
            if (_ownershipManager != null && _ownershipManager.IsOwner)
                _ownershipManager.ReturnOwnership(this);
        }
    }
}
