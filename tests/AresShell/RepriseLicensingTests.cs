using System.IO;
using CalriNia.ARES.Systems.LicenseManagement;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.Space.Licensing.Reprise;
using SFB;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.AresShell
{
    /// <summary>
    /// 014/035 RLM licensing in the app: the licence window imports a licence file naming a licence server on this machine
    /// into the licensing folder; the check-out it then offers goes through the app's licensing service to RLM, whose stand-in
    /// refuses it (no licence server), so the app stays in demo mode.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class RepriseLicensingTests
    {
        private readonly AresAppFixture _app;
        public RepriseLicensingTests(AresAppFixture app) => _app = app;

        [Fact]
        public void ImportedLicenceFile_ItsCheckOutIsRefusedByRlm_TheAppStaysInDemoMode()
        {
            Assert.True(_app.AllServicesInitialized);
            var licensing = _app.Session.Container.Resolve<LicensingService>();
            var model = _app.Session.Container.Resolve<LicensingModel>();
            var window = Object.FindObjectOfType<SceneMonoInstaller>().LicensingOverlayViewModel;
            Assert.True(_app.Session.TickUntil(() => licensing.IsInitialized, 10));
            Assert.False(window.CheckoutLicenseCommand.CanExecute());

            var source = Path.Combine(_app.Root, SceneFolderManager.LICENSING_FILE_NAME);
            File.WriteAllText(source, "HOST 127.0.0.1 any 5053\nISV calrinia\n");
            var imported = Path.Combine(SceneFolderManager.LicensingFolderPath, SceneFolderManager.LICENSING_FILE_NAME);
            StandaloneFileBrowser.Answer = _ => new[] { source };
            try
            {
                _app.Session.InFrame(window.CopyLicFileCommand.Execute);
                Assert.True(File.Exists(imported));
                // The service finds the file in its folder scan, which offers the check-out.
                Assert.True(_app.Session.TickUntil(window.CheckoutLicenseCommand.CanExecute, 5));
                _app.Session.InFrame(window.CheckoutLicenseCommand.Execute);
                Assert.True(_app.Session.TickUntil(() => model.SpaceLicense != null && !model.IsLicenseUpdating, 10));

                Assert.False(model.SpaceLicense.IsValid);
                Assert.Equal(RlmErrorCode.ConnectionError, model.SpaceLicense.LicenseState.Key);
                Assert.Contains("RLM status -17", model.SpaceLicense.LicenseState.ErrorMessage);
                Assert.True(licensing.IsDemoMode);
                Assert.False(licensing.IsEvdaRexLicensed());
                Assert.True(_app.Session.Container.Resolve<SceneManagementMediator>().IsDemo);
            }
            finally
            {
                StandaloneFileBrowser.Answer = null;
                File.Delete(imported);
            }
        }
    }
}
