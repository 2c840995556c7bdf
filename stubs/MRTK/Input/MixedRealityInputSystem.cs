// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.MixedRealityInputSystem: registers handlers and sources and dispatches the input events
// the host or a test raises (global handlers, then the modal handler, then the focused object, then the fallback); a detected hand gets its model.
// Reads no device.
using System;
using System.Collections.Generic;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public class MixedRealityInputSystem : BaseCoreSystem, IMixedRealityInputSystem, IMixedRealityDataProviderAccess
    {
        private readonly Stack<GameObject> modalInputStack = new Stack<GameObject>();
        private readonly Stack<GameObject> fallbackInputStack = new Stack<GameObject>();
        private readonly List<IMixedRealityDataProvider> dataProviders = new List<IMixedRealityDataProvider>();
        private uint nextSourceId = 1;
        private int disabledRefCount;

        public MixedRealityInputSystem(MixedRealityInputSystemProfile profile) : base(profile)
        {
            Name = "Mixed Reality Input System";
            InputSystemProfile = profile;
            FocusProvider = new FocusProvider(this);
            GazeProvider gaze = new GazeProvider();
            GazeProvider = gaze;
            EyeGazeProvider = gaze;
        }

        public MixedRealityInputSystemProfile InputSystemProfile { get; }

        public HashSet<IMixedRealityInputSource> DetectedInputSources { get; } = new HashSet<IMixedRealityInputSource>();

        public HashSet<IMixedRealityController> DetectedControllers { get; } = new HashSet<IMixedRealityController>();

        public IMixedRealityFocusProvider FocusProvider { get; }

        public IMixedRealityGazeProvider GazeProvider { get; }

        public IMixedRealityEyeGazeProvider EyeGazeProvider { get; }

        public bool IsInputEnabled => disabledRefCount <= 0;

        public override void Enable()
        {
            base.Enable();
            foreach (IMixedRealityDataProvider provider in dataProviders)
            {
                provider.Enable();
            }
        }

        public override void Disable()
        {
            foreach (IMixedRealityDataProvider provider in dataProviders)
            {
                provider.Disable();
            }

            base.Disable();
        }

        public override void Update()
        {
            foreach (IMixedRealityDataProvider provider in dataProviders.ToArray())
            {
                provider.Update();
            }
        }

        public override void LateUpdate()
        {
            foreach (IMixedRealityDataProvider provider in dataProviders.ToArray())
            {
                provider.LateUpdate();
            }
        }

        /// <summary>Stops delivery of input events until a matching PopDisableInputState.</summary>
        public void PushDisableInputState() => disabledRefCount++;

        public void PopDisableInputState() => disabledRefCount = Math.Max(0, disabledRefCount - 1);

        #region Data providers

        public void AddDataProvider(IMixedRealityDataProvider provider)
        {
            if (provider != null && !dataProviders.Contains(provider))
            {
                dataProviders.Add(provider);
            }
        }

        public bool RemoveDataProvider(IMixedRealityDataProvider provider) => dataProviders.Remove(provider);

        public IReadOnlyList<IMixedRealityDataProvider> GetDataProviders() => dataProviders;

        public IReadOnlyList<T> GetDataProviders<T>() where T : IMixedRealityDataProvider
        {
            var result = new List<T>();
            foreach (IMixedRealityDataProvider provider in dataProviders)
            {
                if (provider is T typed)
                {
                    result.Add(typed);
                }
            }

            return result;
        }

        public IMixedRealityDataProvider GetDataProvider(string name)
        {
            return dataProviders.Find(p => p.Name == name);
        }

        public T GetDataProvider<T>(string name = null) where T : IMixedRealityDataProvider
        {
            foreach (IMixedRealityDataProvider provider in dataProviders)
            {
                if (provider is T typed && (name == null || provider.Name == name))
                {
                    return typed;
                }
            }

            return default;
        }

        #endregion

        #region Dispatch

        public override void HandleEvent<T>(BaseEventData eventData, ExecuteEvents.EventFunction<T> eventHandler)
        {
            if (eventData == null || eventHandler == null || !IsInputEnabled)
            {
                return;
            }

            base.HandleEvent(eventData, eventHandler);
            if (eventData.used)
            {
                return;
            }

            if (modalInputStack.Count > 0)
            {
                GameObject modal = modalInputStack.Peek();
                if (modal != null && ExecuteHierarchy(modal, eventData, eventHandler) != null)
                {
                    return;
                }
            }

            bool handled = false;
            foreach (GameObject target in FocusedObjectsOf(eventData))
            {
                if (ExecuteHierarchy(target, eventData, eventHandler) != null)
                {
                    handled = true;
                }

                if (eventData.used)
                {
                    return;
                }
            }

            if (!handled && fallbackInputStack.Count > 0)
            {
                GameObject fallback = fallbackInputStack.Peek();
                if (fallback != null)
                {
                    ExecuteHierarchy(fallback, eventData, eventHandler);
                }
            }
        }

        private IEnumerable<GameObject> FocusedObjectsOf(BaseEventData eventData)
        {
            var targets = new List<GameObject>();
            if (eventData is MixedRealityPointerEventData pointerData)
            {
                GameObject target = FocusProvider.GetFocusedObject(pointerData.Pointer);
                if (target != null) targets.Add(target);
            }
            else if (eventData is BaseInputEventData inputData && inputData.InputSource?.Pointers != null)
            {
                foreach (IMixedRealityPointer pointer in inputData.InputSource.Pointers)
                {
                    GameObject target = FocusProvider.GetFocusedObject(pointer);
                    if (target != null && !targets.Contains(target)) targets.Add(target);
                }
            }

            return targets;
        }

        public void PushModalInputHandler(GameObject inputHandler) => modalInputStack.Push(inputHandler);

        public void PopModalInputHandler()
        {
            if (modalInputStack.Count > 0)
            {
                modalInputStack.Pop();
            }
        }

        public void ClearModalInputStack() => modalInputStack.Clear();

        public void PushFallbackInputHandler(GameObject inputHandler) => fallbackInputStack.Push(inputHandler);

        public void PopFallbackInputHandler()
        {
            if (fallbackInputStack.Count > 0)
            {
                fallbackInputStack.Pop();
            }
        }

        public void ClearFallbackInputStack() => fallbackInputStack.Clear();

        #endregion

        #region Sources

        /// <summary>
        /// Hands out 1, 2, 3 and so on from a counter. MRTK instead picks a random id and retries
        /// if a detected source already holds it.
        /// </summary>
        public uint GenerateNewSourceId() => nextSourceId++;

        public IMixedRealityInputSource RequestNewGenericInputSource(string name, IMixedRealityPointer[] pointers = null, InputSourceType sourceType = InputSourceType.Other)
        {
            return new BaseGenericInputSource(name, pointers, sourceType);
        }

        /// <summary>
        /// A source detected twice stays one entry in the set and raises the event again without
        /// complaint, where MRTK also logs an error for the duplicate.
        /// </summary>
        public void RaiseSourceDetected(IMixedRealityInputSource source, IMixedRealityController controller = null)
        {
            DetectedInputSources.Add(source);
            if (controller != null)
            {
                DetectedControllers.Add(controller);
            }

            // A detected hand gets its model (the hand visualizer), which goes when the hand is lost.
            if (controller is BaseController hand && hand.Visualizer == null && source?.SourceType == InputSourceType.Hand)
            {
                hand.RenderHandModel(InputSystemProfile?.ControllerVisualizationProfile);
            }

            if (source?.Pointers != null)
            {
                foreach (IMixedRealityPointer pointer in source.Pointers)
                {
                    FocusProvider.RegisterPointer(pointer);
                }
            }

            var data = new SourceStateEventData(EventSystem.current);
            data.Initialize(source, controller);
            HandleEvent<IMixedRealitySourceStateHandler>(data, (h, e) => h.OnSourceDetected((SourceStateEventData)e));
        }

        public void RaiseSourceLost(IMixedRealityInputSource source, IMixedRealityController controller = null)
        {
            DetectedInputSources.Remove(source);
            if (controller != null)
            {
                DetectedControllers.Remove(controller);
            }

            var data = new SourceStateEventData(EventSystem.current);
            data.Initialize(source, controller);
            HandleEvent<IMixedRealitySourceStateHandler>(data, (h, e) => h.OnSourceLost((SourceStateEventData)e));

            // The hand model is destroyed here by the input system, whereas in MRTK it is the
            // device manager that removes the controller's visuals.
            if (source?.SourceType == InputSourceType.Hand && controller?.Visualizer?.GameObjectProxy != null)
            {
                UnityEngine.Object.Destroy(controller.Visualizer.GameObjectProxy);
            }

            if (source?.Pointers != null)
            {
                foreach (IMixedRealityPointer pointer in source.Pointers)
                {
                    FocusProvider.UnregisterPointer(pointer);
                }
            }
        }

        public void RaiseSourceTrackingStateChanged(IMixedRealityInputSource source, IMixedRealityController controller, TrackingState state)
        {
            var data = new SourcePoseEventData<TrackingState>(EventSystem.current);
            data.Initialize(source, controller, state);
            HandleEvent<IMixedRealitySourcePoseHandler>(data, (h, e) => h.OnSourcePoseChanged((SourcePoseEventData<TrackingState>)e));
        }

        public void RaiseSourcePositionChanged(IMixedRealityInputSource source, IMixedRealityController controller, Vector3 position)
        {
            var data = new SourcePoseEventData<Vector3>(EventSystem.current);
            data.Initialize(source, controller, position);
            HandleEvent<IMixedRealitySourcePoseHandler>(data, (h, e) => h.OnSourcePoseChanged((SourcePoseEventData<Vector3>)e));
        }

        public void RaiseSourceRotationChanged(IMixedRealityInputSource source, IMixedRealityController controller, Quaternion rotation)
        {
            var data = new SourcePoseEventData<Quaternion>(EventSystem.current);
            data.Initialize(source, controller, rotation);
            HandleEvent<IMixedRealitySourcePoseHandler>(data, (h, e) => h.OnSourcePoseChanged((SourcePoseEventData<Quaternion>)e));
        }

        public void RaiseSourcePoseChanged(IMixedRealityInputSource source, IMixedRealityController controller, MixedRealityPose position)
        {
            var data = new SourcePoseEventData<MixedRealityPose>(EventSystem.current);
            data.Initialize(source, controller, position);
            HandleEvent<IMixedRealitySourcePoseHandler>(data, (h, e) => h.OnSourcePoseChanged((SourcePoseEventData<MixedRealityPose>)e));
        }

        #endregion

        #region Focus

        public void RaisePreFocusChanged(IMixedRealityPointer pointer, GameObject oldFocusedObject, GameObject newFocusedObject)
        {
            var data = new FocusEventData(EventSystem.current);
            data.Initialize(pointer, oldFocusedObject, newFocusedObject);
            base.HandleEvent<IMixedRealityFocusChangedHandler>(data, (h, e) => h.OnBeforeFocusChange((FocusEventData)e));
            ExecuteHierarchy<IMixedRealityFocusChangedHandler>(oldFocusedObject, data, (h, e) => h.OnBeforeFocusChange((FocusEventData)e));
            ExecuteHierarchy<IMixedRealityFocusChangedHandler>(newFocusedObject, data, (h, e) => h.OnBeforeFocusChange((FocusEventData)e));
        }

        public void RaiseFocusChanged(IMixedRealityPointer pointer, GameObject oldFocusedObject, GameObject newFocusedObject)
        {
            var data = new FocusEventData(EventSystem.current);
            data.Initialize(pointer, oldFocusedObject, newFocusedObject);
            base.HandleEvent<IMixedRealityFocusChangedHandler>(data, (h, e) => h.OnFocusChanged((FocusEventData)e));
            ExecuteHierarchy<IMixedRealityFocusChangedHandler>(oldFocusedObject, data, (h, e) => h.OnFocusChanged((FocusEventData)e));
            ExecuteHierarchy<IMixedRealityFocusChangedHandler>(newFocusedObject, data, (h, e) => h.OnFocusChanged((FocusEventData)e));
        }

        public void RaiseFocusEnter(IMixedRealityPointer pointer, GameObject focusedObject)
        {
            var data = new FocusEventData(EventSystem.current);
            data.Initialize(pointer, null, focusedObject);
            base.HandleEvent<IMixedRealityFocusHandler>(data, (h, e) => h.OnFocusEnter((FocusEventData)e));
            ExecuteHierarchy<IMixedRealityFocusHandler>(focusedObject, data, (h, e) => h.OnFocusEnter((FocusEventData)e));
        }

        public void RaiseFocusExit(IMixedRealityPointer pointer, GameObject unfocusedObject)
        {
            var data = new FocusEventData(EventSystem.current);
            data.Initialize(pointer, unfocusedObject, null);
            base.HandleEvent<IMixedRealityFocusHandler>(data, (h, e) => h.OnFocusExit((FocusEventData)e));
            ExecuteHierarchy<IMixedRealityFocusHandler>(unfocusedObject, data, (h, e) => h.OnFocusExit((FocusEventData)e));
        }

        #endregion

        #region Pointers

        private MixedRealityPointerEventData PointerData(IMixedRealityPointer pointer, MixedRealityInputAction inputAction, Handedness handedness, IMixedRealityInputSource inputSource, int count = 0)
        {
            var data = new MixedRealityPointerEventData(EventSystem.current);
            data.Initialize(pointer, inputAction, handedness, inputSource, count);
            return data;
        }

        /// <summary>
        /// Leaves pointer.IsFocusLocked untouched, whereas MRTK's RaisePointerDown locks focus when
        /// a pointer handler sits above the hit object and RaisePointerUp clears the lock.
        /// </summary>
        public void RaisePointerDown(IMixedRealityPointer pointer, MixedRealityInputAction inputAction, Handedness handedness = Handedness.None, IMixedRealityInputSource inputSource = null)
        {
            HandleEvent<IMixedRealityPointerHandler>(PointerData(pointer, inputAction, handedness, inputSource), (h, e) => h.OnPointerDown((MixedRealityPointerEventData)e));
        }

        public void RaisePointerDragged(IMixedRealityPointer pointer, MixedRealityInputAction inputAction, Handedness handedness = Handedness.None, IMixedRealityInputSource inputSource = null)
        {
            HandleEvent<IMixedRealityPointerHandler>(PointerData(pointer, inputAction, handedness, inputSource), (h, e) => h.OnPointerDragged((MixedRealityPointerEventData)e));
        }

        public void RaisePointerClicked(IMixedRealityPointer pointer, MixedRealityInputAction inputAction, int count, Handedness handedness = Handedness.None, IMixedRealityInputSource inputSource = null)
        {
            HandleEvent<IMixedRealityPointerHandler>(PointerData(pointer, inputAction, handedness, inputSource, count), (h, e) => h.OnPointerClicked((MixedRealityPointerEventData)e));
        }

        public void RaisePointerUp(IMixedRealityPointer pointer, MixedRealityInputAction inputAction, Handedness handedness = Handedness.None, IMixedRealityInputSource inputSource = null)
        {
            HandleEvent<IMixedRealityPointerHandler>(PointerData(pointer, inputAction, handedness, inputSource), (h, e) => h.OnPointerUp((MixedRealityPointerEventData)e));
        }

        #endregion

        #region Input

        public void RaiseOnInputDown(IMixedRealityInputSource source, Handedness handedness, MixedRealityInputAction inputAction)
        {
            var data = new InputEventData(EventSystem.current);
            data.Initialize(source, handedness, inputAction);
            HandleEvent<IMixedRealityInputHandler>(data, (h, e) => h.OnInputDown((InputEventData)e));
            if (!data.used)
            {
                HandleEvent<IMixedRealityInputActionHandler>(data, (h, e) => h.OnActionStarted((BaseInputEventData)e));
            }
        }

        public void RaiseOnInputUp(IMixedRealityInputSource source, Handedness handedness, MixedRealityInputAction inputAction)
        {
            var data = new InputEventData(EventSystem.current);
            data.Initialize(source, handedness, inputAction);
            HandleEvent<IMixedRealityInputHandler>(data, (h, e) => h.OnInputUp((InputEventData)e));
            if (!data.used)
            {
                HandleEvent<IMixedRealityInputActionHandler>(data, (h, e) => h.OnActionEnded((BaseInputEventData)e));
            }
        }

        private void RaiseInputChanged<T>(IMixedRealityInputSource source, Handedness handedness, MixedRealityInputAction inputAction, T value)
        {
            var data = new InputEventData<T>(EventSystem.current);
            data.Initialize(source, handedness, inputAction, value);
            HandleEvent<IMixedRealityInputHandler<T>>(data, (h, e) => h.OnInputChanged((InputEventData<T>)e));
        }

        public void RaiseFloatInputChanged(IMixedRealityInputSource source, Handedness handedness, MixedRealityInputAction inputAction, float inputValue)
            => RaiseInputChanged(source, handedness, inputAction, inputValue);

        public void RaisePositionInputChanged(IMixedRealityInputSource source, Handedness handedness, MixedRealityInputAction inputAction, Vector3 position)
            => RaiseInputChanged(source, handedness, inputAction, position);

        public void RaisePoseInputChanged(IMixedRealityInputSource source, Handedness handedness, MixedRealityInputAction inputAction, MixedRealityPose inputData)
            => RaiseInputChanged(source, handedness, inputAction, inputData);

        public void RaiseSpeechCommandRecognized(IMixedRealityInputSource source, RecognitionConfidenceLevel confidence, TimeSpan phraseDuration, DateTime phraseStartTime, SpeechCommands command)
        {
            var data = new SpeechEventData(EventSystem.current);
            data.Initialize(source, confidence, phraseDuration, phraseStartTime, command);
            HandleEvent<IMixedRealitySpeechHandler>(data, (h, e) => h.OnSpeechKeywordRecognized((SpeechEventData)e));
        }

        public void RaiseHandJointsUpdated(IMixedRealityInputSource source, Handedness handedness, IDictionary<TrackedHandJoint, MixedRealityPose> jointPoses)
        {
            var data = new InputEventData<IDictionary<TrackedHandJoint, MixedRealityPose>>(EventSystem.current);
            data.Initialize(source, handedness, MixedRealityInputAction.None, jointPoses);
            HandleEvent<IMixedRealityHandJointHandler>(data, (h, e) => h.OnHandJointsUpdated((InputEventData<IDictionary<TrackedHandJoint, MixedRealityPose>>)e));
        }

        private HandTrackingInputEventData TouchData(IMixedRealityInputSource source, IMixedRealityController controller, Handedness handedness, Vector3 touchPoint)
        {
            var data = new HandTrackingInputEventData(EventSystem.current);
            data.Initialize(source, controller, handedness, touchPoint);
            return data;
        }

        public void RaiseOnTouchStarted(IMixedRealityInputSource source, IMixedRealityController controller, Handedness handedness, Vector3 touchPoint)
        {
            HandleEvent<IMixedRealityTouchHandler>(TouchData(source, controller, handedness, touchPoint), (h, e) => h.OnTouchStarted((HandTrackingInputEventData)e));
        }

        public void RaiseOnTouchUpdated(IMixedRealityInputSource source, IMixedRealityController controller, Handedness handedness, Vector3 touchPoint)
        {
            HandleEvent<IMixedRealityTouchHandler>(TouchData(source, controller, handedness, touchPoint), (h, e) => h.OnTouchUpdated((HandTrackingInputEventData)e));
        }

        public void RaiseOnTouchCompleted(IMixedRealityInputSource source, IMixedRealityController controller, Handedness handedness, Vector3 touchPoint)
        {
            HandleEvent<IMixedRealityTouchHandler>(TouchData(source, controller, handedness, touchPoint), (h, e) => h.OnTouchCompleted((HandTrackingInputEventData)e));
        }

        #endregion
    }
}
