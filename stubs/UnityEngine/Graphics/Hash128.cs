// Stand-in for Unity's UnityEngine.Hash128 (core module): 128-bit hash value.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Hash128 : IEquatable<Hash128>, IComparable<Hash128>
    {
        ulong u64_0;
        ulong u64_1;

        public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3)
        {
            u64_0 = ((ulong)u32_1 << 32) | u32_0;
            u64_1 = ((ulong)u32_3 << 32) | u32_2;
        }

        public Hash128(ulong u64_0, ulong u64_1) { this.u64_0 = u64_0; this.u64_1 = u64_1; }

        public bool isValid => u64_0 != 0 || u64_1 != 0;

        public static Hash128 Parse(string hashString)
        {
            hashString = (hashString ?? "").PadRight(32, '0');
            ulong lo = 0, hi = 0;
            for (int i = 0; i < 8; i++) lo |= (ulong)Convert.ToByte(hashString.Substring(i * 2, 2), 16) << (8 * i);
            for (int i = 0; i < 8; i++) hi |= (ulong)Convert.ToByte(hashString.Substring(16 + i * 2, 2), 16) << (8 * i);
            return new Hash128(lo, hi);
        }

        public static Hash128 Compute(string data)
        {
            var h = new Hash128();
            h.Append(data);
            return h;
        }

        public static Hash128 Compute(byte[] data)
        {
            var h = new Hash128();
            h.Append(data);
            return h;
        }

        public void Append(string data) => Append(System.Text.Encoding.UTF8.GetBytes(data ?? ""));

        public void Append(int val) => Append(BitConverter.GetBytes(val));

        public void Append(float val) => Append(BitConverter.GetBytes(val));

        /// <summary>
        /// Hashes the previous 16 state bytes followed by data with MD5 and keeps the digest as the
        /// new state, so Compute and every Append overload give values that never match Unity's,
        /// which come from SpookyHash.
        /// </summary>
        public void Append(byte[] data)
        {
            using var md5 = System.Security.Cryptography.MD5.Create();
            var prev = new byte[16];
            BitConverter.GetBytes(u64_0).CopyTo(prev, 0);
            BitConverter.GetBytes(u64_1).CopyTo(prev, 8);
            var all = new byte[16 + (data?.Length ?? 0)];
            prev.CopyTo(all, 0);
            data?.CopyTo(all, 16);
            var hash = md5.ComputeHash(all);
            u64_0 = BitConverter.ToUInt64(hash, 0);
            u64_1 = BitConverter.ToUInt64(hash, 8);
        }

        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < 8; i++) sb.Append(((u64_0 >> (8 * i)) & 0xff).ToString("x2"));
            for (int i = 0; i < 8; i++) sb.Append(((u64_1 >> (8 * i)) & 0xff).ToString("x2"));
            return sb.ToString();
        }

        public int CompareTo(Hash128 rhs) => u64_1 != rhs.u64_1 ? u64_1.CompareTo(rhs.u64_1) : u64_0.CompareTo(rhs.u64_0);
        public bool Equals(Hash128 obj) => u64_0 == obj.u64_0 && u64_1 == obj.u64_1;
        public override bool Equals(object obj) => obj is Hash128 h && Equals(h);
        public override int GetHashCode() => u64_0.GetHashCode() ^ u64_1.GetHashCode();
        public static bool operator ==(Hash128 a, Hash128 b) => a.Equals(b);
        public static bool operator !=(Hash128 a, Hash128 b) => !a.Equals(b);
        public static bool operator <(Hash128 x, Hash128 y) => x.CompareTo(y) < 0;
        public static bool operator >(Hash128 x, Hash128 y) => x.CompareTo(y) > 0;
    }
}
