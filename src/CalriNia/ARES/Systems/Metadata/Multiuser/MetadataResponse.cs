/*
 * Serializable pair of a requester connection id and the MetadataRequest it sent, where -1 means
 * no requester was set. Two responses are equal when the ids match and the requests are equal by
 * their own Equals, which includes both being null. The hash combines the same two fields, so
 * equal responses hash alike.
 */
using System;

namespace CalriNia.ARES.Systems.Metadata.Multiuser
{
    /// <summary>
    /// The metadata sent (or received) for one request: who asked, and what was asked for.
    /// </summary>
    [Serializable]
    public class MetadataResponse : IEquatable<MetadataResponse>
    {
        public int RequesterId = -1;
        public MetadataRequest MetadataRequest;

        public MetadataResponse()
        {
        }

        public MetadataResponse(int requesterId, MetadataRequest metadataRequest)
        {
            RequesterId = requesterId;
            MetadataRequest = metadataRequest;
        }

        public bool Equals(MetadataResponse other)
        {
            return other is not null && RequesterId == other.RequesterId && Equals(MetadataRequest, other.MetadataRequest);
        }

        public override bool Equals(object obj) => obj is MetadataResponse other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(RequesterId, MetadataRequest);
    }
}
