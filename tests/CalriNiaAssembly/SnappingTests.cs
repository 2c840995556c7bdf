using System.IO;
using CalriNia.Assembly.Attachments;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.Scripts.DataBinding.MVVM;
using CalriNia.Assembly.Utilities;
using Microsoft.MixedReality.Toolkit.Utilities;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.CalriNiaAssembly
{
    /// <summary>
    /// Snapping in a training: the pump assembly's training file (test input) gives its order; a hand pinches the part, carries
    /// it onto its target, where the part's markers touch the target's (trigger contacts), and lets go: the part is attached.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class SnappingTests
    {
        private readonly AresAppFixture _app;
        public SnappingTests(AresAppFixture app) => _app = app;

        [Fact]
        public void PartCarriedOntoItsTarget_SnapsInTraining()
        {
            Assert.True(_app.AllServicesInitialized, _app.Session.PendingServices());
            var model = AssemblyExtensionScene.AssemblyModel("AssemblySequence_Pump [v2024.0.0.0]");
            var bracket = AssemblyExtensionScene.RigidPart(model, "Bracket", new Vector3(0.5f, 0, 0), Vector3.zero);
            var target = bracket.OriginalInstance.transform;
            File.Copy(Path.Combine(System.AppContext.BaseDirectory, "CalriNiaAssembly", "Data", "AssemblySequence_Pump.xml"), Path.Combine(
                AssemblyExtensionScene.SequenceFolder(AssemblyFileIOUtilities.SequenceFileExtension.XML), model.name + ".manifest_Training.xml"), true);
            var data = AssemblyExtensionScene.CompleteImport(_app, model);
            AssemblyExtensionScene.SwitchMode(_app, AppMode.Training);
            Assert.True(_app.Session.TickUntil(() => data.ActiveTraining != null && AppManager.CurrentAppMode == AppMode.Training, 5));
            AssemblyExtensionScene.Resolve<WorkInstructionsPanelViewModel>().StartOrRestartTrainingCommand.Execute();
            Assert.True(_app.Session.TickUntil(() => AssemblyExtensionScene.Resolve<WorkInstructionsModel>().IsTrainingStarted, 5));
            Assert.True(bracket.IsNextInOrder);

            var hand = new SimulatedHand(Handedness.Right);
            hand.Show(bracket.transform.position);
            _app.Session.Tick(3);
            hand.Pinch();
            Assert.True(_app.Session.TickUntil(() => bracket.IsGrabbed, 5));
            hand.MoveTo(target.position);
            Assert.True(_app.Session.TickUntil(() => bracket.IsAttached, 5));
            hand.Open();
            _app.Session.Tick(5);
            hand.Hide();
            Assert.True(data.AttachmentManager.AreAllAttachablesAttached);
        }
    }
}
