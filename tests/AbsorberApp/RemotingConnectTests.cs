using System.IO;
using _Absorber.Core.Config;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using _Absorber.MRTK2App.RemoteConnection;
using Microsoft.MixedReality.OpenXR.Remoting;
using UnityEngine;
using Xunit;

namespace Tests.AbsorberApp
{
    // 015 Holographic Remoting connect panel, in a windowed (not headless) player: with the debug
    // panel hidden and a headset address in the settings it connects to that headset with the
    // settings' bitrate and codec; in UI-client mode it does nothing at all.
    [Collection(EngineCollection.Name)]
    public class RemotingConnectTests
    {
        private static (HolographicRemoteConnect panel, int[] ready) Start(string settingsJson, ApplicationMode? mode = null)
        {
            Engine.Headless = false;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "ApplicationSettings.json"), settingsJson);
            var settings = TestScene.Inactive("ApplicationSettingsManager");
            settings.AddComponent<ApplicationSettingsManager>();
            settings.SetActive(true);
            if (mode != null) ApplicationSettingsManager.Instance.ApplicationMode = mode.Value;
            XrToolkit.Inactive().toolkit.SetActive(true);

            var go = TestScene.Inactive("HolographicRemoteConnect");
            var panel = go.AddComponent<HolographicRemoteConnect>();
            TestScene.Field(panel, "MaxRetryAttempts", 0);
            TestScene.Field(panel, "RemotingTimeout", 2);
            go.SetActive(true);
            var ready = new int[1];
            panel.onDeviceReady.AddListener(_ => ready[0]++);
            return (panel, ready);
        }

        private static void Seconds(float seconds)
        {
            for (float t = 0; t < seconds && !Engine.QuitRequested; t += 0.1f)
                Engine.Tick(0.1f);
        }

        // No Holographic Remoting player answers here: once its attempts are used up (the panel's
        // inspector allows one, given two seconds) the app quits with exit code 5, having never
        // reported the device ready.
        [Fact]
        public void RemotingUsesTheSettingsAndQuitsWithCode5WhenTheHeadsetNeverAnswers()
        {
            EngineThread.Run(() =>
            {
                using var scene = new TestScene();
                var (panel, ready) = Start("{\"HideDebugGUI\":true,\"ServerSettings\":{\"ServerPort\":7777}," +
                    "\"PlayerSettings\":{\"HololensIpAddress\":\"127.0.0.1\",\"HololensBitRate\":12000,\"HololensVideoCodec\":\"H264\"}}");
                Seconds(1.5f);
                var configuration = (RemotingConnectConfiguration)typeof(HolographicRemoteConnect)
                    .GetField("remotingConfiguration", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!.GetValue(panel);
                Assert.Equal("127.0.0.1", configuration.RemoteHostName);
                Assert.Equal(12000, (int)configuration.MaxBitrateKbps);
                Assert.Equal(RemotingVideoCodec.H264, configuration.VideoCodec);
                Assert.False(Engine.QuitRequested);

                // The retry waits run on the real clock: wait them out.
                var end = System.DateTime.UtcNow.AddSeconds(10);
                while (!Engine.QuitRequested && System.DateTime.UtcNow < end)
                {
                    Engine.Tick(0.1f);
                    System.Threading.Thread.Sleep(20);
                }
                Assert.True(Engine.QuitRequested);
                Assert.Equal(5, Engine.ExitCode);
                Assert.Equal(0, ready[0]);
            });
        }

        // In UI-client mode the panel stops at once: with the debug panel shown it would otherwise
        // report the device ready a second after the toolkit starts.
        [Fact]
        public void InUiClientModeThePanelDoesNothing()
        {
            EngineThread.Run(() =>
            {
                using var scene = new TestScene();
                var (_, ready) = Start("{\"HideDebugGUI\":false,\"ServerSettings\":{\"ServerPort\":7777}}", ApplicationMode.UIClient);
                Seconds(3f);
                Assert.Equal(0, ready[0]);
                Assert.False(Engine.QuitRequested);

                ApplicationSettingsManager.Instance.ApplicationMode = ApplicationMode.ARClient;
                var again = new GameObject("HolographicRemoteConnect").AddComponent<HolographicRemoteConnect>();
                var readyAgain = 0;
                again.onDeviceReady.AddListener(_ => readyAgain++);
                Seconds(3f);
                Assert.Equal(1, readyAgain);
            });
        }
    }
}
