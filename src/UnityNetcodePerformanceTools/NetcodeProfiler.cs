/*
 * Measures how many bytes Netcode serialization writes and reads while Record is set, by wrapping
 * each serialize call in BeginSample and EndSample on the same BufferSerializer. Each begin moves
 * one level down a named tree of NetworkSerializationCounter nodes, with one tree for writing and
 * one for reading, and each end moves back up to the parent, so calls must be properly nested.
 * Separately, a nesting depth per direction marks the outermost pair, and that pair's byte span
 * feeds the per-second rate, peak and average figures. Clear starts new trees and a new sample
 * window.
 */
using UnityEngine;
using Unity;
using Unity.Netcode;

namespace UnityNetcodePerformanceTools
{
    public static class NetcodeProfiler
    {
        /// <summary>
        /// Both sample calls return at once when this is false, so it should stay the same across a
        /// matched begin and end to keep the depth and the current node in step.
        /// </summary>
        public static bool Record = false;

        // State Variables
        static int m_writerStartPos = 0;
        static int m_readerStartPos = 0;

        /// <summary>
        /// Depth of open samples per direction. Only the step up from zero records a start
        /// position, and only the step back down to zero reports a size, so nested samples are not
        /// counted twice.
        /// </summary>
        static int m_writerNesting = 0;
        static int m_readerNesting = 0;

        /// <summary>
        /// Bytes gathered since the last rate update; moved into the totals once more than a second
        /// has passed.
        /// </summary>
        static long m_numBytesWrittenBuffer = 0;
        static long m_numBytesReadBuffer = 0;

        static float m_lastWriteCountedTime = 0f;
        static float m_lastReadCountedTime = 0f;

        static long m_totalBytesWritten = 0;
        static long m_totalBytesRead = 0;
        static float m_totalWriteTimeSampled = 0f;
        static float m_totalReadTimeSampled = 0f;

        static float m_numBytesWrittenPerSecondCurrentSample = 0f;
        static float m_numBytesReadPerSecondCurrentSample = 0f;
        static float m_maxBytesWrittenPerSecond = 0f;
        static float m_maxBytesReadPerSecond = 0f;

        static NetworkSerializationCounter m_writeCounter = new NetworkSerializationCounter("Write");
        static NetworkSerializationCounter m_currentWriteCounter = null;
        static NetworkSerializationCounter m_readCounter = new NetworkSerializationCounter("Read");
        static NetworkSerializationCounter m_currentReadCounter = null;

        /// <summary>
        /// -1 means nothing has been recorded since startup or Clear; BeginSample sets it on the
        /// first recorded call, using unscaled time.
        /// </summary>
        static float m_startTime = -1f;
        static float m_latestSampleTime = -1f;

        // Sample variables
        public static float NumBytesWrittenPerSecondCurrentSample
        {
            get { return m_numBytesWrittenPerSecondCurrentSample; }
        }

        public static float NumBytesReadPerSecondCurrentSample
        {
            get { return m_numBytesReadPerSecondCurrentSample; }
        }

        public static float MaxBytesWrittenPerSecond
        {
            get { return m_maxBytesWrittenPerSecond; }
        }

        public static float MaxBytesReadPerSecond
        {
            get { return m_maxBytesReadPerSecond; }
        }

        public static NetworkSerializationCounter WriteCounter
        {
            get { return m_writeCounter; }
        }

        public static NetworkSerializationCounter ReadCounter
        {
            get { return m_readCounter; }
        }

        /// <summary>
        /// Unscaled time between the first and the latest BeginSample;
        /// NetworkSerializationCounter.AvgBytesPerSecond divides by it.
        /// </summary>
        public static float SampleDuration
        {
            get { return m_latestSampleTime - m_startTime; }
        }

        public static float AverageBytesWrittenPerSecond
        {
            get 
            {
                if(m_totalWriteTimeSampled == 0f)
                    return 0f;

                // Only completed one-second windows count, so bytes still waiting in the buffer
                // are left out until their window closes.
                return m_totalBytesWritten / m_totalWriteTimeSampled;
            }
        }

        public static float AverageBytesReadPerSecond
        {
            get 
            {
                if(m_totalReadTimeSampled == 0f)
                    return 0f;

                return m_totalBytesRead / m_totalReadTimeSampled;
            }
        }

