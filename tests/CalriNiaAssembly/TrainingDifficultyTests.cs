using System.Collections.Generic;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.Scripts.DataBinding.MVVM;
using Tests.CalriNiaServices;
using Xunit;

namespace Tests.CalriNiaAssembly
{
    /// <summary>004 training difficulty through the work-instructions panel's three-position toggle (Easy, Medium, Hard): in a
    /// loaded training the chosen position reaches the assembly's attachment manager, which hands it to its parts; a position the
    /// toggle does not have changes nothing.</summary>
    [Collection(AresAppCollection.Name)]
    public class TrainingDifficultyTests
    {
        private readonly AresAppFixture _app;
        public TrainingDifficultyTests(AresAppFixture app) => _app = app;

        [Fact]
        public void DifficultyToggle_SetsTheTrainingsDifficulty()
        {
            Assert.True(_app.AllServicesInitialized, _app.Session.PendingServices());
            var data = AssemblyExtensionScene.AuthorTraining(_app, "AssemblySequence_Pin", "Pin", "Cap");
            AssemblyExtensionScene.SwitchMode(_app, AppMode.Training);
            Assert.True(_app.Session.TickUntil(() => data.ActiveTraining != null && AppManager.CurrentAppMode == AppMode.Training, 5));
            var changes = new List<TrainingDifficulty>();
            data.AttachmentManager.DifficultyChanged += (_, difficulty) => changes.Add(difficulty);

            var toggle = AssemblyExtensionScene.Resolve<WorkInstructionsPanelViewModel>().SetDifficultyCommand;
            toggle.Index = 2;
            toggle.Execute();
            toggle.Index = 3;
            toggle.Execute();

            Assert.Equal(new[] { TrainingDifficulty.Hard }, changes);
        }
    }
}
