// Stand-in for Unity's UnityEngine.InputSystem.Controls.Vector2Control (Input System): a two-axis control (position, delta, scroll).
namespace UnityEngine.InputSystem.Controls
{
    public class Vector2Control : InputControl<Vector2>
    {
        public Vector2Control(string name) : base(name) { }
    }
}
