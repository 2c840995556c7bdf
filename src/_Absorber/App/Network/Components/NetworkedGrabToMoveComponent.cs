/*
 * Adds network ownership handling to a map locatable's grab-to-move behaviour. A grab is allowed
 * only when ownership can be requested or is already held. Ownership is requested when a move
 * starts and handed back after the move ends, whether it succeeded or failed. The return waits two
 * frames and any stale-data filtering on the ownership manager, so a finished move is not synced
 * with outdated data.
 */
using static _Absorber.App.Components.Absorber.Model.Components.GrabToMoveComponent;
using _Absorber.Core.Network.Utils;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.Network.Utility;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace _Absorber.App.Network.Components
{
    [CreateAssetMenu(fileName = "NetworkedGrabToMoveComponent", menuName = "ScriptableObjects/Factory/Components/Subcomponents/NetworkedGrabToMoveComponent", order = 3)]
    public class NetworkedGrabToMoveComponent : MapLocatableComponent
    {
        public override void InitComponent(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable)
        {
            // Only objects that carry both a NetworkObject and a GrabToMoveBehavior get wired up.
            // Others are left untouched.
            if (!mapLocatable.TryGetComponent(out Unity.Netcode.NetworkObject _) ||
                !mapLocatable.TryGetMapLocatableComponent(out GrabToMoveBehavior grabToMove)) return;

            // Assumes the ownership manager sits on the same object. All the hooks below close
            // over this one instance.
            var ownershipManager = mapLocatable.GetComponent<NetworkObjectOwnershipManager>();

            grabToMove.RegisterGrabStartCheck(() =>
            {
                return ownershipManager.CanRequestOwnership || ownershipManager.IsTrueOwner;
            });
            
            grabToMove.OnMoveStart += () =>
            {
                // The HasRequester check keeps a repeated move start from sending a second request
                // for the same grab.
                if (ownershipManager.CanRequestOwnership && !ownershipManager.HasRequester(grabToMove))
                    ownershipManager.RequestOwnership(grabToMove);
            };
            
            // Failed and successful moves both return ownership through the same routine.
            grabToMove.OnFailedMove += () =>
            {
                ReturnRoutine(ownershipManager, grabToMove).Forget();
            };
            
            grabToMove.OnSuccessfulMove += () =>
            {
                ReturnRoutine(ownershipManager, grabToMove).Forget();
            };
        }

        private static async UniTaskVoid ReturnRoutine(NetworkObjectOwnershipManager ownershipManager, GrabToMoveBehavior grabToMove)
        {
            // The two-frame delay gives ownership state time to settle before it is checked.
            await UniTask.DelayFrame(2, PlayerLoopTiming.Update);
            if (ownershipManager.IsFilteringStaleData) // make sure it's complete so we don't accidentally sync.
            {
                // The wait is cancelled if the object despawns, so the return step is never
                // reached for a despawned object.
                await UniTask.WaitUntil(() => !ownershipManager.IsFilteringStaleData, PlayerLoopTiming.Update,
                    ownershipManager.GetCancellationTokenOnDespawn()); 
            }
            
            if (ownershipManager.CanReturnOwnership)
                ownershipManager.ReturnOwnership(grabToMove);
        }
    }
}
