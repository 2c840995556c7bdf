// Stand-in for Unity's UnityEngine.GraphicsBuffer (core module): a CPU byte array of count*stride; SetData/GetData copy real data.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public sealed class GraphicsBuffer : IDisposable
    {
        [Flags]
        public enum Target
        {
            Vertex = 1, Index = 2, CopySource = 4, CopyDestination = 8, Structured = 16, Raw = 32, Append = 64, Counter = 128,
            IndirectArguments = 256, Constant = 512
        }

        [Flags]
        public enum UsageFlags { None = 0, LockBufferForWrite = 1 }

        public struct IndirectDrawIndexedArgs
        {
            public const int size = 20;
            public uint indexCountPerInstance { get; set; }
            public uint instanceCount { get; set; }
            public uint startIndex { get; set; }
            public uint baseVertexIndex { get; set; }
            public uint startInstance { get; set; }
        }

        public struct IndirectDrawArgs
        {
            public const int size = 16;
            public uint vertexCountPerInstance { get; set; }
            public uint instanceCount { get; set; }
            public uint startVertex { get; set; }
            public uint startInstance { get; set; }
        }

        byte[] m_Data;

        public GraphicsBuffer(Target target, int count, int stride) : this(target, UsageFlags.None, count, stride) { }

        public GraphicsBuffer(Target target, UsageFlags usageFlags, int count, int stride)
        {
            // Only count is checked; a zero or negative stride is not rejected here, whereas Unity
            // throws for it.
            if (count <= 0) throw new ArgumentException("Attempting to create a zero length graphics buffer", nameof(count));
            this.target = target;
            this.usageFlags = usageFlags;
            this.count = count;
            this.stride = stride;
            m_Data = new byte[count * stride];
        }

        public Target target { get; }
        public UsageFlags usageFlags { get; }
        public int count { get; }
        public int stride { get; }
        public string name { get; set; }

        public bool IsValid() => m_Data != null;
        public void Release() => m_Data = null;
        public void Dispose() => Release();

        public void SetData(Array data) => SetData(data, 0, 0, data.Length);
        public void SetData<T>(List<T> data) where T : struct => SetData(data.ToArray());

        public void SetData(Array data, int managedBufferStartIndex, int graphicsBufferStartIndex, int count)
        {
            var handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                int elem = Marshal.SizeOf(data.GetType().GetElementType());
                Marshal.Copy(handle.AddrOfPinnedObject() + managedBufferStartIndex * elem, m_Data, graphicsBufferStartIndex * stride, Math.Min(count * elem, m_Data.Length - graphicsBufferStartIndex * stride));
            }
            finally { handle.Free(); }
        }

        public void GetData(Array data) => GetData(data, 0, 0, data.Length);

        public void GetData(Array data, int managedBufferStartIndex, int computeBufferStartIndex, int count)
        {
            var handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                int elem = Marshal.SizeOf(data.GetType().GetElementType());
                Marshal.Copy(m_Data, computeBufferStartIndex * stride, handle.AddrOfPinnedObject() + managedBufferStartIndex * elem, Math.Min(count * elem, m_Data.Length - computeBufferStartIndex * stride));
            }
            finally { handle.Free(); }
        }

        /// <summary>
        /// Does nothing, so no counter value is kept; in Unity this sets the hidden counter of an
        /// Append or Counter buffer.
        /// </summary>
        public void SetCounterValue(uint counterValue) { }
        /// <summary>
        /// Always IntPtr.Zero, as no graphics API buffer exists; Unity returns the native buffer's
        /// pointer.
        /// </summary>
        public IntPtr GetNativeBufferPtr() => IntPtr.Zero;
    }
}
