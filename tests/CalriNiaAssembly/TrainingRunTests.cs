using System.IO;
using System.Linq;
using CalriNia.Assembly.Attachments;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.Scripts.DataBinding.MVVM;
using Tests.CalriNiaServices;
using Xunit;

namespace Tests.CalriNiaAssembly
{
    /// <summary>
    /// 004 work-time tracking in a training run: a training authored with a time marker on one part is loaded by Training mode;
    /// starting the training (work-instructions panel) starts the report's work-time tracker, the hand menu's "attach all"
    /// completes the training, and the report generator writes the PDF report with the work time of the marked part.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class TrainingRunTests
    {
        private readonly AresAppFixture _app;
        public TrainingRunTests(AresAppFixture app) => _app = app;

        [Fact]
        public void CompletedTraining_TracksTheMarkedPartsWorkTime_AndWritesTheReport()
        {
            Assert.True(_app.AllServicesInitialized, _app.Session.PendingServices());
            var data = AssemblyExtensionScene.AuthorTraining(_app, "AssemblySequence_Lever", "Base", "Lever", "Knob");
            var markers = AssemblyExtensionScene.OpenTimeMarkers(_app);
            var lever = markers.ValidTimeMarkerTargets.First(row => ((Attachable)row.TimeMarkableStep).name == "Lever");
            lever.IsTracked = true;
            markers.SaveMarkersCommand.Execute();
            _app.Session.Tick(3);

            AssemblyExtensionScene.SwitchMode(_app, AppMode.Training);
            Assert.True(_app.Session.TickUntil(() => data.ActiveTraining != null && AppManager.CurrentAppMode == AppMode.Training, 5));

            TrainingReportTests.ReportAssets();
            var panel = AssemblyExtensionScene.Resolve<WorkInstructionsPanelViewModel>();
            panel.StartOrRestartTrainingCommand.Execute();
            Assert.True(_app.Session.TickUntil(() => AssemblyExtensionScene.Resolve<WorkInstructionsModel>().IsTrainingStarted, 5));
            AppManager.Instance.AutomaticAttachAllObjects();
            // The completed training ends the tracking (its "End" marker) and writes the report.
            Assert.True(_app.Session.TickUntil(() => Directory.GetFiles(_app.Root, "Report_*.pdf", SearchOption.AllDirectories).Length > 0, 10));

            Assert.True(data.AttachmentManager.AreAllAttachablesAttached);
            var workTime = Assert.Single(data.WorkTimeSystem.WorkTimeTracker.GetWorkTimes());
            Assert.Equal("Lever", ((Attachable)workTime.TimeMarker.Step).name);
        }
    }
}
