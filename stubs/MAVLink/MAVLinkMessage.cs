// Stand-in for the MAVLink C# library (ArduPilot's generated MAVLink.cs, kept under the project's Utility namespace): one parsed MAVLink frame.
using System;
using System.Runtime.InteropServices;

namespace _Absorber.Core.Utility.Mavlink.MAVLink
{
    public class MAVLinkMessage
    {
        internal MAVLinkMessage(byte[] buffer, uint msgid, byte sysid, byte compid, byte seq, byte[] payload, string msgtypename, bool ismavlink2)
        {
            this.buffer = buffer;
            this.msgid = msgid;
            this.sysid = sysid;
            this.compid = compid;
            this.seq = seq;
            this.payload = payload;
            this.msgtypename = msgtypename;
            this.ismavlink2 = ismavlink2;
        }

        /// <summary>The whole frame as read, header to checksum (and signature).</summary>
        public byte[] buffer { get; }

        public uint msgid { get; }
        public byte sysid { get; }
        public byte compid { get; }
        public byte seq { get; }
        public bool ismavlink2 { get; }

        /// <summary>Message name from the MAVLink common set, e.g. "GLOBAL_POSITION_INT".</summary>
        public string msgtypename { get; }

        private readonly byte[] payload;

        /// <summary>
        /// The payload as the message's wire struct. MAVLink 2 trims trailing zero bytes, so the
        /// payload is padded back to the struct's size first.
        /// </summary>
        public T ToStructure<T>() where T : struct
        {
            var size = Marshal.SizeOf<T>();
            var data = new byte[Math.Max(size, payload.Length)];
            Buffer.BlockCopy(payload, 0, data, 0, payload.Length);
            return MemoryMarshal.Read<T>(data);
        }
    }
}
