/*
 * Exercises MRTK-based helpers on scene objects built in code: manipulation constraints, a
 * radio-style toggle group, the in-headset debug console, and a component that places a target on
 * the top of a mesh. Each test creates its GameObjects inactive, writes private serialized fields
 * through SetField, and only then activates them, so the components start up with their references
 * already in place. CreatePressableButton builds the child hierarchy a pressable button expects
 * before its Interactable is added. The assertions read back positions, scales, toggle states,
 * button text and event arguments.
 */
using System.Collections.Generic;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using TMPro;
using UnityEngine;
using UtilityBox;
using UtilityBox.MixedReality;
using Xunit;

namespace Tests.Utilities
{
    /// <summary>036: the MRTK helpers on scene objects.</summary>
    [Collection(EngineCollection.Name)]
    public class MrtkHelperTests : EngineTest
    {
        [Fact]
        public void ConstraintsFreezeAndClamp_RadioGroupKeepsOneToggle_LogConsoleShowsTheLog()
        {
            var model = new GameObject("Model");
            var move = model.AddComponent<MoveAxisConstraint>();
            var scale = model.AddComponent<MinMaxScaleConstraint>();
            // Movement is frozen before Initialize records the model's transform, so any later
            // position is pulled back to that recorded origin.
            move.FreezeMovement(true);
            scale.ClampScale(0.5f, 2f, false);
            move.Initialize(new MixedRealityTransform(model.transform));
            // Worked case: the manipulated position (1, 2, 3) returns to zero because the model
            // sits at the origin, and scale 5 on every axis is clamped to the 0.5 to 2 range,
            // giving 2.
            var manipulated = new MixedRealityTransform(new Vector3(1, 2, 3), Quaternion.identity, Vector3.one * 5);
            move.ApplyConstraint(ref manipulated);
            scale.ApplyConstraint(ref manipulated);
            Assert.Equal(Vector3.zero, manipulated.Position);
            Assert.Equal(Vector3.one * 2, manipulated.Scale);
            // A frozen scale of 1 replaces the earlier clamp, so the scale of 2 left by the last
            // step becomes 1.
            scale.FreezeScale(1f);
            scale.ApplyConstraint(ref manipulated);
            Assert.Equal(Vector3.one, manipulated.Scale);

            // Three toggle buttons in one radio group.
            var group = new GameObject("Group");
            // The group stays inactive until _interactableButtons is injected, so the radio
            // component never starts up with an empty button array.
            group.SetActive(false);
            var buttons = new Interactable[3];
            for (var i = 0; i < buttons.Length; i++)
            {
                buttons[i] = new GameObject("Toggle" + i).AddComponent<Interactable>();
                // Two dimensions make each Interactable a toggle, which is why IsToggled can be
                // read below.
                buttons[i].NumOfDimensions = 2;
                buttons[i].transform.SetParent(group.transform, false);
            }
            var radio = group.AddComponent<SelectOneToggleFromMany>();
            SetField(radio, "_interactableButtons", buttons);
            group.SetActive(true);
            var changes = new List<int>();
            // Subscribing before Initialize means the initial selection is recorded as well, so
            // changes ends as 1 from Initialize(1), then 2 from the click.
            radio.OnToggleChangedEvent += (_, index) => changes.Add(index);
            radio.Initialize(1);
            Assert.Equal(new[] { false, true, false }, System.Array.ConvertAll(buttons, b => b.IsToggled));
            // Clicking toggle 2 while toggle 1 is on must leave exactly one toggle on.
            buttons[2].TriggerOnClick();
            Assert.Equal(new[] { false, false, true }, System.Array.ConvertAll(buttons, b => b.IsToggled));
            Assert.Equal(new[] { 1, 2 }, changes);

            // The in-headset console: its button shows ON/OFF and the log goes into its text.
            var console = new GameObject("DebugConsole");
            // The console object stays inactive until its text, button, input field and character
            // limit are injected.
            console.SetActive(false);
            var consoleText = new GameObject("ConsoleText").AddComponent<TextMeshPro>();
            consoleText.transform.SetParent(console.transform, false);
            var logButton = CreatePressableButton("LogButton", console.transform);
            var input = new GameObject("Input").AddComponent<TMP_InputField>();
            input.transform.SetParent(console.transform, false);
            var debugConsole = console.AddComponent<DebugConsoleXR>();
            SetField(debugConsole, "_consoleText", consoleText);
            SetField(debugConsole, "_toggleLogBtn", logButton);
            SetField(debugConsole, "_inputField", input);
            SetField(debugConsole, "_maxCharCount", 500);
            console.SetActive(true);
            // The log starts switched off: the button reads OFF and the console text object is
            // hidden.
            Assert.Equal("OFF", logButton.GetButtonText().text);
            Assert.False(consoleText.gameObject.activeSelf);
            logButton.TriggerOnClick();
            Assert.Equal("ON", logButton.GetButtonText().text);
            Assert.True(consoleText.gameObject.activeSelf);
            // With logging on, a warning is appended to the console text on a new line with a
            // "Warning: " prefix.
            Debug.LogWarning("drone lost");
            Assert.EndsWith("\nWarning: drone lost", consoleText.text);
            string typed = null;
            // The callback is static on DebugConsoleXR, and setting the input field's text must
            // invoke it with the new value.
            DebugConsoleXR.InputFieldValueChanged = text => typed = text;
            input.text = "127.0.0.1";
            Assert.Equal("127.0.0.1", typed);
        }

