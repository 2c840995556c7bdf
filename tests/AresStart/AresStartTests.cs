using System.Collections.Generic;
using System.IO;
using System.Linq;
using CalriNia.ARES.Systems.ApplicationSettings;
using CalriNia.ARES.Systems.CommandLineArgumentParsing;
using CalriNia.ARES.Systems.HandMenu;
using CalriNia.ARES.Systems.ObjectInteraction.Visualization;
using CalriNia.ARES.Systems.IsarIntegration;
using CalriNia.ARES.Systems.LicenseManagement;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.Isar;
using CalriNia.Isar.Native;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using Tests.CalriNiaServices;
using UnityEngine;
using UnityEngine.XR.Management;
using Xunit;

namespace Tests.AresStartup
{
    /// <summary>
    /// `player ares` as the tests start it (AresAppFixture: the same AresStart the program runs, in a folder of its own), with
    /// AppLauncher (012) installed beside it as the runtime broker on 127.0.0.1:17321.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class AresStartTests
    {
        private readonly AresAppFixture _app;
        public AresStartTests(AresAppFixture app) => _app = app;

        [Fact]
        public void TheAppInitialisesEveryServiceAndTheMediators_ThroughTheLauncherItStarts()
        {
            var session = _app.Session;
            Assert.True(_app.AllServicesInitialized, session.PendingServices());
            Assert.True(CalnoDex.IsInitialized);
            // CalnoDex's all-services-initialised queue ran every scene object's callback (it stops at the first that throws): the
            // mediators initialised, those with a GUI through the controller their GUI container names.
            Assert.True(_app.MediatorsInitialized);
            Assert.True(session.SceneComponent<HandMenubarMediator>().IsInitialized);
            Assert.NotNull(session.SceneComponent<HandMenubarMediator>().HandMenubarController);
            Assert.True(session.SceneComponent<SceneViewManager>().IsInitialized);
            Assert.True(session.SceneComponent<ObjectVisualizer>().IsInitialized);
            Assert.True(session.SceneComponent<SettingsManager>().IsSettingsInitialized);
            // The services' mediators: settings read, input handlers up, the user logged in.
            Assert.True(session.TickUntil(() => session.SettingsIOMediator.IsInitializationFinished
                                                && CalnoDex.InputService.InputHandlerProvider.AreInputHandlersInitialized
                                                && CalnoDex.UserManagementService.GetCurrentUser() != null, 10));
            // 035's: the platform was set up by the Isar preparation once the launcher the app started had answered its
            // registration with a port of the range 9999-10004 the app asks for; the licence check has run.
            var isar = session.IsarPreparationMediator;
            Assert.True(isar.IsarInitializedAndReady);
            Assert.InRange(isar.AssignedSignalingPort, 9999, 10004);
            Assert.Equal(DeviceModel.HoloLens_2, CalnoDex.PlatformProvider.MixedRealityPlatform.ActiveXRDevice.XRDeviceModel);
            Assert.True(session.TickUntil(() => session.Container.Resolve<LicensingService>().IsInitialized, 10));
            // The app runs its frame loop until it is told to quit.
            Assert.False(Engine.QuitRequested);
        }

        [Fact]
        public void TheLaunchersArgumentsReachTheAppOnFocus_SplitOnLessThan_AndWaitInDemoMode()
        {
            var session = _app.Session;
            Assert.True(_app.AllServicesInitialized, session.PendingServices());
            var queued = ImportQueue(session.Container.Resolve<CommandLineArgsMediator>());
            var files = AresAppFixture.LauncherFiles.Select(f => Path.Combine(_app.Root, f)).ToArray();
            // The launcher answers the app's next request (focus) with its start arguments joined by '<'; the existing files are
            // queued for import, the flag is not.
            Engine.SetFocus(false);
            Engine.SetFocus(true);
            Assert.True(session.TickUntil(() => queued.Skip(queued.Count - 2).SequenceEqual(files), 10), string.Join(", ", queued));
            Assert.DoesNotContain("-ignored-flag", queued);
            // Demo mode (no licence): the queued files wait and are not imported.
            int count = queued.Count;
            session.Tick(10);
            Assert.Equal(count, queued.Count);
            Assert.Equal(files, queued.Skip(count - 2));
        }

        [Fact]
        public void AConnectingHeadsetIsSetUpByItsRemoteName_AnUnknownNameFallsBackToHoloLens2()
        {
            var session = _app.Session;
            Assert.True(_app.AllServicesInitialized, session.PendingServices());
            var loader = (IsarXRLoader)XRGeneralSettings.Instance.Manager.activeLoader;
            // The registration answer's port went to the signalling config of the restarted loader.
            Assert.Equal(session.IsarPreparationMediator.AssignedSignalingPort, loader.SignalingConfigOverride.Port);
            Assert.True(XRGeneralSettings.Instance.Manager.isInitializationComplete);

            DeviceModel Model() => CalnoDex.PlatformProvider.MixedRealityPlatform.ActiveXRDevice.XRDeviceModel;
            // Each set-up saves the head-set's name in the settings (the save finishes later, off the frame).
            int saved = 0;
            void OnSaved() => saved++;
            session.SettingsIOMediator.AllSettingsSaved += OnSaved;
            loader.AcceptRemoteClient("Meta Quest 3", new IsarConnectionInfo());
            Assert.True(session.TickUntil(() => Model() == DeviceModel.MetaQuest3, 10));
            Assert.Equal(IsarConnectionStatus.Connected, session.IsarPreparationMediator.ConnectionStatus);

            loader.AcceptRemoteClient("Unknown Glasses", new IsarConnectionInfo());
            Assert.True(session.TickUntil(() => Model() == DeviceModel.HoloLens_2, 10));
            Assert.True(session.TickUntil(() => saved >= 2, 10));
            session.SettingsIOMediator.AllSettingsSaved -= OnSaved;
        }

        /// <summary>The paths CommandLineArgsMediator's import handler holds for import, in order.</summary>
        private static Queue<string> ImportQueue(CommandLineArgsMediator mediator)
        {
            const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            var handler = typeof(CommandLineArgsMediator).GetField("_importHandler", flags).GetValue(mediator);
            return (Queue<string>)handler.GetType().GetField("_fileImportList", flags).GetValue(handler);
        }
    }
}
