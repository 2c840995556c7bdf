/*
 * Bundles a map locatable's save state with its drawing data so both serialize as one Netcode
 * value.
 */
using System;
using _Absorber.Core.Network.Primatives;
using Unity.Netcode;

namespace _Absorber.Infrastructure.Managers.SaveAndLoad
{
	[Serializable]
	internal struct DrawingSaveState : INetworkSerializable
	{
		public MapLocatableSaveState locatable;
		public NetworkDrawingData data;

		public void NetworkSerialize<T>(BufferSerializer<T> serializer)
			where T : IReaderWriter
		{
			// Locatable goes before data; reading depends on the same order.
			locatable.NetworkSerialize(serializer);
			data.NetworkSerialize(serializer);
		}
	}
}
