/*
 * Puts a drawn object into a networked vertex-editing mode and takes it out again. To start, the
 * server sets a synced flag, simplifies lines of more than 25 points and spawns one handle per
 * visual point. While editing lasts, each handle is polled every frame and its local position is
 * written back into the matching point. Clients never change state themselves: start and end go
 * through server RPCs. Ending clears the flag, which stops every polling loop, then despawns or
 * destroys the handles. Despawning the component also removes the handles.
 */
using _Absorber.Core.Network.Utils;
using _Absorber.Infrastructure.Managers.Network.MapLocatable;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using System.Threading;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.App.Tools.Basic
{
    [RequireComponent(typeof(DrawnObject))]
    public class DrawingEditMode : SerializedNetworkBehaviour
    {
        [SerializeField]
        private GameObject EditVertexPrefab;

        /// <summary>
        /// Written only by the server logic below; it guards start and end, and each handle's
        /// polling loop exits once it turns false.
        /// </summary>
        private NetworkVariable<bool> _isEditting = new NetworkVariable<bool>();

        /// <summary>
        /// Handle i belongs to visual point i, so list order must match point order.
        /// </summary>
        private List<GameObject> activeEditVert = new List<GameObject>();

        private DrawnObject _drawnObject;

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            _drawnObject = GetComponent<DrawnObject>();
            activeEditVert = new List<GameObject>();
            AwaitLoad().Forget();
        }

        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();
            ClearActiveVerts();
        }

        private async UniTaskVoid AwaitLoad()
        {
            // Only waits: it finishes once the locatable point reports fully built, or is
            // cancelled when this object is destroyed.
            await UniTask.WaitUntil(() => _drawnObject?.mapLocatablePoint?.IsFullyBuilt == true,
                cancellationToken: destroyCancellationToken);
        }

        public void StartEditMode()
        {
            // Clients check the synced value, but two clients may both send the RPC before it
            // updates, so the server logic checks it again.
            if (_isEditting.Value) return;
            if (IsServer)
            {
                StartEditMode_ServerLogic();
            }
            else
            {
                StartEditMode_ServerRPC();
            }
        }

        [ServerRpc(RequireOwnership = false)]
        void StartEditMode_ServerRPC()
        {
            StartEditMode_ServerLogic();
        }

        private void StartEditMode_ServerLogic()
        {
            // Checked again here because the RPC may arrive after another request has already
            // started editing.
            if (_isEditting.Value) return;
            _isEditting.Value = true;

            // Simplification runs before any handles are built, so the loop below makes one handle
            // per point of the reduced list, not the original; a 40-point line is simplified
            // first, while one of 25 is left as is.
            if (_drawnObject.visualPoints.Count > 25)
            {
                _drawnObject.SimplifyLine(5f);
            }

            for (var i = 0; i < _drawnObject.visualPoints.Count; i++)
            {
                BuildEditVertexPrefab(i);
            }
        }

        public void EndEditMode()
        {
            if (!_isEditting.Value) return;

            if (IsServer)
            {
                EndEditMode_ServerLogic();
            }
            else
            {
                EndEditMode_ServerRPC();
            }
        }

        [ServerRpc(RequireOwnership = false)]
        void EndEditMode_ServerRPC()
        {
            EndEditMode_ServerLogic();
        }

        private void EndEditMode_ServerLogic()
        {
            _isEditting.Value = false;
            ClearActiveVerts();
        }


        /// <summary>
        /// Networked handles are despawned only on the server; a client leaves them for the
        /// server's despawn to remove, while plain handles are destroyed locally everywhere.
        /// </summary>
        private void ClearActiveVerts()
        {
            for (var i = 0; i < activeEditVert.Count; i++)
            {
                var o = activeEditVert[i];

                if (o.TryGetComponent(out NetworkObject netOb))
                {
                    if (IsServer)
                    {
                        netOb.Despawn();
                    }
                }
                else
                {
                    Destroy(o);
                }
            }

            activeEditVert.Clear();
        }

        private void UpdateVertex(int index, Vector3 pos)
        {
            // Moves of 1 or less are ignored, so a handle nudged by 0.5 writes nothing to the
            // point list.
            if (Vector3.Distance(pos, _drawnObject.visualPoints[index]) > 1f)
            {
                _drawnObject.visualPoints.Set(index, pos);
            }
        }

        private void BuildEditVertexPrefab(int index)
        {
            var editVertex = Instantiate(EditVertexPrefab);

            if (editVertex.TryGetComponent(out NetworkObject netOb))
            {
                netOb.Spawn();
                // The point is stored in RenderContainer space, so it is converted to a world
                // position after the handle is spawned.
                netOb.transform.position =
                    _drawnObject.mapLocatablePoint.RenderContainer.transform.TransformPoint(
                        _drawnObject.visualPoints[index]);

                netOb.TrySetParent(transform);
                netOb.transform.localScale = Vector3.one * 5f;
            }
            else
            {
                // A handle without a NetworkObject is parented under RenderContainer rather than
                // this object.
                editVertex.transform.parent = _drawnObject.mapLocatablePoint.RenderContainer.transform;
            }


            // The linked token cancels when either this component or the handle is destroyed,
            // ending that handle's polling loop.
            var source = CancellationTokenSource.CreateLinkedTokenSource(destroyCancellationToken, editVertex.GetCancellationTokenOnDestroy());

            UpdateVertLocation(index, editVertex.transform, source.Token).Forget();

            // Handles are built in ascending index order, so inserting at index appends and keeps
            // handle i aligned with point i.
            activeEditVert.Insert(index, editVertex);
        }

        /// <summary>
        /// Reads the handle's local position once per frame and hands it to UpdateVertex for the
        /// fixed index; it stops when editing ends or the token is cancelled.
        /// </summary>
        private async UniTaskVoid UpdateVertLocation(int index, Transform target, CancellationToken token)
        {
            while (!token.IsCancellationRequested && _isEditting.Value)
            {
                UpdateVertex(index, target.localPosition);
                await UniTask.NextFrame(cancellationToken: token);
            }
        }
    }
}
