// Stand-in for Doozy UI Manager's Doozy.Runtime.Signals.Signal: one message (with or without a value) sent through a stream; the static Send methods look the stream up by category and name.
using System;

namespace Doozy.Runtime.Signals
{
    public class Signal
    {
        public Signal(SignalStream stream, string message)
        {
            this.stream = stream;
            this.message = message ?? string.Empty;
            timestamp = DateTime.UtcNow;
        }

        public Signal(SignalStream stream, object value, Type valueType, string message) : this(stream, message)
        {
            valueAsObject = value;
            this.valueType = valueType;
            hasValue = true;
        }

        public SignalStream stream { get; }
        public string message { get; }
        public bool hasValue { get; }
        public Type valueType { get; }
        public object valueAsObject { get; }
        public object sourceObject { get; set; }
        public DateTime timestamp { get; }

        public Guid streamId => stream?.key ?? Guid.Empty;

        /// <summary>The value when the signal carries one of type T (or a subtype).</summary>
        public bool TryGetValue<T>(out T value)
        {
            if (hasValue && valueAsObject is T typed)
            {
                value = typed;
                return true;
            }
            if (hasValue && valueAsObject == null && default(T) == null && (valueType == null || typeof(T).IsAssignableFrom(valueType)))
            {
                value = default;
                return true;
            }
            value = default;
            return false;
        }

        public T GetValueUnsafe<T>() => (T)valueAsObject;

        public override string ToString()
            => "Signal(" + stream?.category + "/" + stream?.name + (hasValue ? ", " + valueAsObject : "") + (message.Length > 0 ? ", \"" + message + "\"" : "") + ")";

        // ---- Sending ----

        public static bool Send(string streamCategory, string streamName, string message = "")
            => SignalsService.SendSignal(streamCategory, streamName, message);

        public static bool Send<T>(string streamCategory, string streamName, T signalValue, string message = "")
            => SignalsService.SendSignal(streamCategory, streamName, signalValue, message);

        /// <summary>Sends on the stream named by a generated stream id: category = the enum's type name, name = the member's name.</summary>
        public static bool Send(Enum streamId, string message = "")
            => SignalsService.SendSignal(SignalsService.CategoryOf(streamId), streamId.ToString(), message);

        public static bool Send<T>(Enum streamId, T signalValue, string message = "")
            => SignalsService.SendSignal(SignalsService.CategoryOf(streamId), streamId.ToString(), signalValue, message);

        public static bool Send(SignalStream stream, string message = "") => stream != null && stream.SendSignal(message);

        public static bool Send<T>(SignalStream stream, T signalValue, string message = "") => stream != null && stream.SendSignal(signalValue, message);

        public static bool Send(Guid streamKey, string message = "")
        {
            var stream = SignalsService.FindStream(streamKey);
            return stream != null && stream.SendSignal(message);
        }

        public static bool Send<T>(Guid streamKey, T signalValue, string message = "")
        {
            var stream = SignalsService.FindStream(streamKey);
            return stream != null && stream.SendSignal(signalValue, message);
        }
    }
}
