/*
 * Forms one node in a tree of named byte counters that grows as samples begin. BeginSample finds
 * or creates the child with the given name, records the serializer position on it and returns it;
 * EndSample adds the bytes moved since that position to the node and returns its parent. Non-root
 * nodes keep their own sums, while a root, which has no Parent, totals its direct children each
 * time TotalBytesSerialized is read.
 */
using System;
using System.Collections.Generic;
using Unity.Collections;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;

namespace UnityNetcodePerformanceTools
{
    public class NetworkSerializationCounter
    {
        public bool Expand;

        public string Name = string.Empty;
        public Dictionary<string, NetworkSerializationCounter> Children = new Dictionary<string, NetworkSerializationCounter>();
        public NetworkSerializationCounter Parent;
        public NetworkSerializationCounter Root;

        public int SerializerStartPos;

        long m_totalBytesSerialized;

        /// <summary>
        /// Share of the parent's bytes; 0 when there is no parent or the parent has no bytes yet,
        /// which avoids dividing by zero.
        /// </summary>
        public float ProportionOfParent
        {
            get
            {
                if(Parent != null && Parent.TotalBytesSerialized > 0)
                    return (float)TotalBytesSerialized / Parent.TotalBytesSerialized;

                return 0f;
            }
        }

        public float ProportionOfTotal
        {
            get
            {
                if(Root != null && Root.TotalBytesSerialized > 0)
                    return (float)TotalBytesSerialized / Root.TotalBytesSerialized;
                
                return 0f;
            }
        }

        public long NumCalls;
        /// <summary>
        /// Rounded up, so 10 bytes over 3 calls gives ceil(3.33) = 4.
        /// </summary>
        public long AvgBytesPerCall
        {
            get 
            {
                if(NumCalls > 0)
                    return Mathf.CeilToInt(TotalBytesSerialized / (float)NumCalls);
                
                return 0;
            }
        }

        /// <summary>
        /// -1 means no sample has ended yet; the first EndSample replaces both values.
        /// </summary>
        public long MinBytesPerCall = -1;
        public long MaxBytesPerCall = -1;

        public long TotalBytesSerialized
        {
            get
            {
                // A root holds no bytes of its own, so each read rebuilds its value from its
                // direct children. Other nodes return what EndSample has added up, which already
                // includes nested samples because the position span covers them.
                if(Parent == null)
                {
                    // Root counter
                    m_totalBytesSerialized = 0;
                    foreach(var child in Children)
                        m_totalBytesSerialized += child.Value.TotalBytesSerialized;
                }

                return m_totalBytesSerialized;
            }
        }

        public float AvgBytesPerSecond
        {
            get
            {
                if(NetcodeProfiler.SampleDuration > 0f)
                    return TotalBytesSerialized / NetcodeProfiler.SampleDuration;
                else
                    return 0f;
            }
        }

        /// <summary>
        /// Passing no root makes this node its own root; only a node without a parent starts
        /// expanded.
        /// </summary>
        public NetworkSerializationCounter(string name, NetworkSerializationCounter parent = null, NetworkSerializationCounter root = null)
        {
            Name = name;
            Parent = parent;
            Root = root;

            if(Root == null)
                Root = this; // This IS the root

            if(Parent == null)
                Expand = true;
        }

        public NetworkSerializationCounter BeginSample<T>(BufferSerializer<T> serializer, string name) where T : IReaderWriter
        {
            // A repeated name reuses the same child, so calls under one name add up across frames.
            if(!Children.ContainsKey(name))
                Children.Add(name, new NetworkSerializationCounter(name, this, Root));

            if(serializer.IsWriter)
            {
                var writer = serializer.GetFastBufferWriter();
                Children[name].StoreStartPosition(writer.Position);
            }
            else if(serializer.IsReader)
            {
                var reader = serializer.GetFastBufferReader();
                Children[name].StoreStartPosition(reader.Position);
            }

            return Children[name];
        }

        public void StoreStartPosition(int position)
        {
            // Calls are counted at begin, so a sample that never ends still raises NumCalls.
            NumCalls ++;
            SerializerStartPos = position;
        }

        public NetworkSerializationCounter EndSample<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            // EndSample sets the start position to -1, so a second end without a new begin lands
            // here and returns to the parent without counting anything.
            if(SerializerStartPos < 0)
            {
                Debug.LogError("NetcodeProfiler: Ending sample without starting it");
                return Parent;
            }

            int numBytes = 0;
            if(serializer.IsWriter)
            {
                var writer = serializer.GetFastBufferWriter();
                numBytes += writer.Position - SerializerStartPos;
            }
            else if(serializer.IsReader)
            {
                var reader = serializer.GetFastBufferReader();
                numBytes += reader.Position - SerializerStartPos;
            }

            MaxBytesPerCall = Math.Max(MaxBytesPerCall, numBytes);
            
            if(MinBytesPerCall < 0)
                MinBytesPerCall = numBytes;

            MinBytesPerCall = Math.Min(MinBytesPerCall, numBytes);

            m_totalBytesSerialized += numBytes;
            SerializerStartPos = -1;

            return Parent;
        }
    }
}
