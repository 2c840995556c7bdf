using System.IO;
using CalriNia.Assembly.Attachments.Screws;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.Scripts.DataBinding.MVVM;
using CalriNia.Assembly.Tools.ScrewDriver;
using CalriNia.Assembly.Utilities;
using Microsoft.MixedReality.Toolkit.Utilities;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.CalriNiaAssembly
{
    /// <summary>
    /// Screwing in a training: the gearbox assembly's training file (test input) makes its screw the first part; a hand takes
    /// up the screw driver, touches the boxed screw with the driver's tip (it takes the screw up) and holds the tip on the screw's
    /// hole until it has turned the screw in (trigger contacts of the tip): the screw is attached.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class ScrewingTests
    {
        private readonly AresAppFixture _app;
        public ScrewingTests(AresAppFixture app) => _app = app;

        [Fact]
        public void ScrewTakenUpByTheDriverAndHeldOnItsHole_IsScrewedInTraining()
        {
            Assert.True(_app.AllServicesInitialized, _app.Session.PendingServices());
            const string name = "AssemblySequence_Gearbox [v2024.0.0.0]";
            File.Copy(Path.Combine(System.AppContext.BaseDirectory, "CalriNiaAssembly", "Data", "AssemblySequence_Gearbox.xml"), Path.Combine(
                AssemblyExtensionScene.SequenceFolder(AssemblyFileIOUtilities.SequenceFileExtension.XML), name + ".gltf_Training.xml"), true);
            Screw screw = null;
            ScrewDriver driver = null;
            var data = AssemblyExtensionScene.Import(_app, name, new[] { "Screw_M4", "ScrewBox_M4", "ScrewBox_M4/Screw_M4", "ScrewDriver" }, model =>
            {
                model.transform.position = new Vector3(0, 0, -2); // apart from the other tests' assemblies
                (screw, driver) = AssemblyExtensionScene.ScrewSet(model, "M4", new Vector3(0.5f, 0, 0), new Vector3(0, 0.3f, 0), new Vector3(-0.5f, 0, 0));
            });
            AssemblyExtensionScene.SwitchMode(_app, AppMode.Training);
            Assert.True(_app.Session.TickUntil(() => data.ActiveTraining != null && AppManager.CurrentAppMode == AppMode.Training, 5));
            AssemblyExtensionScene.Resolve<WorkInstructionsPanelViewModel>().StartOrRestartTrainingCommand.Execute();
            Assert.True(_app.Session.TickUntil(() => AssemblyExtensionScene.Resolve<WorkInstructionsModel>().IsTrainingStarted, 5));

            var hand = new SimulatedHand(Handedness.Right);
            hand.Show(driver.transform.position);
            AssemblyExtensionScene.ScrewIn(_app, hand, screw, driver);
            hand.Open();
            _app.Session.Tick(5);
            hand.Hide();
            Assert.True(data.AttachmentManager.AreAllAttachablesAttached);
        }
    }
}
