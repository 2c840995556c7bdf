/*
 * Drives the core managers as the running app reaches them: the logger, command-line lookup, the
 * cross-process boot lock, saved places, privileges, selection, and the UI and per-object event
 * buses. Scene singletons come from Instance and get one engine tick before use. The places test
 * relies on Engine.Reset destroying the scene: the saved file is expected only after the reset,
 * and Instance then yields a new object. The boot-lock test shares the cache folder with the real
 * lock, so it opens the same file to observe who holds it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using _Absorber.Core.Config;
using _Absorber.Core.Events;
using _Absorber.Core.Events.Absorber;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Managers.Place;
using _Absorber.Core.Managers.Privileges;
using _Absorber.Core.Managers.Selection;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Utility.Enum.Place;
using _Absorber.Core.Utility.FileLock;
using _Absorber.Infrastructure.Managers.Selection;
using _Absorber.Settings.Raw;
using Microsoft.Extensions.Logging;
using UnityEngine;
using Xunit;
using ZLogger;
using EventType = _Absorber.Core.Events.EventType;

namespace Tests.Absorber
{
    // 030's managers and helpers as the app reaches them: static entry points the engine or the
    // callers use, scene singletons through .Instance.
    [Collection(AbsorberEngineCollection.Name)]
    public class CoreJobTests : AbsorberEngineTest
    {
        [Fact]
        public void LoggerWritesToTheConsoleAndTheJsonFile()
        {
            var messages = new List<string>();
            // The list is locked both when a message is added and when it is read at the end, so
            // the final check cannot race a callback.
            Application.LogCallback onLog = (condition, _, _) => { lock (messages) messages.Add(condition); };
            Application.logMessageReceived += onLog;
            try
            {
                // A .txt location is turned into .json.
                ZLog.ConfigureLogFactory(Path.Combine(Root, "Logs", "run.txt"), LogLevel.Debug);
                Assert.Equal(LogLevel.Debug, ZLog.CurrentLogLevel);
                var logger = ZLog.GetLogger<CoreJobTests>();
                logger.ZLogInformation($"drone {42} armed");
                logger.ZLogTrace($"below the level");

                var file = Path.Combine(Root, "Logs", "run.json");
                Assert.Equal(file, ZLog.LogLocation);
                // The file is not guaranteed to hold the line as soon as the call returns, so the
                // test polls every 20 ms for up to 5 s until "armed" appears.
                var watch = Stopwatch.StartNew();
                string text = "";
                while (watch.ElapsedMilliseconds < 5000)
                {
                    if (File.Exists(file))
                    {
                        // ReadWrite and Delete sharing lets this reader open the file while the
                        // logger still has it open for writing.
                        using var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
                        text = new StreamReader(stream).ReadToEnd();
                        if (text.Contains("armed")) break;
                    }
                    Thread.Sleep(20);
                }
                // In the JSON file, each event's message is under "@m" with its interpolated
                // values filled in, and its level name is under "@l".
                Assert.Contains("\"@m\":\"drone 42 armed\"", text);
                Assert.Contains("\"@l\":\"Information\"", text);
                Assert.DoesNotContain("below the level", text);
                // The console copy prefixes the message with "##" and the logger category's short
                // class name.
                lock (messages) Assert.Contains("##CoreJobTests: drone 42 armed", messages);
            }
            finally
            {
                Application.logMessageReceived -= onLog;
            }
        }

        [Fact]
        public void CommandLineArgumentsAreLookedUpByName()
        {
            // The line mixes single and double dashes, different letter case, flags without values
            // and an unknown name to cover each lookup case.
            var args = new CommandLineArgsWrapper("Absorber.exe -ServerIp 127.0.0.1 --serverport 7777 -Offline -AppMode UIClient -Unknown x -RoomId");

            Assert.Equal("127.0.0.1", args.GetArgValue(CommandLineArgsWrapper.Args.ServerIp));
            // "--serverport" resolves to ServerPort, so matching ignores the number of dashes and
            // the case.
            Assert.Equal("7777", args.GetArgValue(CommandLineArgsWrapper.Args.ServerPort));
            Assert.Equal("UIClient", args.GetArgValue(CommandLineArgsWrapper.Args.AppMode));
            Assert.True(args.HasArg(CommandLineArgsWrapper.Args.Offline));
            // A flag followed by another flag is present with an empty value; -RoomId at the end
            // of the line is also present.
            Assert.Equal(string.Empty, args.GetArgValue(CommandLineArgsWrapper.Args.Offline));
            Assert.True(args.HasArg(CommandLineArgsWrapper.Args.RoomId));
            Assert.False(args.HasArg(CommandLineArgsWrapper.Args.Services));
            // Only the five known names are counted; "-Unknown x" is left out.
            Assert.Equal(5, args.AllArgs.Count);
        }

        [Fact]
        public void BootLockWaitsForAnotherInstanceAndIsReleasedAfterSceneLoad()
        {
            var lockFile = DataPath.CachedDataPath + "/_lockFile";
            Directory.CreateDirectory(DataPath.CachedDataPath);

            // Another instance holds the lock for 300 ms.
            var other = new FileStream(lockFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            var release = new Thread(() => { Thread.Sleep(300); other.Dispose(); });
            release.Start();

            var watch = Stopwatch.StartNew();
            BootLockManager.GetBootLock();
            watch.Stop();
            release.Join();
            // GetBootLock must have blocked until the other stream closed, at least about 250 of
            // the 300 ms, allowing for timer granularity.
            Assert.InRange(watch.ElapsedMilliseconds, 250, 14_000);

            // Now this instance holds it.
            Assert.Throws<IOException>(() => new FileStream(lockFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose());

            BootLockManager.ReleaseBootLock();
            // Right after ReleaseBootLock the file is still locked, so the release is expected to
            // happen later rather than in this call.
            Assert.Throws<IOException>(() => new FileStream(lockFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose());
            Thread.Sleep(900);
            // After 900 ms an exclusive open must succeed, so the deferred release has to complete
            // within that time.
            new FileStream(lockFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        }

        [Fact]
        public void PlacesAreSavedOnDestroyAndKeepTheFiveNewestRecentSearches()
        {
            var places = PlacesManager.Instance;
            Engine.Tick(0.02f);
            for (int i = 1; i <= 6; i++)
                places.AddLocation("place" + i, new Location { Latitude = i, Longitude = -i }, SaveList.Recent);
            // Adding a name that already exists keeps its stored coordinates (latitude 2, not 99)
            // but moves it to index 0 as the newest.
            places.AddLocation("place2", new Location { Latitude = 99, Longitude = 99 }, SaveList.Recent);
            places.AddLocation("home", new Location { Latitude = 32.08, Longitude = 34.78 }, SaveList.Favourites);

            Assert.Null(places.GetLocationByName("place1", SaveList.Recent));
            Assert.Equal(2, places.GetLocationByName("place2", SaveList.Recent).Latitude);
            Assert.Equal("place2", places.GetLocationNameByIndex(0, SaveList.Recent));

            // Resetting destroys the manager, and that destruction is expected to write
            // SavedPlaces.json.
            Engine.Reset();
            Assert.True(File.Exists(Path.Combine(DataPath.CachedDataPath, "SavedPlaces.json")));

            var reloaded = PlacesManager.Instance;
            Engine.Tick(0.02f);
            Assert.NotSame(places, reloaded);
            Assert.Equal(6, reloaded.GetLocationByName("place6", SaveList.Recent).Latitude);
            Assert.Null(reloaded.GetLocationByName("place1", SaveList.Recent));
            Assert.Equal(34.78, reloaded.GetLocationByName("home", SaveList.Favourites).Longitude);
            // Favourites and recents are separate lists, so "home" is found only under the list it
            // was saved to.
            Assert.Null(reloaded.GetLocationByName("home", SaveList.Recent));
        }

        [Fact]
        public void PrivilegesNeedTheUserFlagAndTheRoomFlag()
        {
            // The store is created for user 7, whose privileges the one-argument HasPrivileges
            // calls check.
            var store = new PrivilegesStore(7);
            Assert.False(store.HasPrivileges(RoleFlag.Map));
            // User 0 is expected to have AbsorberPrivileges even though it was never added.
            Assert.True(store.HasPrivileges(0, RoleFlag.AbsorberPrivileges));

            store.AddOrUpdateUserPrivileges(7, RoleFlag.Map | RoleFlag.Painting);
            Assert.True(store.HasPrivileges(RoleFlag.Map | RoleFlag.Painting));
            // Every flag in the mask is needed; holding only Map out of Map and IO gives false.
            Assert.False(store.HasPrivileges(RoleFlag.Map | RoleFlag.IO));

            store.UpdateRoomFlags(RoleFlag.Map);
            Assert.True(store.HasPrivileges(RoleFlag.Map));
            // Room flags narrow what users may do: with only Map enabled for the room, Painting is
            // denied even though user 7 has it.
            Assert.False(store.HasPrivileges(RoleFlag.Painting));

            store.AddAdminUser(7);
            // As an admin, user 7 passes for Simulation, a flag it was never given and the room
            // does not enable.
            Assert.True(store.HasPrivileges(RoleFlag.Simulation));
            store.RemoveAdminUser(7);
            store.RemoveUser(7);
            // Once the user is removed, no flag passes, including Map, which the room still
            // enables.
            Assert.False(store.HasPrivileges(RoleFlag.Map));
        }

        /// <summary>
        /// Records the last state the manager pushed through SetSelected, so tests can check that
        /// items were selected or deselected.
        /// </summary>
        private sealed class Selectable : ISelectable
        {
            public bool Selected;
            public void SetSelected(bool isSelected) => Selected = isSelected;
        }

        [Fact]
        public void SelectionKeepsAMainSelectionAndReportsItsChanges()
        {
            var manager = SelectionManager.Instance;
            var changes = new List<(ISelectable, ISelectable)>();
            manager.OnMainSelectionChanged += (old, now) => changes.Add((old, now));
            var a = new Selectable();
            var b = new Selectable();
            var c = new Selectable();
            var updates = new List<bool>();
            // Only c is registered for updates, so the list below records its selection and
            // deselection.
            manager.RegisterToSelectableUpdates(c, state => updates.Add(state));

            manager.SelectItem(a);
            // b is added without clearing the selection and without becoming the main selection,
            // so a stays main and no change event fires.
            manager.SelectItem(b, clearSelection: false, setAsMainSelection: false);
            manager.SelectItem(c, clearSelection: false);
            Assert.Same(c, manager.GetMainSelection());
            // The main selection comes first, followed by the other items in the order they were
            // selected.
            Assert.Equal(new ISelectable[] { c, a, b }, manager.GetAllSelectedItems());

            // Deselecting the main item promotes a, the earliest remaining item, and raises the
            // (c, a) change.
            manager.DeselectItem(c);
            Assert.Same(a, manager.GetMainSelection());
            Assert.False(c.Selected);
            Assert.Equal(new[] { true, false }, updates);

            // A default SelectItem clears the selection, so a is deselected and the main selection
            // passes through null: first (a, null), then (null, b).
            manager.SelectItem(b);
            Assert.False(a.Selected);
            Assert.True(b.Selected);
            Assert.Equal(new (ISelectable, ISelectable)[] { (null, a), (a, c), (c, a), (a, null), (null, b) }, changes);
        }

        [Fact]
        public void UiEventBusStoresThePayloadAndReplaysItToLateSubscribers()
        {
            var bus = AbsorberUIEventHandler.Instance;
            Engine.Tick(0.02f);
            var seen = new List<object>();
            bus.SubscribeToEvent(EventUIType.ZedCameraToggle, data => seen.Add(data.Data));
            // The bus keeps each event's latest payload, so after these calls "on" is stored for
            // ZedCameraToggle.
            bus.InvokeEvent(EventUIType.ZedCameraToggle, true);
            bus.InvokeEvent(EventUIType.ZedCameraToggle, "on");
            Assert.Equal(new object[] { true, "on" }, seen);

            var late = new List<object>();
            // autoInit replays the stored payload to the new subscriber at once; OpenSettingsMenu
            // has no stored payload, so only "on" reaches the list.
            bus.SubscribeToEvent(EventUIType.ZedCameraToggle, data => late.Add(data.Data), autoInit: true);
            bus.SubscribeToEvent(EventUIType.OpenSettingsMenu, data => late.Add(data.Data), autoInit: true);
            Assert.Equal(new object[] { "on" }, late);
            // MuteToggle is not raised in this test, yet it is expected to have metadata holding
            // true.
            Assert.True(bus.TryGetMetadata(EventUIType.MuteToggle, out var mute));
            Assert.Equal(true, mute.Data);

            // The per-object handler: persistent subscriptions survive a reset, and destroying the
            // object raises OnDestroy.
            var go = new GameObject("locatable");
            var handler = go.AddComponent<AbsorberEventHandler>();
            var events = new List<EventType>();
            handler.SubscribeToEventPersistant(EventType.OnDestroy, data => events.Add(data.Type));
            handler.SubscribeToEvent(EventType.GrabStart, data => events.Add(data.Type));
            handler.InvokeEvent(EventType.GrabStart);
            // ResetHandler drops ordinary subscriptions but keeps persistent ones, so the second
            // GrabStart is not recorded.
            handler.ResetHandler();
            handler.InvokeEvent(EventType.GrabStart);
            // DestroyImmediate runs the component's destruction right away, so the persistent
            // OnDestroy handler fires before the assertion.
            UnityEngine.Object.DestroyImmediate(go);
            Assert.Equal(new[] { EventType.GrabStart, EventType.OnDestroy }, events);
        }
    }
}
