/*
 * Holds reserved network ids per user, keyed by an int user id, along with a flat set of all ids
 * for lookup, and serializes them. ToBytes writes the entry count, then each user id followed by
 * that user's ids; FromBytes reads the same layout back and rebuilds both collections.
 */
using CalriNia.VeldeLin.Definitions.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalriNia.Services.MultiUser.Photon.Core
{
    public class ReservedNetworkIdArgs : ISynchronizable
    {
        public readonly Dictionary<int, HashSet<uint>> ReservedNetworkIdentitiesByUser = new Dictionary<int, HashSet<uint>>();
        public readonly HashSet<uint> ReservedNetworkIdentities = new HashSet<uint>();

        public ReservedNetworkIdArgs(Dictionary<int, HashSet<uint>> reservedNetworkIdentitiesByUser)
        {
            // The caller's dictionary itself is stored rather than a copy, so later FromBytes
            // calls clear that same object.
            ReservedNetworkIdentitiesByUser = reservedNetworkIdentitiesByUser;
            //flat hash set for easier lookup
            ReservedNetworkIdentities = new HashSet<uint>();
            // An id reserved by several users is stored only once in the flat set.
            foreach (var ids in ReservedNetworkIdentitiesByUser.Values.SelectMany(ids => ids))
            {
                ReservedNetworkIdentities.Add(ids);
            }
        }

        /// <summary>
        /// Leaves both collections empty, ready for FromBytes.
        /// </summary>
        public ReservedNetworkIdArgs() { }

        /// <summary>
        /// For example, two users give [count 2][user A][A's ids][user B][B's ids]. Each id set is
        /// written as a set and read back as a uint array, so the provider's formats for these must
        /// match.
        /// </summary>
        public byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            var bytesList = new List<byte[]>();

            int entryCount = ReservedNetworkIdentitiesByUser.Count;
            var entryCountBytes = serializationProvider.ToBytes(entryCount);
            bytesList.Add(entryCountBytes);

            foreach (var kvp in ReservedNetworkIdentitiesByUser)
            {
                var userIdBytes = serializationProvider.ToBytes(kvp.Key);
                var reservedIdsBytes = serializationProvider.ToBytes(kvp.Value);
                bytesList.Add(userIdBytes);
                bytesList.Add(reservedIdsBytes);
            }

            var completedBytes = new ByteBuffer(bytesList.ToArray());
            return completedBytes.Array;
        }

        public void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            // Both collections are cleared first, so reading into a reused instance replaces its
            // contents rather than merging them.
            ReservedNetworkIdentitiesByUser.Clear();
            ReservedNetworkIdentities.Clear();
            int entryCount = serializationProvider.ReadInt(ref bytes);
            for (int i = 0; i < entryCount; i++)
            {
                var userId = serializationProvider.ReadInt(ref bytes);
                var reservedIds = new HashSet<uint>(serializationProvider.ReadUIntArray(ref bytes));
                // If a user id appears twice, the dictionary keeps the last set, but ids from the
                // earlier entry stay in the flat set.
                ReservedNetworkIdentitiesByUser[userId] = reservedIds;

                foreach (var id in reservedIds)
                {
                    ReservedNetworkIdentities.Add(id);
                }
            }
        }
    }
}
