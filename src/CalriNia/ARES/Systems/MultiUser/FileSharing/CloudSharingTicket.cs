/*
 * A queued request to upload one scene file for a set of network identities. Equality and hashing
 * use only a random Guid made in the constructor, so two tickets with the same file and identities
 * are still distinct.
 */
using System;
using System.Collections.Generic;
using CalriNia.ARES.Systems.SceneManagement;

namespace CalriNia.ARES.Systems.MultiUser.FileSharing
{
    public class CloudSharingTicket : IEquatable<CloudSharingTicket>
    {
        private readonly Guid _id;
        public SceneFileInfo FileInfo;
        public IReadOnlyList<uint> NetworkIdentities;

        public CloudSharingTicket()
        {
            _id = Guid.NewGuid();
        }

        public override int GetHashCode()
        {
            return _id.GetHashCode();
        }

        public bool Equals(CloudSharingTicket other)
        {
            if (other == null) return false;
            return _id.Equals(other._id);
        }

        public override bool Equals(object other)
        {
            if (other == null) return false;
            return other is CloudSharingTicket ticket && Equals(ticket);
        }
    }
}
