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

        /// <summary>Bindings of the scene when the 035 installers are off (<see cref="SceneInstallers"/> false): <see cref="AppServicesInstaller"/>.</summary>
        public List<Action<DiContainer>> Installers = new List<Action<DiContainer>> { AppServicesInstaller.Install };

        /// <summary>Lets 035's installers (SceneMonoInstaller, SelectionInstaller, Windows_IsarComponents_Installer,
        /// VisionLibTrackerInstaller, 016's SpectatorView_Installer) install the scene with the objects their fields name
        /// (see <see cref="Ares.SceneInstallers"/>), the Isar XR loader and the launcher. Off by default: CalnoDex raises
        /// "all services initialised", but the all-services-initialised callback queue stops at the first mediator whose GUI
        /// containers or notification containers (prefab art the player does not build yet) are missing (SettingsManager), so
        /// later mediators do not initialise. When off, <see cref="AppServicesInstaller"/> and <see cref="Scene035StandIn"/> play them.</summary>
        public bool SceneInstallers = false;

        /// <summary>Plays 035's scene objects that finish the start-up when the 035 installers are off (see <see cref="Scene035StandIn"/>).</summary>
        public bool Scene035StandIn => !SceneInstallers;

        /// <summary>The head-set set-up <see cref="Scene035StandIn"/> hands to the platform provider under ISAR.</summary>
        public string HeadsetName = "HoloLens 2";
        public DeviceModel HeadsetModel = DeviceModel.HoloLens_2;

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

        /// <summary>Category containers of the two master settings containers.</summary>
        public List<BaseCategorySettingsContainerConfiguration> SettingsCategories = new List<BaseCategorySettingsContainerConfiguration>();
        public List<BaseCategorySettingsContainerConfiguration> HandMenuSettingsCategories = new List<BaseCategorySettingsContainerConfiguration>();

        public int UndoSteps = 20;

        /// <summary>The version check's manifest URL (035 VersionCheckerMediator's inspector value); null keeps the app's own.</summary>
        public string VersionUrl;

        /// <summary>Root folder name of the cloud storage backend (S3 key prefix).</summary>
        public string CloudRootDirectoryName = "CalriNia";
    }
}
