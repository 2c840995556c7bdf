using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using _Absorber.App.Map.OnlineMaps.Utility;
using _Absorber.Core.Devices.Gimbal;
using _Absorber.Core.GeoidHeightsDotNet;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Services.Camera;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Devices.Gimbal;
using _Absorber.Infrastructure.Managers.Absorber;
using _Absorber.Infrastructure.Managers.Scenes;
using Absorber.Player;
using Microsoft.Geospatial;
using UnityEngine;
using Xunit;
using ActiveMap = _Absorber.Infrastructure.Maps.ActiveMap.ActiveMap;

namespace Tests.AbsorberStart
{
    /// <summary>030's map-side jobs in the host as `player absorber` starts it: the map abstraction over the Online Maps
    /// controller, terrain height sampling by the map's depth camera, the gimbals' field-of-view buffer and the geoid.</summary>
    public partial class AbsorberStartTests
    {
        AbsorberSession StartHostWithMap()
        {
            WriteSettings(isHost: true);
            // The launcher server on a free port: the scene's 9890 may be in use by another program on this machine.
            FreeLauncherPort();
            var session = global::Absorber.Player.AbsorberStart.Start(new AbsorberStartOptions { RootFolder = _root });
            Assert.True(session.RunUntil(() => SceneTransitionManager.Instance.IsSceneReady() && ActiveMap.IsValidAndLoaded), "the map did not load");
            return session;
        }

