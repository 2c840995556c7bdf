/*
 * A shared-content request that uses LocalSharedContentArgs and, on the requesting side, holds the
 * ReliableFileReceiver that performs the transfer.
 */
using System;
using CalriNia.VeldeLin.Definitions;
using CalriNia.VeldeLin.Definitions.Serialization;





namespace CalriNia.Services.MultiUser.FileSharing
{
	public class LocalSharedContentRequest : SharedContentRequest
	{
		public ReliableFileReceiver FileReceiver = null;
		/// <summary>
		/// The cast throws if Arguments holds any other args type.
		/// </summary>
		public LocalSharedContentArgs SharedContentArgs => (LocalSharedContentArgs)Arguments;

		public LocalSharedContentRequest() { }

		public LocalSharedContentRequest(RemoteModelData container, uint requestId)
			: base(container.Owner, container.Holder, container.ImportId, requestId,
				new LocalSharedContentArgs()) { }

		#region SharedContentRequest
		public override void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
		{
			base.FromBytes(serializationProvider, ref bytes);
			// Reads the base fields first and then the local args from the same advancing segment.
			Arguments = serializationProvider.ReadSynchronizable<LocalSharedContentArgs>(ref bytes);
		}
		#endregion
        

		#region Editor commands

		/// <summary>
		/// Step 1.
		/// Send request that we are trying to receive content data.
		/// Step is handled in the command
		/// </summary>
		public void RequestRemoteContent()
		{
			// FileReceiver must be assigned before this call. LocalFileSharingSubService sets it
			// right before calling.
			FileReceiver.Start();
		}
		#endregion
		
	}
}