        /// <summary>
        /// Adds numBytes to the buffer and, once more than a second of Time.time has passed since
        /// the last flush, turns the buffer into a rate. For example, 3000 bytes buffered with
        /// delta 1.5 gives 2000 bytes per second, may raise the peak, adds 3000 and 1.5 to the
        /// totals, and empties the buffer.
        /// </summary>
        private static void SampleWrittenSize(int numBytes)
        {
            // Zero totals and an empty buffer mean nothing has been counted yet, so the first
            // window starts now instead of at time zero.
            if(m_totalBytesWritten == 0 && m_numBytesWrittenBuffer == 0)
            {
                // Beginning
                m_lastWriteCountedTime = Time.time;
            }

            m_numBytesWrittenBuffer += numBytes;

            float delta = Time.time - m_lastWriteCountedTime;
            if(delta > 1f)
            {
                m_numBytesWrittenPerSecondCurrentSample = m_numBytesWrittenBuffer / delta;
                m_maxBytesWrittenPerSecond = Mathf.Max(m_numBytesWrittenPerSecondCurrentSample, m_maxBytesWrittenPerSecond);

                m_totalBytesWritten += m_numBytesWrittenBuffer;
                m_totalWriteTimeSampled += delta;

                m_lastWriteCountedTime = Time.time;
                m_numBytesWrittenBuffer = 0;
            }
        }

        /// <summary>
        /// The compiler removes calls to this method unless UNITY_EDITOR is defined where they are
        /// made.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public static void BeginSample<T>(BufferSerializer<T> serializer, string name) where T : IReaderWriter
        {
            if(!Record)
                return;

            if(m_startTime < 0)
                m_startTime = Time.unscaledTime;
            
            m_latestSampleTime = Time.unscaledTime;

            if(serializer.IsWriter)
            {
                // Note: this current counter setup will prevent:
                // WriteCounter.Root != ReadCounter.Root
                // This should be fine as I think it should be impossible to have
                // writers at the same time as readers as Serialization and Deserialization are simply to
                // seperate events and never occur at the same time
                if(m_currentWriteCounter == null)
                    m_currentWriteCounter = m_writeCounter;

                // The returned child becomes current, so the next begin nests under it and the
                // matching EndSample returns to this level.
                m_currentWriteCounter = m_currentWriteCounter.BeginSample(serializer, name);
            }
            else if(serializer.IsReader)
            {
                if(m_currentReadCounter == null)
                    m_currentReadCounter = m_readCounter;

                m_currentReadCounter = m_currentReadCounter.BeginSample(serializer, name);
            }

            if(serializer.IsWriter)
            {
                // Only the outermost sample stores the start position that its closing EndSample
                // measures from.
                if(m_writerNesting == 0)
                    m_writerStartPos = serializer.GetFastBufferWriter().Position;

                m_writerNesting ++;
            }
            else if(serializer.IsReader)
            {
                if(m_readerNesting == 0)
                    m_readerStartPos = serializer.GetFastBufferReader().Position;

                m_readerNesting ++;
            }
        }

        /// <summary>
        /// Call once for each BeginSample, with the same serializer direction. It closes the
        /// current counter node first, then, when the depth returns to zero, reports the span of
        /// the outermost sample.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public static void EndSample<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            if(!Record)
                return;
                
            if(serializer.IsWriter)
                m_currentWriteCounter = m_currentWriteCounter.EndSample(serializer);
            else if(serializer.IsReader) 
                m_currentReadCounter = m_currentReadCounter.EndSample(serializer);

            if(serializer.IsWriter)
            {
                m_writerNesting --;

                if(m_writerNesting == 0)
                {
                    // The current position minus the stored start is the number of bytes the whole
                    // outermost sample wrote, nested samples included.
                    SampleWrittenSize(serializer.GetFastBufferWriter().Position - m_writerStartPos);
                    m_writerStartPos = 0;
                }
            }
            else if(serializer.IsReader)
            {
                m_readerNesting --;

                if(m_readerNesting == 0)
                {
                    SampleDeserializedSize(serializer.GetFastBufferReader().Position - m_readerStartPos);
                    m_readerStartPos = 0;
                }
            }
        }

        /// <summary>
        /// Read-side counterpart of SampleWrittenSize, with the same one-second windows.
        /// </summary>
        private static void SampleDeserializedSize(int numBytes)
        {
            if(m_totalBytesRead == 0 && m_numBytesReadBuffer == 0)
            {
                // Beginning
                m_lastReadCountedTime = Time.time;
            }

            m_numBytesReadBuffer += numBytes;

            float delta = Time.time - m_lastReadCountedTime;
            if(delta > 1f)
            {
                m_numBytesReadPerSecondCurrentSample = m_numBytesReadBuffer / delta;
                m_maxBytesReadPerSecond = Mathf.Max(m_numBytesReadPerSecondCurrentSample, m_maxBytesReadPerSecond);

                m_totalBytesRead += m_numBytesReadBuffer;
                m_totalReadTimeSampled += delta;

                m_lastReadCountedTime = Time.time;
                m_numBytesReadBuffer = 0;
            }
        }

        /// <summary>
        /// New root counters replace both trees, and the start and latest times go back to -1, so
        /// the next recorded sample opens a new window.
        /// </summary>
        public static void Clear()
        {
            m_writeCounter = new NetworkSerializationCounter("Write");
            m_currentWriteCounter = null;
            m_readCounter = new NetworkSerializationCounter("Read");
            m_currentReadCounter = null;
            m_startTime = -1;
            m_latestSampleTime = -1;
        }
    }
}
