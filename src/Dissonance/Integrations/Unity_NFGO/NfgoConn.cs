/*
 * Wraps a Netcode client id as an immutable value whose equality, hashing and the == and !=
 * operators all compare only that id, so it can serve as a dictionary key.
 */
using System;
using UnityEngine.Scripting;

namespace Dissonance.Integrations.Unity_NFGO
{
    public readonly struct NfgoConn : IEquatable<NfgoConn>
    {
        public readonly ulong ClientId;

        public NfgoConn(ulong id)
        {
            ClientId = id;
        }

        public bool Equals(NfgoConn other)
        {
            return ClientId == other.ClientId;
        }

        public override bool Equals(object obj)
        {
            // Null and boxed values of any other type give false rather than throwing.
            return obj is NfgoConn s && Equals(s);
        }

        public override int GetHashCode()
        {
            return ClientId.GetHashCode();
        }

        public static bool operator ==(NfgoConn left, NfgoConn right) => left.Equals(right);
        public static bool operator !=(NfgoConn left, NfgoConn right) => !left.Equals(right);
    }
}
