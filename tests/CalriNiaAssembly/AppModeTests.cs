using System;
using System.Collections.Generic;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Core.Definitions;
using Tests.CalriNiaServices;
using Xunit;

namespace Tests.CalriNiaAssembly
{
    /// <summary>004 app modes as the ARES app's Assembly Extension runs them for an imported assembly: the prefab's AppManager
    /// Training without a saved training file for the assembly falls
    /// back to Free-Hand (switched through the work-instructions panel's view model).</summary>
    [Collection(AresAppCollection.Name)]
    public class AppModeTests
    {
        private readonly AresAppFixture _app;
        public AppModeTests(AresAppFixture app) => _app = app;

        [Fact]
        public void TrainingWithoutTrainingFile_FallsBackToFreeHand()
        {
            Assert.True(_app.AllServicesInitialized, _app.Session.PendingServices());
            var switched = new List<AppMode>();
            EventHandler<AppMode> onSwitched = (_, mode) => switched.Add(mode);
            AppManager.AppModeSwitched += onSwitched;
            try
            {
                var data = AssemblyExtensionScene.Import(_app, "AssemblySequence_Valve [v2024.0.0.0]", "Bracket", "Cover");
                Assert.NotNull(data);
                AssemblyExtensionScene.SwitchMode(_app, AppMode.Admin);
                Assert.Equal(AppMode.Admin, AppManager.CurrentAppMode);

                switched.Clear();
                AssemblyExtensionScene.SwitchMode(_app, AppMode.Training);
                Assert.True(_app.Session.TickUntil(() => AppManager.CurrentAppMode == AppMode.FreeHand, 5), string.Join(",", switched));
                Assert.Equal(new[] { AppMode.Training, AppMode.FreeHand }, switched);
            }
            finally
            {
                AppManager.AppModeSwitched -= onSwitched;
            }
        }
    }
}
