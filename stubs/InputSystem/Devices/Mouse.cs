// Stand-in for Unity's UnityEngine.InputSystem.Mouse (Input System): the mouse: position, buttons and scroll.
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public class Mouse : Pointer
    {
        public Mouse()
        {
            scroll = AddControl(new Vector2Control("scroll"));
            leftButton = AddControl(new ButtonControl("leftButton"));
            rightButton = AddControl(new ButtonControl("rightButton"));
            middleButton = AddControl(new ButtonControl("middleButton"));
            forwardButton = AddControl(new ButtonControl("forwardButton"));
            backButton = AddControl(new ButtonControl("backButton"));
        }

        public new static Mouse current { get; private set; }

        public Vector2Control scroll { get; }
        public ButtonControl leftButton { get; }
        public ButtonControl rightButton { get; }
        public ButtonControl middleButton { get; }
        public ButtonControl forwardButton { get; }
        public ButtonControl backButton { get; }

        public override void MakeCurrent()
        {
            base.MakeCurrent();
            current = this;
        }

        internal override void OnRemoved()
        {
            base.OnRemoved();
            if (current == this)
                current = null;
        }

    }
}
