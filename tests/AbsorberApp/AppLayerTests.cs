using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using _Absorber.App.Components.UI.Menu.Settings_Menu;
using _Absorber.App.Components.UI.SnapCamera;
using _Absorber.App.Components.Weather;
using _Absorber.App.Utility.Events;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Services.Weather;
using _Absorber.Core.Services.Weather.Data;
using _Absorber.MRTK2App.Utility;
using _Absorber.MRTK2App.Utility.CoreServices;
using _Absorber.Settings.Raw;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.AbsorberApp
{
    [Collection(EngineCollection.Name)]
    public class AppLayerTests
    {
        private static AbsorberUIEventHandler UIEvents() =>
            new GameObject("AbsorberUIEventHandler").AddComponent<AbsorberUIEventHandler>();

        // A settings-menu toggle as the scene wires it: the Interactable's OnClick calls the
        // event trigger beside it with the event's name.
        private static Interactable ToggleButton(string name, string eventName)
        {
            var go = new GameObject(name);
            var button = go.AddComponent<Interactable>();
            button.NumOfDimensions = 2;
            var trigger = go.AddComponent<AbsorberUIEventTrigger>();
            button.OnClick.AddListener(() => trigger.InvokeToggleEvent(eventName));
            return button;
        }

        private static (GameObject toolkit, MixedRealityHandTrackingProfile hands) Toolkit() => XrToolkit.Inactive();

        private static void KeepLoaded(ScriptableObject asset)
        {
            var enabler = TestScene.Inactive("ScriptableEnabler");
            TestScene.Field(enabler.AddComponent<ScriptableEnabler>(), "_scriptables", new List<ScriptableObject> { asset });
            enabler.SetActive(true);
        }

        private static (HelperSettings settings, Interactable mesh, Interactable joints) SettingsMenu()
        {
            var go = TestScene.Inactive("HelperSettings");
            go.AddComponent<PointerBehaviorControls>();
            var settings = go.AddComponent<HelperSettings>();
            var mesh = ToggleButton("HandMesh", nameof(EventUIType.HandMeshToggle));
            var joints = ToggleButton("HandJoints", nameof(EventUIType.HandJointToggle));
            TestScene.Field(settings, "_profileButton", ToggleButton("Profiler", nameof(EventUIType.ProfilerToggle)));
            TestScene.Field(settings, "_handMeshButton", mesh);
            TestScene.Field(settings, "_handJointButton", joints);
            TestScene.Field(settings, "_handRayButton", ToggleButton("HandRay", nameof(EventUIType.HandRayToggle)));
            TestScene.Field(settings, "_dialogButton", ToggleButton("Dialog", nameof(EventUIType.DialogToggle)));
            go.SetActive(true);
            return (settings, mesh, joints);
        }

        // 015 MRTK core services: the settings menu's hand toggles go through XRToolsInvoker to the
        // MRTK core-services asset (kept loaded by ScriptableEnabler), which switches the hand
        // visuals in the toolkit's active hand-tracking profile.
        [Fact]
        public void HandVisualTogglesReachTheToolkitProfile()
        {
            EngineThread.Run(() =>
            {
                using var scene = new TestScene();
                UIEvents();
                var (toolkit, hands) = Toolkit();
                toolkit.SetActive(true);
                KeepLoaded(ScriptableObject.CreateInstance<MRTKCoreServicesSO>());
                var (_, mesh, joints) = SettingsMenu();
                scene.Frames(1);

                mesh.TriggerOnClick();
                Assert.True(hands.EnableHandMeshVisualization);
                Assert.False(hands.EnableHandJointVisualization);

                joints.TriggerOnClick();
                mesh.TriggerOnClick();
                Assert.False(hands.EnableHandMeshVisualization);
                Assert.True(hands.EnableHandJointVisualization);
            });
        }

        // While the toolkit has not started, a toggle leaves the profile as it is; once it runs,
        // the next toggle applies.
        [Fact]
        public void HandTogglesWaitForTheToolkit()
        {
            EngineThread.Run(() =>
            {
                using var scene = new TestScene();
                UIEvents();
                var (toolkit, hands) = Toolkit();
                KeepLoaded(ScriptableObject.CreateInstance<MRTKCoreServicesSO>());
                var (_, mesh, _) = SettingsMenu();

                mesh.TriggerOnClick();
                Assert.True(mesh.IsToggled);
                Assert.False(MixedRealityToolkit.IsInitialized);
                Assert.False(hands.EnableHandMeshVisualization);

                toolkit.SetActive(true);
                mesh.TriggerOnClick();
                mesh.TriggerOnClick();
                Assert.True(hands.EnableHandMeshVisualization);
            });
        }

        // Screenshots: the snapshot event renders the snap camera at its resolution at the end of
        // the frame and writes a PNG into the cache folder.
        [Fact]
        public void SnapshotIsWrittenAsPngToTheCache()
        {
            EngineThread.Run(() =>
            {
                using var scene = new TestScene();
                UIEvents();
                var go = TestScene.Inactive("SnapCam");
                go.AddComponent<Camera>();
    #pragma warning disable CS0612
                var snap = go.AddComponent<SnapCam>();
    #pragma warning restore CS0612
                TestScene.Field(snap, "resWidth", 64);
                TestScene.Field(snap, "resHeight", 48);
                TestScene.Field(snap, "autoPosition", false);
                go.SetActive(true);

                AbsorberUIEventHandler.Instance.InvokeEvent(EventUIType.BundleLocatableForSnap);
                scene.Frames(3);

                var file = Directory.GetFiles(DataPath.CachedDataPath, "Snapshot_64x48_*.png").Single();
                var bytes = File.ReadAllBytes(file);
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, bytes.Take(4).ToArray());
                Assert.Equal(64, ReadBigEndian(bytes, 16));
                Assert.Equal(48, ReadBigEndian(bytes, 20));
            });
        }

        private static int ReadBigEndian(byte[] b, int at) => (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];

        // Weather: picking a condition in the simulated-weather dropdown raises WeatherUpdated with
        // that condition, 25 degrees Celsius and the condition's OpenWeatherMap id.
        [Fact]
        public void SimulatedWeatherRaisesTheChosenCondition()
        {
            EngineThread.Run(() =>
            {
                using var scene = new TestScene();
                var events = UIEvents();
                var go = TestScene.Inactive("SimulatedWeather");
                var dropdown = go.AddComponent<TMP_Dropdown>();
                dropdown.options.AddRange(new[] { "Clear", "Rain", "Snow", "Heavy Fog" }.Select(t => new TMP_Dropdown.OptionData(t)));
                go.AddComponent<SimulatedWeatherTrigger>();
                go.SetActive(true);

                var received = new List<WeatherData>();
                events.SubscribeToEvent(EventUIType.WeatherUpdated, e => received.Add((WeatherData)e.Data));

                dropdown.value = 1;
                dropdown.value = 3;

                Assert.Equal(2, received.Count);
                Assert.Equal("Rain", received[0].WeatherCondition);
                Assert.Equal(25f, received[0].Temperature);
                Assert.Equal(TemperatureUnit.Celsius, received[0].Unit);
                Assert.Equal(WeatherDataBind.WeatherGroups.Rain, WeatherDataBind.IdToGroup(received[0].WeatherConditionId));
                // A name that is no condition group gets no group id.
                Assert.Equal(WeatherDataBind.WeatherGroups.Unknown, WeatherDataBind.IdToGroup(received[1].WeatherConditionId));
            });
        }
    }
}
