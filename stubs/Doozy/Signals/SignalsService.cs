// Stand-in for Doozy UI Manager's Doozy.Runtime.Signals.SignalsService: the registry of streams by category and name (and by key).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Doozy.Runtime.Signals
{
    public static class SignalsService
    {
        static readonly Dictionary<(string, string), SignalStream> streams = new Dictionary<(string, string), SignalStream>();
        static readonly object gate = new object();

        public const string DefaultCategory = "General";

        public static IReadOnlyList<SignalStream> Streams
        {
            get
            {
                lock (gate) return streams.Values.ToArray();
            }
        }

        /// <summary>The stream of this category and name, opened on first use.</summary>
        public static SignalStream GetStream(string streamCategory, string streamName)
        {
            var key = (Clean(streamCategory, DefaultCategory), Clean(streamName, "None"));
            lock (gate)
            {
                if (!streams.TryGetValue(key, out var stream))
                {
                    stream = new SignalStream(key.Item1, key.Item2);
                    streams.Add(key, stream);
                }
                return stream;
            }
        }

        public static SignalStream GetStream(Enum streamId) => GetStream(CategoryOf(streamId), streamId.ToString());

        public static SignalStream FindStream(string streamCategory, string streamName)
        {
            lock (gate)
            {
                streams.TryGetValue((Clean(streamCategory, DefaultCategory), Clean(streamName, "None")), out var stream);
                return stream;
            }
        }

        public static SignalStream FindStream(Guid streamKey)
        {
            lock (gate) return streams.Values.FirstOrDefault(s => s.key == streamKey);
        }

        public static bool CloseStream(string streamCategory, string streamName)
        {
            lock (gate)
            {
                var key = (Clean(streamCategory, DefaultCategory), Clean(streamName, "None"));
                if (!streams.TryGetValue(key, out var stream)) return false;
                stream.DisconnectAllReceivers();
                return streams.Remove(key);
            }
        }

        public static bool SendSignal(string streamCategory, string streamName, string message = "")
            => GetStream(streamCategory, streamName).SendSignal(message);

        public static bool SendSignal<T>(string streamCategory, string streamName, T signalValue, string message = "")
            => GetStream(streamCategory, streamName).SendSignal(signalValue, message);

        /// <summary>A generated stream id's category: the name of its enum type.</summary>
        public static string CategoryOf(Enum streamId) => streamId.GetType().Name;

        static string Clean(string value, string fallback) => string.IsNullOrWhiteSpace(value) ? fallback : value.Trim();
    }
}
