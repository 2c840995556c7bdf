using System.IO;
using System.Linq;
using System.Threading;
using CalriNia.Assembly.Attachments;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.Recording.Screenshot;
using CalriNia.Assembly.Scripts.DataBinding.MVVM;
using Tests.AresShell;
using Tests.CalriNiaServices;
using UnityEngine;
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

        [Fact]
        public void HoldingTheVideoKey_WritesEveryFrameWholeToTheNamedScreenshot()
        {
            Assert.True(_app.AllServicesInitialized, _app.Session.PendingServices());
            var recorder = UnityEngine.Object.FindObjectOfType<ScreenshotRecorder>(true);
            Assert.NotNull(recorder);
            string path = Path.Combine(_app.Root, "VideoFrame.ppm");
            // A binary PPM of the 1920x1080 capture: "P6\n1920 1080\n255\n" and its RGB24 pixels.
            long size = "P6\n1920 1080\n255\n".Length + 1920L * 1080 * 3;
            try
            {
                _app.Session.InFrame(() => recorder.CaptureScreenshot(path));
                Input.SimulateKeyDown(KeyCode.V);
                _app.Session.Tick(60);
            }
            finally
            {
                Input.SimulateKeyUp(KeyCode.V);
                _app.Session.Tick(1);
            }
            // The last frame's write ends with the whole image in the file.
            Assert.True(SpinWait.SpinUntil(() => File.Exists(path) && new FileInfo(path).Length == size, 10000));
        }
    }
}
