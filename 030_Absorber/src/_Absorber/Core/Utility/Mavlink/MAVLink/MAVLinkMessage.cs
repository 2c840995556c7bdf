using System;
using System.Runtime.InteropServices;

namespace _Absorber.Core.Utility.Mavlink.MAVLink
{
    /// <summary>
    /// One MAVLink packet as read from the wire: header fields, the message's name and its payload.
    /// </summary>
    public class MAVLinkMessage
    {
        public MAVLinkMessage(bool isMavlink2, byte seq, byte sysid, byte compid, uint msgid, string msgtypename, byte[] payload)
        {
            this.isMavlink2 = isMavlink2;
            this.seq = seq;
            this.sysid = sysid;
            this.compid = compid;
            this.msgid = msgid;
            this.msgtypename = msgtypename;
            this.payload = payload;
        }

        public readonly bool isMavlink2;
        public readonly byte seq;
        public readonly byte sysid;
        public readonly byte compid;
        public readonly uint msgid;
        public readonly string msgtypename;
        public readonly byte[] payload;

        /// <summary>
        /// The payload as the message's struct. MAVLink 2 drops trailing zero bytes, so a shorter
        /// payload is read as if padded with zeros.
        /// </summary>
        public T ToStructure<T>() where T : struct
        {
            var size = Marshal.SizeOf<T>();
            var buffer = new byte[Math.Max(size, payload.Length)];
            Array.Copy(payload, buffer, payload.Length);
            var handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                return Marshal.PtrToStructure<T>(handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
    }
}
