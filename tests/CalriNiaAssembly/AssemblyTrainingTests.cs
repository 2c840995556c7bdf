using System;
using System.IO;
using CalriNia.Assembly.Attachments;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.Utilities;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.CalriNiaAssembly
{
    /// <summary>
    /// A training run from the assembly menu, of the pump's training file (test input: the bracket, then its snap spot): the Training
    /// tab loads it; Start starts the training, Next puts the bracket on, Previous takes it off again, Start again restarts the
    /// training, and Next steps through the bracket and its snap spot to the end: the completed training writes its PDF report (with
    /// the logo the player ships) and says so in a toast on the scene's HUD. The user presses a button once the last one's effect is
    /// seen: the bracket on its target, or back where it was.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class AssemblyTrainingTests
    {
        private readonly AresAppFixture _app;
        public AssemblyTrainingTests(AresAppFixture app) => _app = app;

        [Fact]
        public void TrainingTab_StartNextPreviousRestart_CompletesWithTheReportAndToasts()
        {
            Assert.True(_app.AllServicesInitialized, _app.Session.PendingServices());
            const string name = "AssemblySequence_PumpMenu [v2024.0.0.0]";
            File.Copy(Path.Combine(AppContext.BaseDirectory, "CalriNiaAssembly", "Data", "AssemblySequence_Pump.xml"), Path.Combine(
                AssemblyExtensionScene.SequenceFolder(AssemblyFileIOUtilities.SequenceFileExtension.XML), name + ".gltf_Training.xml"), true);
            RigidPart bracket = null;
            var data = AssemblyExtensionScene.Import(_app, name, new[] { "Bracket", "Bracket", "Lid" }, model =>
            {
                model.transform.position = new Vector3(2, 0, 0); // apart from the other tests' assemblies
                bracket = AssemblyExtensionScene.RigidPart(model, "Bracket", new Vector3(0.5f, 0, 0), Vector3.zero);
                AssemblyExtensionScene.KinematicPart(model, "Lid", Guid.Parse("5c0e4b8a-7f2d-4d7e-9a51-2b6f0c1d3e47"), new Vector3(0, 0.3f, 0));
            });
            var toast = AssemblyExtensionScene.SceneHudToast();
            int Reports() => Directory.GetFiles(_app.Root, "Report_*.pdf", SearchOption.AllDirectories).Length;
            int reports = Reports();
            TrainingReportTests.ReportAssets();
            int started = 0;
            EventHandler<AttachmentManager> onStarted = (_, manager) => started += manager == data.AttachmentManager ? 1 : 0;
            AttachmentManager.TrainingStarted += onStarted;
            var menu = AssemblyExtensionScene.OpenMenu(_app);
            void Press(string command, Func<bool> then)
            {
                AssemblyExtensionScene.Press(_app, menu, command);
                Assert.True(_app.Session.TickUntil(then, 10), command);
                // What the user sees has reached the physics too (its next step notices the part leave its target).
                var physics = Time.fixedTime;
                _app.Session.TickUntil(() => Time.fixedTime > physics);
            }
            try
            {
                AssemblyExtensionScene.Tab(_app, menu, 2);
                Assert.True(_app.Session.TickUntil(() => AppManager.CurrentAppMode == AppMode.Training && data.ActiveTraining != null, 5));

                Assert.Equal(name + ".gltf", menu.transform.Find("ActiveTrainingName").GetComponent<TMPro.TMP_Text>().text);
                Press("StartOrRestartTrainingCommand", () => started == 1);
                var start = bracket.transform.position;
                bool OnTarget() => bracket.IsAttached && bracket.IsAlignedWithTargetPosition && !bracket.IsAnimating;
                bool BackAtStart() => !bracket.IsAttached && bracket.transform.position == start;
                Press("NextStepCommand", OnTarget);
                Press("PreviousStepCommand", BackAtStart);
                Press("NextStepCommand", OnTarget);
                Press("StartOrRestartTrainingCommand", () => started == 2 && BackAtStart());
                Press("NextStepCommand", OnTarget);
                Press("NextStepCommand", () => Reports() > reports); // the snap spot, the last step
                // Toasts show one after another, each for its time: this one follows those the app still has to show.
                Assert.True(_app.Session.TickUntil(() => toast.CurrentMessage == "Training Completed. Press Start to repeat the Steps.", 60));
            }
            finally
            {
                AttachmentManager.TrainingStarted -= onStarted;
                AssemblyExtensionScene.CloseMenu(_app);
            }
        }
    }
}
