using System.Collections.Generic;
using System.IO;
using System.Linq;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.Absorber;
using _Absorber.Infrastructure.Managers.AlignmentAdjustment.Rooms;
using _Absorber.Infrastructure.Managers.Scenes;
using _Absorber.Infrastructure.Maps.ActiveMap;
using Newtonsoft.Json.Linq;
using Tests.Absorber;
using Unity.Netcode;
using UnityEngine;
using Xunit;

namespace Tests.AbsorberStart
{
    /// <summary>What `player absorber` shows at start and at quit: the scene content the app's start-up needs, and its log.</summary>
    public partial class AbsorberStartTests
    {
        [Fact]
        public void ATerrariumLayerAsksItsServerForTheElevationTilesOfTheViewAndDecodesThemWithTheResourcesShader()
        {
            var png = new Texture2D(256, 256).EncodeToPNG(); // a Terrarium tile: 256 pixels square
            using var files = new LoopbackFileServer(new Dictionary<string, byte[]> { ["/terrarium.png"] = png });
            var services = new JArray(new JObject
            {
                ["Type"] = "ElevationLayer", ["ServiceName"] = "Loopback terrain", ["Provider"] = "Terrarium",
                ["UriTemplate"] = files.BaseUrl + "/terrarium.png?tile={z}/{x}/{y}"
            });
            using var servicesFile = new LoopbackFileServer(new Dictionary<string, byte[]> { ["/Services.json"] = Utf8(services.ToString()) });
            var session = StartHost(servicesFile.BaseUrl + "/Services.json");

            // Switched on by the layer manager, the layer's tiles are asked for as the map shows its view (no height is read
            // here), and each is decoded by the RgbToElevation compute shader the start loaded (on a GPU this player has not:
            // the tile stays without heights).
            Assert.True(session.RunUntil(() => files.Requested.Contains("/terrarium.png")), "no elevation tile was asked for");
            session.RunUntil(() => false, 1);
            Assert.False(Faults().Any(fault => fault.Contains("RgbToElevation")), string.Join("\n", Faults()));
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheHostsPlayerIsPlacedInTheAlignmentContainer()
        {
            var session = StartHost();
            var player = NetworkManager.Singleton.LocalClient.PlayerObject;
            var world = AbsorberSceneManager.Instance.AlignmentContainer.transform;
            Assert.True(session.RunUntil(() => player.transform.parent == world), "the player stayed outside the world");
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheSessionHasOneAlignmentSpaceMembership()
        {
            var session = StartHost();
            // The host joins its device's alignment space once, through the scene's one membership manager.
            Assert.True(session.RunUntil(() => AlignmentSpaceMembershipManager.Instance != null && AlignmentSpaceMembershipManager.Instance.GetClientAlignmentSpace() != 0));
            session.RunUntil(() => false, 0.5);
            Assert.Single(_log, e => e.Text.Contains("User joined AlignmentSpace"));
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void WithoutTheSaveLoadModuleTheAutosaveOfTheLastRunIsLeftAndTheMapStartsAtItsDefaultPlace()
        {
            // The autosave a quit wrote into the persistent folder.
            Directory.CreateDirectory(Path.Combine(_root, "Persistent"));
            File.WriteAllText(Path.Combine(_root, "Persistent", "_autosave.absv"), "{}");
            var session = StartHost();
            Assert.True(session.RunUntil(() => SceneTransitionManager.Instance.IsSceneReady() && ActiveMap.IsValidAndLoaded), "the map did not load");

            Assert.True(session.RunUntil(() => ActiveMap.Current.GetMapCenterLatLong().Latitude != 0), "the map stayed at 0,0");
            var centre = ActiveMap.Current.GetMapCenterLatLong();
            Assert.Equal(ActiveMap.DefaultSpawnLocation.Latitude, centre.Latitude, 5);
            Assert.Equal(ActiveMap.DefaultSpawnLocation.Longitude, centre.Longitude, 5);
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void AQuitAfterTheSessionIsUpLogsNoFault()
        {
            var session = StartHost();
            Assert.True(session.RunUntil(() => SceneTransitionManager.Instance.IsSceneReady() && ActiveMap.IsValidAndLoaded), "the map did not load");
            var before = Faults().Count;
            Assert.Equal(0, session.Quit());
            Assert.Empty(Faults().Skip(before));
        }
    }
}
