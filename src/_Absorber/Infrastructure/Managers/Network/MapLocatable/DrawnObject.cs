/*
 * Keeps a drawing made of points in a synchronized network list and ties it to a map locatable.
 * Edits to the points are made on the server through RPCs, and every change to the list drives the
 * abstract visual hooks that subclasses implement. On spawn, the owner pushes any preset colour
 * and size. An async setup then waits for the server-written owner reference to resolve and for
 * that bridge to spawn. It then registers with the locatable, listens for its kill and makes this
 * transform follow the locatable's render container. Line simplification runs on the server, and
 * reactive properties expose the line's length and altitude changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using _Absorber.Core;
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Core.Extensions;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Network.Utils;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Infrastructure.Jobs.Utils.JobWrappers;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.Network.Tools;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.Network.MapLocatable
{
    [AbsLog]
    public abstract partial class DrawnObject : AbsNetworkBehaviour
    {
#region Data
        /// <summary>
        /// Readable by everyone and writable by the owner. It is created in Awake so that it exists
        /// before OnNetworkSpawn subscribes to its change event.
        /// </summary>
        public NetworkList<NetworkDrawnPoint> visualPoints;
        public UniversalMapLocatable mapLocatablePoint;
        public DrawingTool associatedTool;
        /// <summary>
        /// -1 means no size has been set. Only a positive value is copied to PointSize on spawn,
        /// and the current value is stamped onto every point the RPCs create.
        /// </summary>
        protected float _pointSize = -1;
        /// <summary>
        /// Black serves as the "not set" value, so a colour of black is never pushed to
        /// NetworkColor at spawn.
        /// </summary>
        protected Color _color = Color.black;
        /// <summary>
        /// Only the server writes this. Every peer reads it in SetUpDrawing to find the owning
        /// bridge.
        /// </summary>
        private readonly NetworkVariable<NetworkBehaviourReference<UniversalNetworkedMapLocatableBridge>> _locatableOwner = new(writePerm: NetworkVariableWritePermission.Server);
        public NetworkVariable<float> PointSize;
        public NetworkVariable<Color> NetworkColor;
        public AsyncReactiveProperty<float> LineLengthProperty { get; protected set; }
        public AsyncReactiveProperty<float> TotalAltDeltaProperty { get; protected set; }
        public AsyncReactiveProperty<float> StartEndAltDeltaProperty { get; protected set; }
#endregion

#region Lifecycle Methods
        public virtual void Awake()
        {
            // The owner may write this list, while all peers may read it.
            visualPoints = new NetworkList<NetworkDrawnPoint>(null, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Owner);
            LineLengthProperty = new AsyncReactiveProperty<float>(0f);
            TotalAltDeltaProperty = new AsyncReactiveProperty<float>(0f);
            StartEndAltDeltaProperty = new AsyncReactiveProperty<float>(0f);
        }

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();

            visualPoints.OnListChanged += OnListChange;
            PointSize.OnValueChanged += OnPointSizeChange;
            NetworkColor.OnValueChanged += OnColourChange;

            // Only the owner writes the preset values. Other peers get them through replication.
            if (IsOwner)
            {
                if (_color != Color.black)
                {
                    NetworkColor.Value = _color;
                }

                if (_pointSize > 0)
                {
                    PointSize.Value = _pointSize;
                }
            }
            
            // Runs without being awaited and stops when the despawn token is cancelled.
            SetUpDrawing(despawnCancellationToken).Forget();
        }

        public override void OnNetworkDespawn()
        {
            visualPoints.OnListChanged -= OnListChange;
            // The wrapper is null if setup never finished or if the owner was already killed.
            _transformWrapper?.Dispose();
            base.OnNetworkDespawn();
        }
        
        public void SetOwner(UniversalMapLocatable owner)
        {
            // Owners without a network bridge are ignored on the server, and clients do nothing
            // here. In either case mapLocatablePoint stays unchanged.
            if (IsServer && owner.HasNetworkBridge)
            {
                mapLocatablePoint = owner;
                _locatableOwner.Value = owner.NetworkBridge;
            }
        }

        private async UniTaskVoid SetUpDrawing(CancellationToken cancelToken)
        {
            UniversalNetworkedMapLocatableBridge bridge = null;

            // Polls once per frame because the reference may be empty or unresolvable at spawn.
            // TryGet succeeds only once the server has set it and the referenced behaviour exists
            // locally.
            while (bridge == null && !cancelToken.IsCancellationRequested)
            {
                var networkReference = _locatableOwner.Value;
                if (networkReference.TryGet(out bridge))
                {
                    mapLocatablePoint = bridge.Owner;
                    break;
                }

                await UniTask.NextFrame(cancelToken);
            }

            if (cancelToken.IsCancellationRequested || bridge == null) return;

            // A resolved bridge can still be unspawned, so registration waits for it to spawn.
            if (!bridge.IsSpawned)
            {
                await UniTask.WaitUntil(() => bridge.IsSpawned, cancellationToken: cancelToken);
                if (cancelToken.IsCancellationRequested) return;
            }

            mapLocatablePoint.RegisterMapLocatableComponent<DrawnObject>(this);
            // Lets this drawing despawn and drop its transform link when the owning locatable
            // dies.
            mapLocatablePoint.OnKill += OnOwnerKilled;

            // Keeps this object's transform following the locatable's render container until the
            // wrapper is disposed.
            _transformWrapper = new InheritTransformJobWrapper(this,
                new InheritTransformJobElement()
                {
                    Child = transform,
                    Parent = mapLocatablePoint.RenderContainer.transform
                  
                });

            // Hosts and servers skip this, so only pure clients redraw the whole list once setup
            // completes.
            if ((IsClient && !IsServer))
            {
                RegenerateDrawing();
            }
        }

        private void OnOwnerKilled(IKillable owner)
        {
            // Only the server despawns the object. Every peer disposes the wrapper and nulls it,
            // so the dispose in OnNetworkDespawn has nothing left to do.
            if(IsServer && NetworkObject != null && NetworkObject.IsSpawned)
                NetworkObject.Despawn();
            _transformWrapper?.Dispose();
            _transformWrapper = null;
        }
#endregion

#region Drawing Methods
        /// <summary>
        /// Appends visuals for each point in list order without clearing any existing visuals
        /// first.
        /// </summary>
        protected virtual void RegenerateDrawing()
        {
            foreach (var point in visualPoints)
            {
                GeneratePointVisuals(point);
            }
        }

        protected abstract void GeneratePointVisuals(Vector3 point);

        protected abstract void RemovePointVisuals(int index);

        protected abstract void UpdatePointVisuals(int index, Vector3 newPosition);

        protected abstract void ClearPointVisuals();
#endregion

#region Drawing Loading Methods
        public async UniTaskVoid LoadDrawing(NetworkDrawingData data, UniversalMapLocatable parent, CancellationToken token = default)
        {
            // Waits for both this object to spawn and the parent to be fully built. SetOwner
            // inside only takes effect on the server.
            await UniTask.WaitUntil(() => IsSpawned && parent.IsFullyBuilt, cancellationToken: token);
            if (token.IsCancellationRequested) return;

            SetOwner(parent);

            if (visualPoints.Count > 0)
            {
                Logger.Warning(this, "Attempting to override an existing drawing! This is unintended behavior!");
            }

            PointSize.Value = data.pointSize;
            NetworkColor.Value = data.color;
            
            // Clearing and then adding points one at a time raises one list change per point, so
            // peers rebuild the visuals incrementally.
            visualPoints.Clear();
            foreach (Vector3 svs in data.visualPoints)
            {
                visualPoints.Add(svs);
            }
            
            // Renames both objects so that loaded drawings can be recognised in the hierarchy.
            parent.gameObject.name = "Drawing MapLocatable";
            gameObject.name = "Drawing";
        }
#endregion

#region Simplify Line Methods
        /// <summary>
        /// The server runs the simplification directly, while other peers send the request through
        /// the RPC.
        /// </summary>
        public void SimplifyLine(float tolerance)
        {
            if (IsServer)
            {
                SimplifyLine_ServerLogic(tolerance);
                return;
            }
            
            SimplifyLine_ServerRPC(tolerance);
        }
#endregion

#region ServerRPCs
        [Rpc(SendTo.Server)]
        public void AddPoint_ServerRPC(Vector3 newPoint)
        {
            // The squared magnitude overflows to infinity for huge or infinite components. For
            // example, x = 1e20 gives 1e40, which becomes infinity, is at least float.MaxValue and
            // is rejected.
            if (newPoint.sqrMagnitude >= float.MaxValue)
            {
               Logger.Error(this, $"Attempted to add a point with an invalid magnitude to this drawn object! {newPoint}");
               return;
            }
            
            var point =  new NetworkDrawnPoint()
            {
                vector = newPoint,
                size = _pointSize
            };

            visualPoints.Add(point);
        }

        [Rpc(SendTo.Server)]
        public void InsertPoint_ServerRPC(int index, Vector3 newPoint)
        {
            // An index equal to Count is allowed and appends the point. With three points, index 3
            // is accepted and index 4 is rejected.
            if (index < 0 || index > visualPoints.Count)
            {
                Logger.Error(this, $"Attempted to insert a point at an out of range index on this drawn object! {index}");
                return;
            }

            var point =  new NetworkDrawnPoint()
            {
                vector = newPoint,
                size = _pointSize
            };
            
            visualPoints.Insert(index, point);
        }
        
        [Rpc(SendTo.Server)]
        public void RemovePoint_ServerRPC(int index)
        {
            // Unlike insertion, the index must point at an existing element, so Count itself is
            // out of range.
            if (index < 0 || index >= visualPoints.Count)
            {
                Logger.Error(this, $"Attempted to remove a point at an out of range index on this drawn object! {index}");
                return;
            }

            visualPoints.RemoveAt(index);
        }
        
        [Rpc(SendTo.Server)]
        public void ClearList_ServerRPC()
        {
            // Raises a clear event, which OnListUpdate_Clear turns into ClearPointVisuals.
            visualPoints.Clear();
        }

        [Rpc(SendTo.Server)]
        public void UpdatePoint_ServerRPC(int index, Vector3 newPoint)
        {
            if (index < 0 || index >= visualPoints.Count)
            {
                Logger.Error(this, $"Attempted to update a point at an out of range index on this drawn object! {index}");
                return;
            }

            // Replaces the whole point, so its size becomes the current _pointSize rather than the
            // size it had before.
            var point =  new NetworkDrawnPoint()
            {
                vector = newPoint,
                size = _pointSize
            };

            visualPoints[index] = point;
        }

        [Rpc(SendTo.Server)]
        public void SimplifyLine_ServerRPC(float tolerance)
        {
            SimplifyLine_ServerLogic(tolerance);
        }
#endregion

#region Event Methods
        protected virtual void OnColourChange(Color previousValue, Color newValue) {}

        protected virtual void OnPointSizeChange(float previousValue, float newValue) {}

        protected virtual void OnListUpdate_Clear()
        {
            ClearPointVisuals();
        }

        protected virtual void OnListUpdate_Full()
        {
            // A Full list event is only logged and changes no visuals.
            Logger.Critical(this, gameObject.name + " IS FULL");
        }
        
        protected virtual void OnListUpdate_UpdatePoint(int index, Vector3 newPosition)
        {
            UpdatePointVisuals(index, newPosition);
        }

        protected virtual void OnListUpdate_RemovePoint(int index)
        {
            RemovePointVisuals(index);
        }

        protected virtual void OnListUpdate_AddPoint(Vector3 point)
        {
            GeneratePointVisuals(point);
        }

        /// <summary>
        /// Visuals are generated the same way as for an added point.
        /// </summary>
        protected virtual void OnListUpdate_InsertPoint(Vector3 point, int index)
        {
            GeneratePointVisuals(point);
        }
#endregion

#region Methods
        /// <summary>
        /// Copies the points into a plain Vector3 list, runs LineUtility.Simplify with the given
        /// tolerance, then rewrites the network list with the result. For example, three collinear
        /// points reduce to their two endpoints. Peers see a clear followed by one add per kept
        /// point.
        /// </summary>
        protected virtual void SimplifyLine_ServerLogic(float tolerance)
        {
            var linePoints = new List<Vector3>();

            foreach (var vvp in visualPoints)
            {
                linePoints.Add(vvp);
            }

            var newPoints = new List<Vector3>();
            
            // Points that lie within the tolerance distance of the simplified line are dropped.
            LineUtility.Simplify(linePoints, tolerance, newPoints);
            
            visualPoints.Clear();

            foreach (var p in newPoints)
            {
                visualPoints.Add(p);
            }
        }

        /// <summary>
        /// With fewer than two points, all three values are zero. Otherwise, for y values along
        /// (0,0,0), (0,5,0), (0,2,0), the length is 5 + 3 = 8, the total altitude change is 5 + 3 =
        /// 8 and the start-to-end change is 2.
        /// </summary>
        protected virtual void UpdateReactiveProperties()
        {
            if (visualPoints == null || visualPoints.Count <= 1)
            {
                LineLengthProperty.Value = 0f;
                TotalAltDeltaProperty.Value = 0f;
                StartEndAltDeltaProperty.Value = 0f;
                return;
            }
            
            float totalLength = 0f;
            float totalAltDelta = 0f;
            // Keeps the sign, so the value is negative when the line ends lower than it starts.
            float startEndAltDelta = visualPoints[visualPoints.Count - 1].vector.y - visualPoints[0].vector.y;

            for (int i = 1; i < visualPoints.Count; i++)
            {
                totalLength += Vector3.Distance(visualPoints[i - 1], visualPoints[i]);
                // Uses absolute steps, so climbs and descents both add to the total.
                totalAltDelta += Mathf.Abs(visualPoints[i - 1].vector.y - visualPoints[i].vector.y);
            }

            LineLengthProperty.Value = totalLength;
            TotalAltDeltaProperty.Value = totalAltDelta;
            StartEndAltDeltaProperty.Value = startEndAltDelta;
        }
#endregion

#region Logging

        /// <summary>
        /// Created lazily so the logger is only fetched on first use.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy =
            new Lazy<ILogger>(() => ZLog.GetLogger<DrawnObject>());

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Runs when Unity registers subsystems at the start of play, replacing a logger left
            // over from an earlier session so that a stale instance is not reused.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() =>  ZLog.GetLogger<DrawnObject>());
            }
        }

        private static ILogger Logger => _loggerLazy.Value;
#endregion
        
        /// <summary>
        /// Set at the end of SetUpDrawing and disposed either when the owner is killed or when this
        /// object despawns.
        /// </summary>
        private InheritTransformJobWrapper _transformWrapper;
    }
}
