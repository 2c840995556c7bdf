using System.Linq;
using CalriNia.Assembly.Attachments;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.InputFeatures;
using Tests.AresShell;
using Tests.CalriNiaServices;
using Xunit;

namespace Tests.CalriNiaAssembly
{
    /// <summary>
    /// 004 time markers through the time-marker sub-panel's view model: opening the panel's time-marker UI loads the newest
    /// training of the current assembly and lists its parts in assembly order; tracking a part adds a marker to the assembly's
    /// registry (combined index = its row) and makes the panel dirty; saving writes a new training XML with the marker.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class TimeMarkerTests
    {
        private readonly AresAppFixture _app;
        public TimeMarkerTests(AresAppFixture app) => _app = app;

        [Fact]
        public void TrackedPart_IsSavedAsTimeMarkerOfTheTraining()
        {
            Assert.True(_app.AllServicesInitialized, _app.Session.PendingServices());
            var data = AssemblyExtensionScene.AuthorTraining(_app, "AssemblySequence_Crank", "Axle", "Crank", "Handle");
            var markers = AssemblyExtensionScene.OpenTimeMarkers(_app);
            Assert.Equal(new[] { "Axle", "Crank", "Handle" }, markers.ValidTimeMarkerTargets.Select(row => ((Attachable)row.TimeMarkableStep).name));

            var crank = markers.ValidTimeMarkerTargets[1];
            crank.IsTracked = true;
            var marker = data.WorkTimeSystem.TimeMarkerRegistry.GetMarker(crank.TimeMarkableStep);
            Assert.Equal(2, marker.CombinedIndex);
            Assert.True(markers.IsUiDirty);

            markers.SaveMarkersCommand.Execute();
            _app.Session.Tick(3);
            var saved = Assert.Single(data.ActiveTraining.TimeMarkerData);
            Assert.Equal((((Attachable)crank.TimeMarkableStep).UniqueID.ToString(), 2), (saved.AttachableId, saved.CombinedIndex));
        }

        /// <summary>Before any training the admin takes a tracked part off and puts it on again, twice (a touch each).</summary>
        [Fact]
        public void TrackedPart_TakenOffAndPutOnTwiceBeforeATraining_IsAttachedWithoutException()
        {
            Assert.True(_app.AllServicesInitialized, _app.Session.PendingServices());
            AssemblyExtensionScene.AuthorTraining(_app, "AssemblySequence_Latch", "Frame", "Door", "Pin");
            var pin = AssemblyExtensionScene.OpenTimeMarkers(_app).ValidTimeMarkerTargets[2];
            pin.IsTracked = true;
            var part = (Attachable)pin.TimeMarkableStep;
            _app.Session.WithoutExceptions(() =>
            {
                for (int touch = 0; touch < 4; touch++)
                {
                    part.GetComponent<CustomGrabber>().TryingToManipulateStarted.Invoke(null);
                    _app.Session.Tick(2);
                }
            });
            Assert.True(part.IsAttached);
        }
    }
}
