// Stand-in for Unity's UnityEngine.InputSystem.Pointer (Input System): a pointing device: position, delta and press.
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public class Pointer : InputDevice
    {
        /// <summary>
        /// Only position, delta and press exist here; Unity's Pointer also has radius and pressure.
        /// </summary>
        public Pointer()
        {
            position = AddControl(new Vector2Control("position"));
            delta = AddControl(new Vector2Control("delta"));
            press = AddControl(new ButtonControl("press"));
        }

        public static Pointer current { get; internal set; }

        public Vector2Control position { get; }
        public Vector2Control delta { get; }
        public ButtonControl press { get; }

        public override void MakeCurrent()
        {
            base.MakeCurrent();
            current = this;
        }

        internal override void OnRemoved()
        {
            if (current == this)
                current = null;
        }
    }
}
