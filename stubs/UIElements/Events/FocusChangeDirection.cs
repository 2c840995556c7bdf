// Stand-in for Unity's UnityEngine.UIElements.FocusChangeDirection (UI Toolkit): direction of a focus change.
namespace UnityEngine.UIElements
{
    public class FocusChangeDirection
    {
        public static FocusChangeDirection unspecified { get; } = new FocusChangeDirection(-1);
        public static FocusChangeDirection none { get; } = new FocusChangeDirection(0);

        private readonly int _value;

        protected FocusChangeDirection(int value) { _value = value; }

        public static implicit operator int(FocusChangeDirection fcd) => fcd?._value ?? 0;
    }
}
