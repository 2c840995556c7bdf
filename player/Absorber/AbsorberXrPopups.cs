/*
 * Builds the start scene's message popup prefab and the PopupCreator that uses it. The prefab's
 * handler gets a title, two message variants (regular and buttonless, each an object plus its
 * text), a severity icon renderer with a sprite per message type, and three buttons. The creator
 * receives the handler and a popup area created under itself. Every reference goes in through
 * AbsorberScenes.Set by serialized field name.
 */
using System.Collections.Generic;
using _Absorber.App.Components.UI.Menu.Popup.Utility;
using _Absorber.Core.Popup;
using _Absorber.MRTK2App.UI.Popup;
using _Absorber.MRTK2App.UI.Popup.Handler;
using _Absorber.MRTK2App.Utility.AbstractionLinks;
using Microsoft.MixedReality.Toolkit.UI;
using TMPro;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>
    /// The XR popups of the start scene: 015's popup creator, which takes the app's popup requests from the Doozy popup
    /// stream, and its message popup prefab (title, message, severity icon, ok / cancel / dismiss buttons).
    /// </summary>
    internal static class AbsorberXrPopups
    {
        public static void Add()
        {
            var prefab = Engine.CreatePrefab("MessagePopup");
            var handler = prefab.AddComponent<MessagePopupMRTKHandler>();
            AbsorberScenes.Set(handler, "title", AbsorberScenes.Child(prefab, "Title").AddComponent<TextMeshPro>());
            var regular = AbsorberScenes.Child(prefab, "RegularMessage");
            AbsorberScenes.Set(handler, "regularMessage", regular);
            AbsorberScenes.Set(handler, "message", regular.AddComponent<TextMeshPro>());
            var buttonless = AbsorberScenes.Child(prefab, "ButtonlessMessage");
            AbsorberScenes.Set(handler, "buttonlessMessage", buttonless);
            AbsorberScenes.Set(handler, "messageButtonless", buttonless.AddComponent<TextMeshPro>());
            AbsorberScenes.Set(handler, "icon", AbsorberScenes.Child(prefab, "Icon").AddComponent<SpriteRenderer>());
            var icons = ScriptableObject.CreateInstance<SeverityIconHolder>();
            icons.SeverityIcons = new Dictionary<PopupMessageType, Sprite>();
            // Each of the four message types gets its own 8 × 8 sprite with its pivot at the
            // bottom-left corner, so a lookup by any of these types finds an entry.
            foreach (var type in new[] { PopupMessageType.None, PopupMessageType.Info, PopupMessageType.Warning, PopupMessageType.Error })
                icons.SeverityIcons[type] = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero);
            AbsorberScenes.Set(handler, "iconHolder", icons);
            var buttons = AbsorberScenes.Child(prefab, "Buttons");
            AbsorberScenes.Set(handler, "buttons", buttons);
            // Each name yields a child and two handler fields; for example, "ok" makes child
            // "okButton", sets okButton to its link and sets okButtonObject to the GameObject.
            foreach (var name in new[] { "ok", "cancel", "dismiss" })
            {
                var button = AbsorberScenes.Child(buttons, name + "Button");
                button.AddComponent<PressableButton>();
                var link = button.AddComponent<MrtkCheckboxButtonLink>();
                // The link's button is the PressableButton added just before, fetched back because
                // the AddComponent result was not kept.
                AbsorberScenes.Set(link, "button", button.GetComponent<PressableButton>());
                AbsorberScenes.Set(link, "interactable", button.AddComponent<Interactable>());
                AbsorberScenes.Set(link, "buttonText", button.AddComponent<TextMeshPro>());
                AbsorberScenes.Set(handler, name + "Button", link);
                AbsorberScenes.Set(handler, name + "ButtonObject", button);
            }

            var creatorObject = new GameObject("PopupCreator");
            // The creator is inactive while its references are set, so MRTKPopupCreator's Awake
            // and OnEnable already see the handler and area.
            creatorObject.SetActive(false);
            var creator = creatorObject.AddComponent<MRTKPopupCreator>();
            AbsorberScenes.Set(creator, "messagePopup", handler);
            AbsorberScenes.Set(creator, "popupArea", AbsorberScenes.Child(creatorObject, "PopupArea").transform);
            creatorObject.SetActive(true);
        }
    }
}
