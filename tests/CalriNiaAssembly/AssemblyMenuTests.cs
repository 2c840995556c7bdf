using CalriNia.Assembly.GUI;
using CalriNia.ARES.Systems.HandMenu;
using Tests.AresShell;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.CalriNiaAssembly
{
    /// <summary>The assembly hand menu's button opens the Assembly Extension's menu (its panel with the training-mode tabs) through
    /// the hand menu's routing.</summary>
    [Collection(AresAppCollection.Name)]
    public class AssemblyMenuTests
    {
        private readonly AresAppFixture _app;
        public AssemblyMenuTests(AresAppFixture app) => _app = app;

        [Fact]
        public void AssemblyHandMenuButton_OpensTheAssemblyMenu()
        {
            Assert.True(_app.AllServicesInitialized);
            var handMenu = _app.Session.Container.Resolve<HandMenubarMediator>();
            var assemblyHandMenu = Object.FindObjectOfType<AssemblyExtensionInstaller>().AssemblyHandMenuViewModel;
            Assert.True(_app.Session.TickUntil(() => handMenu.IsInitialized && assemblyHandMenu.OpenAssemblyMenuCommand != null, 10));
            var exceptions = new System.Collections.Generic.List<string>();
            Application.LogCallback onLog = (message, _, type) => { if (type == LogType.Exception) exceptions.Add(message); };
            Application.logMessageReceived += onLog;
            try
            {
                _app.Session.InFrame(() => assemblyHandMenu.OpenAssemblyMenuCommand.Execute());
                Application.logMessageReceived -= onLog;
                Assert.Empty(exceptions);
                var panel = Object.FindObjectOfType<AssemblyMenuGuiPanel>();
                Assert.NotNull(panel);
                Assert.True(AssemblyExtensionScene.Resolve<AssemblyExtensionPanelGuiMediator>().IsGuiMediatorActive);
            }
            finally
            {
                Application.logMessageReceived -= onLog;
                _app.Session.InFrame(AssemblyExtensionScene.Resolve<AssemblyExtensionPanelGuiMediator>().CloseGUI);
            }
        }
    }
}
