using System.Linq;
using Unity.Netcode;

namespace _Absorber.App.Visual
{
public partial class VisibleTilesetMenuPopulator
{
    /// <summary>
    /// Keeps one pooled menu entry per tile in the shared list: added tiles get an entry, a status
    /// change rebuilds the tile's entry (which also re-enables its toggle) and removed tiles give
    /// their entry back to the pool.
    /// </summary>
    private void VisibleTileNamesOnOnListChanged(NetworkListEvent<NetcodeTileStatus> changeEvent)
    {
        switch (changeEvent.Type)
        {
            case NetworkListEvent<NetcodeTileStatus>.EventType.Add:
            case NetworkListEvent<NetcodeTileStatus>.EventType.Insert:
            case NetworkListEvent<NetcodeTileStatus>.EventType.Value:
                ReleaseEntry(changeEvent.Value);
                _activeTilesets[changeEvent.Value.TileName] = SetupTilesetEntry(changeEvent.Value);
                break;
            case NetworkListEvent<NetcodeTileStatus>.EventType.Remove:
            case NetworkListEvent<NetcodeTileStatus>.EventType.RemoveAt:
                ReleaseEntry(changeEvent.Value);
                break;
            case NetworkListEvent<NetcodeTileStatus>.EventType.Clear:
                foreach (var name in _activeTilesets.Keys.ToArray())
                    ReleaseEntry(new NetcodeTileStatus { TileName = name });
                break;
        }
    }

    private void ReleaseEntry(NetcodeTileStatus tile)
    {
        if (!_activeTilesets.Remove(tile.TileName, out var entry)) return;
        ResetPooledItem(ref entry);
        _prefabPool.Release(entry.gameObject);
    }
}
}
