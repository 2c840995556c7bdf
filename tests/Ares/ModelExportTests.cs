using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Systems.Notifications;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.NotificationService;
using Tests.AresShell;
using Tests.CalriNiaServices;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// Exporting the space with the imported model from the scene panel: the export asks for the format, and the chosen STL
    /// export goes to the CAD SDK's exporter. Its licence is refused (demo mode): its writer writes no file, and the app tells
    /// the user the export failed.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class ModelExportTests
    {
        private readonly AresAppFixture _app;
        public ModelExportTests(AresAppFixture app) => _app = app;

        [Fact]
        public void StlExportOfTheSpaceWritesNoFileWithoutTheCadLicence()
        {
            Assert.True(_app.AllServicesInitialized);
            ImportedModel.Pump(_app);
            var panel = _app.Session.SceneComponent<SceneViewManager>();
            var notifications = CalnoDex.GetService<ICalriNiaNotificationService>();
            var shown = new List<ICalriNiaNotificationContainer>();
            System.Action<ICalriNiaNotificationContainer> onShown = shown.Add;
            notifications.NotificationRequested += onShown;
            try
            {
                string Shown(string name) => shown.OfType<UnityEngine.Object>().Select(n => n.name).FirstOrDefault(n => n == name);
                _app.Session.InFrame(() => panel.NotifyUserToExportScene(null));
                Assert.True(_app.Session.TickUntil(() => Shown("_exportExtensionConfirmationNotificationContainer") != null, 5));
                var formats = shown.OfType<BaseARESNotificationContainer>().First(n => n.name == "_exportExtensionConfirmationNotificationContainer");
                // Its buttons: JT, STEP, STL, FBX and cancel.
                _app.Session.InFrame(formats.ButtonContainer[2].NotificationCallbackAction);
                Assert.True(_app.Session.TickUntil(() => Shown("_exportSuccesfulConfirmationNotificationContainer") != null
                                                         || Shown("_exportFailedConfirmationNotificationContainer") != null, 20));
                Assert.Equal(".stl", panel.ExportExtension);
                Assert.NotNull(Shown("_exportFailedConfirmationNotificationContainer"));
                Assert.Null(Shown("_exportSuccesfulConfirmationNotificationContainer"));
                Assert.Empty(System.IO.Directory.GetFiles(_app.Root, "*.stl", System.IO.SearchOption.AllDirectories));
            }
            finally
            {
                notifications.NotificationRequested -= onShown;
            }
        }
    }
}