        [Fact]
        public void RadioGroup_ClickingTheSelectedToggleReportsTheDefaultToggle()
        {
            var group = new GameObject("Group");
            group.SetActive(false);
            var buttons = new Interactable[3];
            for (var i = 0; i < buttons.Length; i++)
            {
                buttons[i] = new GameObject("Toggle" + i).AddComponent<Interactable>();
                buttons[i].NumOfDimensions = 2;
                buttons[i].transform.SetParent(group.transform, false);
            }
            var radio = group.AddComponent<SelectOneToggleFromMany>();
            SetField(radio, "_interactableButtons", buttons);
            // Toggle 1 is made the default while toggle 2 is chosen at Initialize, so the two
            // differ.
            SetField(radio, "_defaultSelectedButtonIndex", 1);
            group.SetActive(true);
            var changes = new List<(Interactable, int)>();
            radio.OnToggleChangedEvent += (button, index) => changes.Add((button, index));
            // With false as the second argument, the initial selection raises no event, as the
            // single entry asserted in changes shows.
            radio.Initialize(2, false);

            // The selected toggle clicked again turns off: the group and the event both go back to the default toggle.
            buttons[2].TriggerOnClick();
            Assert.Equal(new[] { false, true, false }, System.Array.ConvertAll(buttons, b => b.IsToggled));
            Assert.Equal(new[] { (buttons[1], 1) }, changes);
        }

        [Fact]
        public void StayOnMeshTop_SitsOnTheBoundsTopAtTheCameraSideAndFacesTheCamera()
        {
            // The MainCamera tag is what lets Camera.main find this camera.
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            camera.transform.position = new Vector3(0, 1, -10);
            var box = new GameObject("Box");
            // The box stays inactive until its mesh and the target are set, so StayOnMeshTop first
            // runs with both.
            box.SetActive(false);
            // The vertices span -1 to 1 on every axis, so the bounds have extent 1, and with the
            // box at y = 2 the world top is y = 3.
            var mesh = new Mesh
            {
                vertices = new[] { new Vector3(-1, -1, -1), new Vector3(1, 1, 1), new Vector3(-1, 1, 1) },
                triangles = new[] { 0, 1, 2 },
            };
            mesh.RecalculateBounds();
            box.AddComponent<MeshFilter>().sharedMesh = mesh;
            box.AddComponent<MeshRenderer>();
            box.transform.position = new Vector3(0, 2, 0);
            var label = new GameObject("Label");
            var stay = box.AddComponent<StayOnMeshTop>();
            stay.TargetObject = label;
            box.SetActive(true);
            Frames(2);

            // Top of the bounds (y = 3), moved by the bounds' z extent towards the camera; turned to face it.
            Assert.Equal(3f, label.transform.position.y, 3);
            // The camera sits at z = -10, so a shift of one z extent toward it gives z = -1, with
            // a little tolerance.
            Assert.InRange(label.transform.position.z, -1f, -0.9f);
            // A camera on the -z side means the label turns 180 degrees about y to face it.
            Assert.Equal(180f, label.transform.eulerAngles.y, 1);
        }

        /// <summary>
        /// The console test reads ON/OFF back through GetButtonText, so a TextMeshPro is placed
        /// under IconAndText, and movingButtonIconText points at that child before Interactable is
        /// added.
        /// </summary>
        private static Interactable CreatePressableButton(string name, Transform parent)
        {
            var button = new GameObject(name);
            button.transform.SetParent(parent, false);
            var iconAndText = new GameObject("IconAndText");
            iconAndText.transform.SetParent(button.transform, false);
            new GameObject("Text").AddComponent<TextMeshPro>().transform.SetParent(iconAndText.transform, false);
            var pressable = button.AddComponent<PressableButtonHoloLens2>();
            SetField(pressable, "movingButtonIconText", iconAndText.transform);
            return button.AddComponent<Interactable>();
        }

        /// <summary>
        /// GetField with NonPublic skips private fields declared on base classes, so the loop
        /// climbs BaseType until a match is found; if no type declares the name, field stays null
        /// and SetValue throws.
        /// </summary>
        private static void SetField(object target, string name, object value)
        {
            var type = target.GetType();
            System.Reflection.FieldInfo field = null;
            for (; field == null && type != null; type = type.BaseType)
                field = type.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
            field.SetValue(target, value);
        }
    }
}
