using System.Collections.Generic;
using _Absorber.App.Components.Virtual.Keyboard;
using _Absorber.Core.Languages;
using _Absorber.Infrastructure.InputManager.ActionMaps;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests.AbsorberApp
{
    // The virtual keyboard: selecting a field that opens the keyboard brings up the keyboard of
    // the field's layout; its keys type into the field through the layout's validator, and the
    // function keys edit, submit and close.
    [Collection(EngineCollection.Name)]
    public class VirtualKeyboardTests
    {
        private static Interactable Key(Transform keyboard, string value, KeyFunction function = KeyFunction.Nothing)
        {
            var go = TestScene.Inactive("Key " + (value ?? function.ToString()));
            go.transform.SetParent(keyboard, false);
            var interactable = go.AddComponent<Interactable>();
            go.AddComponent<ButtonConfigHelper>();
            var button = go.AddComponent<VirtualButton>();
            TestScene.Field(button, "data", value == null
                ? new List<ButtonData>()
                : new List<ButtonData> { new() { Language = Language.English, Value = value, ShiftValue = value } });
            TestScene.Field(button, "function", function);
            go.SetActive(true);
            return interactable;
        }

        [Fact]
        public void TheNumpadTypesIntoTheSelectedFieldAndRefusesASecondDecimalPoint()
        {
            EngineThread.Run(() =>
            {
                using var scene = new TestScene();
                ScriptableObject.CreateInstance<ActionMapContainer>().SetAsSingleton();

                // The numpad prefab, with the decimal validator its asset holds.
                var numpad = Engine.CreatePrefab("Keyboard_Numpad").AddComponent<VirtualKeyboardInstance>();
                numpad.KeyboardLayout = KeyboardLayouts.Keyboard_Numpad;
                numpad.InputValidator = new InputFieldValidationDecimal();
                var reference = new VirtualKeyboard.KeyboardReference();
                TestScene.Field(reference, "_layout", KeyboardLayouts.Keyboard_Numpad);
                TestScene.Field(reference, "_instance", numpad);

                var keyboardObject = TestScene.Inactive("VirtualKeyboard");
                TestScene.Field(keyboardObject.AddComponent<VirtualKeyboard>(), "_keyboardReferences", new[] { reference });
                keyboardObject.SetActive(true);
                var keys = keyboardObject.transform;
                Interactable one = Key(keys, "1"), two = Key(keys, "2"), five = Key(keys, "5"), dot = Key(keys, ".");
                var backspace = Key(keys, null, KeyFunction.Backspace);
                var enter = Key(keys, null, KeyFunction.Enter);
                var escape = Key(keys, null, KeyFunction.Escape);

                var fieldObject = TestScene.Inactive("Altitude");
                var field = fieldObject.AddComponent<VirtualInputField>();
                TestScene.Field(field, "_openKeyboardEvent", true);
                field.layout = KeyboardLayouts.Keyboard_Numpad;
                var submitted = new List<string>();
                field.onSubmit.AddListener(submitted.Add);
                fieldObject.SetActive(true);
                scene.Frames(1);

                Assert.Null(VirtualKeyboard.Instance.ActiveKeyboard);
                field.OnSelect(new BaseEventData(EventSystem.current));
                var shown = VirtualKeyboard.Instance.ActiveKeyboard;
                Assert.NotNull(shown);
                Assert.True(shown.gameObject.activeSelf);
                Assert.Equal(KeyboardLayouts.Keyboard_Numpad, shown.KeyboardLayout);

                foreach (var key in new[] { one, dot, five, dot, two })
                    key.TriggerOnClick();
                Assert.Equal("1.52", field.text);

                backspace.TriggerOnClick();
                Assert.Equal("1.5", field.text);

                enter.TriggerOnClick();
                Assert.Equal(new[] { "1.5" }, submitted);

                escape.TriggerOnClick();
                Assert.Null(VirtualKeyboard.Instance.ActiveKeyboard);
                Assert.False(shown.gameObject.activeSelf);
            });
        }
    }
}
