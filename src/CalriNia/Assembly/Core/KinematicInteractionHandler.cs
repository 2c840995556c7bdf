/*
 * Links a KinematicObject to grab input. When a hand starts manipulating the object's
 * CustomGrabber, the handler decides whether to reject the grab, report it as the awaited action,
 * or just advance the pose. In every accepted case it then ends the grab for both hands.
 * Initialize must run first: it wires the grabber, sets the lock from the current app mode, and
 * adds the green ColorPulse that Highlight toggles. App-mode switches recompute the lock and
 * awaiting state. Setting IsAwaitingAction changes the highlight and raises the static
 * InteractivityChanged event.
 */
using System;
using DG.Tweening;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.InputFeatures;
using CalriNia.Assembly.Utilities;
using CalriNia.VeldeLin.Utilities;
using CalriNia.VeldeLin.Utilities.ComponentUtils;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.Assembly.Core
{
    /// <summary>
    ///     This should be attached to all Kinematic Objects that should be interacted with once, only before or only after
    ///     reaching a certain step of the training process.
    /// </summary>
    public class KinematicInteractionHandler : MonoBehaviour
    {
        private CustomGrabber _customGrabber;
        private KinematicObject _kinematicObject;

        /// <summary>
        /// Backing field for IsAwaitingAction. Code should write through the property so the
        /// highlight and event stay in step.
        /// </summary>
        [SerializeField]
        private bool _isAwaitingAction;

        internal ColorPulse ColorPulse { get; private set; }

        [field: SerializeField]
        public bool IsLocked { get; private set; }

        [field: SerializeField]
        public bool DoBlockInteractions { get; internal set; }

        /// <summary>
        ///     Determines, whether the KinematicState should change on interaction.
        /// </summary>
        internal bool IsAwaitingAction
        {
            get => _isAwaitingAction;
            // Order matters here. The highlight changes first, then the value is stored, then
            // listeners are notified, so they read the new value.
            set
            {
                Highlight(value);
                _isAwaitingAction = value;
                OnInteractivityChanged(value);
            }
        }

        /// <summary>
        /// Static, so one subscriber hears from every handler. It receives the handler and its new
        /// awaiting state.
        /// </summary>
        public static event Action<KinematicInteractionHandler, bool> InteractivityChanged;

        public event Action Interacted;

        /// <summary>
        ///     Indicates whether the KinematicObject is highlighted.
        /// </summary>
        public bool IsHighlighting => ColorPulse != null && ColorPulse.enabled;

        [ContextMenu("Initialize")]
        internal void Initialize()
        {
            // Adds a CustomGrabber only when none exists. The listener is removed in OnDestroy.
            _customGrabber = gameObject.EnsureComponent<CustomGrabber>();
            _customGrabber.TryingToManipulateStarted.AddListener(CustomGrabber_TryingToManipulateStarted);

            if (!TryGetComponent(out _kinematicObject))
            {
                Debug.LogError($"This Component should only be attached to Objects with an active 'KinematicObject' Component..",
                    gameObject);
            }

            _kinematicObject.CustomGrabber = _customGrabber;

            AppMode appMode = AppManager.CurrentAppMode;
            TrainingDifficulty difficulty = Singleton<AppManager>.Instance.CurrentTrainingDifficulty;

            // Only Training and FreeHand start unlocked; every other mode locks.
            IsLocked = appMode is not (AppMode.Training or AppMode.FreeHand);

            // A new ColorPulse is added on each call. It pulses over 0.75 s with InOutSine and
            // starts disabled until Highlight turns it on.
            ColorPulse = gameObject.AddComponent<ColorPulse>();
            Color highlightedColor = "#55FF56".FromHex();
            TweenProperties tweenProperties = new(.75f, Ease.InOutSine);
            ColorPulse.Initialize(highlightedColor, tweenProperties);
            ColorPulse.enabled = false;

            // GetComponentsInChildren includes this object's own grabber, hence the minus one. For
            // example, three grabbers give 2 others, and interactions get blocked.
            int otherGrabbablesCount = transform.GetComponentsInChildren<CustomGrabber>().Length - 1; // exclude this one
            if (otherGrabbablesCount > 0)
            {
                DoBlockInteractions = true;
            }

            SubscribeEvents();
        }

        private void SubscribeEvents()
        {
            AppManager.AppModeSwitched += UpdateLockedState;
        }

        /// <summary>
        /// Clearing the awaiting flag also turns off the highlight and raises InteractivityChanged.
        /// </summary>
        private void Reset()
        {
            IsAwaitingAction = false;
        }

        internal void Highlight(bool doEnable = true)
        {
            // Skips re-enabling an active pulse; disabling always goes through. ColorPulse must
            // already exist from Initialize.
            if (IsHighlighting && doEnable)
            {
                return;
            }

            ColorPulse.enabled = doEnable;
        }

        /// <summary>
        ///     Update the interactivity state of this KinematicObject
        /// </summary>
        internal void SetInteractivityState(bool doEnable = true)
        {
            IsAwaitingAction = doEnable;
        }

        private void OnInteractivityChanged(bool newValue)
        {
            InteractivityChanged?.Invoke(this, newValue);
        }

        private void UpdateLockedState(object sender, AppMode newMode)
        {
            IsLocked = DetermineLockedState(newMode);
            // Outside Training, an unblocked handler waits for an action. For example, switching
            // to FreeHand with no blocking gives unlocked, awaiting and highlighted. Switching to
            // Training clears awaiting.
            IsAwaitingAction = newMode != AppMode.Training && DoBlockInteractions == false;
        }

        private static bool DetermineLockedState(AppMode appMode)
        {
            return appMode is not (AppMode.Training or AppMode.FreeHand);
        }

        private void CustomGrabber_TryingToManipulateStarted(CustomHand hand)
        {
            // Blocked handlers ignore every grab until they are awaiting an action.
            if (DoBlockInteractions && IsAwaitingAction == false)
            {
                return;
            }

            OnReceivedInteraction();
        }

        private void OnReceivedInteraction()
        {
            // check if active, ignore otherwise
            if (transform.IsChildOf(AppManager.CurrentAssemblyData.AssemblyConfigInfo.RootObject) == false)
            {
                Debug.LogWarning("Trying to interact with Kinematic Object of inactive Assembly..", gameObject);
                return;
            }

            // reject the interaction while locked and not awaiting an action
            if (IsLocked && IsAwaitingAction == false)
            {
                string warningText = "This is not the right time to switch the Kinematic Objects state..";
                Singleton<AppManager>.Instance.ShowToastAsync(warningText);
                Debug.LogWarning(warningText, gameObject);
                return;
            }

            // process the current pose application by kinematic object if the handler is awaiting for the 'signal'
            if (IsAwaitingAction)
            {
                // Interacted fires while IsAwaitingAction is still true, so handlers see the
                // awaiting state. Unlocked grabs that were not awaited advance the pose without
                // raising it.
                OnInteracted();
                IsAwaitingAction = false;
            }

            // going to next pose respectively
            _kinematicObject.NextPose();

            // end the manipulation for both hands
            _customGrabber.ForceEndManipulation(Handedness.Both);
        }

        private void OnInteracted()
        {
            Interacted?.Invoke();
        }

        private void OnDestroy()
        {
            if (_customGrabber)
            {
                _customGrabber.TryingToManipulateStarted.RemoveListener(CustomGrabber_TryingToManipulateStarted);
            }

            // Unsubscribes only while the AppManager singleton still exists, since it may already
            // be gone during teardown.
            if (Singleton<AppManager>.Instance != null)
            {
                AppManager.AppModeSwitched -= UpdateLockedState;
            }

            if (_kinematicObject != null)
            {
                _kinematicObject.KinematicStateChanged -= Reset;
                _kinematicObject.Reset -= Reset;
            }
        }
    }
}
