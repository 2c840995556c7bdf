/*
 * Checks the bar-code service of the running app against the QR code tracker manager of the app's
 * AR session. Each test subscribes to the service's found and lost events and feeds the manager
 * with ApplyChanges(added, updated, removed), as a client device would. It then checks which
 * events arrive. StartTracking moves the tracker from Ready to Tracking, StopTracking moves it
 * back, and the manager's enabled flag follows. Each finally block unsubscribes and removes its
 * code, so the shared fixture keeps no tracked code for later tests.
 */
using System;
using System.Collections.Generic;
using CalriNia.Isar.ARFoundation;
using CalriNia.Isar.ARSubsystems;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.SpatialAwarenessService.BarCodeService;
using UnityEngine;
using UnityEngine.XR.ARSubsystems;
using UtilityBox;
using Tests.AresShell;
using Xunit;

namespace Tests.CalriNiaServices
{
    [Collection(AresAppCollection.Name)]
    public class BarCodeTrackingTests
    {
        private readonly AresAppFixture _app;
        public BarCodeTrackingTests(AresAppFixture app) => _app = app;

        [Fact]
        public void BarCodeServiceBuildsTheIsarTrackerAndForwardsCodesFoundAndLostWhileTracking()
        {
            // Reading this first also puts the test thread under the app's main-thread context,
            // which the fixture's getter sets.
            Assert.True(_app.AllServicesInitialized);
            var barCode = CalnoDex.GetService<ICalriNiaBarCodeService>();

            // The AR session the installers made from its prefab, with its QR code tracker manager.
            var session = Singleton2<AresArSession>.Instance;
            Assert.NotNull(session);
            var manager = session.QrCodeTrackerManager;
            Assert.NotNull(manager);

            var events = new List<string>();
            void Found(object sender, BarCodeTrackingEventArgs e) => events.Add("found " + e.DecodedString);
            void Lost(object sender, BarCodeTrackingEventArgs e) => events.Add("lost " + e.DecodedString);
            barCode.OnCodeFound += Found;
            barCode.OnCodeLost += Lost;
            // Its id differs from the other test's (7, 34), so a code one test leaves behind
            // cannot be taken for the other's.
            var id = new TrackableId(7, 33);
            var code = new XRQrCode(id, Pose.identity, TrackingState.Tracking, 0.1f, "PART-033");
            try
            {
                // At start 035's QRCodeReaderHandler handed the service the tracker configured for the streamed device.
                Assert.Equal(QRServiceState.Ready, barCode.State);
                Assert.Equal(QRTrackerState.Ready, barCode.TrackerState);

                barCode.StartTracking();
                Assert.Equal(QRTrackerState.Tracking, barCode.TrackerState);
                Assert.True(manager.enabled);

                // The client device reports the code: adding raises nothing, each update is a find, removal a loss.
                manager.ApplyChanges(new[] { code }, null, null);
                Assert.Empty(events);
                manager.ApplyChanges(null, new[] { code }, null);
                // The code's size of 0.1 becomes the uniform local scale of its tracked object.
                Assert.Equal(new Vector3(0.1f, 0.1f, 0.1f), manager.GetQrCodeAt(id).transform.localScale);
                manager.ApplyChanges(null, null, new[] { id });
                Assert.Equal(new[] { "found PART-033", "lost PART-033" }, events);

                // Stopped, the tracker is Ready again and reports no further codes.
                barCode.StopTracking();
                Assert.Equal(QRTrackerState.Ready, barCode.TrackerState);
                Assert.False(manager.enabled);
                // With the manager disabled, both an add and an update raise nothing, so the count
                // stays at the two events recorded earlier.
                manager.ApplyChanges(new[] { code }, new[] { code }, null);
                Assert.Equal(2, events.Count);
            }
            finally
            {
                barCode.OnCodeFound -= Found;
                barCode.OnCodeLost -= Lost;
                // This runs even after a failed assertion, so the code never stays in the manager
                // for the next test.
                manager.ApplyChanges(null, null, new[] { id });
            }
        }

        [Fact]
        public void TrackingStartedTwiceReportsEachUpdateOfACodeOnce()
        {
            Assert.True(_app.AllServicesInitialized);
            var barCode = CalnoDex.GetService<ICalriNiaBarCodeService>();
            var manager = Singleton2<AresArSession>.Instance.QrCodeTrackerManager;
            var found = new List<string>();
            void Found(object sender, BarCodeTrackingEventArgs e) => found.Add(e.DecodedString);
            barCode.OnCodeFound += Found;
            var id = new TrackableId(7, 34);
            var code = new XRQrCode(id, Pose.identity, TrackingState.Tracking, 0.1f, "PART-034");
            try
            {
                _app.Session.WithoutExceptions(() =>
                {
                    barCode.StartTracking();
                    // A second StartTracking must not register a second forwarding: the single
                    // update below has to yield one "PART-034", not two.
                    barCode.StartTracking();
                    Assert.Equal(QRTrackerState.Tracking, barCode.TrackerState);
                    manager.ApplyChanges(new[] { code }, null, null);
                    manager.ApplyChanges(null, new[] { code }, null);
                    Assert.Equal(new[] { "PART-034" }, found);
                });
            }
            finally
            {
                barCode.OnCodeFound -= Found;
                // Returns the tracker to Ready, the state the other test expects at its start.
                barCode.StopTracking();
                manager.ApplyChanges(null, null, new[] { id });
            }
        }
    }
}
