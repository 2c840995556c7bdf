using CalriNia.ARES.Systems.LicenseManagement;
using CalriNia.ARES.Systems.WelcomePanel;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.AresShell
{
    /// <summary>
    /// The welcome panel: it opens at start and, as the licence server refuses the check-out, shows its demo section.
    /// Its "activate licence" command closes it and opens the licence window, whose closing brings the welcome panel back.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class WelcomePanelTests
    {
        private readonly AresAppFixture _app;
        public WelcomePanelTests(AresAppFixture app) => _app = app;

        private static GameObject Panel() => Object.FindObjectOfType<WelcomePanel>()?.gameObject;

        [Fact]
        public void DemoSectionIsShownAndTheLicenceWindowOpensFromIt()
        {
            Assert.True(_app.AllServicesInitialized);
            var welcome = _app.Session.Container.Resolve<WelcomePanelMediator>();
            var licensing = _app.Session.Container.Resolve<LicensingService>();
            var licenceWindow = _app.Session.Container.Resolve<LicenseMenuManager>();
            // It opens by itself once the app is ready (the HandMenu settings say to show it at start; no newer version is out).
            Assert.True(_app.Session.TickUntil(() => Panel() != null, 20));
            Assert.True(licensing.IsDemoMode);
            Assert.True(Panel().transform.Find("DemoSection").gameObject.activeSelf);
            Assert.False(Panel().transform.Find("LicensedSection").gameObject.activeSelf);

            var viewModel = Object.FindObjectOfType<SceneMonoInstaller>().WelcomePanelViewModel;
            Assert.False(viewModel.IsSpaceLicensed);
            _app.Session.InFrame(() => viewModel.ActivateLicenseCommand.Execute());
            Assert.True(licenceWindow.IsGuiMediatorActive);
            _app.Session.Tick();
            Assert.Null(Panel());

            _app.Session.InFrame(licenceWindow.CloseGUI);
            Assert.True(_app.Session.TickUntil(() => Panel() != null, 5));
            _app.Session.InFrame(welcome.CloseWelcomePanel);
        }
    }
}