        [Fact]
        public void TheMapConvertsBetweenCoordinatesAndWorldPointsAndPlacesPinsOnIt()
        {
            var session = StartHostWithMap();
            var map = ActiveMap.Current;

            map.CenterMap(32.794, 34.989);
            map.SetZoomLevel(16);
            Assert.True(map.MapCentered);
            Assert.Equal(16f, map.GetZoomLevel());
            var center = map.GetMapCenterLatLong();
            Assert.Equal(32.794, center.Latitude, 5);
            Assert.Equal(34.989, center.Longitude, 5);

            // A coordinate's world point leads back to the coordinate (x = longitude, y = latitude).
            var north = new Location { Latitude = 32.80, Longitude = 34.989 };
            var world = map.LocationToWorldPoint(north);
            var back = map.GetCoordsByWorldPosition(world);
            Assert.Equal(34.989f, back.x, 4);
            Assert.Equal(32.80f, back.y, 4);
            Assert.Equal(map.GetMapCenterWorldPoint().x, map.LocationToWorldPoint(center).x, 4);

            // The map's centre lies over the map object; north is along +z, east along +x.
            var offCentre = map.GetMapCenterWorldPoint() - map.transform.position;
            Assert.True(new Vector2(offCentre.x, offCentre.z).magnitude < 1e-3, $"centre {map.GetMapCenterWorldPoint()}");
            var delta = map.CalculateWorldDeltaBetweenLocations(center, north);
            Assert.True(delta.z > 0.1f && Math.Abs(delta.x) < 1e-4, $"delta {delta}");
            var east = map.CalculateWorldDeltaBetweenLocations(center, new Location { Latitude = 32.794, Longitude = 35.0 });
            Assert.True(east.x > 0.1f && Math.Abs(east.z) < 1e-4, $"delta {east}");

            // A pin from the map's factory sits on the map at its coordinate, under the map's markers.
            var pin = map.PinFactory.BuildPin();
            pin.Location = new LatLon(32.80, 34.989);
            Assert.IsType<OnlineMapsPin>(pin);
            Assert.True((pin.transform.position - world).magnitude < 1e-3, $"pin at {pin.transform.position}, point at {world}");

            // A pin handed back leaves the map for the factory's pool, and the next pin is that object on a new marker.
            var faults = Faults().Count;
            map.PinFactory.ReturnPin(pin);
            Assert.False(pin.gameObject.activeSelf);
            session.RunUntil(() => false, 1);
            var again = map.PinFactory.BuildPin();
            Assert.Same(pin, again);
            again.Location = new LatLon(32.80, 34.989);
            Assert.True((again.transform.position - world).magnitude < 1e-3, $"pin at {again.transform.position}, point at {world}");
            Assert.DoesNotContain(Faults().Skip(faults), fault => fault.Contains("OnlineMaps"));
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheMapsDepthCameraGivesHeightsInsideItsViewOnly()
        {
            var session = StartHostWithMap();
            var heights = ScriptableObjectSingleton<CamHeightData>.Instance;
            Assert.True(heights.IsSetup);

            // The provider hands the camera's pose to the sampler after a map update; the headless player samples the
            // flat ground of the sampler's mock request.
            var map = ActiveMap.Current;
            var camera = map.GetComponentInChildren<Camera>();
            Assert.True(session.RunUntil(() => heights.WorldToLocalMatrix == camera.transform.worldToLocalMatrix), "the depth camera's pose was not handed over");
            var above = camera.transform.position + new Vector3(0.3f, -2f, 0.3f);
            Assert.True(heights.IsPositionInBox(above));
            Assert.Equal(new Vector3(above.x, 0f, above.z), heights.WorldPosToAltPos(above));
            Assert.True(heights.IsAboveGround(above));
            Assert.False(heights.IsAboveGround(new Vector3(above.x, -0.5f, above.z)));

            // Beyond the camera's view there is no data: not in the box, and counted above ground.
            var beside = camera.transform.position + new Vector3(3f, -2.6f, 0f);
            Assert.False(heights.IsPositionInBox(beside));
            Assert.True(heights.IsAboveGround(beside));
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void AGimbalsDepthCameraJoinsTheSharedFieldOfViewBufferWhileEnabled()
        {
            var session = StartHostWithMap();
            // A windowed player: the field of view is drawn on a graphics device only.
            Engine.Headless = false;

            // A gimbal as a device prefab holds it: its depth camera renders into a square power-of-two target.
            var gimbal = new GameObject("Gimbal");
            gimbal.SetActive(false);
            gimbal.transform.SetParent(AbsorberSceneManager.Instance.DeviceContainer.transform, false);
            gimbal.transform.position = new Vector3(0.2f, 1f, 0.1f);
            gimbal.transform.localScale = Vector3.one * 0.01f;
            var depthCamera = gimbal.AddComponent<Camera>();
            var provider = gimbal.AddComponent<FoVCamDataProvider>();
            SetInspector(provider, "depthCam", depthCamera);
            SetInspector(provider, "depthCamTarget", new RenderTexture(512, 512, 24) { isPowerOfTwo = true });
            SetInspector(provider, "depthShader", new ComputeShader());
            gimbal.SetActive(true);

            Assert.True(session.RunUntil(() => Shader.GetGlobalFloat("_FoVBufLen") == 1f), "the camera was not registered");
            Assert.Equal(1, Shader.GetGlobalInt("_HasFoV"));
            // Clip distances in real-world metres, scaled with the gimbal (1 % here), set late in the frame of a render.
            Assert.True(session.RunUntil(() => Math.Abs(depthCamera.farClipPlane - 50f) < 1e-3), "the clip distances were not scaled");
            Assert.Equal(0.02f, depthCamera.nearClipPlane, 4);
            Assert.True(session.RunUntil(() => Shader.GetGlobalMatrixArray("_FoVCamMatrixArr")[0] == depthCamera.projectionMatrix * depthCamera.worldToCameraMatrix));
            Assert.Equal(FieldOfViewShaderBuffer.MaxDepthCameras, Shader.GetGlobalMatrixArray("_FoVCamMatrixArr").Length);

            provider.enabled = false;
            Assert.Equal(0, Shader.GetGlobalInt("_HasFoV"));
            Assert.True(session.RunUntil(() => Shader.GetGlobalFloat("_FoVBufLen") == 0f));
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheFloorVideoLeavesWithItsGimbalAndComesBackWithIt()
        {
            var session = StartHostWithMap();
            Engine.Headless = false;

            FoVCamDataProvider Gimbal(string name)
            {
                var gimbal = new GameObject(name);
                gimbal.SetActive(false);
                gimbal.transform.SetParent(AbsorberSceneManager.Instance.DeviceContainer.transform, false);
                var provider = gimbal.AddComponent<FoVCamDataProvider>();
                SetInspector(provider, "depthCam", gimbal.AddComponent<Camera>());
                SetInspector(provider, "depthCamTarget", new RenderTexture(512, 512, 24) { isPowerOfTwo = true });
                SetInspector(provider, "depthShader", new ComputeShader());
                gimbal.SetActive(true);
                return provider;
            }
            var first = Gimbal("Gimbal 1");
            Gimbal("Gimbal 2");
            Assert.True(session.RunUntil(() => Shader.GetGlobalFloat("_FoVBufLen") == 2f), "the cameras were not registered");

            // The first gimbal's video is drawn on the floor.
            first.SetFloorRenderer();
            Assert.Equal(1, Shader.GetGlobalInt("_UseVideo"));
            Assert.Equal(0, Shader.GetGlobalInt("_VideoIndex"));

            // Switched off, its video leaves the floor; the second gimbal, now first in the buffer, is not shown instead.
            first.enabled = false;
            Assert.True(session.RunUntil(() => Shader.GetGlobalFloat("_FoVBufLen") == 1f));
            Assert.Equal(0, Shader.GetGlobalInt("_UseVideo"));

            // Switched on again, its video is back on the floor from its new place in the buffer.
            first.enabled = true;
            Assert.True(session.RunUntil(() => Shader.GetGlobalFloat("_FoVBufLen") == 2f && Shader.GetGlobalInt("_UseVideo") == 1),
                "the floor video did not come back");
            Assert.Equal(1, Shader.GetGlobalInt("_VideoIndex"));
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheGeoidComesFromTheEgm96GridTheBuildShips()
        {
            var session = StartHostWithMap();
            // EGM96 at the equator on the prime meridian, and its lowest point, south of India.
            Assert.Equal(17.16, GeoidHeights.Undulation(0, 0), 2);
            Assert.Equal(-106.99, GeoidHeights.Undulation(4.75, 78.75), 2);
            Assert.False(Engine.QuitRequested);
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void ABuildWithoutTheGeoidGridQuitsWithCode1()
        {
            // The player's build without StreamingAssets/egm96-15.pgm: its own program files, links to the rest.
            var build = Path.Combine(_root, "Build");
            foreach (var file in Directory.GetFiles(PlayerDir, "*", SearchOption.AllDirectories))
            {
                var relative = Path.GetRelativePath(PlayerDir, file);
                if (Path.GetFileName(relative) == "egm96-15.pgm") continue;
                var target = Path.Combine(build, relative);
                Directory.CreateDirectory(Path.GetDirectoryName(target)!);
                if (Path.GetFileName(relative).StartsWith("player.")) File.Copy(file, target);
                else File.CreateSymbolicLink(target, file);
            }
            WriteSettings(isHost: true, servicesUrl: "http://127.0.0.1:1/Services.json");
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                WorkingDirectory = _root,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            foreach (var arg in new[] { "exec", Path.Combine(build, "player.dll"), "absorber", "--root", _root })
                start.ArgumentList.Add(arg);
            using var player = Process.Start(start)!;
            var output = player.StandardOutput.ReadToEndAsync();
            var errors = player.StandardError.ReadToEndAsync();
            if (!player.WaitForExit(60_000)) player.Kill(true);
            player.WaitForExit();
            Assert.True(1 == player.ExitCode, $"exit code {player.ExitCode}:\n{output.Result}\n{errors.Result}");
            Assert.Contains("Could not load Geoid Heights!", output.Result + errors.Result);
        }

        static void SetInspector(object target, string field, object value) =>
            target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!.SetValue(target, value);
    }
}
