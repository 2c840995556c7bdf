/*
 * Starts a host in this process, which serves as both server and local client, then tests two
 * networked pieces. The first is a feature channel whose publisher holds list edits back until
 * PublishSingleTick and sends them only to subscribers of the same channel number. The second is a
 * UI toggle RPC component that, once its object is spawned, keeps the states of its shared toggle
 * types in a network list and raises each change on the local event bus. Every network step is
 * followed by an engine tick so that queued messages get processed, and each test shuts the
 * manager down at the end.
 */
using System.Collections.Generic;
using System.Linq;
using _Absorber.Core.Events.AbsorberUI;
using GUIToggleState = _Absorber.Core.Events.AbsorberUI.AbsorberUINetworkEventRPC.GUIToggleState;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Maps.GeoJson.Core;
using _Absorber.Infrastructure.Network.FeatureCollections.NetworkFeatureCoordination;
using Unity.Netcode;
using UnityEngine;
using Xunit;

namespace Tests.Absorber
{
    // 030's networking on the Netcode stand-in: one process hosts (server and client 0).
    [Collection(AbsorberEngineCollection.Name)]
    public class CoreNetworkTests : AbsorberEngineTest
    {
        /// <summary>
        /// Ticks one frame after adding the component and another after StartHost, so the returned
        /// manager is already running as host when a test reads LocalClientId or spawns objects.
        /// </summary>
        private static NetworkManager StartHost()
        {
            var go = new GameObject("NetworkManager");
            var manager = go.AddComponent<NetworkManager>();
            Engine.Tick(0.02f);
            Assert.True(manager.StartHost());
            Engine.Tick(0.02f);
            return manager;
        }

        /// <summary>
        /// Holds three GeoJSON features with ids 1 to 3: a point, a two-position line string and a
        /// second point. The first test checks that the line string's two positions survive the
        /// transfer.
        /// </summary>
        private const string Features =
            "{\"type\":\"FeatureCollection\",\"features\":[" +
            "{\"type\":\"Feature\",\"properties\":{\"id\":\"1\",\"name\":\"A\"},\"geometry\":{\"type\":\"Point\",\"coordinates\":[34.78,32.08]}}," +
            "{\"type\":\"Feature\",\"properties\":{\"id\":\"2\",\"name\":\"B\"},\"geometry\":{\"type\":\"LineString\",\"coordinates\":[[34.0,32.0],[34.1,32.1]]}}," +
            "{\"type\":\"Feature\",\"properties\":{\"id\":\"3\",\"name\":\"C\"},\"geometry\":{\"type\":\"Point\",\"coordinates\":[35.0,31.0]}}]}";

