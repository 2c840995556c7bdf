using System.Collections.Generic;
using CalriNia.ARES.GlobalGUI.VirtualKeyboard;
using CalriNia.ARES.Systems.Keyboards;
using CalriNia.ARES.Systems.UserActionsHistory;
using CalriNia.ARES.Systems.ViewDistance;
using Microsoft.MixedReality.Toolkit.UI;
using TMPro;
using UnityEngine;
using Zenject;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The ARES scene's objects that no installer field names, with the inspector values their scene file would hold: the
    /// application menu's log-saving button (PlayerLogSaverMediator, bound for injection as the scene's Zenject binding does) and
    /// link opener (URLOpener), the view-distance mediator with its clipping-sphere prefab, the keyboard mediator with the virtual
    /// keyboard prefab, and the undo/redo front (UndoRedoMediator). They start inactive and wake with the scene, after the
    /// SceneContext has injected them.
    /// </summary>
    public static class SceneTools
    {
        /// <summary>The keys of the virtual keyboard prefab: value, second (symbol) value, kind.</summary>
        static readonly (string value, string additional, KeyType type)[] Keys =
        {
            ("q", "1", KeyType.Character), ("w", "2", KeyType.Character), ("e", "3", KeyType.Character), ("a", "@", KeyType.Character),
            ("s", "/", KeyType.Character), ("d", "-", KeyType.Character), ("Shift", "", KeyType.Shift), ("?123", "", KeyType.AdditionalSymbols),
            ("Space", "", KeyType.Space), ("Backspace", "", KeyType.Backspace), ("Enter", "", KeyType.Enter),
        };

        public static void Build(SceneContext sceneContext, GameObject sceneRoot, List<GameObject> sceneObjects)
        {
            var tools = new GameObject("Tools");
            tools.SetActive(false);
            tools.transform.SetParent(sceneRoot.transform, false);
            sceneObjects.Add(tools);
            GameObject Child(string name, GameObject parent)
            {
                var child = new GameObject(name);
                child.transform.SetParent(parent.transform, false);
                return child;
            }

            // Application menu: "save log" and the link buttons.
            var logSaver = Child("PlayerLogSaver", tools).AddComponent<PlayerLogSaverMediator>();
            var saveLog = Child("SaveLogButton", logSaver.gameObject);
            saveLog.AddComponent<UnityEngine.UI.Button>();
            saveLog.AddComponent<SaveLogButton>();
            sceneContext.PreInstall += () => sceneContext.Container.Bind<PlayerLogSaverMediator>().FromInstance(logSaver);
            Child("URLOpener", tools).AddComponent<URLOpener>();

            // View distance: the clipping sphere spawned under the camera's parent while no remote device streams.
            var viewDistancePrefab = Engine.CreatePrefab("ViewDistanceClipping");
            var sphere = new GameObject("ClippingSphere");
            sphere.transform.SetParent(viewDistancePrefab.transform, false);
            sphere.AddComponent<MeshFilter>();
            sphere.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Universal Render Pipeline/Unlit")) { name = "ViewDistancePulse" };
            sphere.AddComponent<ViewDistancePulseShaderHandler>();
            var clipping = viewDistancePrefab.AddComponent<ViewDistanceClippingManager>();
            SerializedData.Set(clipping, "_sphereClipping", sphere);
            SerializedData.Set(clipping, "_scaleFactor", 15f);
            var viewDistance = Child("ViewDistanceMediator", tools).AddComponent<ViewDistanceMediator>();
            SerializedData.Set(viewDistance, "_viewDistancePrefab", viewDistancePrefab);

            // Keyboards: the mediator spawns the virtual keyboard prefab for VirtualKeyboard.
            var keyboardPrefab = Engine.CreatePrefab("ARESVirtualKeyboard");
            var manager = keyboardPrefab.AddComponent<KeyboardManager>();
            keyboardPrefab.AddComponent<ARESVirtualKeyboard>().KeyboardManager = manager;
            foreach (var (value, additional, type) in Keys)
            {
                var key = new GameObject("Key " + value);
                key.transform.SetParent(keyboardPrefab.transform, false);
                key.AddComponent<Interactable>();
                key.AddComponent<CalriNia.VeldeLin.Definitions.UserInterface.CalriNiaAction>();
                var label = new GameObject("Label");
                label.transform.SetParent(key.transform, false);
                var script = key.AddComponent<KeyButtonScript>();
                script.keyType = type;
                script.keyValue = value;
                script.keyAdditionalValue = additional;
                script.targetTextKey = label.AddComponent<TextMeshProUGUI>();
            }
            var keyboards = Child("ARESKeyboardMediator", tools).AddComponent<ARESKeyboardMediator>();
            SerializedData.Set(keyboards, "_aresVirtualKeyboard", keyboardPrefab.GetComponent<ARESVirtualKeyboard>());

            // The undo/redo front of the user actions history.
            Child("UndoRedoMediator", tools).AddComponent<UndoRedoMediator>();
        }
    }
}
