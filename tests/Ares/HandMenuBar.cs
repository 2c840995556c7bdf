using System.Collections.Generic;
using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.ARES.Systems.ContentCreation;
using CalriNia.ARES.Systems.HandMenu;
using CalriNia.ARES.Systems.MultiUser.SessionHandler;
using CalriNia.Services.MultiUser;
using CalriNia.VeldeLin.Utilities.Enums;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit.XRSDK.Input;
using Tests.AresShell;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.Ares
{
    /// <summary>What the user's hands do in the tests: the palm-up hand menu's entries, the tools window's tabs, drop-down choices.</summary>
    public static class HandMenuBar
    {
        /// <summary>Opens the right hand's menu bar and presses the entry's button; returns the bar.</summary>
        public static GameObject Press(AresAppFixture app, string entry)
        {
            var handMenu = app.Session.Container.Resolve<HandMenubarMediator>();
            Assert.True(app.Session.TickUntil(() => handMenu.IsInitialized));
            handMenu.SetCurrentHandedness(Handedness.Right);
            handMenu.OpenGUI();
            return PressOnBar(app, handMenu.HandMenubarController.GetMenuObject(), entry);
        }

        /// <summary>Opens the shown menu bar's buttons and presses the entry's button; returns the bar.</summary>
        public static GameObject PressOnBar(AresAppFixture app, GameObject bar, string entry)
        {
            app.Session.Click(bar.Button("menubarToggleAction"));
            bar.GetComponent<HandMenubarGUIElement>().OpenMenubarAnimationCompleted();
            app.Session.Click(bar.Button(entry));
            return bar;
        }

        /// <summary>Opens the tools window from the hand menu and presses the tool's tab in its header; returns the window.</summary>
        public static ContentCreationPanelWindowGUIElement OpenTool(AresAppFixture app, ContentCreationMode tool)
        {
            Press(app, "toolsMenuAction_RightHand");
            var window = Object.FindObjectOfType<ContentCreationPanelWindowGUIElement>();
            var header = (CalriNia.ARES.GlobalGUI.HeaderTabs.FlatHeader)typeof(MultiPanelWindowGUIElement<ContentCreationMode>)
                .GetField("_flatHeader", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(window);
            app.Session.Click(header.Tabs[(int)tool].Tab.gameObject.Button("Button"));
            return window;
        }

        /// <summary>The host closes the session from the open session window's users tab; returns once the app's local mode has started again
        /// (the close restarts it, and a session created before it has would be stopped by it).</summary>
        public static void CloseSession(AresAppFixture app, MultiUserService multiUser)
        {
            var users = Object.FindObjectOfType<SessionWindowPanel>().Body.GetComponentInChildren<SessionUserPanel>().gameObject;
            app.Session.Click(users.Button("_closeSessionButton"));
            app.Session.Click(users.Button("_confirmCloseSessionButton"));
            Assert.True(app.Session.TickUntil(() => multiUser.Role == MultiUserRole.NotInSession, 10));
            Assert.True(app.Session.TickUntil(() => multiUser.ConnectionState == ConnectionState.LocalSearchingRooms && !multiUser.IsReInitializing, 10));
        }

        /// <summary>Closes the tools window and the hand menu.</summary>
        public static void CloseTools(AresAppFixture app)
        {
            app.Session.InFrame(app.Session.SceneComponent<ContentCreationPanelWindowHandler>().CloseGUI);
            app.Session.Container.Resolve<HandMenubarMediator>().CloseGUI();
        }

        /// <summary>Opens the drop-down's list and presses the row showing the text.</summary>
        public static void Choose(AresAppFixture app, CanvasRegularDropDown dropDown, string text)
        {
            app.Session.Click(dropDown.gameObject.Button("_titleButtonAction"));
            app.Session.Tick(2);
            foreach (var row in dropDown.GetComponentsInChildren<CanvasDropdownListItem>())
                if (row.GetComponentInChildren<TMPro.TMP_Text>(true).text == text)
                {
                    app.Session.Click(row.gameObject.Button("_buttonAction"));
                    return;
                }
            Assert.Fail("no drop-down row " + text);
        }
    }

    /// <summary>The user's right hand as the device reports it: tracked, its index tip at a point, an air tap (MRTK's select action).</summary>
    public sealed class RightHand : System.IDisposable
    {
        private readonly AresAppFixture _app;
        private readonly IMixedRealityInputSource _source;
        private readonly GenericXRSDKController _controller;
        private readonly LinePointer _pointer;
        private float _lastTap;

        public RightHand(AresAppFixture app)
        {
            _app = app;
            _pointer = new GameObject("ShellHandRayPointer").AddComponent<LinePointer>();
            _source = CoreServices.InputSystem.RequestNewGenericInputSource("Right Hand", new IMixedRealityPointer[] { _pointer }, InputSourceType.Hand);
            _controller = new GenericXRSDKController(TrackingState.Tracked, Handedness.Right, _source);
            _pointer.Controller = _controller;
            CoreServices.InputSystem.RaiseSourceDetected(_source, _controller);
            // The app counts taps of every hand: an earlier hand's last tap may have been taken just now.
            _lastTap = Time.time;
        }

        /// <summary>Moves the index tip there and runs frames until what follows it (the content cursor) has arrived.</summary>
        public void PointAt(Vector3 position, System.Func<bool> arrived, Quaternion? rotation = null)
        {
            CoreServices.InputSystem.RaiseHandJointsUpdated(_source, Handedness.Right,
                new Dictionary<TrackedHandJoint, MixedRealityPose> { [TrackedHandJoint.IndexTip] = new MixedRealityPose(position, rotation ?? Quaternion.identity) });
            Assert.True(_app.Session.TickUntil(arrived, 5));
        }

        /// <summary>Turns the palm, below and ahead of the head, to the head or away from it (the palm joint's forward runs along the
        /// fingers, its up out of the back of the hand).</summary>
        public void TurnPalm(bool toTheHead)
        {
            var head = Camera.main.transform;
            CoreServices.InputSystem.RaiseHandJointsUpdated(_source, Handedness.Right, new Dictionary<TrackedHandJoint, MixedRealityPose>
            {
                [TrackedHandJoint.Palm] = new MixedRealityPose(head.position + head.forward * 0.4f - head.up * 0.2f,
                    Quaternion.LookRotation(head.up, toTheHead ? head.forward : -head.forward))
            });
        }

        /// <summary>An air tap (the app takes one tap a tenth of a second).</summary>
        public void Tap()
        {
            _app.Session.TickUntil(() => Time.time - _lastTap > 0.15f, 2);
            _app.Session.InFrame(() => CoreServices.InputSystem.RaiseOnInputUp(_source, Handedness.Right, new MixedRealityInputAction(1, "Select", AxisType.Digital)));
            _lastTap = Time.time;
        }

        /// <summary>Pinches the target with the hand's ray, drags it by the offsets (a frame each) and lets go.</summary>
        public void Drag(GameObject target, params Vector3[] offsets)
        {
            var input = CoreServices.InputSystem;
            var select = new MixedRealityInputAction(1, "Select", AxisType.Digital);
            ((PointerResult)_pointer.Result).CurrentPointerTarget = target;
            _app.Session.InFrame(() => input.RaisePointerDown(_pointer, select, Handedness.Right, _source));
            foreach (var offset in offsets)
            {
                _pointer.transform.position += offset;
                _app.Session.InFrame(() => input.RaisePointerDragged(_pointer, select, Handedness.Right, _source));
            }
            _app.Session.InFrame(() => input.RaisePointerUp(_pointer, select, Handedness.Right, _source));
            ((PointerResult)_pointer.Result).CurrentPointerTarget = null;
        }

        /// <summary>Aims the hand's ray at the object (the input system's focus moves onto it: it is hovered).</summary>
        public void Hover(GameObject target) =>
            _app.Session.InFrame(() => ((FocusProvider)CoreServices.InputSystem.FocusProvider).SetFocus(_pointer, target));

        /// <summary>Aims the hand's ray from the point along the direction and air taps on what it points at (a pointer click).</summary>
        public void Click(Vector3 from, Vector3 direction)
        {
            _pointer.transform.SetPositionAndRotation(from, Quaternion.LookRotation(direction));
            _app.Session.InFrame(() => CoreServices.InputSystem.RaisePointerClicked(_pointer, new MixedRealityInputAction(1, "Select", AxisType.Digital), 1, Handedness.Right, _source));
        }

        public void Dispose()
        {
            CoreServices.InputSystem.RaiseSourceLost(_source, _controller);
            Object.Destroy(_pointer.gameObject);
        }
    }
}
