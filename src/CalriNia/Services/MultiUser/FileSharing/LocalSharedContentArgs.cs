/*
 * Carries the receiver's TCP port for one local file transfer, plus the thread doing that
 * transfer. Only the port is serialized, as a 16-bit value, so it must lie within 0–65535. Abort
 * stops the thread if one is set.
 */
using System;
using System.Threading;
using CalriNia.VeldeLin.Definitions;
using CalriNia.VeldeLin.Definitions.Serialization;






namespace CalriNia.Services.MultiUser.FileSharing
{
	public class LocalSharedContentArgs : BaseSharedContentArgs
	{
		public int ReceiverPort { get; private set; }
		/// <summary>
		/// This field is not serialized. Each side sets it to its own transfer thread.
		/// </summary>
		public Thread RequestThread = null;

		#region SharedContentArgs
		public override byte[] ToBytes(BinarySerializationProvider serializationProvider)
		{
			return serializationProvider.ToBytes((ushort)ReceiverPort);
		}

		public override void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
		{
			ReceiverPort = serializationProvider.ReadUShort(ref bytes);
		}

		public override void Abort()
		{
			RequestThread?.Abort();
		}
		#endregion
        
		public void SetReceiverPort(int port)
		{
			ReceiverPort = port;
		}
	}
}
