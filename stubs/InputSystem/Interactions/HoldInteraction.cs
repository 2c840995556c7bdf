// Stand-in for Unity's UnityEngine.InputSystem.Interactions.HoldInteraction (Input System): performs an action once its control is held long enough.
namespace UnityEngine.InputSystem.Interactions
{
    public class HoldInteraction : IInputInteraction
    {
        public float duration;
        public float pressPoint;

        public void Reset() { }
    }
}
