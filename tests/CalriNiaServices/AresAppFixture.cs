using System;
using System.Collections.Generic;
using System.IO;
using CalriNia.ARES.Systems.ApplicationSettings;
using CalriNia.Player.Ares;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using UnityEngine;
using Xunit;

namespace Tests.CalriNiaServices
{
    /// <summary>Starts the ARES app once through the player's start (AresStart) in a temp folder; CalnoDex is a process-wide singleton.</summary>
    public sealed class AresAppFixture : IDisposable
    {
        public AresSession Session { get; }
        public string Root { get; }
        public bool AllServicesInitialized { get; }
        private readonly string _previousDirectory;

        public AresAppFixture()
        {
            Root = Path.Combine(Path.GetTempPath(), "ares-tests-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            // As a player runs in its own folder: 024 maps known folders to Windows-style paths, which are relative names here.
            Directory.CreateDirectory(Root);
            _previousDirectory = Environment.CurrentDirectory;
            Environment.CurrentDirectory = Root;
            var options = new AresStartOptions { RootFolder = Root };
            options.SettingsCategories.Add(SettingsCategory(SettingsCategoryName,
                (MeasurementUnitKey, SettingsValueTypes.Int, 0), ("ShowGrid", SettingsValueTypes.Bool, true)));
            Session = AresStart.Start(options);
            AllServicesInitialized = Session.WaitForAllServicesInitialized(60);
        }

        public const string SettingsCategoryName = "Units";
        public const string MeasurementUnitKey = "MeasurementUnit";

        /// <summary>A category of the ARES settings as its .asset holds it (035's CategorySettingsContainerConfiguration with its items).</summary>
        private static CategorySettingsContainerConfiguration SettingsCategory(string name, params (string key, SettingsValueTypes type, object value)[] items)
        {
            var category = ScriptableObject.CreateInstance<CategorySettingsContainerConfiguration>();
            category.name = name;
            SerializedData.Set(category, "_categoryName", name);
            var list = new List<ARESSettingsItem>();
            foreach (var (key, type, value) in items)
            {
                var item = new ARESSettingsItem();
                SerializedData.Set(item, "_key", key);
                SerializedData.Set(item, "_settingsValueType", type);
                item.Value = value;
                list.Add(item);
            }
            SerializedData.Set(category, "_settings", list);
            return category;
        }

        public void Dispose()
        {
            Session.Quit();
            // Clears the quit flag and the scene for the engine's next user in this process.
            UnityEngine.Engine.Reset();
            // The fixture's thread drove the loop; the engine's next user in this process makes its own thread the main thread.
            UnityEngine.Engine.ReleaseMainThread();
            // CalnoDex's quit flag is static; a CalnoDex made later in this process must wake as in a fresh player.
            CalnoDex.IsDestroying = false;
            Environment.CurrentDirectory = _previousDirectory;
            try { Directory.Delete(Root, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }

    // The engine stand-in is process-wide: this collection runs alone, like the other engine collections.
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class AresAppCollection : ICollectionFixture<AresAppFixture>
    {
        public const string Name = "ARES app (CalnoDex)";
    }
}
