using System;
using System.IO;
using CalriNia.Assembly.Attachments;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.ModularSystem.StepVariants;
using CalriNia.Assembly.Scripts.DataBinding.MVVM;
using CalriNia.Assembly.Utilities;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.CalriNiaAssembly
{
    /// <summary>
    /// A training of the pump as its training file (test input) gives it: the lid, a kinematic part, starts open; the bracket
    /// is the first part: a hand pinches it, carries it onto its target, where the part's markers touch the target's (trigger
    /// contacts), and lets go: it snaps; then its snap spot appears and a touch on its button confirms it, ending the training.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class PumpTrainingTests
    {
        private readonly AresAppFixture _app;
        public PumpTrainingTests(AresAppFixture app) => _app = app;

        [Fact]
        public void TrainingFile_OpensTheLid_TheBracketSnapsOntoItsTarget_AndItsSnapSpotIsConfirmed()
        {
            Assert.True(_app.AllServicesInitialized, _app.Session.PendingServices());
            const string name = "AssemblySequence_Pump [v2024.0.0.0]";
            File.Copy(Path.Combine(AppContext.BaseDirectory, "CalriNiaAssembly", "Data", "AssemblySequence_Pump.xml"), Path.Combine(
                AssemblyExtensionScene.SequenceFolder(AssemblyFileIOUtilities.SequenceFileExtension.XML), name + ".gltf_Training.xml"), true);
            RigidPart bracket = null;
            KinematicObject lid = null;
            var data = AssemblyExtensionScene.Import(_app, name, new[] { "Bracket", "Bracket", "Lid" }, model =>
            {
                model.transform.position = new Vector3(0, 0, 2); // apart from the other tests' assemblies
                bracket = AssemblyExtensionScene.RigidPart(model, "Bracket", new Vector3(0.5f, 0, 0), Vector3.zero);
                lid = AssemblyExtensionScene.KinematicPart(model, "Lid", Guid.Parse("5c0e4b8a-7f2d-4d7e-9a51-2b6f0c1d3e47"), new Vector3(0, 0.3f, 0));
            });
            AssemblyExtensionScene.SwitchMode(_app, AppMode.Training);
            Assert.True(_app.Session.TickUntil(() => data.ActiveTraining != null && AppManager.CurrentAppMode == AppMode.Training, 5));
            AssemblyExtensionScene.Resolve<WorkInstructionsPanelViewModel>().StartOrRestartTrainingCommand.Execute();
            Assert.True(_app.Session.TickUntil(() => AssemblyExtensionScene.Resolve<WorkInstructionsModel>().IsTrainingStarted, 5));
            Assert.True(_app.Session.TickUntil(() => lid.transform.localPosition == new Vector3(0, 0.3f, 0), 5));
            Assert.True(bracket.IsNextInOrder);

            var hand = new SimulatedHand(Handedness.Right);
            hand.Show(bracket.transform.position);
            _app.Session.Tick(3);
            hand.Pinch();
            Assert.True(_app.Session.TickUntil(() => bracket.IsGrabbed, 5));
            hand.MoveTo(bracket.OriginalInstance.transform.position);
            Assert.True(_app.Session.TickUntil(() => bracket.IsAttached, 5));
            hand.Open();
            _app.Session.Tick(5);
            Assert.True(data.AttachmentManager.HasRemainingStepsOrAttachables);

            SnapSpot spot = null;
            Assert.True(_app.Session.TickUntil(() => (spot = UnityEngine.Object.FindObjectOfType<SnapSpot>()) != null && spot.IsInitialized, 5));
            hand.Touch(spot.GetComponentInChildren<PressableButtonHoloLens2>().gameObject);
            Assert.True(_app.Session.TickUntil(() => spot.IsConfirmed, 5));
            hand.Hide();
            Assert.True(_app.Session.TickUntil(() => !data.AttachmentManager.HasRemainingStepsOrAttachables, 5));
        }

        /// <summary>Beside the tap's training lies a newer one of the water tap, whose name holds the tap's: Training mode loads
        /// the tap's own.</summary>
        [Fact]
        public void TrainingMode_LoadsTheAssemblysOwnTrainingFile_NotANewerOneOfAnotherWhoseNameHoldsItsName()
        {
            Assert.True(_app.AllServicesInitialized, _app.Session.PendingServices());
            const string name = "Tap [v2024.0.0.0]";
            var folder = AssemblyExtensionScene.SequenceFolder(AssemblyFileIOUtilities.SequenceFileExtension.XML);
            string own = Path.Combine(folder, name + ".gltf_Training.xml"), other = Path.Combine(folder, "Water" + name + ".gltf_Training.xml");
            File.Copy(Path.Combine(AppContext.BaseDirectory, "CalriNiaAssembly", "Data", "AssemblySequence_Pump.xml"), own, true);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "CalriNiaAssembly", "Data", "AssemblySequence_Gearbox.xml"), other, true);
            File.SetLastWriteTime(other, File.GetLastWriteTime(own).AddMinutes(1));
            var data = AssemblyExtensionScene.Import(_app, name, new[] { "Bracket", "Bracket" }, model =>
            {
                model.transform.position = new Vector3(-2, 0, 0); // apart from the other tests' assemblies
                AssemblyExtensionScene.RigidPart(model, "Bracket", new Vector3(0.5f, 0, 0), Vector3.zero);
            });
            AssemblyExtensionScene.SwitchMode(_app, AppMode.Training);
            Assert.True(_app.Session.TickUntil(() => data.ActiveTraining != null && AppManager.CurrentAppMode == AppMode.Training, 5));
            Assert.Equal("AssemblySequence_Pump.xml", data.ActiveTraining.Name); // the name the file holds
        }
    }
}
