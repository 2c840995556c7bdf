// Stand-in for Unity's UnityEngine.InputSystem.InputAction (Input System): a named input action; the host or tests drive its phase and value, and it calls its started/performed/canceled listeners while enabled.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public sealed class InputAction : IDisposable
    {
        public struct CallbackContext
        {
            internal InputAction m_Action;
            internal InputActionPhase m_Phase;
            internal object m_Value;
            internal double m_Time;
            internal double m_StartTime;

            public InputAction action => m_Action;
            public InputActionPhase phase => m_Phase;
            public bool started => m_Phase == InputActionPhase.Started;
            public bool performed => m_Phase == InputActionPhase.Performed;
            public bool canceled => m_Phase == InputActionPhase.Canceled;
            public double time => m_Time;
            public double startTime => m_StartTime;
            public double duration => m_Time - m_StartTime;
            /// <summary>
            /// Always null here, even when interactions are set; Unity returns the interaction
            /// driving the action, if any.
            /// </summary>
            public IInputInteraction interaction => null;
            public InputControl control => m_Action?.activeControl;
            public Type valueType => m_Value?.GetType();
            /// <summary>
            /// Always 0 here; Unity reports the byte size of the value the active control delivers.
            /// </summary>
            public int valueSizeInBytes => 0;

            public TValue ReadValue<TValue>() where TValue : struct => InputAction.Convert<TValue>(m_Value);

            public object ReadValueAsObject() => m_Value;

            public bool ReadValueAsButton() => InputAction.IsPressed(m_Value);

            public override string ToString() => $"{{ action={m_Action} phase={m_Phase} time={m_Time} value={m_Value} }}";
        }

        /// <summary>
        /// Callback times come from this stopwatch, started when the class first loads. Unity
        /// instead reports input event time stamps on its realtime-since-startup timeline.
        /// </summary>
        private static readonly System.Diagnostics.Stopwatch s_Clock = System.Diagnostics.Stopwatch.StartNew();

        private readonly List<InputBinding> m_Bindings = new List<InputBinding>();
        private object m_Value;
        private InputActionPhase m_Phase = InputActionPhase.Disabled;
        private double m_StartTime;
        private bool m_Enabled;
        private int m_PressedFrame = -1;
        private int m_ReleasedFrame = -1;
        private int m_PerformedFrame = -1;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public InputAction() : this(null) { }

        public InputAction(string name = null, InputActionType type = default, string binding = null, string interactions = null, string processors = null, string expectedControlType = null)
        {
            this.name = name;
            this.type = type;
            this.interactions = interactions;
            this.processors = processors;
            this.expectedControlType = expectedControlType;
            id = Guid.NewGuid();
            if (binding != null)
                m_Bindings.Add(new InputBinding(binding, name));
        }

        public string name { get; internal set; }
        public InputActionType type { get; internal set; }
        public Guid id { get; internal set; }
        public string expectedControlType { get; set; }
        public string processors { get; internal set; }
        public string interactions { get; internal set; }
        public InputActionMap actionMap { get; internal set; }
        public IReadOnlyList<InputBinding> bindings => m_Bindings;
        public InputControl activeControl { get; set; }
        public InputActionPhase phase => m_Enabled ? m_Phase : InputActionPhase.Disabled;
        public bool enabled => m_Enabled;
        public bool inProgress => phase == InputActionPhase.Started || phase == InputActionPhase.Performed;
        public bool triggered => m_PerformedFrame == Time.frameCount;
        public bool wantsInitialStateCheck { get; set; }

        internal List<InputBinding> bindingList => m_Bindings;

        public void Enable()
        {
            if (m_Enabled)
                return;
            m_Enabled = true;
            m_Phase = InputActionPhase.Waiting;
        }

        public void Disable()
        {
            if (!m_Enabled)
                return;
            if (inProgress)
                Fire(InputActionPhase.Canceled, m_Value);
            m_Enabled = false;
            m_Phase = InputActionPhase.Disabled;
        }

        public void Dispose() => Disable();

        public void Reset()
        {
            if (inProgress)
                Fire(InputActionPhase.Canceled, default);
            m_Value = null;
            if (m_Enabled)
                m_Phase = InputActionPhase.Waiting;
        }

        public TValue ReadValue<TValue>() where TValue : struct => Convert<TValue>(inProgress ? m_Value : null);

        public object ReadValueAsObject() => inProgress ? m_Value : null;

        public bool IsPressed() => inProgress && IsPressed(m_Value);

        public bool IsInProgress() => inProgress;

        public bool WasPressedThisFrame() => m_PressedFrame == Time.frameCount;

        public bool WasReleasedThisFrame() => m_ReleasedFrame == Time.frameCount;

        public bool WasPerformedThisFrame() => m_PerformedFrame == Time.frameCount;

        public InputActionSetupExtensions.BindingSyntax AddBinding(string path, string interactions = null, string processors = null, string groups = null)
        {
            var binding = new InputBinding(path, name) { interactions = interactions, processors = processors, groups = groups };
            m_Bindings.Add(binding);
            return new InputActionSetupExtensions.BindingSyntax(this, m_Bindings.Count - 1);
        }

        /// <summary>
        /// Drives the action as its controls would: moves it to the given phase with the given value and
        /// calls the started, performed or canceled listeners. Only an enabled action reacts. (The stand-in
        /// has no device backend; the host and tests feed actions through here.)
        /// </summary>
        public void Trigger(InputActionPhase newPhase, object value = null)
        {
            if (!m_Enabled)
                return;
            Fire(newPhase, value);
        }

        /// <summary>A full button press: started then performed with value 1.</summary>
        public void Press()
        {
            Trigger(InputActionPhase.Started, 1f);
            Trigger(InputActionPhase.Performed, 1f);
        }

        /// <summary>Releases a press: canceled with value 0.</summary>
        public void Release() => Trigger(InputActionPhase.Canceled, 0f);

        private void Fire(InputActionPhase newPhase, object value)
        {
            double now = s_Clock.Elapsed.TotalSeconds;
            bool wasPressed = IsPressed(m_Value) && inProgress;
            if (newPhase == InputActionPhase.Started)
                m_StartTime = now;
            m_Value = value;
            m_Phase = newPhase;
            var ctx = new CallbackContext { m_Action = this, m_Phase = newPhase, m_Value = value, m_Time = now, m_StartTime = m_StartTime };
            switch (newPhase)
            {
                case InputActionPhase.Started:
                    started?.Invoke(ctx);
                    actionMap?.RaiseTriggered(ctx);
                    break;
                case InputActionPhase.Performed:
                    m_PerformedFrame = Time.frameCount;
                    performed?.Invoke(ctx);
                    actionMap?.RaiseTriggered(ctx);
                    break;
                case InputActionPhase.Canceled:
                    canceled?.Invoke(ctx);
                    actionMap?.RaiseTriggered(ctx);
                    break;
            }
            bool isPressed = IsPressed(value) && (newPhase == InputActionPhase.Started || newPhase == InputActionPhase.Performed);
            if (isPressed && !wasPressed)
                m_PressedFrame = Time.frameCount;
            if (!isPressed && wasPressed)
                m_ReleasedFrame = Time.frameCount;
            if (newPhase == InputActionPhase.Canceled)
            {
                m_Phase = InputActionPhase.Waiting;
                m_Value = null;
            }
        }

        /// <summary>
        /// Uses a fixed 0.5 threshold for floats and doubles, where Unity compares against the
        /// button press point from its input settings (0.5 by default).
        /// </summary>
        internal static bool IsPressed(object value)
        {
            switch (value)
            {
                case null: return false;
                case bool b: return b;
                case float f: return f >= 0.5f;
                case double d: return d >= 0.5;
                case int i: return i != 0;
                case Vector2 v: return v.x * v.x + v.y * v.y >= 0.25f;
                default: return true;
            }
        }

        /// <summary>
        /// Converts bool to float, turns Vector2 and Vector3 into each other, and changes
        /// IConvertible values between types. Unity's ReadValue throws InvalidOperationException
        /// when the requested type does not match the control's value type.
        /// </summary>
        internal static TValue Convert<TValue>(object value) where TValue : struct
        {
            if (value == null)
                return default;
            if (value is TValue t)
                return t;
            if (typeof(TValue) == typeof(float) && value is bool b)
                return (TValue)(object)(b ? 1f : 0f);
            if (typeof(TValue) == typeof(Vector2) && value is Vector3 v3)
                return (TValue)(object)new Vector2(v3.x, v3.y);
            if (typeof(TValue) == typeof(Vector3) && value is Vector2 v2)
                return (TValue)(object)new Vector3(v2.x, v2.y, 0f);
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(TValue)))
                return (TValue)System.Convert.ChangeType(value, typeof(TValue), System.Globalization.CultureInfo.InvariantCulture);
            throw new InvalidOperationException($"Cannot read value of type '{typeof(TValue).Name}' from an action holding a {value.GetType().Name}");
        }

        public override string ToString() => actionMap != null ? $"{actionMap.name}/{name}" : name ?? "<Unnamed>";
    }
}
