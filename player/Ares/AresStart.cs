using System;
using System.Collections.Generic;
using CalriNia.ARES.Systems.AppInitialization;
using CalriNia.Services.ApplicationSettingsProvider;
using CalriNia.Services.InputService;
using CalriNia.Services.UserManagementService;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using CalriNia.VeldeLin.Utilities.PlatformUtils;
using Microsoft.MixedReality.Toolkit;
using UnityEngine;
using Zenject;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The start of the CalriNia ARES app (`player ares`): builds what the ARES scene holds - the MixedRealityToolkit with its
    /// profile, the Zenject SceneContext with the scene's installers, the scene's mediators and the CalnoDex object with its
    /// ApplicationConfigurationContainers and CalnoDexConfiguration - loads it through the UnityEngine stand-in's Engine and
    /// runs the frame loop until CalnoDex reports that all services are initialised (or the app quits).
    /// </summary>
    public static class AresStart
    {
        public const string SceneName = "ARES";
        /// <summary>The user layer the player names "ImportLayer".</summary>
        public const int ImportLayer = 8;

        /// <summary>The `player ares` entry: start, log, run the frame loop until Application.Quit.</summary>
        public static int Run(string[] args)
        {
            var options = new AresStartOptions();
            // A player runs in its own folder: relative paths the app writes land under the root folder.
            System.IO.Directory.CreateDirectory(options.RootFolder);
            Environment.CurrentDirectory = options.RootFolder;
            var session = Start(options);
            if (!session.WaitForAllServicesInitialized())
            {
                Debug.LogError("ARES: CalnoDex did not report all services initialised; " + session.PendingServices());
                session.Quit(1);
                return 1;
            }
            Debug.Log("ARES: all CalnoDex services are initialised; running the frame loop until quit.");
            if (session.MediatorsInitialized) Debug.Log("ARES: the scene's mediators are initialised.");
            else Debug.LogError("ARES: CalnoDex's all-services-initialised queue stopped before every scene mediator was initialised.");
            return Engine.RunUntilQuit();
        }

        /// <summary>Builds the ARES scene and boots the engine with it (the first frames are not run yet).</summary>
        public static AresSession Start(AresStartOptions options)
        {
            Engine.Reset();
            // CalnoDex keeps its state in statics: a start after a quit in the same process begins afresh, as a new player process would.
            ResetStatics(typeof(CalnoDex));
            typeof(CalnoDex).GetProperty(nameof(CalnoDex.IsarUsage)).SetValue(null, CalnoDex.IsarUsageType.None);
            // 024's known folders are read once per process from the user profile, which each start sets anew (below), and 035's
            // scene folders are kept once found.
            ResetStatics(typeof(CalriNia.Services.FileIOService.PlatformSpecificFolders));
            ResetStatics(typeof(CalriNia.ARES.Systems.SceneManagement.SceneFolderManager));
            // 004's singletons (AppManager and the rest) stop answering once an app has quit; a new start has them anew.
            foreach (var type in typeof(CalnoDex).Assembly.GetTypes())
                if (type.BaseType is { IsGenericType: true } singleton && singleton.GetGenericTypeDefinition() == typeof(CalriNia.Assembly.Utilities.Singleton<>))
                    ResetStatics(singleton);
            Engine.SetPaths(options.RootFolder);
            // The StreamingAssets the player ships (the annotation stamp, 004's report logo) join the app's own (its demo folder).
            var shipped = System.IO.Path.Combine(AppContext.BaseDirectory, "Ares", "Data", "StreamingAssets");
            foreach (var file in System.IO.Directory.GetFiles(shipped, "*", System.IO.SearchOption.AllDirectories))
            {
                var target = System.IO.Path.Combine(Application.streamingAssetsPath, System.IO.Path.GetRelativePath(shipped, file));
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(target));
                System.IO.File.Copy(file, target, true);
            }
            // The project's tag manager (not in the repository) names the layer imported models are put on (029's importers).
            LayerMask.SetLayerName(ImportLayer, "ImportLayer");
            // So are the layers 035 looks up by name: the flexible parts' generation and target layers (FlexiblePartsLayerProvider), the
            // hidden pointers' (ContentCreatorInputManager), the GUI panels' (CanvasRegularDropDown) and the live-stream camera's (from
            // layer 10 on: 9 is the Absorber player's, which may run in the same process).
            string[] layers = { "FlexiblePartsGenerationLayer", "FlexiblePartsLayer", "NotVisible", "UiPanel", "XrLiveStreamCamera" };
            for (int i = 0; i < layers.Length; i++) LayerMask.SetLayerName(ImportLayer + 2 + i, layers[i]);
            // 028's dynamic raycast system reads its tags from this resource, one a line: the one tag of meshes that name none.
            Resources.Register("DRCSTagsTXT", new TextAsset("default"));
            // The app's known folders (024) and user data sit under the Windows user profile (%userprofile%); the player gives
            // the process one under its root folder.
            var userProfile = System.IO.Path.Combine(System.IO.Path.GetFullPath(options.RootFolder), "UserProfile");
            System.IO.Directory.CreateDirectory(userProfile);
            Environment.SetEnvironmentVariable("USERPROFILE", userProfile);
            Environment.SetEnvironmentVariable("userprofile", userProfile); // the code expands %userprofile%; names are case-sensitive here
            // 024 reads them in CalriNiaDirectory's static constructor, which runs once per process: a later start reads them anew here.
            CalriNia.Services.FileIOService.PlatformSpecificFolders.InitializeComparableKnownFolders();
            Debug.Log($"ARES: starting in {options.RootFolder}");
            // The app's HttpClient calls go through a proxy on loopback that nothing serves (so they fail at once), loopback hosts
            // excepted: no run reaches an outside host (035's MultiUserInitializationMediator posts to a fixed sign-in URL).
            System.Net.Http.HttpClient.DefaultProxy = new System.Net.WebProxy("http://127.0.0.1:9", true);
            // The AWS SDK's EC2 instance-metadata address (a fixed link-local IP that 002's and 035's cloud bootstraps read) and its
            // service endpoints point at that loopback port too, unless the process names others (e.g. AWS_ENDPOINT_URL_S3).
            foreach (var name in new[] { "AWS_EC2_METADATA_SERVICE_ENDPOINT", "AWS_ENDPOINT_URL" })
                if (Environment.GetEnvironmentVariable(name) == null) Environment.SetEnvironmentVariable(name, "http://127.0.0.1:9");

            if (options.Launcher) LauncherInstall.Install(options.RootFolder, options.LauncherArguments);
            // XR Management set to initialise on start-up with the Isar loader (the remote-rendering XR runtime), as the ARES build is.
            var xrManager = ScriptableObject.CreateInstance<UnityEngine.XR.Management.XRManagerSettings>();
            xrManager.TryAddLoader(ScriptableObject.CreateInstance<CalriNia.Isar.IsarXRLoader>());
            UnityEngine.XR.Management.XRGeneralSettings.Instance.Manager = xrManager;
            xrManager.InitializeLoaderSync();

            var session = new AresSession(options);
            Engine.RegisterScene(SceneName, scene => Populate(session));
            // The ARES parts declare no [RuntimeInitializeOnLoadMethod]: every one in the shared scripts assembly belongs to the
            // Absorber app (parts 001, 006, 008, 015, 018, 030), which the ARES player does not hold. So no initializer runs,
            // and the first scene is loaded as the player loads it.
            Engine.EnsureMainThread();
            UnityEngine.SceneManagement.SceneManager.LoadScene(SceneName);
            return session;
        }

        /// <summary>Gives a type's static state its start values (fields to their defaults, read-only collections emptied): a start
        /// after a quit in the same process begins afresh, as a new player process would (the quit session's services, flags and
        /// callbacks of its objects stay there otherwise).</summary>
        static void ResetStatics(Type type)
        {
            const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            foreach (var field in type.GetFields(flags))
            {
                if (field.IsLiteral) continue;
                if (!field.IsInitOnly) field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                else field.FieldType.GetMethod("Clear", Type.EmptyTypes)?.Invoke(field.GetValue(null), null);
            }
        }

        /// <summary>The inspector values of the prefabs the installers instantiate.</summary>
        static void ConfigurePrefabs(List<MonoInstaller> installers, AresStartOptions options)
        {
            foreach (var installer in installers)
            {
                if (!(installer is Windows_IsarComponents_Installer isar)) continue;
                // IsarPreparationMediator: the head-set set-ups it picks from by the remote's name (HoloLens 2 is its fallback).
                var containers = new List<IsarPlatformInitializerContainer>();
                foreach (var (name, model) in options.HeadsetSetups)
                {
                    var setup = ScriptableObject.CreateInstance<CalriNiaPlatformInitializationSetup>();
                    setup.name = name;
                    SerializedData.Set(setup, "_deviceName", name);
                    SerializedData.Set(setup, "_deviceModel", model);
                    var container = new IsarPlatformInitializerContainer();
                    SerializedData.Set(container, "_setup", setup);
                    containers.Add(container);
                }
                SerializedData.Set(isar.IsarPreparationMediatorPrefab, "_preconfiguredContainers", containers);
                SerializedData.Set(isar.IsarPreparationMediatorPrefab, "_streamToSpaceVersionDataList", new List<StreamToSpaceVersionData>());
            }
        }

        static void Populate(AresSession session)
        {
            var options = session.Options;

            // MixedRealityToolkit with the profile CalnoDex's application configuration assigns.
            var mrtkProfile = ScriptableObject.CreateInstance<MixedRealityToolkitConfigurationProfile>();
            mrtkProfile.name = "ARES MRTK Configuration";
            SceneUnderstandingProfile.Configure(mrtkProfile);
            var mrtkObject = new GameObject("MixedRealityToolkit");
            mrtkObject.SetActive(false);
            mrtkObject.AddComponent<MixedRealityToolkit>();

            // The scene's camera (Windows_IsarComponents_Installer puts the Isar audio manager on Camera.main while installing).
            var cameraObject = new GameObject("Main Camera") { tag = "MainCamera" };
            cameraObject.AddComponent<Camera>();

            // Scene mediators of the services (010's settings persistence, 032's user management, 003's input handlers).
            var mediators = new GameObject("Mediators");
            mediators.SetActive(false);
            session.SettingsIOMediator = mediators.AddComponent<SettingsIOMediator>();
            session.UserManagementMediator = mediators.AddComponent<UserManagementMediator>();
            session.InputHandlerMediator = mediators.AddComponent<InputHandlerMediator>();

            // Zenject's SceneContext runs the scene's installers and injects the scene before the other scripts wake.
            var contextObject = new GameObject("SceneContext");
            contextObject.SetActive(false);
            var sceneContext = contextObject.AddComponent<SceneContext>();
            var sceneObjects = new List<GameObject>();
            // The scene's objects that no installer names (035's small tools).
            SceneTools.Build(sceneContext, contextObject, sceneObjects, type => (Component)UnityEngine.Object.FindObjectOfType(type, true));
            SceneTools.Register(contextObject, session.SceneComponents);
            Func<Type, Component> sceneComponent = type => SceneInstallers.SceneComponent(type, contextObject, sceneObjects, session.SceneComponents);
            ContentScene.Build(sceneComponent);
            var installerTypes = SceneInstallers.Available();
            session.SceneComponents[typeof(SettingsIOMediator)] = session.SettingsIOMediator;
            ToolsWindowScene.Place(sceneComponent);
            var installers = SceneInstallers.Build(installerTypes, contextObject, sceneObjects, session.SceneComponents);
            sceneContext.Installers = installers;
            ConfigurePrefabs(installers, options);
            AssemblyExtensionPrefab.Build(installers);
            BarCodeTrackers.ArSession(installers);
            IsarOverlayScene.Build(installers);
            SpaceScene.Build(installers);
            SceneTools.BuildForInstallers(options, contextObject, sceneComponent);
            SessionWindowScene.Build(sceneComponent);
            HandMenuSettingsScene.Build(sceneComponent);
            HierarchyScene.Build(sceneComponent);
            LocalizationScene.Build();
            FlexiblePartsResources.Register();
            NetworkIdentities.Build(sceneComponent, sceneObjects);
            GuiScene.Build(System.Linq.Enumerable.SelectMany(sceneObjects, o => o.GetComponentsInChildren<Component>(true)));
            ImportProgressScene.Build(sceneComponent);
            SceneViewScene.Build(sceneComponent);
            FileBrowserScene.Build(sceneComponent);
            SpaceManagerScene.Build(sceneComponent);
            MultimediaScene.Build(sceneComponent);
            ObjectInteractionWindow.Build(sceneComponent);
            ManipulationPanelScene.Build(sceneComponent);
            ToolsWindowScene.Build(sceneComponent);
            RiggedHandsProfile.Build(mrtkProfile, sceneComponent);
            AnnotationScene.Build(sceneComponent);
            TrackingScene.Build(sceneComponent);
            Debug.Log("ARES: the scene installers install the scene: " + string.Join(", ", installerTypes));
            session.SceneContext = sceneContext;

            // The CalnoDex prefab: the same configuration for every platform container and for both ISAR containers.
            var configuration = AresConfigurations.Build(options);
            session.Configuration = configuration;
            InteractionWindowTabs.Build(sceneComponent, configuration);
            var container = new ApplicationConfigurationContainer();
            SerializedData.Set(container, "_name", "ARES");
            SerializedData.Set(container, "_supportedPlatform", new GUIPlatformParameters());
            SerializedData.Set(container, "_calnoDexConfiguration", configuration);
            SerializedData.Set(container, "_MRTKConfiguration", mrtkProfile);

            var calnoDexObject = new GameObject(nameof(CalnoDex));
            calnoDexObject.SetActive(false);
            var calnoDex = calnoDexObject.AddComponent<CalnoDex>();
            SerializedData.Set(calnoDex, "_activeApplicationConfiguration", configuration);
            SerializedData.Set(calnoDex, "_applicationConfigurations", new List<ApplicationConfigurationContainer> { container });
            SerializedData.Set(calnoDex, "_IsarOnPremiseApplicationConfigurationContainer", container);
            SerializedData.Set(calnoDex, "_IsarCloudApplicationConfigurationContainer", container);
            SerializedData.Set(calnoDex, "_mixedRealityToolkit", mrtkObject.GetComponent<MixedRealityToolkit>());
            session.CalnoDex = calnoDex;

            // Unity wakes the SceneContext first (execution order -9999); the scene's objects follow once they are injected.
            // The start's own watch of "all services initialised" is the first in CalnoDex's queue of those callbacks; the queue runs
            // them one per frame and stops at the first that throws (as a Unity coroutine does), so what wakes first is served first.
            CalnoDex.RegisterToAllServicesInitializedEvent(_ => session.AllServicesInitializedRaised = true);
            contextObject.SetActive(true);
            // The services' own mediators (settings persistence, user management, input handlers) before the 035 scene objects.
            mediators.SetActive(true);
            foreach (var sceneObject in sceneObjects) sceneObject.SetActive(true);
            mrtkObject.SetActive(true);
            calnoDexObject.SetActive(true);
            new GameObject(nameof(MediatorsInitializedWatch)).AddComponent<MediatorsInitializedWatch>().Reached = () => session.MediatorsInitialized = true;
        }
    }
}
