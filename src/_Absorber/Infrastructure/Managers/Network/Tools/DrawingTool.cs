/*
 * Asks the server to create a drawing object for the calling client and keeps a networked list
 * pairing each client id with its drawing's network object. StartDrawing sends the current colour
 * and scaled point size to a server RPC; one overload takes a given centre, the other uses the
 * active map's centre. The server builds a map locatable from the blueprint, spawns the drawing,
 * records it and writes its networked colour and size. StopDrawing removes the caller's entry, and
 * killing the locatable removes the matching entry. Colour and size change locally through
 * UpdateColour and UpdateSize and apply from the next StartDrawing.
 */
using System.Collections.Generic;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.Network.MapLocatable;
using _Absorber.Core.Extensions;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Managers.Device;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using Sirenix.OdinInspector;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Interactions;

namespace _Absorber.Infrastructure.Managers.Network.Tools
{
    public abstract partial class DrawingTool : AbsorberTool
    {
        [SerializeField] private DrawnObject drawnObjectPrefab;
        [SerializeField] private MapLocatableFactoryBlueprint drawingBlueprint;

        [SerializeField] private float pointSize = 1f;
        [SerializeField] private Color color = Color.red;

        protected float _pointSize = 1f;
        protected Color _color = Color.red;

        private const float POINT_SIZE_MULT = 0.5f;

        /// <summary>
        /// Equality compares only clientId, so any lookup by Equals finds a client's entry whatever
        /// drawing it points to.
        /// </summary>
        private struct NetworkDrawingContainer : INetworkSerializable, System.IEquatable<NetworkDrawingContainer>
        {
            public ulong clientId;
            public NetworkObjectReference networkObject;

            public bool Equals(NetworkDrawingContainer other)
            {
                return clientId == other.clientId;
            }


            public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
            {
                serializer.SerializeValue(ref clientId);
                serializer.SerializeValue(ref networkObject);
            }
        }

        /// <summary>
        /// Synchronised by Netcode; entries are added and removed only by the server-side methods
        /// below.
        /// </summary>
        NetworkList<NetworkDrawingContainer> clientDrawingList;
        protected DrawnObject _currentDrawnObject = null;

        protected virtual void Awake()
        {
            // Created in Awake so the NetworkList exists before the object spawns, and its change
            // handler is attached once per instance.
            clientDrawingList = new NetworkList<NetworkDrawingContainer>();

            clientDrawingList.OnListChanged += ClientDrawingList_OnListChanged;
        }

        protected virtual void StartDrawing()
        {
            // The size is scaled by POINT_SIZE_MULT, so a point size of 1 is sent as 0.5.
            GenerateDrawing_ServerRpc(_color, _pointSize * POINT_SIZE_MULT);
        }


        protected virtual void StartDrawing(Location center)
        {
            GenerateDrawing_ServerRpc(_color, _pointSize * POINT_SIZE_MULT, center.ToNetworkLocation());
        }

        protected virtual void StopDrawing()
        {
            // Clears the local reference first; the server then removes this sender's list entry.
            _currentDrawnObject = null;
            ResetDrawing_ServerRpc();
        }

        [ServerRpc(RequireOwnership = false)]
        protected virtual void ResetDrawing_ServerRpc(ServerRpcParams param = default)
        {
            ulong clientId = param.Receive.SenderClientId;
            // A container holding only the sender id is enough because Equals ignores
            // networkObject; the first entry for this client is removed.
            clientDrawingList.Remove(new NetworkDrawingContainer
            {
                clientId = clientId
            });
        }

        /// <summary>
        /// Generates Draw Prim Prefab for client
        /// </summary>
        [Rpc(SendTo.Server, DeferLocal = false, RequireOwnership = false)]
        public void GenerateDrawing_ServerRpc(Color drawingColor, float size, RpcParams param = default)
        {
            // Without a given centre, the drawing is placed at the active map's centre projected
            // onto the surface.
            Location center = ActiveMap.Current.GetMapCenterLatLong();

            Location mapCenter = MonoBehaviourSingleton<LocationMapService>.Instance.GetSurfaceLocationAtLocation(center);

            GenerateDrawing(drawingColor, size, mapCenter.ToNetworkLocation(), param.Receive.SenderClientId);
        }

        /// <summary>
        /// Generates Draw Prim Prefab for client
        /// </summary>
        [Rpc(SendTo.Server, DeferLocal = false, RequireOwnership = false)]
        public void GenerateDrawing_ServerRpc(Color drawingColor, float size, NetworkLocation centerPoint, RpcParams param = default)
        {
            GenerateDrawing(drawingColor, size, centerPoint, param.Receive.SenderClientId);
        }

        private void GenerateDrawing(Color drawingColor, float size, NetworkLocation centerPoint, ulong senderId)
        {
            // The tool reference set on the new instance lets the drawing reach back to this tool.
            DrawnObject drawnObject = Instantiate(drawnObjectPrefab);

            drawnObject.associatedTool = this;

            NetworkObject no = drawnObject.NetworkObject;

            Location mapCenter = centerPoint.ToLocation();

            mapCenter = MonoBehaviourSingleton<LocationMapService>.Instance.GetSurfaceLocationAtLocation(mapCenter);

            var locatable = MonoBehaviourSingleton<DeviceManager>.Instance.DeviceFactory.BuildLocatable(drawingBlueprint, mapCenter, "", 0L);

            // When the factory builds no locatable, nothing is spawned or recorded in the list.
            if (locatable == null) return;

            // Spawn(true) ties the spawned object's lifetime to the scene.
            no.Spawn(true);

            drawnObject.SetOwner(locatable);

            NetworkObjectReference drawingReference = no;

            // The entry stores the requesting client's id, taken from the RPC parameters, not the
            // server's.
            clientDrawingList.Add(new NetworkDrawingContainer
            {
                clientId = senderId,
                networkObject = no
            });

            drawnObject.NetworkColor.Value = drawingColor;
            drawnObject.PointSize.Value = size;

            // When the locatable is killed, the captured sender id and drawing remove its entry.
            locatable.OnKill += _ => { DespawnDrawing(senderId, drawingReference); };
        }

        /// <summary>
        /// Matches both fields explicitly, since Equals alone would match any entry of the same
        /// client; only the first match is removed, and nothing happens if the entry is already
        /// gone.
        /// </summary>
        void DespawnDrawing(ulong ownerId, NetworkObjectReference drawingReference)
        {
            for (int i = 0; i < clientDrawingList.Count; i++)
            {
                if (clientDrawingList[i].clientId == ownerId && clientDrawingList[i].networkObject.Equals(drawingReference))
                {
                    clientDrawingList.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Changes only the value used by the next StartDrawing; drawings already spawned keep
        /// their colour.
        /// </summary>
        public virtual void UpdateColour(Color colour)
        {
            _color = colour;
        }

        public virtual void UpdateSize(float size)
        {
            _pointSize = size;
        }

        /// <summary>
        /// Copy the inspector values into the working fields through the virtual setters, so
        /// subclass overrides also see them.
        /// </summary>
        private void ChangeColor()
        {
            UpdateColour(color);
        }

        private void ChangePointSize()
        {
            UpdateSize(pointSize);
        }

    }
}