        [Fact]
        public void DataChannelSendsTheListToANewSubscriberAndThenEachChange()
        {
            var manager = StartHost();
            // Parses the JSON, converts it to a dynamic collection and takes each entry's Feature.
            // The resulting NativeFeature values are both what the publisher sends and what the
            // assertions compare against.
            var features = NetTopologySuiteExtensions.Deserialize(Features).ToDynamicFeatureCollection().Values.Select(f => f.Feature).ToArray();

            // The publisher and the first subscriber share channel 4. The second subscriber
            // listens on channel 5 and must receive nothing, which the final Assert.Empty(other)
            // checks.
            var publisher = new NetworkFeatureCollectionChannelPublisher(4);
            publisher.Add(features[0]);
            publisher.Add(features[1]);

            var received = new List<NetworkListEvent<NativeFeature>>();
            var subscriber = new NetworkFeatureCollectionChannelSubscriber(manager.LocalClientId, 4);
            subscriber.OnListChanged += e => received.Add(e);
            var otherChannel = new NetworkFeatureCollectionChannelSubscriber(manager.LocalClientId, 5);
            var other = new List<NetworkListEvent<NativeFeature>>();
            otherChannel.OnListChanged += e => other.Add(e);
            Engine.Tick(0.02f);

            // The subscriber joined while the list already held two items, so the first publish
            // delivers them as two Insert events rather than Add events.
            publisher.PublishSingleTick();
            Engine.Tick(0.02f);
            Assert.Equal(new[] { NetworkListEvent<NativeFeature>.EventType.Insert, NetworkListEvent<NativeFeature>.EventType.Insert }, received.Select(e => e.Type));
            Assert.Equal(features[0], received[0].Value);
            Assert.Equal(features[1].FeatureId, received[1].Value.FeatureId);
            Assert.Equal(2, received[1].Value.FeatureGeometry.Positions.Length);

            // Edits made between publishes are held back. The tick before PublishSingleTick must
            // deliver nothing, which the next Assert.Empty shows.
            received.Clear();
            publisher.Add(features[2]);
            publisher.RemoveAt(0);
            Engine.Tick(0.02f);
            Assert.Empty(received);
            publisher.PublishSingleTick();
            Engine.Tick(0.02f);
            // The held edits arrive in the order they were made: an Add at index 2, appended after
            // the two existing items, followed by a RemoveAt at index 0.
            Assert.Equal(new[] { NetworkListEvent<NativeFeature>.EventType.Add, NetworkListEvent<NativeFeature>.EventType.RemoveAt }, received.Select(e => e.Type));
            Assert.Equal(2, received[0].Index);
            Assert.Equal(0, received[1].Index);
            Assert.Empty(other);
            manager.Shutdown();
        }
            /// <summary>
            /// Checks that only the configured shared toggle types get entries in the network list,
            /// and that toggles are dropped until the object is spawned.
            /// </summary>
            [Fact]
        public void SharedUiTogglesAreKeptInTheNetworkListAndRaisedLocally()
        {
            var manager = StartHost();
            var go = new GameObject("UINetworkEvents");
            // The object stays inactive while sharedEvents and defaultStates are assigned and is
            // only then activated, so both lists are in place before the component's activation
            // code runs.
            go.SetActive(false);
            var networkObject = go.AddComponent<NetworkObject>();
            var rpc = go.AddComponent<AbsorberUINetworkEventRPC>();
            // Only ZedCameraToggle and MuteToggle are shared. MuteToggle starts true from
            // defaultStates, while ZedCameraToggle has no default and reads false after spawning.
            rpc.sharedEvents = new List<EventUIType> { EventUIType.ZedCameraToggle, EventUIType.MuteToggle };
            rpc.defaultStates = new List<GUIToggleState> { new GUIToggleState(EventUIType.MuteToggle, true) };
            go.SetActive(true);

            var bus = AbsorberUIEventHandler.Instance;
            var zed = new List<object>();
            bus.SubscribeToEvent(EventUIType.ZedCameraToggle, e => zed.Add(e.Data));

            // Before spawning the toggle is dropped.
            rpc.ToggleEvent(EventUIType.ZedCameraToggle, true);
            Assert.Empty(zed);

            // Spawning is what creates the list entries, and the tick after it lets the default
            // states be applied before they are read.
            networkObject.Spawn();
            Engine.Tick(0.02f);
            Assert.True(rpc.GetGUIToggleStateByType(EventUIType.MuteToggle).value);
            Assert.False(rpc.GetGUIToggleStateByType(EventUIType.ZedCameraToggle).value);
            Assert.False(rpc.IsEventTypeInList(EventUIType.OpenSettingsMenu));

            zed.Clear();
            rpc.ToggleEvent(EventUIType.ZedCameraToggle, true);
            Engine.Tick(0.02f);
            // Looking the entry up by the lower-case name "zedcameratoggle" finds the same entry
            // the typed toggle set. The subscriber on the event bus saw exactly one value, true.
            Assert.True(rpc.GetGUIToggleStateByName("zedcameratoggle").value);
            Assert.Equal(new object[] { true }, zed);

            // A type that is not shared has no entry and stays unset.
            rpc.ToggleEvent(EventUIType.OpenSettingsMenu, true);
            Assert.False(rpc.IsEventTypeInList(EventUIType.OpenSettingsMenu));
            manager.Shutdown();
        }
    }
}
