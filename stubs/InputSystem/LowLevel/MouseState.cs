// Stand-in for Unity's UnityEngine.InputSystem.LowLevel.MouseState (Input System): the raw state of a mouse.
using System.Runtime.InteropServices;

namespace UnityEngine.InputSystem.LowLevel
{
    [StructLayout(LayoutKind.Explicit, Size = 30)]
    public struct MouseState
    {
        [FieldOffset(0)] public Vector2 position;
        [FieldOffset(8)] public Vector2 delta;
        [FieldOffset(16)] public Vector2 scroll;
        [FieldOffset(24)] public ushort buttons;
        [FieldOffset(26)] public ushort displayIndex;
        [FieldOffset(28)] public ushort clickCount;

        public MouseState WithButton(MouseButton button, bool state = true)
        {
            ushort bit = (ushort)(1 << (int)button);
            if (state)
                buttons |= bit;
            else
                buttons &= (ushort)~bit;
            return this;
        }
    }
}
