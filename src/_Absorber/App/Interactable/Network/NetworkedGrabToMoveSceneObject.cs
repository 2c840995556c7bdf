/*
 * Adds network ownership to the GrabToMoveSceneObject on the same object. Once spawned, a grab may
 * start only if ownership can be requested or is already fully held. Starting the move requests
 * ownership, and any end of the grab, successful or failed, hands ownership back two frames later.
 */
using _Absorber.Core.Network.Utils;
using _Absorber.Infrastructure.Managers.Network.Utility;
using Cysharp.Threading.Tasks;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.App.Interactable.Network
{
    [RequireComponent(typeof(GrabToMoveSceneObject))]
    public class NetworkedGrabToMoveSceneObject : SerializedNetworkBehaviour
    {
        [SerializeField]
        private NetworkObjectOwnershipManager ownershipManager;
        
        private GrabToMoveSceneObject _grabToMove;

        void Awake()
        {
            _grabToMove = GetComponent<GrabToMoveSceneObject>();
        }
        
        public override void OnNetworkSpawn()
        {
            // Registered on every spawn. OnNetworkDespawn clears all checks and handlers, so a
            // respawn does not stack duplicates; handlers added by other components are cleared
            // too.
            _grabToMove.RegisterGrabStartCheck(() => ownershipManager.CanRequestOwnership || ownershipManager.IsTrueOwner);
            _grabToMove.OnMoveStart += () =>
            {
                if (ownershipManager.CanRequestOwnership)
                {
                    ownershipManager.RequestOwnership(_grabToMove);
                }
            };
            
            _grabToMove.OnFailedMove += () =>
            {
                ReturnRoutine(ownershipManager, _grabToMove).Forget();
            };
            
            _grabToMove.OnSuccessfulMove += () =>
            {
                ReturnRoutine(ownershipManager, _grabToMove).Forget();
            };
        }

        public override void OnNetworkDespawn()
        {
            _grabToMove.ResetComponent();
        }

        private static async UniTaskVoid ReturnRoutine(NetworkObjectOwnershipManager ownershipManager, GrabToMoveSceneObject grabToMove)
        {
            // Ownership goes back only after two frames, and only if the manager still allows the
            // return at that point.
            await UniTask.DelayFrame(2);
            if (ownershipManager.CanReturnOwnership)
                ownershipManager.ReturnOwnership(grabToMove);
        }
    }
}
