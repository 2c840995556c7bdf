/*
 * Networked pin for a tileset that exposes its game object, network object and metadata.
 * PinMetadataUpdated is raised when the metadata changes, and IsMetadataLoaded tells whether it is
 * ready. ServerInit supplies the data on the server, and an optional edit tool is exposed with a
 * flag saying whether one exists.
 */
using System;
using _Absorber.Core.Network.Primatives;
using UnityEngine;
using Unity.Netcode;

namespace _Absorber.Core.Maps.ModelTiles
{
    public interface ITilesetPin
    {
        GameObject OwnerGameObject { get; }
        NetworkObject OwnerNetworkObject { get; }
        event Action PinMetadataUpdated;
        NetworkedTilesetData PinMetadata { get; }
        bool IsMetadataLoaded { get; }
        bool HasEditTool { get; }
        void SetTilesetVisible(bool visibility);
        void ServerInit(NetworkedTilesetData data);
        MonoBehaviour GetEditTool();
        /// <summary>
        /// Only the position delta is required; the rotation delta, scale and multiplier are
        /// nullable and default to null.
        /// </summary>
        void MoveTileset(Vector3 localPositionDelta, Vector3? localRotationDelta = null, Vector3? localScale = null,
            float? screenSpaceMult = null);
        void SaveTilesetMetadata();
        void ResetTilesetMetadata();
    }
}
