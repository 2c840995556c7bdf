// Stand-in for Unity's UnityEngine.InputSystem.InputControl (Input System): a control of a device (button, axis, position); its value is set by the host through InputState.Change.
namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        protected InputControl(string name)
        {
            this.name = name;
        }

        public string name { get; }
        public string displayName => name;
        public InputDevice device { get; internal set; }
        public string path => device != null ? "/" + device.name + "/" + name : name;
        public abstract object ReadValueAsObject();
        internal abstract void SetValueFromObject(object value);
        internal int lastChangeFrame { get; set; } = -1;
        public override string ToString() => path;
    }
}
