using CalriNia.ARES.Systems.ViewDistance;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.AresShell
{
    /// <summary>
    /// View distance: while no remote device streams, the mediator spawns the clipping sphere; switching it on clips the camera
    /// at 50, each step scales by the prefab's factor up to the limit of 100 (a step may overshoot; the next one clamps), and
    /// switching it off restores the camera's far clip.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class ViewDistanceTests
    {
        private readonly AresAppFixture _app;
        public ViewDistanceTests(AresAppFixture app) => _app = app;

        [Fact]
        public void SwitchingOnClipsAt50AndScalingStopsAtTheUpperLimit()
        {
            Assert.True(_app.AllServicesInitialized);
            var viewDistance = Object.FindObjectOfType<ViewDistanceMediator>();
            Assert.True(_app.Session.WaitUntilInitialized(viewDistance));
            _app.Session.Tick(); // the clipping sphere's prefab starts in the frame after it is spawned
            var clipping = Object.FindObjectOfType<ViewDistanceClippingManager>();
            Assert.NotNull(clipping);
            var camera = Camera.main;
            Assert.Same(camera.transform.parent, clipping.transform.parent);
            float defaultFar = camera.farClipPlane;
            GameObject sphere = clipping.transform.GetChild(0).gameObject;
            Assert.False(viewDistance.IsScaleUpSucceed);

            viewDistance.EnableDisableViewDistance();
            try
            {
                Assert.True(viewDistance.IsViewDistanceEnabled);
                Assert.Equal(50f, camera.farClipPlane);
                Assert.True(sphere.activeSelf);
                Assert.Equal(new Vector3(50, 50, 50), sphere.transform.localScale);

                viewDistance.ScaleUpDown(false);
                Assert.Equal(35f, camera.farClipPlane);
                for (int i = 0; i < 5; i++) viewDistance.ScaleUpDown(true);
                // 35 -> 50 -> 65 -> 80 -> 95 -> 110: the step past the limit overshoots, and the next one clamps.
                Assert.Equal(110f, camera.farClipPlane);
                Assert.False(viewDistance.IsScaleUpSucceed);
                viewDistance.ScaleUpDown(true);
                Assert.Equal(100f, camera.farClipPlane);
                Assert.Equal(new Vector3(110, 110, 110), sphere.transform.localScale);
                Assert.True(viewDistance.IsScaleDownSucceed);
            }
            finally
            {
                viewDistance.EnableDisableViewDistance();
            }
            Assert.False(viewDistance.IsViewDistanceEnabled);
            Assert.Equal(defaultFar, camera.farClipPlane);
            Assert.False(sphere.activeSelf);
        }
    }
}
