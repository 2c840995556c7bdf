using System;
using System.Collections.Generic;
using CalriNia.Services.ApplicationSettingsProvider;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using Zenject;

namespace CalriNia.Player.Ares
{
    /// <summary>What the ARES start builds: the folder the player runs in, the launcher beside it and the inspector values that vary.</summary>
    public sealed class AresStartOptions
    {
        /// <summary>Root of Application.dataPath/persistentDataPath/streamingAssetsPath/temporaryCachePath (created).</summary>
        public string RootFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "calrinia-ares");

        /// <summary>Switches the optional services of the CalnoDexConfiguration on (035 SceneMonoInstaller binds them).</summary>
        public bool EnableOptionalServices = true;

        /// <summary>The head-set set-ups of 035's IsarPreparationMediator prefab (name as the remote reports it, device model).</summary>
        public List<(string Name, DeviceModel Model)> HeadsetSetups = new List<(string, DeviceModel)>
        {
            ("HoloLens 2", DeviceModel.HoloLens_2), ("Meta Quest 3", DeviceModel.MetaQuest3),
        };

        /// <summary>Installs AppLauncher (012) and its StartBroker.bat beside the app (see <see cref="LauncherInstall"/>): the app's
        /// CommandLineArgsMediator starts it and registers with it; the registration answer's signalling port lets
        /// IsarPreparationMediator finish the platform set-up.</summary>
        public bool Launcher = true;

        /// <summary>What StartBroker.bat hands AppLauncher (the files a user opens through the launcher): it forwards them to the app
        /// joined by '&lt;' once the app has registered and asks again (e.g. on focus).</summary>
        public List<string> LauncherArguments = new List<string>();

        /// <summary>Category containers of the two master settings containers.</summary>
        public List<BaseCategorySettingsContainerConfiguration> SettingsCategories = new List<BaseCategorySettingsContainerConfiguration>();
        public List<BaseCategorySettingsContainerConfiguration> HandMenuSettingsCategories = new List<BaseCategorySettingsContainerConfiguration>();

        public int UndoSteps = 20;

        /// <summary>Root folder name of the cloud storage backend (S3 key prefix).</summary>
        public string CloudRootDirectoryName = "CalriNia";
    }
}
