/*
 * Provides memcpy-serialized network values: an ECEF coordinate triple with component-wise
 * arithmetic, and a date kept as DateTime's 64-bit binary encoding.
 */
using System;
using _Absorber.Core.Utility.MathUtils;
using GeographicLib;
using Unity.Collections;
using Unity.Netcode;

namespace _Absorber.Core.Network.Primatives
{
    [Serializable]
    public record struct NetworkEcefLocation : INetworkSerializeByMemcpy, IEquatable<NetworkEcefLocation>
    {
		public double X;
		public double Y;
        public double Z;

        /// <summary>
        /// Adds each component separately; subtraction below works the same way.
        /// </summary>
        public static NetworkEcefLocation operator +(NetworkEcefLocation left, NetworkEcefLocation right) => new () { X = left.X + right.X, Y = left.Y + right.Y, Z = left.Z + right.Z };
        public static NetworkEcefLocation operator -(NetworkEcefLocation left, NetworkEcefLocation right) => new () { X = left.X - right.X, Y = left.Y - right.Y, Z = left.Z - right.Z };
    }

	[Serializable]
	public record struct NetworkDate : INetworkSerializeByMemcpy, IEquatable<NetworkDate>
	{
		private const long UnixEpocEncoded = 5233041986427387904;

		private long _encoding;

		public NetworkDate(long encoding) {
			_encoding = encoding;
		}

		/// <summary>
		/// Returns false for an encoding of zero and for the UnixEpocEncoded constant.
		/// </summary>
		public bool HasDate()
		{
			return _encoding != default && _encoding != UnixEpocEncoded;
		}

		public static implicit operator DateTime(NetworkDate date) {
			// A zero encoding converts to DateTime.UnixEpoch rather than DateTime.MinValue, which
			// is what FromBinary would return for zero.
			if (date._encoding == 0) { return DateTime.UnixEpoch; }
			return DateTime.FromBinary(date._encoding);
		}

		public static implicit operator NetworkDate(DateTime date)
		{
			// ToBinary keeps the DateTime Kind in the encoding, so the conversion back restores
			// it.
			return new NetworkDate(date.ToBinary());
		}
	}
}
