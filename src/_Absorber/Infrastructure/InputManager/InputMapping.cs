/*
 * Builds the whole action setup in code. The constructor creates an InputActionAsset, adds each
 * map and its actions, and keeps every action in a private field; the IInputActionCollection2
 * members all forward to that asset. Each map is exposed through a small struct that holds only
 * the wrapper, so any number of copies share the wrapper's per-map list of callback interfaces.
 * Adding an interface subscribes its On methods to the matching actions through Hook, and removing
 * it unsubscribes them. Callbacks fire only after Enable is called on the wrapper or a map, and
 * Dispose destroys the asset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Utilities;

namespace _Absorber.Infrastructure.InputManager
{
    /// <summary>
    /// The C# wrapper of the app's input actions (what the Input System generates from the
    /// project's .inputactions asset): four action maps (WorldMap, Camera, Locatables, ActionStack)
    /// with their actions, and per map an interface whose On&lt;Action&gt; methods receive the
    /// action's started, performed and canceled callbacks. The asset itself is not in the repo, so
    /// the actions carry no device bindings here; the host or a test drives them through
    /// InputAction.Trigger.
    /// </summary>
    public partial class InputMapping : IInputActionCollection2, IDisposable
    {
        /// <summary>
        /// Created once in the constructor and never replaced; every map and action field below
        /// points into it.
        /// </summary>
        public InputActionAsset asset { get; }

        public InputMapping()
        {
            // The asset is a Unity object made through ScriptableObject.CreateInstance, which is
            // why Dispose destroys it with Object.Destroy rather than leaving it to the garbage
            // collector.
            asset = ScriptableObject.CreateInstance<InputActionAsset>();
            asset.name = "InputMapping";
            // WorldMap
            m_WorldMap = asset.AddActionMap("WorldMap");
            // Value actions start when their control leaves its default value, perform on each
            // change and cancel on return to default. The layout names what ReadValue yields: a
            // Vector2 for Move and Resize, a float for Zoom.
            m_WorldMap_Move = m_WorldMap.AddAction("Move", InputActionType.Value, expectedControlLayout: "Vector2");
            m_WorldMap_Resize = m_WorldMap.AddAction("Resize", InputActionType.Value, expectedControlLayout: "Vector2");
            m_WorldMap_Zoom = m_WorldMap.AddAction("Zoom", InputActionType.Value, expectedControlLayout: "Axis");
            // Button actions without interactions start and perform on press and cancel on
            // release.
            m_WorldMap_ZoomTo = m_WorldMap.AddAction("ZoomTo", InputActionType.Button, expectedControlLayout: "Button");
            // Camera
            m_Camera = asset.AddActionMap("Camera");
            m_Camera_ResetView = m_Camera.AddAction("ResetView", InputActionType.Button, expectedControlLayout: "Button");
            m_Camera_Orbit = m_Camera.AddAction("Orbit", InputActionType.Value, expectedControlLayout: "Vector2");
            m_Camera_ViewMode = m_Camera.AddAction("ViewMode", InputActionType.Button, expectedControlLayout: "Button");
            // Locatables
            m_Locatables = asset.AddActionMap("Locatables");
            // This is a separate action from WorldMap's Move despite the shared name. FindAction
            // with a bare "Move" returns only one of them, so the map-qualified form such as
            // "Locatables/Move" picks the intended one.
            m_Locatables_Move = m_Locatables.AddAction("Move", InputActionType.Value, expectedControlLayout: "Vector2");
            m_Locatables_Elevation = m_Locatables.AddAction("Elevation", InputActionType.Value, expectedControlLayout: "Axis");
            m_Locatables_Rotate = m_Locatables.AddAction("Rotate", InputActionType.Value, expectedControlLayout: "Axis");
            m_Locatables_PointerClick = m_Locatables.AddAction("PointerClick", InputActionType.Button, expectedControlLayout: "Button");
            // ActionStack
            m_ActionStack = asset.AddActionMap("ActionStack");
            m_ActionStack_Copy = m_ActionStack.AddAction("Copy", InputActionType.Button, expectedControlLayout: "Button");
            m_ActionStack_Paste = m_ActionStack.AddAction("Paste", InputActionType.Button, expectedControlLayout: "Button");
            m_ActionStack_Delete = m_ActionStack.AddAction("Delete", InputActionType.Button, expectedControlLayout: "Button");
            m_ActionStack_ModifierKeyOne = m_ActionStack.AddAction("ModifierKeyOne", InputActionType.Button, expectedControlLayout: "Button");
            m_ActionStack_ModifierKeyTwo = m_ActionStack.AddAction("ModifierKeyTwo", InputActionType.Button, expectedControlLayout: "Button");
        }

        /// <summary>
        /// Object.Destroy takes effect at the end of the current frame. The callback lists kept by
        /// this wrapper are left as they are.
        /// </summary>
        public void Dispose()
        {
            UnityEngine.Object.Destroy(asset);
        }

        /// <summary>
        /// When set, only bindings matching the mask are used, across every map; null removes the
        /// restriction.
        /// </summary>
        public InputBinding? bindingMask
        {
            get => asset.bindingMask;
            set => asset.bindingMask = value;
        }

        /// <summary>
        /// Limits binding resolution to the listed devices; null lets bindings use any device.
        /// </summary>
        public ReadOnlyArray<InputDevice>? devices
        {
            get => asset.devices;
            set => asset.devices = value;
        }

        /// <summary>
        /// Empty unless schemes are added to the asset elsewhere, since the constructor adds none.
        /// </summary>
        public ReadOnlyArray<InputControlScheme> controlSchemes => asset.controlSchemes;

        public bool Contains(InputAction action) => asset.Contains(action);

        public IEnumerator<InputAction> GetEnumerator() => asset.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Enables every map in the asset at once; each map can also be enabled on its own through
        /// its struct.
        /// </summary>
        public void Enable() => asset.Enable();

        public void Disable() => asset.Disable();

        public IEnumerable<InputBinding> bindings => asset.bindings;

        /// <summary>
        /// Returns null when no action matches, unless throwIfNotFound is set, in which case it
        /// throws.
        /// </summary>
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false) => asset.FindAction(actionNameOrId, throwIfNotFound);

        /// <summary>
        /// Returns the index of the first binding matching the mask, together with its action, or
        /// -1 when none matches. The constructor adds no bindings, so the result is -1 until
        /// bindings are added.
        /// </summary>
        public int FindBinding(InputBinding bindingMask, out InputAction action) => asset.FindBinding(bindingMask, out action);

        /// <summary>
        /// Subscribes or unsubscribes one callback for all three phases, so each On method is
        /// called on started, performed and canceled alike and must check context.phase to tell
        /// them apart. Removal works with a freshly created method-group delegate because delegates
        /// with the same target and method compare equal.
        /// </summary>
        private static void Hook(InputAction action, Action<InputAction.CallbackContext> callback, bool add)
        {
            if (add)
            {
                action.started += callback;
                action.performed += callback;
                action.canceled += callback;
            }
            else
            {
                action.started -= callback;
                action.performed -= callback;
                action.canceled -= callback;
            }
        }

        // WorldMap
        private readonly InputActionMap m_WorldMap;
        /// <summary>
        /// Kept in the wrapper rather than the struct because WorldMap returns a new struct on
        /// every access. This list is what lets AddCallbacks refuse duplicates and SetCallbacks
        /// find everything to remove.
        /// </summary>
        private readonly List<IWorldMapActions> m_WorldMapCallbackInterfaces = new List<IWorldMapActions>();
        private readonly InputAction m_WorldMap_Move;
        private readonly InputAction m_WorldMap_Resize;
        private readonly InputAction m_WorldMap_Zoom;
        private readonly InputAction m_WorldMap_ZoomTo;

        /// <summary>
        /// Value-type view over the wrapper; it copies cheaply and owns no state of its own.
        /// </summary>
        public struct WorldMapActions
        {
            private readonly InputMapping m_Wrapper;

            public WorldMapActions(InputMapping wrapper) { m_Wrapper = wrapper; }

            public InputAction @Move => m_Wrapper.m_WorldMap_Move;
            public InputAction @Resize => m_Wrapper.m_WorldMap_Resize;
            public InputAction @Zoom => m_Wrapper.m_WorldMap_Zoom;
            public InputAction @ZoomTo => m_Wrapper.m_WorldMap_ZoomTo;
            public InputActionMap Get() => m_Wrapper.m_WorldMap;
            public void Enable() => Get().Enable();
            public void Disable() => Get().Disable();
            public bool enabled => Get().enabled;
            /// <summary>
            /// Lets the view be passed wherever an InputActionMap is expected.
            /// </summary>
            public static implicit operator InputActionMap(WorldMapActions set) => set.Get();

            /// <summary>
            /// A null or already-registered instance is ignored, so repeated calls never make an
            /// instance receive the same event twice.
            /// </summary>
            public void AddCallbacks(IWorldMapActions instance)
            {
                if (instance == null || m_Wrapper.m_WorldMapCallbackInterfaces.Contains(instance)) return;
                m_Wrapper.m_WorldMapCallbackInterfaces.Add(instance);
                Register(instance, true);
            }

            /// <summary>
            /// Only instances that were added get unhooked. Anything else, including null, is a
            /// no-op because the list never holds it.
            /// </summary>
            public void RemoveCallbacks(IWorldMapActions instance)
            {
                if (m_Wrapper.m_WorldMapCallbackInterfaces.Remove(instance))
                    Register(instance, false);
            }

            /// <summary>Replaces every registered callback interface by this one (none when null).</summary>
            public void SetCallbacks(IWorldMapActions instance)
            {
                // Iterates a snapshot because RemoveCallbacks removes from the list being walked,
                // and changing a List during foreach throws. Passing null therefore just clears
                // every registration.
                foreach (var item in m_Wrapper.m_WorldMapCallbackInterfaces.ToArray())
                    RemoveCallbacks(item);
                AddCallbacks(instance);
            }

            /// <summary>
            /// Wires each On method to the action of the same name. instance is never null here:
            /// AddCallbacks filters null, and RemoveCallbacks only reaches this for listed
            /// instances.
            /// </summary>
            private void Register(IWorldMapActions instance, bool add)
            {
                Hook(@Move, instance.OnMove, add);
                Hook(@Resize, instance.OnResize, add);
                Hook(@Zoom, instance.OnZoom, add);
                Hook(@ZoomTo, instance.OnZoomTo, add);
            }
        }

        /// <summary>
        /// Builds a fresh view on each access; all views of one wrapper act on the same map and the
        /// same callback list.
        /// </summary>
        public WorldMapActions @WorldMap => new WorldMapActions(this);

        // Camera
        private readonly InputActionMap m_Camera;
        /// <summary>
        /// Same role as the WorldMap list, for ICameraActions instances.
        /// </summary>
        private readonly List<ICameraActions> m_CameraCallbackInterfaces = new List<ICameraActions>();
        private readonly InputAction m_Camera_ResetView;
        private readonly InputAction m_Camera_Orbit;
        private readonly InputAction m_Camera_ViewMode;

        /// <summary>
        /// View for the Camera map. Orbit is a Vector2 value, while ResetView and ViewMode are
        /// buttons reporting press and release through their phases.
        /// </summary>
        public struct CameraActions
        {
            private readonly InputMapping m_Wrapper;

            public CameraActions(InputMapping wrapper) { m_Wrapper = wrapper; }

            public InputAction @ResetView => m_Wrapper.m_Camera_ResetView;
            public InputAction @Orbit => m_Wrapper.m_Camera_Orbit;
            public InputAction @ViewMode => m_Wrapper.m_Camera_ViewMode;
            public InputActionMap Get() => m_Wrapper.m_Camera;
            public void Enable() => Get().Enable();
            public void Disable() => Get().Disable();
            public bool enabled => Get().enabled;
            public static implicit operator InputActionMap(CameraActions set) => set.Get();

            public void AddCallbacks(ICameraActions instance)
            {
                if (instance == null || m_Wrapper.m_CameraCallbackInterfaces.Contains(instance)) return;
                m_Wrapper.m_CameraCallbackInterfaces.Add(instance);
                Register(instance, true);
            }

            public void RemoveCallbacks(ICameraActions instance)
            {
                if (m_Wrapper.m_CameraCallbackInterfaces.Remove(instance))
                    Register(instance, false);
            }

            /// <summary>Replaces every registered callback interface by this one (none when null).</summary>
            public void SetCallbacks(ICameraActions instance)
            {
                foreach (var item in m_Wrapper.m_CameraCallbackInterfaces.ToArray())
                    RemoveCallbacks(item);
                AddCallbacks(instance);
            }

            private void Register(ICameraActions instance, bool add)
            {
                Hook(@ResetView, instance.OnResetView, add);
                Hook(@Orbit, instance.OnOrbit, add);
                Hook(@ViewMode, instance.OnViewMode, add);
            }
        }

        public CameraActions @Camera => new CameraActions(this);

        // Locatables
        private readonly InputActionMap m_Locatables;
        /// <summary>
        /// Same role as the WorldMap list, for ILocatablesActions instances.
        /// </summary>
        private readonly List<ILocatablesActions> m_LocatablesCallbackInterfaces = new List<ILocatablesActions>();
        private readonly InputAction m_Locatables_Move;
        private readonly InputAction m_Locatables_Elevation;
        private readonly InputAction m_Locatables_Rotate;
        private readonly InputAction m_Locatables_PointerClick;

        /// <summary>
        /// View for the Locatables map. Elevation and Rotate are float axis values, Move is a
        /// Vector2 and PointerClick is a button.
        /// </summary>
        public struct LocatablesActions
        {
            private readonly InputMapping m_Wrapper;

            public LocatablesActions(InputMapping wrapper) { m_Wrapper = wrapper; }

            public InputAction @Move => m_Wrapper.m_Locatables_Move;
            public InputAction @Elevation => m_Wrapper.m_Locatables_Elevation;
            public InputAction @Rotate => m_Wrapper.m_Locatables_Rotate;
            public InputAction @PointerClick => m_Wrapper.m_Locatables_PointerClick;
            public InputActionMap Get() => m_Wrapper.m_Locatables;
            public void Enable() => Get().Enable();
            public void Disable() => Get().Disable();
            public bool enabled => Get().enabled;
            public static implicit operator InputActionMap(LocatablesActions set) => set.Get();

            public void AddCallbacks(ILocatablesActions instance)
            {
                if (instance == null || m_Wrapper.m_LocatablesCallbackInterfaces.Contains(instance)) return;
                m_Wrapper.m_LocatablesCallbackInterfaces.Add(instance);
                Register(instance, true);
            }

            public void RemoveCallbacks(ILocatablesActions instance)
            {
                if (m_Wrapper.m_LocatablesCallbackInterfaces.Remove(instance))
                    Register(instance, false);
            }

            /// <summary>Replaces every registered callback interface by this one (none when null).</summary>
            public void SetCallbacks(ILocatablesActions instance)
            {
                foreach (var item in m_Wrapper.m_LocatablesCallbackInterfaces.ToArray())
                    RemoveCallbacks(item);
                AddCallbacks(instance);
            }

            private void Register(ILocatablesActions instance, bool add)
            {
                // A class implementing both ILocatablesActions and IWorldMapActions with one
                // public OnMove satisfies both interfaces with that method. It then receives Move
                // events from both maps unless the interfaces are implemented explicitly.
                Hook(@Move, instance.OnMove, add);
                Hook(@Elevation, instance.OnElevation, add);
                Hook(@Rotate, instance.OnRotate, add);
                Hook(@PointerClick, instance.OnPointerClick, add);
            }
        }

        public LocatablesActions @Locatables => new LocatablesActions(this);

        // ActionStack
        private readonly InputActionMap m_ActionStack;
        /// <summary>
        /// Same role as the WorldMap list, for IActionStackActions instances.
        /// </summary>
        private readonly List<IActionStackActions> m_ActionStackCallbackInterfaces = new List<IActionStackActions>();
        private readonly InputAction m_ActionStack_Copy;
        private readonly InputAction m_ActionStack_Paste;
        private readonly InputAction m_ActionStack_Delete;
        private readonly InputAction m_ActionStack_ModifierKeyOne;
        private readonly InputAction m_ActionStack_ModifierKeyTwo;

        /// <summary>
        /// View for the ActionStack map. All five actions are buttons, so a modifier key's release
        /// arrives as the canceled phase, which is how a handler can tell whether it is still held.
        /// </summary>
        public struct ActionStackActions
        {
            private readonly InputMapping m_Wrapper;

            public ActionStackActions(InputMapping wrapper) { m_Wrapper = wrapper; }

            public InputAction @Copy => m_Wrapper.m_ActionStack_Copy;
            public InputAction @Paste => m_Wrapper.m_ActionStack_Paste;
            public InputAction @Delete => m_Wrapper.m_ActionStack_Delete;
            public InputAction @ModifierKeyOne => m_Wrapper.m_ActionStack_ModifierKeyOne;
            public InputAction @ModifierKeyTwo => m_Wrapper.m_ActionStack_ModifierKeyTwo;
            public InputActionMap Get() => m_Wrapper.m_ActionStack;
            public void Enable() => Get().Enable();
            public void Disable() => Get().Disable();
            public bool enabled => Get().enabled;
            public static implicit operator InputActionMap(ActionStackActions set) => set.Get();

            public void AddCallbacks(IActionStackActions instance)
            {
                if (instance == null || m_Wrapper.m_ActionStackCallbackInterfaces.Contains(instance)) return;
                m_Wrapper.m_ActionStackCallbackInterfaces.Add(instance);
                Register(instance, true);
            }

            public void RemoveCallbacks(IActionStackActions instance)
            {
                if (m_Wrapper.m_ActionStackCallbackInterfaces.Remove(instance))
                    Register(instance, false);
            }

            /// <summary>Replaces every registered callback interface by this one (none when null).</summary>
            public void SetCallbacks(IActionStackActions instance)
            {
                foreach (var item in m_Wrapper.m_ActionStackCallbackInterfaces.ToArray())
                    RemoveCallbacks(item);
                AddCallbacks(instance);
            }

            private void Register(IActionStackActions instance, bool add)
            {
                Hook(@Copy, instance.OnCopy, add);
                Hook(@Paste, instance.OnPaste, add);
                Hook(@Delete, instance.OnDelete, add);
                Hook(@ModifierKeyOne, instance.OnModifierKeyOne, add);
                Hook(@ModifierKeyTwo, instance.OnModifierKeyTwo, add);
            }
        }

        public ActionStackActions @ActionStack => new ActionStackActions(this);

        /// <summary>
        /// Implementers get every phase of each action through one method per action.
        /// </summary>
        public interface IWorldMapActions
        {
            void OnMove(InputAction.CallbackContext context);
            void OnResize(InputAction.CallbackContext context);
            void OnZoom(InputAction.CallbackContext context);
            void OnZoomTo(InputAction.CallbackContext context);
        }

        public interface ICameraActions
        {
            void OnResetView(InputAction.CallbackContext context);
            void OnOrbit(InputAction.CallbackContext context);
            void OnViewMode(InputAction.CallbackContext context);
        }

        public interface ILocatablesActions
        {
            void OnMove(InputAction.CallbackContext context);
            void OnElevation(InputAction.CallbackContext context);
            void OnRotate(InputAction.CallbackContext context);
            void OnPointerClick(InputAction.CallbackContext context);
        }

        public interface IActionStackActions
        {
            void OnCopy(InputAction.CallbackContext context);
            void OnPaste(InputAction.CallbackContext context);
            void OnDelete(InputAction.CallbackContext context);
            void OnModifierKeyOne(InputAction.CallbackContext context);
            void OnModifierKeyTwo(InputAction.CallbackContext context);
        }
    }
}
