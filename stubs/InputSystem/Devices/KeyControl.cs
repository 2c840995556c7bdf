// Stand-in for Unity's UnityEngine.InputSystem.Controls.KeyControl (Input System): a keyboard key.
namespace UnityEngine.InputSystem.Controls
{
    public class KeyControl : ButtonControl
    {
        public KeyControl(Key key) : base(key.ToString())
        {
            keyCode = key;
        }

        public Key keyCode { get; }
    }
}
