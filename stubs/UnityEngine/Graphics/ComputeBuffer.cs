// Stand-in for Unity's UnityEngine.ComputeBuffer (core module): a CPU byte array of count*stride; SetData/GetData copy real data.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public sealed class ComputeBuffer : IDisposable
    {
        internal byte[] m_Data;

        public ComputeBuffer(int count, int stride) : this(count, stride, ComputeBufferType.Default) { }

        public ComputeBuffer(int count, int stride, ComputeBufferType type) : this(count, stride, type, ComputeBufferMode.Immutable) { }

        public ComputeBuffer(int count, int stride, ComputeBufferType type, ComputeBufferMode usage)
        {
            if (count <= 0) throw new ArgumentException("Attempting to create a zero length compute buffer", nameof(count));
            if (stride <= 0) throw new ArgumentException("Attempting to create a compute buffer with a negative or null stride", nameof(stride));
            this.count = count;
            this.stride = stride;
            m_Data = new byte[count * stride];
        }

        public int count { get; }
        public int stride { get; }
        public string name { get; set; }

        public bool IsValid() => m_Data != null;

        public void Release() => m_Data = null;

        public void Dispose() => Release();

        public void SetData(Array data) => SetData(data, 0, 0, data.Length);

        public void SetData<T>(List<T> data) where T : struct => SetData(data.ToArray());

        public void SetData(Array data, int managedBufferStartIndex, int computeBufferStartIndex, int count)
        {
            var handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                int elem = Marshal.SizeOf(data.GetType().GetElementType());
                // The copy length is clamped to the end of the buffer here, whereas Unity throws
                // when the indices or count run past either array.
                Marshal.Copy(handle.AddrOfPinnedObject() + managedBufferStartIndex * elem, m_Data, computeBufferStartIndex * stride, Math.Min(count * elem, m_Data.Length - computeBufferStartIndex * stride));
            }
            finally { handle.Free(); }
        }

        public void SetData<T>(List<T> data, int managedBufferStartIndex, int computeBufferStartIndex, int count) where T : struct
            => SetData(data.ToArray(), managedBufferStartIndex, computeBufferStartIndex, count);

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
        /// No counter is kept here: SetCounterValue and CopyCount do nothing and GetNativeBufferPtr
        /// gives IntPtr.Zero, while Unity sets and copies an append or counter buffer's hidden
        /// counter.
        /// </summary>
        public void SetCounterValue(uint counterValue) { }

        public IntPtr GetNativeBufferPtr() => IntPtr.Zero;

        public static void CopyCount(ComputeBuffer src, ComputeBuffer dst, int dstOffsetBytes) { }
    }

    [Flags]
    public enum ComputeBufferType { Default = 0, Raw = 1, Append = 2, Counter = 4, Constant = 8, Structured = 16, DrawIndirect = 256, IndirectArguments = 256 }

    public enum ComputeBufferMode { Immutable = 0, Dynamic = 1, SubUpdates = 3 }
}
