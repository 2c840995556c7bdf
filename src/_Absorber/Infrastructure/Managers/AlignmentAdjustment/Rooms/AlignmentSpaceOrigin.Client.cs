using _Absorber.Core.Network.Primatives;
using Unity.Netcode;

namespace _Absorber.Infrastructure.Managers.AlignmentAdjustment.Rooms
{
    public partial class AlignmentSpaceOrigin
    {
        /// <summary>
        /// A client follows the synced origin of the alignment space it is in: when that entry is
        /// added or moved, the local origin takes its pose (LoadAlignmentSpace skips the owner, who
        /// moved it).
        /// </summary>
        private void OnOriginDictionaryChanged(NetworkDictionaryEvent<uint, NetAlignmentSpaceOrigin> changeEvent)
        {
            if (changeEvent.Key != _alignmentSpaceHash) return;

            switch (changeEvent.Type)
            {
                case NetworkDictionaryEvent<uint, NetAlignmentSpaceOrigin>.EventType.Add:
                case NetworkDictionaryEvent<uint, NetAlignmentSpaceOrigin>.EventType.Value:
                    LoadAlignmentSpace(changeEvent.Value);
                    break;
            }
        }
    }
}
