using System.Collections.Generic;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// Plays, until part 035 builds, the two ARES scene objects that finish CalnoDex's start-up:
    /// - IsarPreparationMediator: under ISAR (CalnoDex's detection always ends in OnPremise) the platform provider waits for
    ///   <see cref="ICalriNiaPlatformProvider.TryInitializeExternal"/> with the head-set set-up; this hands it the configured one.
    /// - QRCodeReaderHandler / ImageTrackingHandler: give the bar-code and image tracking services their tracker configuration.
    /// - SettingsManager / HandMenuSettingsWindow (035 BaseSettingsWindow): once the settings provider has initialised itself they
    ///   hand it a category container for each category configuration of its two master containers.
    /// - CADFileImporter: once the general import service has initialised itself and the settings provider is complete, it hands
    ///   the import service the settings of its start extensions (none configured) and completes the service's initialisation;
    ///   until then CalnoDex waits for the import service.
    /// - MultiUserInitializationMediator: gives the multi-user service the device model, the user's name and the app world.
    /// Remove it (AresStartOptions.Scene035StandIn = false) once the 035 scene objects are built by the start.
    /// </summary>
    public class Scene035StandIn : MonoBehaviour
    {
        public CalriNiaPlatformInitializationSetup HeadsetSetup;
        public CalriNia.VeldeLin.Definitions.SpatialAwarenessService.BarCodeService.IBarCodeTrackerConfiguration BarCodeTrackerConfiguration;
        public CalriNia.VeldeLin.Definitions.SpatialAwarenessService.ImageTrackingService.IImageTrackerConfiguration ImageTrackerConfiguration;


        private void Awake()
        {
            // QRCodeReaderHandler / ImageTrackingHandler: once the sub-services are registered they are given their tracker
            // configuration; no tracker of 035 builds yet, so they are given none (the services then report NotInitialized).
            CalnoDex.RegisterToServiceInitializationEvents<ICalriNiaBarCodeService>(_ => CalnoDex.GetService<ICalriNiaBarCodeService>().Initialize(BarCodeTrackerConfiguration),
                CalnoDex.ServiceInitializationEventType.SelfInitialization);
            CalnoDex.RegisterToServiceInitializationEvents<ICalriNiaImageTrackingService>(_ => CalnoDex.GetService<ICalriNiaImageTrackingService>().Initialize(ImageTrackerConfiguration),
                CalnoDex.ServiceInitializationEventType.SelfInitialization);

            CalnoDex.RegisterToServiceInitializationEvents<ICalriNiaPlatformProvider>(_ =>
            {
                if (CalnoDex.IsIsar) CalnoDex.PlatformProvider.TryInitializeExternal(HeadsetSetup);
            }, CalnoDex.ServiceInitializationEventType.SelfInitialization);

            // MultiUserInitializationMediator: hands the multi-user service the device model, the user's name and the app world.
            CalriNia.Services.MultiUser.MultiUserService MultiUser() => CalnoDex.GetService<ICalriNiaMultiUserService>() as CalriNia.Services.MultiUser.MultiUserService;
            CalnoDex.RegisterToServiceInitializationEvents<ICalriNiaPlatformProvider>(_ =>
                MultiUser()?.SetDeviceModel(CalnoDex.PlatformProvider.MixedRealityPlatform.ActiveXRDevice.XRDeviceModel));
            CalnoDex.RegisterToServiceInitializationEvents<ICalriNiaUserManagementService>(_ =>
                MultiUser()?.ChangeDisplayName(CalnoDex.UserManagementService.GetCurrentUser()?.Credentials.UserName ?? "Guest"));
            CalnoDex.RegisterToServiceInitializationEvents<IVeldeLinWorldService>(_ => MultiUser()?.SetAppWorldReference(CalnoDex.AppWorldService.AppWorldTransform));

            CalnoDex.RegisterToServiceInitializationEvents<ICalnoDexSettingsProvider>(_ =>
            {
                var masters = CalnoDex.ApplicationSettingsProvider.GetAllMasterContainers();
                CalnoDex.ApplicationSettingsProvider.InitializeSettingsContainers(CategoryContainers(masters[0]), false);
                CalnoDex.ApplicationSettingsProvider.InitializeSettingsContainers(CategoryContainers(masters[1]), true);
            }, CalnoDex.ServiceInitializationEventType.SelfInitialization);

            CalnoDex.RegisterToServiceInitializationEvents<ICalriNiaGeneralImportService>(_ =>
            {
                var settingsProvider = CalnoDex.ApplicationSettingsProvider;
                if (settingsProvider != null && settingsProvider.IsInitialized) CompleteImportService();
                else CalnoDex.RegisterToServiceInitializationEvents<ICalnoDexSettingsProvider>(__ => CompleteImportService());
            }, CalnoDex.ServiceInitializationEventType.SelfInitialization);
        }

        private static void CompleteImportService() => CalnoDex.GetService<ICalriNiaGeneralImportService>().OnInitializationCompletedSuccessfully();

        /// <summary>As 035 BaseSettingsWindow: one CategorySettingsContainer per category configuration of the master container.</summary>
        private static Queue<ICategorySettingsContainer> CategoryContainers(IMasterSettingsContainer master)
        {
            var containers = new Queue<ICategorySettingsContainer>();
            foreach (var configuration in master.MasterSettingsContainerConfiguration.DetermineSettingsContainerConfigurations().Values)
                containers.Enqueue(new CalriNia.ARES.Systems.ApplicationSettings.CategorySettingsContainer(configuration));
            return containers;
        }
    }
}
