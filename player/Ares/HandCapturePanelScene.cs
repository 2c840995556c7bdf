using System;
using System.Collections.Generic;
using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.ARES.Systems.Tools.HandCapture;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The hand capture panel (the tools window's hand capture tab) as its art holds it: the count-down drop-down's times and the
    /// hand drop-down's sides, each entry naming its key of the hand capture string table (the panel reads the chosen side from
    /// the key), with that table in every locale.
    /// </summary>
    public static class HandCapturePanelScene
    {
        static readonly (string Key, string Text)[] Hands =
            { ("TXT_TOOLS_HANDCAPTURE_BOTHHANDS", "Both hands"), ("TXT_TOOLS_HANDCAPTURE_LEFTHAND", "Left hand"), ("TXT_TOOLS_HANDCAPTURE_RIGHTHAND", "Right hand") };

        public static void Build(Func<Type, Component> sceneComponent)
        {
            var panel = GuiScene.Profile<HandCapturePanelGUIProfile>(sceneComponent(typeof(HandCapturePanelGUIMediator))).prefab;
            var times = new List<DropDownItemContainer>();
            foreach (var seconds in new[] { 3, 5, 10 }) times.Add(new DropDownItemContainer { Text = seconds + " s", UseLocaID = false, UseIcon = false });
            ((CanvasRegularDropDown)SerializedData.Get(panel, "_selectTimerDropDown")).RegularDropDownContainer.DropDownItems = times;
            var shared = ScriptableObject.CreateInstance<SharedTableData>();
            shared.TableCollectionName = "HandCapture";
            var hands = new List<DropDownItemContainer>();
            foreach (var (key, text) in Hands)
            {
                shared.AddKey(key);
                hands.Add(new DropDownItemContainer { Text = text, LocalizedString = new LocalizedString(shared.TableCollectionName, key), UseLocaID = false, UseIcon = false });
            }
            ((CanvasRegularDropDown)SerializedData.Get(panel, "_selectHandDropDown")).RegularDropDownContainer.DropDownItems = hands;
            foreach (var locale in LocalizationSettings.AvailableLocales.Locales)
            {
                var table = ScriptableObject.CreateInstance<StringTable>();
                table.SharedData = shared;
                table.LocaleIdentifier = locale.Identifier;
                foreach (var (key, text) in Hands) table.AddEntry(key, text);
                LocalizationSettings.StringDatabase.RegisterTable(table);
            }
        }
    }
}
