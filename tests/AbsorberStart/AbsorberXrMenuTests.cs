using System.Collections.Generic;
using System.IO;
using System.Linq;
using _Absorber.App.Components.Virtual.Keyboard;
using _Absorber.App.Network.Components;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Services.Weather;
using _Absorber.Core.Services.Weather.Data;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.SaveAndLoad;
using _Absorber.Infrastructure.Maps.Services.Tiles.Texture;
using _Absorber.MRTK2App.Utility.AbstractionLinks;
using _Absorber.Settings.Raw;
using Absorber.Player;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.UI;
using Newtonsoft.Json.Linq;
using Tests.Absorber;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests.AbsorberStart
{
    /// <summary>The XR menus of `player absorber -AppMode DeveloperMode`, opened from the palm-up hand menu (015, 006).</summary>
    public partial class AbsorberStartTests
    {
        static GameObject HandMenu() => GameObject.Find("HandMenu").transform.Find("Content").gameObject;

        /// <summary>The user turns a palm up and presses the hand menu's entry: the menu it opens.</summary>
        static GameObject OpenFromHandMenu(AbsorberSession session, string entry, string menu)
        {
            XrHand.Raise(70f);
            Assert.True(session.RunUntil(() => HandMenu().activeSelf), "the hand menu did not show");
            XrHand.Press(HandMenu(), entry);
            var opened = GameObject.Find(menu);
            Assert.NotNull(opened);
            return opened;
        }

        /// <summary>The user holds the advance gesture: the settings menu shows while it is held (on the raised palm the hand menu's
        /// palm-up constraint holds only while the palm faces the camera).</summary>
        static GameObject OpenSettings(AbsorberSession session)
        {
            XrHand.Raise(70f).AdvanceGesture();
            Assert.True(session.RunUntil(() => GameObject.Find("SettingsMenu") != null), "the settings did not show");
            return GameObject.Find("SettingsMenu");
        }

        /// <summary>The user pokes the input field: the virtual keyboard shows, and its keys type the text.</summary>
        static VirtualKeyboardInstance Type(VirtualInputField field, string text)
        {
            field.OnPointerDown(new PointerEventData(EventSystem.current));
            var keyboard = VirtualKeyboard.Instance.ActiveKeyboard;
            Assert.True(keyboard != null && keyboard.gameObject.activeSelf, "the keyboard did not show");
            // The user reaches for the keys in a later frame (they wake with the keyboard).
            Engine.Tick();
            foreach (var key in text) XrHand.Press(keyboard.gameObject, "Key " + key);
            return keyboard;
        }

        [Fact]
        public void TheHandMenuShowsWhileThePalmIsTurnedUpAndItsEntriesOpenAndCloseTheXrMenus()
        {
            var session = StartXrWithMap();
            Assert.False(HandMenu().activeSelf);
            var hand = XrHand.Raise(70f);
            Assert.True(session.RunUntil(() => HandMenu().activeSelf), "the hand menu did not show");
            // Laid out for the left hand, mirrored for the right one that is tracked.
            Assert.Equal(-0.1f, HandMenu().transform.localPosition.x, 4);

            XrHand.Press(HandMenu(), "Layers");
            var layers = GameObject.Find("LayersMenu");
            Assert.NotNull(layers);
            XrHand.Press(HandMenu(), "Layers");
            Assert.False(layers.activeSelf);

            hand.Turn(0f);
            Assert.True(session.RunUntil(() => !HandMenu().activeSelf), "the hand menu stayed");
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheLayersMenuListsTheServedImageryLayersSixAtATimeAndItsCheckboxesSwitchThem()
        {
            var names = new[] { "Roads", "Buildings", "Terrain", "Rivers", "Borders", "Satellite" };
            using var files = new LoopbackFileServer(new Dictionary<string, byte[]>
            {
                ["/Services.json"] = Utf8(new JArray(names.Select(name => new JObject
                {
                    ["Type"] = "TextureLayer", ["ServiceName"] = name, ["Provider"] = "WebMercator", ["UriTemplate"] = "http://127.0.0.1:1/{z}/{x}/{y}"
                })).ToString())
            });
            var session = StartXrWithMap(files: files);
            var menu = OpenFromHandMenu(session, "Layers", "LayersMenu");
            var grid = menu.transform.Find("Grid");
            GameObject Entry(string name) => Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i).gameObject).Single(e => e.name == name);
            // Each group also lists its "None" layer (no imagery, no elevation); the active vector group has no layer here.
            Assert.True(session.RunUntil(() => grid.childCount == 3 + 2 + names.Length), "the layers were not listed");
            bool Shown(string name) => Entry(name).activeSelf;
            Assert.True(session.RunUntil(() => Shown("Elevation") && Shown("Texture") && !Shown("Roads")), "the groups were not shown");

            // The imagery group opens onto its layers, sorted by name, under the other groups: six entries fit the menu.
            XrHand.Press(grid.gameObject, "Texture");
            Assert.True(session.RunUntil(() => new[] { "Active Vector Layer", "Elevation", "Texture", "Borders", "Buildings" }.All(Shown) && !Shown("Rivers")),
                "the window was not filled");
            var down = menu.transform.Find("Down").GetComponent<Interactable>();
            Assert.True(down.IsEnabled);
            for (var step = 0; step < 4; step++) down.TriggerOnClick();
            Assert.True(session.RunUntil(() => !Shown("Elevation") && !Shown("Borders") && new[] { "Buildings", "Roads", "Satellite", "Terrain" }.All(Shown)),
                "the list did not scroll");
            Assert.False(down.IsEnabled);

            // A checkbox switches its layer for the session.
            var layers = MonoBehaviourSingleton<TextureServiceManager>.Instance;
            var before = layers.GetLayerState("Rivers");
            Entry("Rivers").GetComponent<MrtkCheckboxButtonLink>().TriggerClick();
            Assert.True(session.RunUntil(() => layers.GetLayerState("Rivers") != before), "the layer was not switched");
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void WithTheDebugGuiShownTheUserTypesTheAddressOnTheVirtualKeyboardAndHostsFromTheLobby()
        {
            // The bootstrapper starts no session while the debug GUI shows: the lobby does.
            var session = StartXr(s => s["HideDebugGUI"] = false);
            for (var frame = 0; frame < 5; frame++) Engine.Tick();
            Assert.False(NetworkManager.Singleton.IsListening);
            var lobby = Object.FindFirstObjectByType<Lobby>();
            var address = lobby.GetComponentInChildren<VirtualInputField>();

            var keyboard = Type(address, "127.0.0.3");
            XrHand.Press(keyboard.gameObject, "Key Backspace");
            XrHand.Press(keyboard.gameObject, "Key 2");
            Assert.Equal("127.0.0.2", address.text);
            XrHand.Press(keyboard.gameObject, "Key Escape");
            Assert.Null(VirtualKeyboard.Instance.ActiveKeyboard);
            Assert.False(keyboard.gameObject.activeSelf);

            var hosting = Time.time;
            XrHand.Press(lobby.gameObject, "Host");
            Assert.True(session.RunUntil(() => NetworkManager.Singleton.IsHost), "the lobby did not host");
            Assert.Equal(("127.0.0.2", (ushort)7777), (session.Transport.ConnectionData.Address, session.Transport.ConnectionData.Port));
            Assert.Equal("127.0.0.2", session.Transport.ConnectionData.ServerListenAddress);
            // The session's scene loads and the lobby steps aside.
            Assert.True(session.RunUntil(() => MainSceneLoaded() && !lobby.gameObject.activeSelf), "the lobby stayed");
            // Five seconds of frames after the press, the lobby stops networking unless a session runs: the host's goes on.
            Assert.True(session.RunUntil(() => Time.time > hosting + 5.5f, 15));
            Assert.True(NetworkManager.Singleton.IsHost);
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void AFieldWithANumpadOfItsOwnOpensThatNumpadWhenPokedAndTypesOnIt()
        {
            var session = StartXr();
            for (var frame = 0; frame < 5; frame++) Engine.Tick();
            // A field that comes with its own numpad, and so has no layout of its own.
            var numpad = new GameObject("AltitudeNumpad");
            numpad.SetActive(false);
            var own = numpad.AddComponent<VirtualKeyboardInstance>();
            own.KeyboardLayout = KeyboardLayouts.Keyboard_Numpad;
            own.InputValidator = new InputFieldValidationNone();
            var field = new GameObject("Altitude").AddComponent<VirtualInputField>();
            SetInspector(field, "_openKeyboardEvent", true);
            field.HasDedicatedKeyboard = true;
            field.dedicatedKeyboard = own;

            field.OnPointerDown(new PointerEventData(EventSystem.current));
            Assert.Same(own, VirtualKeyboard.Instance.ActiveKeyboard);
            Assert.True(numpad.activeSelf);
            VirtualKeyboard.Instance.PressKey(new ButtonData { Value = "5", ShiftValue = "5" });
            Assert.Equal("5", field.text);
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheMapsInputBindingsComeBackOnOnceTheLobbyTheUserTypedInHasSteppedAside()
        {
            var session = StartXr(s => s["HideDebugGUI"] = false);
            for (var frame = 0; frame < 5; frame++) Engine.Tick();
            var lobby = Object.FindFirstObjectByType<Lobby>();
            var input = ((_Absorber.Infrastructure.InputManager.InputMapping)typeof(_Absorber.Infrastructure.InputManager.ActionMaps.ActionMapContainer)
                .GetField("_controller", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!
                .GetValue(_Absorber.Infrastructure.InputManager.ActionMaps.ActionMapContainer.Instance)).asset;

            // Typing in the address field holds the bindings off.
            var keyboard = Type(lobby.GetComponentInChildren<VirtualInputField>(), "127.0.0.2");
            Assert.False(input.FindActionMap("WorldMap").enabled);
            XrHand.Press(keyboard.gameObject, "Key Escape");
            XrHand.Press(lobby.gameObject, "Host");
            Assert.True(session.RunUntil(() => MainSceneLoaded() && !lobby.gameObject.activeSelf), "the lobby stayed");
            Assert.True(input.FindActionMap("WorldMap").enabled);
            Assert.True(input.FindActionMap("Camera").enabled);
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void WithoutTheSimulationModuleTheSimulationPanelsButtonsStayDisabled()
        {
            var session = StartXrWithMap();
            var panel = OpenFromHandMenu(session, "Simulation", "SimulationPanel");
            Engine.Tick();
            var buttons = new[] { "Foldout", "SimulationControls/Play", "SimulationControls/Pause", "SimulationControls/Stop" }
                .Select(path => panel.transform.Find(path).GetComponent<MrtkCheckboxButtonLink>()).ToArray();
            Assert.All(buttons, b => Assert.False(b.GetComponent<Interactable>().IsEnabled, b.name));
            Assert.False(panel.transform.Find("SimulationControls").gameObject.activeSelf);

            // A simulation starting changes nothing: the panel does not listen without the module.
            AbsorberUIEventHandler.Instance.InvokeEvent(EventUIType.AllModulesDeactivated, true);
            Engine.Tick();
            Assert.All(buttons, b => Assert.False(b.GetComponent<Interactable>().IsEnabled, b.name));
            var clicks = 0;
            buttons[1].OnButtonClick += _ => clicks++;
            XrHand.Press(panel, "SimulationControls/Play");
            XrHand.Press(panel, "Foldout");
            Assert.Equal(0, clicks);
            Assert.False(panel.transform.Find("SimulationControls").gameObject.activeSelf);
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheSettingsShowWhileTheAdvanceGestureIsHeldAndOnlyTheTabsTheLicenceGrantsOpen()
        {
            var session = StartXrWithMap();
            var settings = OpenSettings(session);
            var general = settings.transform.Find("GeneralTab").GetComponent<Interactable>();
            var simulation = settings.transform.Find("SimulationTab").GetComponent<Interactable>();
            // The first tab the licence leaves opens.
            Assert.True(session.RunUntil(() => general.IsToggled), "no tab was selected");
            Assert.True(settings.transform.Find("GeneralPanel").gameObject.activeSelf);
            Assert.False(simulation.IsEnabled);
            simulation.TriggerOnClick();
            Assert.False(settings.transform.Find("SimulationPanel").gameObject.activeSelf);
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheGeneralSettingsSwitchTheHandVisualsTakeASnapshotAndSimulateTheWeather()
        {
            var session = StartXrWithMap();
            var general = OpenSettings(session).transform.Find("GeneralPanel").gameObject;
            var hands = MixedRealityToolkit.Instance.ActiveProfile.InputSystemProfile.HandTrackingProfile;

            // The toggles reach the toolkit's hand-tracking profile through the MRTK core-services asset.
            XrHand.Press(general, "HandMesh");
            Assert.True(hands.EnableHandMeshVisualization);
            XrHand.Press(general, "HandJoints");
            XrHand.Press(general, "HandMesh");
            Assert.False(hands.EnableHandMeshVisualization);
            Assert.True(hands.EnableHandJointVisualization);

            // The snap camera writes a PNG of its view into the cache at the end of the frame.
            XrHand.Press(general, "Snapshot");
            Assert.True(session.RunUntil(() => Directory.GetFiles(DataPath.CachedDataPath, "Snapshot_*.png").Length == 1), "no snapshot");
            var png = File.ReadAllBytes(Directory.GetFiles(DataPath.CachedDataPath, "Snapshot_*.png").Single());
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4).ToArray());
            // Its render target is let go: the one active before the capture is active again.
            Assert.Null(RenderTexture.active);

            // A picked condition is raised as the weather: 25 degrees Celsius and the condition group's id.
            var weather = new List<WeatherData>();
            AbsorberUIEventHandler.Instance.SubscribeToEvent(EventUIType.WeatherUpdated, e => weather.Add((WeatherData)e.Data));
            var dropdown = general.transform.Find("SimulatedWeather").GetComponent<TMP_Dropdown>();
            dropdown.value = dropdown.options.FindIndex(o => o.text == "Snow");
            var snow = Assert.Single(weather);
            Assert.Equal(("Snow", 25f, TemperatureUnit.Celsius), (snow.WeatherCondition, snow.Temperature, snow.Unit));
            Assert.Equal(WeatherDataBind.WeatherGroups.Snow, WeatherDataBind.IdToGroup(snow.WeatherConditionId));
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void WithoutTheSaveLoadModuleASaveTheUserNamesIsTakenAsDoneButWritesNoFile()
        {
            // A server that has loaded its content keeps a saves folder.
            using var files = ContentFiles();
            var session = StartXrWithMap(files: files);
            Assert.True(session.RunUntil(() => Directory.Exists(Path.Combine(DataPath.CachedDataPath, "Saves"))), "no saves folder");
            var menu = OpenFromHandMenu(session, "Saves", "SaveAndLoadMenu");
            Engine.Tick();
            XrHand.Press(menu, "Add");
            var form = menu.transform.Find("NewSave").gameObject;
            Assert.True(session.RunUntil(() => form.activeSelf), "the new-save form did not show");
            var name = form.GetComponentInChildren<VirtualInputField>();
            var keyboard = Type(name, "briefing");
            XrHand.Press(keyboard.gameObject, "Key Escape");
            Assert.Equal("Briefing", name.text);

            XrHand.Press(form, "Save");
            // The menu takes the save as done: it clears the name and shows the list again, which lists no save.
            Assert.True(session.RunUntil(() => name.text == "" && menu.transform.Find("Files").gameObject.activeSelf && !form.activeSelf), "the save was not taken");
            Assert.Empty(SceneSaveAndLoadManager.Instance.GetSaveFileNames());
            Assert.Equal(0, menu.transform.Find("Files").childCount);
            Assert.Empty(Directory.EnumerateFiles(DataPath.CachedDataPath, "Briefing*", SearchOption.AllDirectories));
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void ASaveNamedLikeOneThatAppearedWhileTheMenuWasOpenIsOnlyOverwrittenAfterTheUserConfirms()
        {
            // The server looks every minute for saves put into the saves folder it found at start.
            Directory.CreateDirectory(Path.Combine(_root, "Persistent", "Saves"));
            using var files = ContentFiles();
            var session = StartXrWithMap(files: files);
            var menu = OpenFromHandMenu(session, "Saves", "SaveAndLoadMenu");
            Engine.Tick();
            File.WriteAllText(Path.Combine(DataPath.CachedDataPath, "Saves", "Briefing.absv"), "");
            Advance(61);
            Assert.Equal(1, menu.transform.Find("Files").childCount);

            XrHand.Press(menu, "Add");
            var form = menu.transform.Find("NewSave").gameObject;
            Assert.True(session.RunUntil(() => form.activeSelf), "the new-save form did not show");
            var name = form.GetComponentInChildren<VirtualInputField>();
            XrHand.Press(Type(name, "briefing").gameObject, "Key Escape");
            XrHand.Press(form, "Save");
            Assert.True(session.RunUntil(() => OkButton() != null), "no overwrite question opened");
            Assert.Equal("Briefing", name.text);
            Assert.Equal(0, session.Quit());
        }
    }
}
