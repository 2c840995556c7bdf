using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CalriNia.ARES.Systems.FileBrowser;
using CalriNia.ARES.Systems.Notifications;
using CalriNia.Assembly.Attachments;
using CalriNia.Assembly.Attachments.Screws;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.InputFeatures;
using CalriNia.Assembly.ModularSystem.Core;
using CalriNia.Assembly.ModularSystem.StepVariants;
using CalriNia.Assembly.Tools.ScrewDriver;
using CalriNia.Assembly.Utilities;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.NotificationService;
using Tests.AresShell;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.CalriNiaAssembly
{
    /// <summary>
    /// Authoring a training in the assembly menu: its Admin tab, a part put on, a step of each kind added with the menu's buttons
    /// (the kinematic step takes the lid the author then moves; the media step opens the file browser for its file, which the demo
    /// mode lets no file through, and goes when the browser is closed); the Training tab asks first while that work is unsaved;
    /// Save writes the training's XML and CSV, and the Training tab then loads the training with its steps.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class AssemblyAuthoringTests
    {
        private readonly AresAppFixture _app;
        public AssemblyAuthoringTests(AresAppFixture app) => _app = app;

        [Fact]
        public void AdminTab_AddsEachStepKind_AsksBeforeTraining_AndSavesTheTrainingTheTrainingTabLoads()
        {
            Assert.True(_app.AllServicesInitialized, _app.Session.PendingServices());
            VirtualAttachable basePart = null;
            KinematicObject lid = null;
            var data = AssemblyExtensionScene.Import(_app, "AssemblySequence_Box [v2024.0.0.0]", new[] { "Base_Target", "Base", "Cover_Target", "Cover", "Lid" }, root =>
            {
                basePart = AssemblyExtensionScene.VirtualPart(root, "Base");
                AssemblyExtensionScene.VirtualPart(root, "Cover");
                lid = AssemblyExtensionScene.KinematicPart(root, "Lid", Guid.NewGuid(), new Vector3(0, 0.3f, 0));
            });
            var notifications = new List<ICalriNiaNotificationContainer>();
            CalnoDex.NotificationService.NotificationRequested += notifications.Add;
            var menu = AssemblyExtensionScene.OpenMenu(_app);
            try
            {
                AssemblyExtensionScene.Tab(_app, menu, 0);
                Assert.Equal(AppMode.Admin, AppManager.CurrentAppMode);
                basePart.GetComponent<CustomGrabber>().TryingToManipulateStarted.Invoke(null);
                Assert.True(_app.Session.TickUntil(() => data.AttachmentManager.AttachedCount == 1, 5));

                var added = new List<Step>();
                data.ModularSystemManager.OnStepCreated += (_, step) => added.Add(step);
                // A step at a time, each placed before the next is asked for.
                foreach (var command in new[] { "AddSnappingActivityCommand", "AddVisualCheckActivityCommand", "AddScanningActivityCommand", "AddWipingActivityCommand", "AddKinematicActivityCommand" })
                {
                    int before = added.Count;
                    AssemblyExtensionScene.Press(_app, menu, command);
                    if (command == "AddKinematicActivityCommand")
                    {
                        // The user grabs the lid once the new step, listed on its part, asks for it: a grab before that is not the step's.
                        Assert.True(_app.Session.TickUntil(() => UnityEngine.Object.FindObjectsOfType<KinematicInteraction>().Any(step => step.SubIndex != null), 5));
                        lid.GetComponent<CustomGrabber>().TryingToManipulateStarted.Invoke(null);
                    }
                    Assert.True(_app.Session.TickUntil(() => added.Count > before, 5), command);
                }
                Assert.Equal(new[] { typeof(SnapSpot), typeof(VisualCheck), typeof(ScanSpot), typeof(WipeArea), typeof(KinematicInteraction) }, added.Select(step => step.GetType()));
                AssemblyExtensionScene.Press(_app, menu, "AddMediaActivityCommand");
                var media = UnityEngine.Object.FindObjectOfType<MediaInfo>();
                FileBrowserGuiElement browser = null;
                Assert.True(_app.Session.TickUntil(() => (browser = UnityEngine.Object.FindObjectOfType<FileBrowserGuiElement>()) != null, 5));
                var close = (Microsoft.MixedReality.Toolkit.UI.Interactable)typeof(FileBrowserGuiElement)
                    .GetField("_closeButton", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(browser);
                _app.Session.InFrame(() => close.TriggerOnClick());
                Assert.True(_app.Session.TickUntil(() => media == null, 5));

                // Unsaved work: the Training tab asks; staying keeps Admin.
                AssemblyExtensionScene.Tab(_app, menu, 2);
                var question = Assert.Single(notifications.OfType<ARESConfirmationNotificationContainer>());
                _app.Session.InFrame(question.ButtonContainer[1].NotificationCallbackAction);
                Assert.Equal(AppMode.Admin, AppManager.CurrentAppMode);

                var xmlFolder = AssemblyExtensionScene.SequenceFolder(AssemblyFileIOUtilities.SequenceFileExtension.XML);
                var csvFolder = AssemblyExtensionScene.SequenceFolder(AssemblyFileIOUtilities.SequenceFileExtension.CSV);
                bool Saved(string folder) => Directory.GetFiles(folder).Any(f => f.Contains("assemblysequence_box", StringComparison.OrdinalIgnoreCase));
                AssemblyExtensionScene.Press(_app, menu, "SaveWorkInstructionsCommand");
                Assert.True(_app.Session.TickUntil(() => Saved(xmlFolder) && Saved(csvFolder), 5));

                AssemblyExtensionScene.Tab(_app, menu, 2);
                Assert.True(_app.Session.TickUntil(() => AppManager.CurrentAppMode == AppMode.Training && data.ActiveTraining != null, 5));
                Assert.Single(notifications.OfType<ARESConfirmationNotificationContainer>()); // no question once saved
                Assert.Equal(5, data.ActiveTraining.StepData.Count);
            }
            finally
            {
                CalnoDex.NotificationService.NotificationRequested -= notifications.Add;
                AssemblyExtensionScene.CloseMenu(_app);
            }
        }

        /// <summary>
        /// Saving a bracket and a screw put on by hand (the hand snaps the bracket onto its target, then turns the screw in with the
        /// driver): the attachment manager counts an attached part once its tooltip is made, half a second after the part reports its
        /// attachment; a save within that time finds the screw not yet counted and refuses, with the "unattached Attachables" warning
        /// (the input's timing, not a fault of the code); a save once it is counted writes the training's XML and CSV.
        /// </summary>
        [Fact]
        public void AdminSave_OfABracketAndAScrewPutOnByHand_WritesTheTrainingOnceTheScrewIsCounted()
        {
            Assert.True(_app.AllServicesInitialized, _app.Session.PendingServices());
            RigidPart bracket = null;
            Screw screw = null;
            ScrewDriver driver = null;
            var data = AssemblyExtensionScene.Import(_app, "AssemblySequence_Frame [v2024.0.0.0]", new[] { "Bracket", "Bracket", "Screw_M4", "ScrewBox_M4", "ScrewBox_M4/Screw_M4", "ScrewDriver" }, model =>
            {
                model.transform.position = new Vector3(0, 0, 4); // apart from the other tests' assemblies
                bracket = AssemblyExtensionScene.RigidPart(model, "Bracket", new Vector3(0.5f, 0, 0), Vector3.zero);
                (screw, driver) = AssemblyExtensionScene.ScrewSet(model, "M4", new Vector3(0.5f, 0.5f, 0), new Vector3(0, 0.3f, 0), new Vector3(-0.5f, 0, 0));
            });
            var csvFolder = AssemblyExtensionScene.SequenceFolder(AssemblyFileIOUtilities.SequenceFileExtension.CSV);
            bool Saved() => Directory.GetFiles(csvFolder).Any(f => f.Contains("assemblysequence_frame", StringComparison.OrdinalIgnoreCase));
            var menu = AssemblyExtensionScene.OpenMenu(_app);
            var hand = new SimulatedHand(Microsoft.MixedReality.Toolkit.Utilities.Handedness.Right);
            hand.Show(bracket.transform.position);
            try
            {
                AssemblyExtensionScene.Tab(_app, menu, 0);
                hand.Pinch();
                Assert.True(_app.Session.TickUntil(() => bracket.IsGrabbed, 5));
                hand.MoveTo(bracket.OriginalInstance.transform.position);
                Assert.True(_app.Session.TickUntil(() => bracket.IsAttached, 5));
                hand.Open();
                _app.Session.Tick(5);
                AssemblyExtensionScene.ScrewIn(_app, hand, screw, driver);

                AssemblyExtensionScene.Press(_app, menu, "SaveWorkInstructionsCommand");
                Assert.Equal(1, data.AttachmentManager.AttachedCount);
                Assert.False(Saved());
                Assert.True(_app.Session.TickUntil(() => data.AttachmentManager.AttachedCount == 2, 5));
                AssemblyExtensionScene.Press(_app, menu, "SaveWorkInstructionsCommand");
                Assert.True(_app.Session.TickUntil(Saved, 5));
            }
            finally
            {
                hand.Open();
                hand.Hide();
                AssemblyExtensionScene.CloseMenu(_app);
            }
        }
    }
}
