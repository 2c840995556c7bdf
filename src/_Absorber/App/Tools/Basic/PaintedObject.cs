/*
 * Draws a networked painted stroke as a LineRenderer and keeps a convex trigger MeshCollider baked
 * from it. After network spawn it waits for the map point, builds the line under the point's
 * render container using the synced color and size, then rebakes whenever points are added,
 * removed, moved or cleared. A bake in progress makes further bake calls return at once instead of
 * queuing. When painting finishes, the server destroys strokes with fewer than five points.
 */
using System;
using System.Linq;
using System.Threading;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.Network.MapLocatable;
using Cysharp.Threading.Tasks;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.App.Tools.Basic
{
    public class PaintedObject : DrawnObject
    {
        [SerializeField]
        private Material _lineMat;
    
        [SerializeField]
        private float _baseLineWidth = 0.01f;
        private MeshCollider _collider;
        private Vector3[] _backingArr;
        
        private LineRenderer _paintLine;
        private bool _lineInit = false;
        private bool _isBaking = false;

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            SetupLineRender(despawnCancellationToken).Forget();
        }

        public override void OnNetworkDespawn()
        {
            // The line lives on its own object under the render container, so it is removed here.
            Destroy(_paintLine);
            base.OnNetworkDespawn();
        }

        private async UniTaskVoid SetupLineRender(CancellationToken cancelToken)
        {
            // The map point may arrive later than network spawn; this waits frame by frame until
            // it exists or the object despawns.
            while (mapLocatablePoint == null && !cancelToken.IsCancellationRequested)
            {
                await UniTask.NextFrame(cancelToken);
            }

            if (despawnCancellationToken.IsCancellationRequested || mapLocatablePoint == null)
            {
                return;
            }

            GameObject lineObject = new GameObject("LineRenderer");
            // Parenting with worldPositionStays false and useWorldSpace false keep the points
            // relative to the render container.
            lineObject.transform.SetParent(mapLocatablePoint.RenderContainer.transform, false);
            _paintLine = lineObject.AddComponent<LineRenderer>();
            _collider = lineObject.AddComponent<MeshCollider>();
            _paintLine.positionCount = 0;

            _paintLine.material = new Material(_lineMat);
            _paintLine.numCornerVertices = 5;
            _paintLine.numCapVertices = 5;
            _paintLine.useWorldSpace = false;
            // A negative synced size counts as 1, so the width becomes 0.01 with the default base
            // width.
            _paintLine.startWidth = (PointSize.Value < 0 ? 1f : PointSize.Value) * _baseLineWidth;
            _paintLine.endWidth = (PointSize.Value < 0 ? 1f : PointSize.Value) * _baseLineWidth;
            _paintLine.startColor = NetworkColor.Value;
            _paintLine.endColor = NetworkColor.Value;
            _paintLine.material.color = NetworkColor.Value;

            _lineInit = true;
            BakeLine().Forget();
        }

        protected override void OnColourChange(Color previousValue, Color newValue)
        {
            base.OnColourChange(previousValue, newValue);
            // Changes that arrive before the line is built are skipped; the setup reads the
            // current synced values instead.
            if (!_paintLine) return;
            _paintLine.startColor = newValue;
            _paintLine.endColor = newValue;
            _paintLine.material.color = newValue;
        }

        protected override void OnPointSizeChange(float previousValue, float newValue)
        {
            base.OnPointSizeChange(previousValue, newValue);
            if (!_paintLine) return;
            _paintLine.startWidth = newValue * _baseLineWidth;
            _paintLine.endWidth = newValue * _baseLineWidth;
        }

        /// <summary>
        /// Each point change re-copies all points rather than editing one position.
        /// </summary>
        protected override void GeneratePointVisuals(Vector3 point)
        {
            if (!_paintLine) return;

            BakeLine().Forget();
        }

        protected override void RemovePointVisuals(int index)
        {
            if (!_paintLine) return;

            BakeLine().Forget();
        }

        protected override void UpdatePointVisuals(int index, Vector3 newPosition)
        {
            if (!_paintLine) return;

            BakeLine().Forget();
        }

        protected override void ClearPointVisuals()
        {
            if (!_paintLine) return;

            BakeLine().Forget();
        }

        public void OnFinishPainting()
        {
            OnFinishPainting_ServerRpc();
        }

        [Rpc(SendTo.Server)]
        private void OnFinishPainting_ServerRpc()
        {
            // Strokes with fewer than five visual points are destroyed instead of kept.
            if (visualPoints.Count < 5)
            {
                MonoBehaviourSingleton<MapLocatableManager>.Instance.DestroyMapLocatable(mapLocatablePoint);
                return;
            }

            BakeLine().Forget();
        }

        private async UniTaskVoid BakeLine()
        {
            // _lineInit blocks bakes before setup; _isBaking drops calls made while a bake is
            // still running.
            if (!_lineInit || _isBaking)
            {
                return;
            }

            _isBaking = true;

            if (despawnCancellationToken.IsCancellationRequested || !_paintLine)
            {
                _isBaking = false;
                return;
            }

            _paintLine.positionCount = visualPoints.Count;
            // The position array is reused while the point count stays the same.
            if (_backingArr == null || _backingArr.Length != visualPoints.Count)
            {
                _backingArr = new Vector3[visualPoints.Count];
            }

            for (int i = 0; i < visualPoints.Count; i++)
            {
                _backingArr[i] = visualPoints[i];
            }

            _paintLine.SetPositions(_backingArr);

            // Short lines still update their positions, but the collider keeps its previous mesh.
            if (_paintLine.positionCount < 5)
            {
                _isBaking = false;
                return;
            }

            // The old baked mesh is destroyed before being replaced.
            if (_collider.sharedMesh != null)
            {
                Destroy(_collider.sharedMesh);
            }

            Mesh colMesh = new Mesh();
            _paintLine.BakeMesh(colMesh);
            _collider.sharedMesh = colMesh;
            // Unity only supports trigger MeshColliders when they are convex.
            _collider.convex = true;
            _collider.isTrigger = true;
            // The flag stays set for one more frame, so at most one bake runs per frame.
            await UniTask.NextFrame();
            _isBaking = false;
        }
    }
}
