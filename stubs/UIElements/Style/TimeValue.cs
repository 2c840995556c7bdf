// Stand-in for Unity's UnityEngine.UIElements.TimeValue (UI Toolkit): a duration in seconds or milliseconds.
namespace UnityEngine.UIElements
{
    public struct TimeValue
    {
        public TimeValue(float value) : this(value, TimeUnit.Second) { }

        public TimeValue(float value, TimeUnit unit)
        {
            this.value = value;
            this.unit = unit;
        }

        public float value { get; set; }
        public TimeUnit unit { get; set; }

        public static implicit operator TimeValue(float value) => new TimeValue(value);
    }
}
