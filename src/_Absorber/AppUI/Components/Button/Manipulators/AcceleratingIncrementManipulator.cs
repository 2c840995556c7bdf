/*
 * Repeats an increment while a pointer is held on the target, starting slowly and speeding up. A
 * press starts the interaction through the base class and reports an increment of 1 at once. It
 * then schedules a one-shot task after AccelerationDebounce milliseconds, which sets the velocity
 * to InitialSpeed and replaces itself with a task run every scheduler tick. Each tick raises the
 * velocity by Acceleration up to MaxSpeed and adds velocity times elapsed seconds to the running
 * total, which IncrementChanged receives. Release or capture loss stops the task and zeroes both
 * values.
 */
using System;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Components.Button.Manipulators
{
    /// <summary>
    ///     Applies incremental logic to the target <see cref="VisualElement" />, with semantics similar to holding down
    ///     arrow keys.
    /// </summary>
    public class AcceleratingIncrementManipulator : SimplePointerManipulator
    {
        /// <summary>
        ///     <see cref="Action" /> invoked for each frame that triggers an increment (or decrement) on the target
        ///     <see cref="VisualElement" />.
        /// </summary>
        public event Action<float> IncrementChanged;

        /// <summary>
        ///     <see cref="Action" /> invoked when the accelerating increment is started.
        /// </summary>
        public event Action IncrementStarted;

        public int AccelerationDebounce { get; set; }

        public float InitialSpeed { get; set; }

        public float Acceleration { get; set; }
        public float MaxSpeed { get; set; }

        /// <summary>
        ///     The <see cref="VisualElement" /> used to register the necessary <see cref="CallbackEventHandler" />.
        /// </summary>
        protected override VisualElement Hitbox => target;

        /// <summary>
        /// Running total reported through IncrementChanged; it is cumulative, not a per-tick step.
        /// </summary>
        private float _currentIncrement;
        private float _currentIncrementVelocity;

        private IVisualElementScheduledItem _scheduledItem;

        protected override void RegisterCallbacksOnHitbox(VisualElement hitbox)
        {
            hitbox.RegisterCallback<PointerDownEvent>(OnPointerDown);
            hitbox.RegisterCallback<PointerUpEvent>(OnPointerUp);
        }

        protected override void UnregisterCallbacksFromHitbox(VisualElement hitbox)
        {
            hitbox.UnregisterCallback<PointerDownEvent>(OnPointerDown);
            hitbox.UnregisterCallback<PointerUpEvent>(OnPointerUp);
            IncrementStarted = null;
            IncrementChanged = null;
        }

        /// <summary>
        /// _scheduledItem holds whichever task is current, the debounce or the repeating one, so
        /// pausing it stops either stage.
        /// </summary>
        protected override void TerminateInteraction()
        {
            base.TerminateInteraction();
            _scheduledItem?.Pause();
            _scheduledItem = null;
            _currentIncrement = 0;
            _currentIncrementVelocity = 0;
        }

        /// <summary>
        /// TimerState.deltaTime is in milliseconds, so speeds are per second. Example: Acceleration
        /// 10, velocity 2, MaxSpeed 5 and a 100 ms tick give a velocity of 3, and the total grows
        /// by 0.3, from 1 to 1.3.
        /// </summary>
        private void IncrementValue(TimerState timerState)
        {
            var deltaTime = timerState.deltaTime / 1000f;
            _currentIncrementVelocity = Math.Min(_currentIncrementVelocity + Acceleration * deltaTime, MaxSpeed);
            _currentIncrement += _currentIncrementVelocity * deltaTime;
            IncrementChanged?.Invoke(_currentIncrement);
        }

        private void OnPointerDown(PointerDownEvent eventData)
        {
            if (!TryStartInteraction(eventData))
                return;

            _currentIncrement = 1f;
            _currentIncrementVelocity = 0f;

            _scheduledItem = target.schedule.Execute(() =>
                {
                    _currentIncrementVelocity = InitialSpeed;
                    _scheduledItem = target.schedule.Execute(IncrementValue).Every(0);
                })
                .StartingIn(AccelerationDebounce);
            IncrementStarted?.Invoke();
            IncrementChanged?.Invoke(_currentIncrement);
        }

        private void OnPointerUp(PointerUpEvent eventData)
        {
            TryEndInteraction(eventData);
        }
    }
}
