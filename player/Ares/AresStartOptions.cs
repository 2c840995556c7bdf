using System;
using System.Collections.Generic;
using CalriNia.Services.ApplicationSettingsProvider;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using Zenject;

namespace CalriNia.Player.Ares
{
    /// <summary>What the ARES start builds: the folder the player runs in, the scene's installers and the inspector values that vary.</summary>
    public sealed class AresStartOptions
    {
        /// <summary>Root of Application.dataPath/persistentDataPath/streamingAssetsPath/temporaryCachePath (created).</summary>
        public string RootFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "calrinia-ares");

        /// <summary>Bindings of the scene's MonoInstallers (run by the SceneContext before CalnoDex wakes).
        /// Defaults to <see cref="AppServicesInstaller"/>; the 035 SceneMonoInstaller takes its place once it builds.</summary>
        public List<Action<DiContainer>> Installers = new List<Action<DiContainer>> { AppServicesInstaller.Install };

        /// <summary>Switches the optional services of the CalnoDexConfiguration on (they need the installer's bindings).</summary>
        public bool EnableOptionalServices = true;

        /// <summary>The head-set set-up handed to the platform provider under ISAR (035's IsarPreparationMediator does this in the app).</summary>
        public string HeadsetName = "HoloLens 2";
        public DeviceModel HeadsetModel = DeviceModel.HoloLens_2;

        /// <summary>Plays 035's scene objects that finish the start-up until that part builds (see <see cref="Scene035StandIn"/>).</summary>
        public bool Scene035StandIn = true;

        /// <summary>Lets the 035 scene installers (SceneMonoInstaller) install the scene, in place of <see cref="AppServicesInstaller"/>
        /// (see <see cref="Ares.SceneInstallers"/>). Off until the scene's objects are built with what they need: with only the
        /// installer's own fields, binding stops at the first object another installer binds (AnnotationMediator needs
        /// Windows_IsarComponents_Installer's ServerTabAnnotationMediator) and CalnoDex's start fails.</summary>
        public bool SceneInstallers = false;

        /// <summary>Category containers of the two master settings containers.</summary>
        public List<BaseCategorySettingsContainerConfiguration> SettingsCategories = new List<BaseCategorySettingsContainerConfiguration>();
        public List<BaseCategorySettingsContainerConfiguration> HandMenuSettingsCategories = new List<BaseCategorySettingsContainerConfiguration>();

        public int UndoSteps = 20;

        /// <summary>Root folder name of the cloud storage backend (S3 key prefix).</summary>
        public string CloudRootDirectoryName = "CalriNia";
    }
}
