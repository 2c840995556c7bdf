using System.Collections.Generic;
using System.Linq;
using _Absorber.App.Components.Virtual.Keyboard;
using _Absorber.Core.Languages;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>
    /// The start scene's virtual keyboard (006) with the keyboard prefabs it spawns for the scene's fields (their assets are not
    /// in the repo; the plainest layouts are built here): the full keyboard (digits, English letters, '.', '-', space; no
    /// validation) with shift, backspace, delete, enter and escape, and the numpad (digits, '.', '-') that a field with a
    /// keyboard of its own opens, with backspace, delete, enter and escape.
    /// </summary>
    internal static class AbsorberVirtualKeyboard
    {
        public static void AddToStart()
        {
            var keys = new List<string>();
            for (var digit = '0'; digit <= '9'; digit++) keys.Add(digit.ToString());
            for (var letter = 'a'; letter <= 'z'; letter++) keys.Add(letter.ToString());
            keys.AddRange(new[] { ".", "-", " " });

            var full = Keyboard("Keyboard_Full", KeyboardLayouts.Full, new InputFieldValidationNone(), keys,
                KeyFunction.Shift, KeyFunction.Backspace, KeyFunction.Delete, KeyFunction.Enter, KeyFunction.Escape);

            var numpad = Keyboard("Keyboard_Numpad", KeyboardLayouts.Keyboard_Numpad, new InputFieldValidationNone(), keys.Where(key => !char.IsLetter(key[0]) && key != " ").ToList(),
                KeyFunction.Backspace, KeyFunction.Delete, KeyFunction.Enter, KeyFunction.Escape);

            var keyboard = new GameObject("VirtualKeyboard");
            keyboard.SetActive(false);
            AbsorberScenes.Set(keyboard.AddComponent<VirtualKeyboard>(), "_keyboardReferences", new[] { Reference(full), Reference(numpad) });
            keyboard.SetActive(true);
        }

        static VirtualKeyboard.KeyboardReference Reference(VirtualKeyboardInstance instance)
        {
            var reference = new VirtualKeyboard.KeyboardReference();
            AbsorberScenes.Set(reference, "_layout", instance.KeyboardLayout);
            AbsorberScenes.Set(reference, "_instance", instance);
            return reference;
        }

        static VirtualKeyboardInstance Keyboard(string name, KeyboardLayouts layout, IInputFieldValidation validator, List<string> keys,
            params KeyFunction[] functions)
        {
            var prefab = Engine.CreatePrefab(name);
            var instance = prefab.AddComponent<VirtualKeyboardInstance>();
            instance.KeyboardLayout = layout;
            instance.InputValidator = validator;
            foreach (var key in keys)
                Key(prefab, "Key " + key, new ButtonData { Language = Language.English, Value = key, ShiftValue = key.ToUpperInvariant() });
            foreach (var function in functions)
                Key(prefab, "Key " + function, null, function);
            return instance;
        }

        static void Key(GameObject keyboard, string name, ButtonData? data, KeyFunction function = KeyFunction.Nothing)
        {
            var key = AbsorberScenes.Child(keyboard, name);
            key.AddComponent<Interactable>();
            key.AddComponent<ButtonConfigHelper>();
            var button = key.AddComponent<VirtualButton>();
            AbsorberScenes.Set(button, "data", data is { } value ? new List<ButtonData> { value } : new List<ButtonData>());
            AbsorberScenes.Set(button, "function", function);
        }
    }
}
