/*
 * Assembles the app's whole CalnoDexConfiguration in code, one ScriptableObject per service,
 * nested the way the app's asset files nest them. Service creates each configuration asset, names
 * it after its class, writes the implementation SystemType into the given serialized field, and
 * wraps type, display name and priority in its AppServiceConfiguration. Build then fills each
 * asset's own fields through SerializedData.Set and attaches it to the root or to its parent
 * service. The helpers below Build make the prefabs, option lists, settings categories and handler
 * configurations those services reference.
 */
using System;
using System.Collections.Generic;
using CalriNia.Services.ApplicationSettingsProvider;
using CalriNia.Services.AppWorldService;
using CalriNia.Services.HierarchyService;
using CalriNia.Services.InputService;
using CalriNia.Services.ManipulationService;
using CalriNia.Services.NotificationService;
using CalriNia.Services.ObjectInteractionService;
using CalriNia.Services.SelectionService;
using CalriNia.Services.SpatialAwarenessService;
using CalriNia.Services.SpatialAwarenessService.BarCodeService;
using CalriNia.Services.SpatialAwarenessService.ImageTrackingService;
using CalriNia.Services.UserActionsHistoryService;
using CalriNia.Services.UserManagementService;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.UserManagementService;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The configuration assets of the ARES scene, built in code (their .asset files are not in the repository):
    /// the CalnoDexConfiguration and, for each service, the configuration that names its implementation
    /// (the MRTK SystemType field) with name, priority and main-thread dispatcher flags.
    /// </summary>
    public static class AresConfigurations
    {
        /// <summary>
        /// ScriptType looks types up only in this assembly, the one that defines CalnoDex. A
        /// missing or renamed type throws a TypeLoadException naming it, so building fails instead
        /// of carrying a null type.
        /// </summary>
        static readonly System.Reflection.Assembly Scripts = typeof(CalnoDex).Assembly;

        /// <summary>A type of the player scripts by full name (some implementations are internal, as a .asset names them by string).</summary>
        public static Type ScriptType(string fullName) =>
            Scripts.GetType(fullName) ?? throw new TypeLoadException($"{fullName} is not in {Scripts.GetName().Name}");

        /// <summary>Creates a service configuration asset of the given type with its common part filled in.</summary>
        public static T Service<T>(Type implementation, string name, uint priority, string implementationField) where T : BaseCalnoDexServiceConfiguration
            => (T)Service(typeof(T), implementation, name, priority, implementationField);

        public static BaseCalnoDexServiceConfiguration Service(Type configurationType, Type implementation, string name, uint priority, string implementationField)
        {
            // CreateInstance is given the runtime type, so the asset has exactly that class; the
            // cast throws for a class not derived from BaseCalnoDexServiceConfiguration.
            var cfg = (BaseCalnoDexServiceConfiguration)ScriptableObject.CreateInstance(configurationType);
            // The asset is named after its class, e.g. "CalriNiaInputServiceConfiguration".
            cfg.name = configurationType.Name;
            var systemType = new SystemType(implementation);
            // A null field name skips only this write; the SystemType still goes into
            // AppServiceConfiguration below.
            if (implementationField != null) SerializedData.Set(cfg, implementationField, systemType);
            // Every service gets the same dispatcher settings: started during initialization and
            // left running after it.
            SerializedData.Set(cfg, "_startMainThreadDispatcherDuringInitialization", true);
            SerializedData.Set(cfg, "_stopMainThreadDispatcherAfterInitialization", false);
            cfg.AppServiceConfiguration = new VeldeLinServiceConfiguration(systemType, name, priority, cfg, true, false);
            return cfg;
        }

        /// <summary>The CalnoDexConfiguration of the ARES app: the seven mandatory services and the optional services that are switched on.</summary>
        public static CalnoDexConfiguration Build(AresStartOptions options)
        {
            var configuration = ScriptableObject.CreateInstance<CalnoDexConfiguration>();
            configuration.name = "CalnoDexConfiguration";
            SerializedData.Set(configuration, "_initializeOnAwake", true);

            // ---- mandatory services ----
            var platform = Service(ScriptType("CalriNia.Services.PlatformProvider.CalriNiaPlatformProviderConfiguration"),
                ScriptType("CalriNia.Services.PlatformProvider.CalriNiaPlatformProvider"), "Platform Provider", 0, "_platformProviderImplementation");
            // The platform provider is built through the untyped Service because both of its
            // classes are resolved by name.
            SerializedData.Set(configuration, "_platformProviderConfiguration", platform);

            var settings = Service<CalnoDexSettingsProviderConfiguration>(typeof(CalnoDexSettingsProvider), "Application Settings Provider", 1, "_applicationSettingsProviderImplementation");
            // InsertRange at Count - 2 needs Categories to return at least two entries. For
            // example, [A, B, AR, VR] with option categories [X] becomes [A, B, X, AR, VR]; with
            // fewer than two entries the index is negative and InsertRange throws.
            var categories = AresSettings.Categories();
            categories.InsertRange(categories.Count - 2, options.SettingsCategories); // before the AR and VR tabs, which come last
            SerializedData.Set(settings, "_settingsContainerConfiguration", MasterContainer("MasterContainer", categories));
            var handMenuCategories = AresSettings.HandMenuCategories();
            // Hand menu categories take the option categories at the very end, with no reserved
            // tail.
            handMenuCategories.AddRange(options.HandMenuSettingsCategories);
            SerializedData.Set(settings, "_handMenuSettingsContainerConfiguration", MasterContainer("HandMenuMasterContainer", handMenuCategories));
            SerializedData.Set(configuration, "_applicationSettingsProviderConfiguration", settings);

            // Priorities are passed as given and may repeat: the input handler provider and input
            // share 4, the three spatial services 5, selection, manipulation and object
            // interaction 12, and general import and multi-user 14.
            var users = Service<CalriNiaUserManagementServiceConfiguration>(typeof(CalriNiaUserManagementService), "User Management Service", 2, "_userManagementServiceImplementation");
            SerializedData.Set(users, "_userAccountType", new SystemType(typeof(CalriNiaUserAccount)));
            SerializedData.Set(users, "_credentialType", new SystemType(typeof(BaseCalriNiaCredentials)));
            SerializedData.Set(users, "_userAccountProperties", new List<UserAccountPropertyTypeContainer>
            {
                Property(typeof(IDisplayNameUserAccountProperty), typeof(DisplayName)),
                Property(typeof(IAccountTypeUserAccountProperty), typeof(AccountTypeProperty)),
                Property(typeof(IUserDirectoryUserAccountProperty), typeof(UserDirectory)),
                Property(typeof(IAvatarReferenceUserAccountProperty), typeof(UserAvatarReference)),
                Property(typeof(IAccountIconReferenceUserAccountProperty), typeof(UserAccountIconReference)),
            });
            SerializedData.Set(configuration, "_userManagementServiceConfiguration", users);

            var world = Service<VeldeLinWorldServiceConfiguration>(typeof(VeldeLinWorldService), "App World Service", 3, "_appWorldServiceImplementation");
            world.AppWorldPrefab = AppWorldPrefab();
            SerializedData.Set(configuration, "_appWorldServiceConfiguration", world);

            // The handler provider is not attached to the root; it lives inside the input
            // service's configuration. Its modal list is empty, and the global and fallback lists
            // hold one entry each.
            var handlers = Service<CalriNiaInputHandlerProviderConfiguration>(typeof(CalriNiaInputHandlerProvider), "Input Handler Provider", 4, "_inputHandlerProviderImplementation");
            SerializedData.Set(handlers, "_globalInputHandlers", new List<CalriNiaInputHandlerConfiguration> { GlobalPointerHandlers() });
            SerializedData.Set(handlers, "_modalInputHandlers", new List<CalriNiaInputHandlerConfiguration>());
            SerializedData.Set(handlers, "_fallbackInputHandlers", new List<CalriNiaFallbackInputHandlerConfiguration> { FallbackPointerHandler() });
            var input = Service<CalriNiaInputServiceConfiguration>(typeof(CalriNiaInputService), "Input Service", 4, "_inputServiceImplementation");
            SerializedData.Set(input, "_inputHandlerProviderConfiguration", handlers);
            SerializedData.Set(configuration, "_inputServiceConfiguration", input);

            // Bar code and image tracking are attached only inside the spatial awareness
            // configuration, each with tracker containers for two tracker types, set in separate
            // fields.
            var barCode = Service<CalriNiaBarCodeServiceConfiguration>(typeof(CalriNiaBarCodeService), "Bar Code Service", 5, "_barCodeServiceImplementation");
            var imageTracking = Service<CalriNiaImageTrackingServiceConfiguration>(typeof(CalriNiaImageTrackingService), "Image Tracking Service", 5, "_imageTrackingServiceImplementation");
            // 035's QRCodeReaderHandler hands the bar-code service the tracker configured for the device, its ImageTrackingHandler
            // the image tracking service.
            SerializedData.Set(barCode, "_barCodeTrackerConfigurationContainers", BarCodeTrackers.Containers(typeof(CalriNia.ARES.Systems.SpatialAwareness.QRCodeReading.MixedRealityQRTracker)));
            SerializedData.Set(barCode, "_ISARBarCodeTrackerConfigurationContainers", BarCodeTrackers.Containers(typeof(ISARQRCodeTracker)));
            SerializedData.Set(imageTracking, "_imageTrackerConfigurationContainers", ImageTrackers.Containers(typeof(CalriNia.ARES.Systems.SpatialAwareness.QRCodeReading.MixedRealityImageTracker)));
            SerializedData.Set(imageTracking, "_ISARImageTrackerConfigurationContainers", ImageTrackers.Containers(typeof(ISARImageTracker)));
            var spatial = Service<CalriNiaSpatialAwarenessServiceConfiguration>(typeof(CalriNiaSpatialAwarenessService), "Spatial Awareness Service", 5, "_spatialAwarenessServiceImplementation");
            SerializedData.Set(spatial, "_enableBarCodeService", true);
            SerializedData.Set(spatial, "_barCodeServiceConfiguration", barCode);
            SerializedData.Set(spatial, "_enableImageTrackingService", true);
            SerializedData.Set(spatial, "_imageTrackingServiceConfiguration", imageTracking);
            SerializedData.Set(configuration, "_spatialAwarenessServiceConfiguration", spatial);

            var notification = Service<CalriNiaNotificationServiceConfiguation>(typeof(CalriNiaNotificationService), "Notification Service", 6, "_notificationServiceImplementation");
            SerializedData.Set(configuration, "_notificationServiceConfiguration", notification);

            // ---- optional services (bound by the scene's installer, enabled here) ----
            var history = Service<CalriNiaUserActionsHistoryServiceConfiguration>(typeof(CalriNiaUserActionsHistoryService), "User Actions History Service", 10, "_userActionsHistoryServiceImplementation");
            // Optional services are configured and attached as fully as mandatory ones; only their
            // _enable flag depends on options.EnableOptionalServices.
            history.UndoSteps = options.UndoSteps;
            SerializedData.Set(configuration, "_userActionsHistoryServiceConfiguration", history);
            SerializedData.Set(configuration, "_enableUserActionsHistoryService", options.EnableOptionalServices);

            var hierarchy = Service<CalriNiaHierarchyServiceConfiguration>(typeof(CalriNiaHierarchyService), "Hierarchy Service", 11, "_hierarchyServiceImplementation");
            // The tree profile is a new asset, and the same instance serves as the default profile
            // and as _toolsHierarchyProfile, so a change to one is a change to both.
            var treeProfile = ScriptableObject.CreateInstance<HierarchyTreeProfile>();
            treeProfile.name = "DefaultHierarchyTreeProfile";
            // Every element property the app reads from the tree's elements.
            treeProfile.Properties = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(new[]
            {
                typeof(ElementSelectedProperty), typeof(ElementPreviewSelectedProperty), typeof(AncestorSelectedProperty),
                typeof(AncestorPreviewSelectedProperty), typeof(ElementActiveProperty), typeof(AncestorActiveProperty),
                typeof(ElementAToBModeProperty), typeof(ElementFlexibleProperty), typeof(ElementLockProperty), typeof(ElementMeshCollisionProperty),
                typeof(ElementPinProperty), typeof(ElementTrackingProperty), typeof(ElementXRayProperty),
                typeof(CalriNia.ARES.Systems.SceneManagement.ElementChangedProperty), typeof(CalriNia.ARES.Systems.SceneManagement.ElementIsDirtyProperty),
                typeof(CalriNia.ARES.Systems.ObjectInteraction.Explosion.ElementExplosionInfoProperty),
                typeof(CalriNia.ARES.Systems.ObjectInteraction.Manipulation.ElementMeshRenderersProperty),
                typeof(CalriNia.ARES.Systems.ObjectInteraction.Visualization.ShaderProperty),
            }, type => new SystemType(type)));
            hierarchy.DefaultHierarchyTreeProfile = treeProfile;
            // The tools (measurements, annotations, hand captures) enter the space tree with the same element properties.
            SerializedData.Set(hierarchy, "_toolsHierarchyProfile", treeProfile);
            SerializedData.Set(configuration, "_hierarchyServiceConfiguration", hierarchy);
            SerializedData.Set(configuration, "_enableHierarchyService", options.EnableOptionalServices);

            var selection = Service<CalriNiaSelectionServiceConfiguration>(typeof(CalriNiaSelectionService), "Selection Service", 12, "_selectionServiceImplementation");
            // ARES selects on the dynamic raycast system's meshes (the selection panel looks for their SRCMesh components).
            SerializedData.Set(selection, "_rayCast", new SystemType(ScriptType("CalriNia.ARES.Runtime.RaycastSystem.Scripts.DRCSRaycast")));
            // Its tools (point and commit first, the panel's default), each with its widget.
            var selectionTools = new List<CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService.BaseSelectionToolConfiguration>();
            // Each name gives the class of that name in the Selection namespace, its widget, and a
            // LocalizedString entry of that name in the "Selection" table; for example,
            // "BoxSelection" resolves
            // CalriNia.ARES.Systems.ObjectInteraction.Selection.BoxSelection. The list keeps this
            // order.
            foreach (var tool in new[] { "PointNCommitSelection", "BoxSelection", "SphereSelection", "CyclopsSelection" })
            {
                var t = ScriptableObject.CreateInstance<CalriNia.ARES.Systems.ObjectInteraction.Selection.LocalizedSelectionToolConfiguration>();
                t.name = tool;
                t.ToolType = new SystemType(ScriptType("CalriNia.ARES.Systems.ObjectInteraction.Selection." + tool));
                t.WidgetPrefab = SelectionWidgets.Controller(tool);
                t.LocalizedString = new UnityEngine.Localization.LocalizedString("Selection", tool);
                selectionTools.Add(t);
            }
            SerializedData.Set(selection, "_availableToolConfigurations", selectionTools);
            var modes = new List<CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService.BaseSelectionModeOption>();
            // Each mode option is an asset of the localized class resolved by name, named after
            // its mode type, e.g. "AddSelectionMode"; the four modes keep this order.
            foreach (var mode in new[] { typeof(ReplaceSelectionMode), typeof(AddSelectionMode), typeof(RemoveSelectionMode), typeof(IntersectSelectionMode) })
            {
                var option = (CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService.BaseSelectionModeOption)
                    ScriptableObject.CreateInstance(ScriptType("CalriNia.ARES.Systems.ObjectInteraction.Selection.LocalizedSelectionModeOption"));
                option.name = mode.Name;
                option.SelectionMode = new SystemType(mode);
                modes.Add(option);
            }
            SerializedData.Set(selection, "_availableSelectionModes", modes);
            // A single threshold option is created with its default values and named for display.
            var threshold = ScriptableObject.CreateInstance<CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService.SelectionSmartSuggestionThresholdOption>();
            threshold.name = "Smart Suggestion Threshold";
            SerializedData.Set(selection, "_availableThresholds", new List<CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService.SelectionSmartSuggestionThresholdOption> { threshold });
            // Selection and manipulation are attached only inside object interaction, which alone
            // goes on the root.
            var manipulation = Service<CalriNiaManipulationServiceConfiguration>(typeof(CalriNiaManipulationService), "Manipulation Service", 12, "_manipulationServiceImplementation");
            ManipulationOptions(manipulation);
            var interaction = Service<CalriNiaObjectInteractionServiceConfiguration>(typeof(CalriNiaObjectInteractionService), "Object Interaction Service", 12, "_objectInteractionServiceImplementation");
            SerializedData.Set(interaction, "_enableSelectionService", true);
            SerializedData.Set(interaction, "_selectionServiceConfiguration", selection);
            SerializedData.Set(interaction, "_enableManipulationService", true);
            SerializedData.Set(interaction, "_manipulationServiceConfiguration", manipulation);
            SerializedData.Set(configuration, "_objectInteractionServiceConfiguration", interaction);
            SerializedData.Set(configuration, "_enableObjectInteractionService", options.EnableOptionalServices);

            // Cloud storage: the general cloud service routes to its custom backends; here the AWS S3 backend (its endpoint is
            // AWS's unless the process names another, e.g. AWS_ENDPOINT_URL_S3 for a loopback S3 server).
            var aws = Service<CalriNia.Services.AWSService.CalriNiaAWSServiceConfiguration>(typeof(CalriNia.Services.AWSService.CalriNiaAWSService), "AWS Service", 20, "_customCloudServiceImplementation");
            // The AWS configuration is attached only inside the general cloud service's list of
            // custom services, with its root directory name taken from the options.
            SerializedData.Set(aws, "_rootDirectoryName", options.CloudRootDirectoryName);
            var cloud = Service<CalriNia.Services.GeneralCloudService.CalriNiaGeneralCloudServiceConfiguration>(typeof(CalriNia.Services.GeneralCloudService.CalriNiaGeneralCloudService), "General Cloud Service", 13, "_generalCloudServiceImplementation");
            SerializedData.Set(cloud, "_customCloudServiceConfigurations", new List<BaseCalriNiaCustomCloudServiceConfiguration> { aws });
            SerializedData.Set(configuration, "_generalCloudServiceConfiguration", cloud);
            SerializedData.Set(configuration, "_enableGeneralCloudService", options.EnableOptionalServices);

            // General import (029): the facade with the CAD import service as its one custom import service.
            var cadImport = (BaseCalriNiaCustomImportServiceConfiguration)Service(ScriptType("CalriNia.Services.CADImportService.CalriNiaCADImportServiceConfiguration"),
                ScriptType("CalriNia.Services.CADImportService.CalriNiaCadImportService"), "CAD Import Service", 14, null);
            // Its post-import procedures (035), in the order they run: the wait for the models' metadata, then the set-up of their animations.
            foreach (var (configurationType, procedure) in new[]
            {
                (typeof(CalriNia.ARES.Systems.Import.CADImport.CalriNiaMetadataPostImportProcedureConfiguration), typeof(CalriNia.ARES.Systems.Import.CADImport.CalriNiaMetadataPostImportProcedure)),
                (typeof(CalriNia.ARES.Systems.Import.CADImport.CalriNiaAnimationPostImportProcedureConfiguration), typeof(CalriNia.ARES.Systems.Import.CADImport.CalriNiaAnimationSetupPostImportProcedure)),
            })
            {
                // Each procedure asset is named after its configuration class and appended in
                // array order, so the metadata procedure comes first.
                var postImport = (CalriNia.VeldeLin.Definitions.GeneralImportService.CalriNiaPostImportProcedureConfiguration)ScriptableObject.CreateInstance(configurationType);
                postImport.name = configurationType.Name;
                SerializedData.Set(postImport, "_postImportProcedure", new SystemType(procedure));
                // cadImport came from the untyped Service with no implementation field to write,
                // cast to the custom-import base; that cast throws if the resolved class does not
                // derive from it.
                cadImport.PostProcedureConfigurations.Add(postImport);
            }
            var import = Service(ScriptType("CalriNia.Services.GeneralImportService.CalriNiaGeneralImportServiceConfiguration"),
                ScriptType("CalriNia.Services.GeneralImportService.CalriNiaGeneralImportService"), "General Import Service", 14, "_generalImportServiceImplementation");
            SerializedData.Set(import, "_customImportServiceConfigurations", new List<BaseCalriNiaCustomImportServiceConfiguration> { cadImport });
            SerializedData.Set(configuration, "_generalImportServiceConfiguration", import);
            SerializedData.Set(configuration, "_enableGeneralImportService", options.EnableOptionalServices);

            // Metadata (007): the provider service the scene installer binds; the metadata manager maps imported models' metadata through it.
            var metadata = Service<CalriNia.Services.MetadataProviderService.CalriNiaMetadataProviderServiceConfiguration>(
                typeof(CalriNia.Services.MetadataProviderService.CalriniaMetadataProviderService), "Metadata Provider Service", 15, "_metadataServiceImplementation");
            // Like the other optional services, metadata is always attached and only its enable
            // flag follows the options.
            SerializedData.Set(configuration, "_metadataServiceConfiguration", metadata);
            SerializedData.Set(configuration, "_enableMetadataService", options.EnableOptionalServices);

            // Multi-user: the LAN and Photon profiles and the avatar prefab; no mode starts until the app's session panels ask for one.
            var multiUser = Service<CalriNia.Services.MultiUser.Profiles.CalriNiaMultiUserServiceConfiguration>(typeof(CalriNia.Services.MultiUser.MultiUserService), "Multi-User Service", 14, "_multiUserServiceImplementation");
            // The local and cloud profiles are separate assets; only the cloud one holds the
            // Photon server settings.
            var local = ScriptableObject.CreateInstance<CalriNia.Services.MultiUser.MultiUserLocalProfile>();
            local.name = "MultiUserLocalProfile";
            // The player keeps LAN session discovery on this machine: broadcasts go to the loopback broadcast address.
            local.BroadCastAddress = "127.255.255.255";
            var photon = ScriptableObject.CreateInstance<Photon.Pun.ServerSettings>();
            photon.name = "PhotonServerSettings";
            photon.AppSettings.FixedRegion = "eu";
            var cloudProfile = ScriptableObject.CreateInstance<CalriNia.Services.MultiUser.MultiUserCloudProfile>();
            cloudProfile.name = "MultiUserCloudProfile";
            SerializedData.Set(cloudProfile, "_serverSettings", photon);
            SerializedData.Set(multiUser, "multiUserLocalConfig", local);
            SerializedData.Set(multiUser, "multiUserCloudConfig", cloudProfile);
            SerializedData.Set(multiUser, "_avatarPrefab", AvatarPrefab());
            SerializedData.Set(configuration, "_multiUserServiceConfiguration", multiUser);
            SerializedData.Set(configuration, "_enableMultiUserService", options.EnableOptionalServices);

            return configuration;
        }

        /// <summary>The settings category the multi-user service reads its ports from (values as its LAN profile's defaults).</summary>
        /// <summary>The user avatar prefab: its anchors (head, controller, additional objects, the smooth-synced root), the name
        /// panel and no device/body art; Unity gives its serialized event and lists empty instances.</summary>
        static CalriNia.Services.MultiUser.CalriNiaMultiUserAvatar AvatarPrefab()
        {
            // Six children are made, each named after its field without the leading underscore, so
            // _headAnchor becomes "headAnchor". Each is parented with worldPositionStays false and
            // keeps an identity local transform.
            var prefab = Engine.CreatePrefab("Avatar");
            var avatar = prefab.AddComponent<CalriNia.Services.MultiUser.CalriNiaMultiUserAvatar>();
            foreach (var anchor in new[] { "_headAnchor", "_controllerAnchor", "_additionalObjectsAnchor", "_additionalObjectsRelativeAnchor", "_smoothSyncTransformAnchor", "_avatarNamePanel" })
            {
                var child = new GameObject(anchor.TrimStart('_'));
                child.transform.SetParent(prefab.transform, false);
                // _avatarNamePanel takes the GameObject and the other five take its Transform; the
                // object cast gives the conditional a single type.
                SerializedData.Set(avatar, anchor, anchor == "_avatarNamePanel" ? (object)child : child.transform);
            }
            // _onNameChanged is private, so it is found by reflection and filled with a new
            // instance of its declared type; the true argument allows a non-public parameterless
            // constructor. If the field did not exist, GetField would return null and SetValue
            // would throw.
            var nameChanged = typeof(CalriNia.Services.MultiUser.CalriNiaMultiUserAvatar).GetField("_onNameChanged", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            nameChanged.SetValue(avatar, Activator.CreateInstance(nameChanged.FieldType, true));
            // The three avatar lists start empty rather than null.
            avatar._deviceAvatars = new List<CalriNia.Services.MultiUser.DeviceAvatar>();
            avatar._bodyAvatars = new List<CalriNia.Services.MultiUser.DeviceAvatar>();
            avatar._additionalObjects = new List<CalriNia.Services.MultiUser.DeviceAvatar>();
            return avatar;
        }

        /// <summary>A category of the ARES settings as its .asset holds it (035's CategorySettingsContainerConfiguration with its items).</summary>
        public static BaseCategorySettingsContainerConfiguration SettingsCategory(string name, params (string key, SettingsValueTypes type, object value)[] items) =>
            SettingsCategory(name, null, items);

        /// <param name="setup">Sets an item's further inspector values (e.g. a drop-down's choices).</param>
        public static BaseCategorySettingsContainerConfiguration SettingsCategory(string name, Action<CalriNia.ARES.Systems.ApplicationSettings.ARESSettingsItem> setup,
            params (string key, SettingsValueTypes type, object value)[] items)
        {
            // The name goes both to the asset and to _categoryName.
            var category = ScriptableObject.CreateInstance<CalriNia.ARES.Systems.ApplicationSettings.CategorySettingsContainerConfiguration>();
            category.name = name;
            SerializedData.Set(category, "_categoryName", name);
            var list = new List<CalriNia.ARES.Systems.ApplicationSettings.ARESSettingsItem>();
            // Items keep the order given. Key and type go in through serialized fields and the
            // value through the Value property; setup, when present, runs for every item after all
            // three are set, so one delegate sees each item fully keyed and typed.
            foreach (var (key, type, value) in items)
            {
                var item = new CalriNia.ARES.Systems.ApplicationSettings.ARESSettingsItem();
                SerializedData.Set(item, "_key", key);
                SerializedData.Set(item, "_settingsValueType", type);
                item.Value = value;
                setup?.Invoke(item);
                list.Add(item);
            }
            SerializedData.Set(category, "_settings", list);
            return category;
        }

        /// <summary>The manipulation service's assets: ARES's move, rotate and scale tools (with their widgets), its free and stepwise constraints and every option list
        /// (the service's sanity check wants one active entry in each).</summary>
        static void ManipulationOptions(CalriNiaManipulationServiceConfiguration m)
        {
            // Tools and constraints follow the selection pattern: the class of that name in the
            // Manipulation namespace. Tools also get a widget, and constraints a LocalizedString
            // entry of that name in the "Manipulation" table.
            var tools = new List<BaseManipulationToolConfiguration>();
            foreach (var tool in new[] { "MoveTool", "RotateTool", "ScaleTool" })
            {
                var t = ScriptableObject.CreateInstance<CalriNia.ARES.Systems.ObjectInteraction.Manipulation.LocalizedManipulationToolConfiguration>();
                t.name = tool;
                t.ToolType = new SystemType(ScriptType("CalriNia.ARES.Systems.ObjectInteraction.Manipulation." + tool));
                t.WidgetPrefab = ManipulationWidgets.Widget(tool);
                tools.Add(t);
            }
            SerializedData.Set(m, "_availableToolConfigurations", tools);
            var constraints = new List<BaseManipulationConstraintConfiguration>();
            foreach (var constraint in new[] { "FreeConstraint", "StepwiseConstraint" })
            {
                var c = ScriptableObject.CreateInstance<CalriNia.ARES.Systems.ObjectInteraction.Manipulation.LocalizedManipulationConstraintConfiguration>();
                c.name = constraint;
                c.Type = new SystemType(ScriptType("CalriNia.ARES.Systems.ObjectInteraction.Manipulation." + constraint));
                SerializedData.Set(c, "LocalizedString", ManipulationString(constraint));
                constraints.Add(c);
            }
            SerializedData.Set(m, "_availableConstraintConfigurations", constraints);
            // Localized lists name each entry after the option class and value; for example,
            // ReferenceSpaceOption with ReferenceSpace.Global gives "ReferenceSpaceOption Global",
            // which is also its string's entry key.
            SerializedData.Set(m, "_availableMultipleBehaviorOptions", Localized<MultipleObjectBehaviorOption, MultipleObjectBehaviorType>(MultipleObjectBehaviorType.Simultaneous, MultipleObjectBehaviorType.Individual));
            SerializedData.Set(m, "_availableReferenceSpaces", Localized<ReferenceSpaceOption, ReferenceSpace>(ReferenceSpace.Global, ReferenceSpace.Local));
            SerializedData.Set(m, "_availableBoundsTypes", Localized<BoundsTypeOption, BoundsType>(BoundsType.Dynamic));
            SerializedData.Set(m, "_availableReferencePositions", Localized<ReferencePositionOption, ReferencePosition>(ReferencePosition.Center, ReferencePosition.Pivot));
            SerializedData.Set(m, "_availableLockAxes", Localized<LockAxesOption, LockAxes>(LockAxes.LockX, LockAxes.LockY, LockAxes.LockZ, LockAxes.All));
            SerializedData.Set(m, "_availableSnappingModes", Localized<SnappingModeOption, SnappingMode>(SnappingMode.Object));
            SerializedData.Set(m, "_availableSnappingReferences", Localized<SnappingReferenceOption, SnappingReference>(SnappingReference.Vertex));
            // Step lists use the plain option classes, named the same way but without localized
            // strings, e.g. "StepwiseRotateOption 15" and "StepwiseRotateOption 45".
            SerializedData.Set(m, "_availableMoveSteps", Options<StepwiseMoveOption, float>(0.01f, 0.1f));
            SerializedData.Set(m, "_availableRotationSteps", Options<StepwiseRotateOption, float>(15f, 45f));
            SerializedData.Set(m, "_availableScaleSteps", Options<StepwiseScaleOption, float>(0.1f, 0.5f));
            SerializedData.Set(m, "_availableTapToPlaceRotations", Localized<TapToPlaceRotationOption, TapToPlaceRotation>(TapToPlaceRotation.GravityAligned));
            // Both fixed move lists use FixedMoveOption, so their assets share a name prefix and
            // differ only by value.
            SerializedData.Set(m, "_availableFixedMoveStepsNonRetarded", Options<FixedMoveOption, float>(0.01f, 0.1f, 1f));
            SerializedData.Set(m, "_availableFixedMoveStepsImperiallyFuckedUp", Options<FixedMoveOption, float>(0.0254f, 0.3048f));
            SerializedData.Set(m, "_availableFixedRotationSteps", Options<FixedRotateOption, float>(90f));
            SerializedData.Set(m, "_availableFixedScaleSteps", Options<FixedScaleOption, float>(2f));
            SerializedData.Set(m, "_availableApplyScaleOptions", Options<ApplyScaleOption, float>(1f));
        }

        static List<T> Options<T, TValue>(params TValue[] values) where T : CalriNia.VeldeLin.Definitions.UserInterface.BaseToggleOption<TValue> =>
            Options<T, TValue>(typeof(T), values);

        /// <summary>The options as assets of the given class (T or a subclass), named after T and the value.</summary>
        static List<T> Options<T, TValue>(Type assetType, TValue[] values) where T : CalriNia.VeldeLin.Definitions.UserInterface.BaseToggleOption<TValue>
        {
            // The cast to T throws InvalidCastException when assetType is neither T nor a subclass
            // of it.
            var options = new List<T>();
            foreach (var value in values)
            {
                var option = (T)ScriptableObject.CreateInstance(assetType);
                // The value is formatted with the current culture, so 0.01 may read "0.01" or
                // "0,01"; FixedScaleOption with 2 gives "FixedScaleOption 2".
                option.name = $"{typeof(T).Name} {value}";
                option.Value = value;
                options.Add(option);
            }
            return options;
        }

        /// <summary>The options as ARES's own assets, whose localized subclass 035's GUI configurations cast them to, each naming its
        /// entry of the manipulation strings.</summary>
        static List<T> Localized<T, TValue>(params TValue[] values) where T : CalriNia.VeldeLin.Definitions.UserInterface.BaseToggleOption<TValue>
        {
            // The asset class is "Localized" plus T's name, with "MultipleObjectBehavior" changed
            // to "MultipleObjectsBehavior". MultipleObjectBehaviorOption therefore resolves to
            // LocalizedMultipleObjectsBehaviorOption, and ReferenceSpaceOption to
            // LocalizedReferenceSpaceOption, both in the Manipulation namespace.
            var options = Options<T, TValue>(ScriptType("CalriNia.ARES.Systems.ObjectInteraction.Manipulation.Localized" + typeof(T).Name
                .Replace("MultipleObjectBehavior", "MultipleObjectsBehavior")), values);
            // The entry key is the asset name Options gave, which is built from T's name, not from
            // the localized class's name.
            foreach (var option in options) SerializedData.Set(option, "LocalizedString", ManipulationString(option.name));
            return options;
        }

        /// <summary>
        /// Every manipulation string points into the "Manipulation" table, with the entry as given.
        /// </summary>
        static UnityEngine.Localization.LocalizedString ManipulationString(string entry) => new UnityEngine.Localization.LocalizedString("Manipulation", entry);

        static UserAccountPropertyTypeContainer Property(Type interfaceType, Type implementation) => new UserAccountPropertyTypeContainer
        {
            UserAccountPropertyInterfaceType = new SystemType(interfaceType),
            UserAccountPropertyType = new SystemType(implementation),
        };

        static MasterSettingsContainerConfiguration MasterContainer(string name, List<BaseCategorySettingsContainerConfiguration> categories)
        {
            var master = ScriptableObject.CreateInstance<MasterSettingsContainerConfiguration>();
            master.name = name;
            SerializedData.Set(master, "_name", name);
            // A null category list becomes an empty one, so _subSettingsContainer is never null.
            SerializedData.Set(master, "_subSettingsContainer", categories ?? new List<BaseCategorySettingsContainerConfiguration>());
            return master;
        }

        /// <summary>The global input handlers: a prefab with 003's global pointer handler, and the palm-up rig (a constraint per hand), for
        /// every platform.</summary>
        static CalriNiaInputHandlerConfiguration GlobalPointerHandlers()
        {
            // In _inputHandlers, the pointer handler prefab comes first, then the left and right
            // palm-up prefabs.
            var prefab = Engine.CreatePrefab("Global Pointer Input Handler");
            prefab.AddComponent<CalriNiaGlobalPointerInputHandler>();
            var configuration = new CalriNiaInputHandlerConfiguration();
            // A newly constructed GUIPlatformParameters is the platform filter, as it is for the
            // fallback handler.
            SerializedData.Set(configuration, "_targetPlatforms", new CalriNia.VeldeLin.Utilities.PlatformUtils.GUIPlatformParameters());
            SerializedData.Set(configuration, "_inputHandlers", new List<GameObject> { prefab, PalmUpConstraint(Handedness.Left), PalmUpConstraint(Handedness.Right) });
            return configuration;
        }

        /// <summary>A hand's palm-up constraint (003), which 035's quick-access and hand menu mediators take from the input handlers: its
        /// solver handler tracks the hand's palm, and its activate and deactivate events raise its palm detected and lost events.</summary>
        static GameObject PalmUpConstraint(Handedness hand)
        {
            // The prefab name starts with the Handedness name, e.g. "Left Hand Constraint Palm
            // Up".
            var prefab = Engine.CreatePrefab(hand + " Hand Constraint Palm Up");
            var handler = prefab.AddComponent<Microsoft.MixedReality.Toolkit.Utilities.Solvers.SolverHandler>();
            // The solver handler follows a hand joint of the given hand only.
            SerializedData.Set(handler, "trackedTargetType", TrackedObjectType.HandJoint);
            SerializedData.Set(handler, "trackedHandedness", hand);
            var palmUp = prefab.AddComponent<CalriNiaHandConstraintPalmUp>();
            // UnityEventTools is in the UnityEditor namespace, so this runs in the editor only.
            // Its listeners are persistent, stored in the events themselves, unlike listeners
            // added at run time.
            UnityEditor.Events.UnityEventTools.AddVoidPersistentListener(palmUp.OnHandActivate, palmUp.RaiseHandPalmDetectedEvent);
            UnityEditor.Events.UnityEventTools.AddVoidPersistentListener(palmUp.OnHandDeactivate, palmUp.RaiseHandPalmLostEvent);
            return prefab;
        }

        /// <summary>The fallback input handler: a prefab with ARES's fallback pointer handler (035), which takes modal priority while pressed.</summary>
        static CalriNiaFallbackInputHandlerConfiguration FallbackPointerHandler()
        {
            var prefab = Engine.CreatePrefab("ARES Fallback Input Handler");
            // The handler component is added by its runtime type, resolved by name.
            prefab.AddComponent(ScriptType("CalriNia.ARES.Input.BaseARESFallbackInputHandler"));
            var configuration = new CalriNiaFallbackInputHandlerConfiguration();
            SerializedData.Set(configuration, "_targetPlatforms", new CalriNia.VeldeLin.Utilities.PlatformUtils.GUIPlatformParameters());
            SerializedData.Set(configuration, "_inputHandler", prefab);
            return configuration;
        }

        /// <summary>The AppWorld prefab: the world root with the multimedia root the app world service looks up (the space prefab holds
        /// the others, see SpaceScene).</summary>
        static AppWorld AppWorldPrefab()
        {
            // The root is named by AppWorld.APP_WORLD_ID, and its Multimedia child exists before
            // the AppWorld component is added.
            var root = Engine.CreatePrefab(AppWorld.APP_WORLD_ID);
            new GameObject("Multimedia").transform.SetParent(root.transform, false);
            var world = root.AddComponent<AppWorld>();
            // The pulsing indicator is a separate prefab that the world only references through
            // _indicatorPrefab.
            var indicator = Engine.CreatePrefab("Pulsing Indicator");
            indicator.AddComponent<CalriNia.ARES.Systems.AppWorldManager.AppWorldIndicator>();
            SerializedData.Set(world, "_indicatorPrefab", indicator);
            return world;
        }
    }
}
