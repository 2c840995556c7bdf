/*
 * Redirects an MRTK ObjectManipulator so that dragging moves the host map locatable's render
 * container instead of the manipulator's own host transform. Init subscribes the start and end
 * handlers, looks up the host's NetworkObjectOwnershipManager and, on the ObjectManipulator layer,
 * registers the manipulator's collider with the host. Clean, also run from OnDestroy, undoes all
 * three. ManipStart swaps the host transform in and ManipEnd restores the saved one, so the two
 * must run in pairs.
 */
using Cysharp.Threading.Tasks;
using _Absorber.Core.Network.Utils;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.Network.Utility;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace _Absorber.App.Components.Absorber.Model.Components
{
    public class ObjectManipulationSwapper : MonoBehaviour
    {
        public UniversalMapLocatable hostManipulator;
        public ObjectManipulator objectManipulator;
        /// <summary>
        /// Public, but Init overwrites it with the host's component and Clean sets it to null, so a
        /// value set in the inspector is not kept.
        /// </summary>
        public NetworkObjectOwnershipManager _ownershipManager;

        private Transform _target;
        private Collider _targetCollider;

        private static string colliderRegistrationLayerName = "ObjectManipulator";

        public void ManipStart(ManipulationEventData eventData)
        {
            _target = objectManipulator.HostTransform;
            eventData.ManipulationSource = hostManipulator.RenderContainer;
            objectManipulator.HostTransform = hostManipulator.RenderContainer.transform;

            // The swap happens first so that ManipEnd has a saved transform to restore. Without
            // write permission, the manipulation is then ended on the next frame.
            if (_ownershipManager != null && !_ownershipManager.CanWriteData)
            {
                ForceEndManip().Forget();
                return;
            }
        }


        private void ManipEnd(ManipulationEventData eventData)
        {
            objectManipulator.HostTransform = _target;
            _target = null;
        }

        public void Init()
        {
            objectManipulator.OnManipulationStarted.AddListener(ManipStart);
            objectManipulator.OnManipulationEnded.AddListener(ManipEnd);
            _ownershipManager = hostManipulator.GetComponent<NetworkObjectOwnershipManager>();

            if (gameObject.layer == LayerMask.NameToLayer(colliderRegistrationLayerName))
            {
                _targetCollider = objectManipulator.GetComponent<Collider>();
                if (_targetCollider != null)
                    hostManipulator.RegisterMapLocatableComponent(_targetCollider, true);
            }
        }

        public void Clean()
        {
            objectManipulator.OnManipulationStarted.RemoveListener(ManipStart);
            objectManipulator.OnManipulationEnded.RemoveListener(ManipEnd);
            _ownershipManager = null;

            if (gameObject.layer == LayerMask.NameToLayer("ObjectManipulator"))
            {
                if (_targetCollider != null)
                    hostManipulator.DeregisterMapLocatableComponent(_targetCollider);
            }
        }

        public void OnDestroy()
        {
            Clean();
        }

        private async UniTaskVoid ForceEndManip()
        {
            if(_ownershipManager == null) return;
            
            // Waiting one frame means the end is not forced from inside the start event. The
            // despawn token drops the call if the host's network object despawns in the meantime.
            var asyncToken = _ownershipManager.GetCancellationTokenOnDespawn();
            await UniTask.NextFrame(asyncToken);

            if (asyncToken.IsCancellationRequested) return;
            
            objectManipulator.ForceEndManipulation();
        }
    }
}
