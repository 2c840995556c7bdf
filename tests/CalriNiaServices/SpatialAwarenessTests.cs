/*
 * Checks that the image tracking service builds the tracker type named in its configuration and
 * forwards that tracker's found and lost events. The test makes a configuration in code, setting
 * the simulated editor tracker type and one prefab target through its serialized private fields.
 * The found event arrives when tracking starts, and the lost event arrives when the placed target
 * reports losing the image. Stopping raises nothing. The finally block re-initializes the service
 * with the configuration held by the scene's ImageTrackingHandler, so later tests see the app's
 * own tracker again.
 */
using System.Collections.Generic;
using CalriNia.ARES.Systems.SpatialAwareness.ImageTracking;
using CalriNia.Player.Ares;
using CalriNia.Services.SpatialAwarenessService.ImageTrackingService;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.SpatialAwarenessService.ImageTrackingService;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using Xunit;

namespace Tests.CalriNiaServices
{
    [Collection(AresAppCollection.Name)]
    public class SpatialAwarenessTests
    {
        private readonly AresAppFixture _app;
        public SpatialAwarenessTests(AresAppFixture app) => _app = app;

        [Fact]
        public void ImageTrackingServiceCreatesItsConfiguredTrackerAndReportsFoundAndLost()
        {
            Assert.True(_app.AllServicesInitialized);
            var imageTracking = CalnoDex.GetService<ICalriNiaImageTrackingService>();
            var target = Engine.CreatePrefab("Image Target");
            // The target carries the simulated trackable handler, which is found again under
            // CalnoDex once the tracker has placed it.
            target.AddComponent<UnityEditorImageTrackerSimulationTrackableEventHandler>();
            var trackerConfiguration = ScriptableObject.CreateInstance<ImageTrackerConfiguration>();
            // The fields are private serialized ones, so they are written through SerializedData.
            // SystemType wraps the tracker class that the service will create.
            SerializedData.Set(trackerConfiguration, "_imageTrackerType", new SystemType(typeof(UnityEditorImageTrackerSimulation)));
            SerializedData.Set(trackerConfiguration, "_imageTargets", new List<GameObject> { target });

            var events = new List<string>();
            void Found(object sender, ImageTrackingEventArgs e) => events.Add("found");
            void Lost(object sender, ImageTrackingEventArgs e) => events.Add("lost");
            imageTracking.ReferenceFound += Found;
            imageTracking.ReferenceLost += Lost;
            try
            {
                // As the scene's image tracking handler does: the service builds the tracker named by the configuration.
                imageTracking.Initialize(trackerConfiguration);
                // Initialize alone does not start tracking, so no event may have arrived yet.
                Assert.Empty(events);
                imageTracking.StartTracking();
                Assert.True(imageTracking.IsTracking);
                // The simulated tracker reports its target as found as soon as tracking starts,
                // with no tick needed.
                Assert.Equal(new[] { "found" }, events);

                // The simulated tracker's target (placed under CalnoDex) loses the image while tracking.
                var placed = CalnoDex.Transform.GetComponentInChildren<UnityEditorImageTrackerSimulationTrackableEventHandler>();
                // Called directly, as the simulated handler would call it on losing the image. The
                // lost event is relayed without a tick.
                placed.OnTrackingLost();
                Assert.Equal(new[] { "found", "lost" }, events);

                // The service stops listening before it stops the tracker, so stopping raises nothing further.
                imageTracking.StopTracking();
                Assert.False(imageTracking.IsTracking);
                Assert.Equal(new[] { "found", "lost" }, events);
            }
            finally
            {
                imageTracking.ReferenceFound -= Found;
                imageTracking.ReferenceLost -= Lost;
                // The app's own tracker again, the one the scene's image tracking handler configured.
                imageTracking.Initialize((IImageTrackerConfiguration)typeof(ImageTrackingHandler)
                    .GetField("_imageTrackerConfiguration", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .GetValue(_app.Session.SceneComponent<ImageTrackingHandler>()));
            }
        }
    }
}
