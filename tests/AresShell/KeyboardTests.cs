/*
 * Takes the single keyboard the virtual keyboard holds, shows it and focuses a new input field.
 * Keys are pressed by triggering their click handlers, and the field's text is compared after each
 * group of presses. The finally block undoes any shift or symbol state and hides the keyboard,
 * because the same keyboard instance serves later tests.
 */
using System.Linq;
using CalriNia.ARES.Systems.Keyboards;
using Microsoft.MixedReality.Toolkit.UI;
using Tests.CalriNiaServices;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.AresShell
{
    /// <summary>
    /// The virtual keyboard: the keyboard mediator spawns one keyboard for the app's VirtualKeyboard; its keys type into the
    /// focused input field, Shift sends capitals, the symbol key switches the keys to their second values, Backspace deletes
    /// and Enter closes the keyboard.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class KeyboardTests
    {
        private readonly AresAppFixture _app;
        public KeyboardTests(AresAppFixture app) => _app = app;

        /// <summary>
        /// Finds the one key whose value matches, hidden keys included; Single throws, failing the
        /// test, if no key or several keys carry that value.
        /// </summary>
        private static void Press(KeyboardManager keyboard, string key) =>
            keyboard.GetComponentsInChildren<KeyButtonScript>(true).Single(k => k.keyValue == key).GetComponent<Interactable>().TriggerOnClick();

        [Fact]
        public void KeysTypeIntoTheFocusedFieldAndEnterClosesTheKeyboard()
        {
            Assert.True(_app.AllServicesInitialized);
            var virtualKeyboard = _app.Session.Container.Resolve<VirtualKeyboard>();
            KeyboardManager keyboard = virtualKeyboard.CurrentKeyboardManager;
            Assert.NotNull(keyboard);
            // The keyboard lives under the mediator's transform.
            Assert.Same(Object.FindObjectOfType<ARESKeyboardMediator>().transform, keyboard.transform.parent);

            var field = new GameObject("Name field").AddComponent<TMP_InputField>();
            bool closed = false;
            keyboard.CloseKeyboard += () => closed = true;
            keyboard.gameObject.SetActive(true);
            try
            {
                field.ActivateInputField();
                Press(keyboard, "a");
                Press(keyboard, "Shift");
                Press(keyboard, "d");
                Press(keyboard, "Space");
                Press(keyboard, "?123");
                Press(keyboard, "s");
                // Trace: a types a, Shift then d types D, Space adds a blank, and after ?123 the
                // key whose value is s types /, giving aD /.
                Assert.Equal("aD /", field.text);
                Press(keyboard, "Backspace");
                // Backspace removes only the last character.
                Assert.Equal("aD ", field.text);

                Press(keyboard, "Enter");
                Assert.True(closed);
                Assert.False(keyboard.gameObject.activeSelf);
            }
            finally
            {
                // Shift and the symbol key are toggles, so each is pressed again only if it is
                // still on, restoring the plain layout for later tests.
                if (keyboard.IsShifted) keyboard.PressShift();
                if (keyboard.IsShowingAdditionalKeys) keyboard.ShowAdditionalKeys();
                keyboard.gameObject.SetActive(false);
                Object.Destroy(field.gameObject);
            }
        }
    }
}
