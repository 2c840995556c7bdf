using System;
using System.Collections.Generic;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.Scripts.DataBinding.MVVM;
using Tests.CalriNiaServices;
using Xunit;

namespace Tests.CalriNiaAssembly
{
    /// <summary>004 app modes as the ARES app's Assembly Extension runs them for an imported assembly: the prefab's AppManager
    /// starts its default mode (Admin) with the default training difficulty (Easy); Training without a saved training file
    /// falls back to Free-Hand (switched through the work-instructions panel's view model).</summary>
    [Collection(AresAppCollection.Name)]
    public class AppModeTests
    {
        private readonly AresAppFixture _app;
        public AppModeTests(AresAppFixture app) => _app = app;

        [Fact]
        public void ImportedAssembly_StartsInAdmin_AndTrainingWithoutTrainingFile_FallsBackToFreeHand()
        {
            Assert.True(_app.AllServicesInitialized, _app.Session.PendingServices());
            var switched = new List<AppMode>();
            EventHandler<AppMode> onSwitched = (_, mode) => switched.Add(mode);
            AppManager.AppModeSwitched += onSwitched;
            try
            {
                var data = AssemblyExtensionScene.CompleteImport(_app, AssemblyExtensionScene.AssemblyModel("AssemblySequence_Valve [v2024.0.0.0]", "Bracket", "Cover"));
                Assert.NotNull(data);
                Assert.True(_app.Session.TickUntil(() => AppManager.CurrentAppMode == AppMode.Admin, 5));
                Assert.Equal(TrainingDifficulty.Easy, AppManager.Instance.CurrentTrainingDifficulty);

                // The work-instructions panel's training toggle, as its view binds it.
                var panel = AssemblyExtensionScene.Resolve<WorkInstructionsPanelViewModel>();
                Assert.True(panel.IsAdminMode);
                panel.IsTrainingMode = true;
                Assert.True(_app.Session.TickUntil(() => AppManager.CurrentAppMode == AppMode.FreeHand, 5), string.Join(",", switched));
                Assert.Equal(new[] { AppMode.Admin, AppMode.Training, AppMode.FreeHand }, switched.GetRange(switched.Count - 3, 3));
            }
            finally
            {
                AppManager.AppModeSwitched -= onSwitched;
            }
        }
    }
}
