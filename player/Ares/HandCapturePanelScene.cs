using System;
using System.Collections.Generic;
using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.ARES.Systems.Tools.HandCapture;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The hand capture panel (the tools window's hand capture tab) as its art holds it: the count-down drop-down's times and the
    /// hand drop-down's sides, each entry naming its key of the hand capture string table (the panel reads the chosen side from
    /// the key), with that table in every locale. Its mediator's inspector: the toasts' strings of that table, the capture sound and
    /// the snapshot prefab (a blank mesh with its renderer, material, collider and hidden selection visual; injected; its manipulator's hover
    /// shows its hover UI with the delete button).
    /// </summary>
    public static class HandCapturePanelScene
    {
        static readonly (string Key, string Text)[] Hands =
            { ("TXT_TOOLS_HANDCAPTURE_BOTHHANDS", "Both hands"), ("TXT_TOOLS_HANDCAPTURE_LEFTHAND", "Left hand"), ("TXT_TOOLS_HANDCAPTURE_RIGHTHAND", "Right hand") };

        static readonly (string Field, string Key, string Text)[] Toasts =
        {
            ("_noHandsDetectedStrEvent", "TXT_TOOLS_HANDCAPTURE_NOHANDSDETECTED", "No hands detected"),
            ("_wrongHandSettingStrEvent", "TXT_TOOLS_HANDCAPTURE_WRONGHAND", "The chosen hand is not tracked"),
            ("_only5HandsAllowedStrEvent", "TXT_TOOLS_HANDCAPTURE_ONLY5HANDS", "Only 5 hand captures are allowed"),
        };

        public static void Build(Func<Type, Component> sceneComponent)
        {
            var mediator = sceneComponent(typeof(HandCapturePanelGUIMediator));
            var panel = GuiScene.Profile<HandCapturePanelGUIProfile>(mediator).prefab;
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
            foreach (var (field, key, _) in Toasts)
            {
                shared.AddKey(key);
                var toast = SceneTools.Child(field, mediator.gameObject).AddComponent<LocalizeStringEvent>();
                toast.StringReference = new LocalizedString(shared.TableCollectionName, key);
                SerializedData.Set(mediator, field, toast);
            }
            SerializedData.Set(mediator, "_handCaptureSound", SceneTools.Child("HandCaptureSound", mediator.gameObject).AddComponent<AudioSource>());
            var snapshot = Engine.CreatePrefab("HandSnapshot");
            var snapshotMesh = snapshot.AddComponent<MeshFilter>();
            var snapshotRenderer = snapshot.AddComponent<MeshRenderer>();
            var snapshotCollider = snapshot.AddComponent<SphereCollider>();
            var handSnapshot = snapshot.AddComponent<HandSnapshot>();
            SerializedData.Set(handSnapshot, "_meshFilter", snapshotMesh);
            SerializedData.Set(handSnapshot, "_meshRenderer", snapshotRenderer);
            SerializedData.Set(handSnapshot, "_collider", snapshotCollider);
            SerializedData.Set(handSnapshot, "_handMaterial", new Material(Shader.Find("Standard")));
            SerializedData.Set(handSnapshot, "_selectedObject", SceneTools.Child("Selected", snapshot));
            snapshot.AddComponent<Zenject.ZenAutoInjecter>();
            // Its hover UI under it: the delete button and lock toggle on the UI parent, shown while the manipulator hovers the snapshot.
            var ui = SceneTools.Child("HandSnapshotUi", snapshot).AddComponent<HandSnapshotUi>();
            var uiParent = SceneTools.Child("UiParent", ui.gameObject);
            SerializedData.Set(ui, "_uiParentObject", uiParent.transform);
            SerializedData.Set(ui, "_deleteButton", SceneTools.Child("DeleteButton", uiParent).AddComponent<Interactable>());
            var lockToggle = SceneTools.Child("LockButton", uiParent);
            lockToggle.AddComponent<Interactable>();
            // A HoloLens 2 button: the toggle swaps the material of its icon (blank art).
            var iconText = SceneTools.Child("IconAndText", lockToggle);
            SceneTools.Child("ButtonIcon", SceneTools.Child("OffsetAnchor", iconText)).AddComponent<MeshRenderer>();
            SerializedData.Set(lockToggle.AddComponent<PressableButtonHoloLens2>(), "movingButtonIconText", iconText.transform);
            SerializedData.Set(ui, "_lockUIToggleButton", lockToggle.AddComponent<UtilityBox.MixedReality.ToggleButton>());
            SerializedData.Set(ui, "_handSnapshot", handSnapshot);
            var manipulator = snapshot.AddComponent<ObjectManipulator>();
            UnityEventTools.AddPersistentListener(manipulator.OnHoverEntered, ui.ObjectManipulator_HoverEntered);
            UnityEventTools.AddPersistentListener(manipulator.OnHoverExited, ui.ObjectManipulator_HoverExited);
            SerializedData.Set(mediator, "_handSnapshotPrefab", handSnapshot);
            foreach (var locale in LocalizationSettings.AvailableLocales.Locales)
            {
                var table = ScriptableObject.CreateInstance<StringTable>();
                table.SharedData = shared;
                table.LocaleIdentifier = locale.Identifier;
                foreach (var (key, text) in Hands) table.AddEntry(key, text);
                foreach (var (_, key, text) in Toasts) table.AddEntry(key, text);
                LocalizationSettings.StringDatabase.RegisterTable(table);
            }
        }
    }
}
