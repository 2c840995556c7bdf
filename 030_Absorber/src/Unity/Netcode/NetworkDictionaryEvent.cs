namespace Unity.Netcode
{
    /// <summary>
    /// One change of a NetworkDictionary or NetworkBatchedList: what happened, to which key, the
    /// new value and the one it replaced.
    /// </summary>
    public struct NetworkDictionaryEvent<TKey, TValue>
    {
        public enum EventType : byte
        {
            Add,
            Remove,
            Value,
            Clear
        }

        public EventType Type;
        public TKey Key;
        public TValue Value;
        public TValue PreviousValue;
    }
}
