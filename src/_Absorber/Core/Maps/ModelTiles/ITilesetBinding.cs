/*
 * Binds tileset data to the scene: it is initialised under a parent object, given a map pin on a
 * map renderer, updated with new data, and can be enabled or disabled.
 */
using _Absorber.Core.Network.Primatives;
using UnityEngine;

namespace _Absorber.Core.Maps.ModelTiles
{
    public interface ITilesetBinding
    {
        bool Enabled { get; set; }
        void InitTileset(GameObject parentObject, NetworkedTilesetData tilesetData);
        void CreateMapPin(GameObject mapRenderer, NetworkedTilesetData tilesetData);
        void UpdateTileset(NetworkedTilesetData tilesetData);
    }
}
