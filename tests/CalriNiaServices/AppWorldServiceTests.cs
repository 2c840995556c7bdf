/*
 * Checks how ApplyAppWorld places the shared app world on an anchor transform. The world should
 * take the anchor's position, stay upright, keep only the anchor's heading, and reset the
 * indicator's local offset. The world's pose is saved before and restored in finally, and the
 * anchor object is destroyed.
 */
using CalriNia.VeldeLin.Core.Application;
using UnityEngine;
using Xunit;

namespace Tests.CalriNiaServices
{
    [Collection(AresAppCollection.Name)]
    public class AppWorldServiceTests
    {
        private readonly AresAppFixture _app;
        public AppWorldServiceTests(AresAppFixture app) => _app = app;

        [Fact]
        public void RealignTakesPositionAndOnlyTheYawOfATiltedAnchor()
        {
            Assert.True(_app.AllServicesInitialized);
            var world = CalnoDex.AppWorldService;
            // The test ticks until the indicator exists, because it offsets the indicator below.
            Assert.True(_app.Session.TickUntil(() => world.AppWorld.Indicator != null, 5));
            var anchor = new GameObject("Anchor").transform;
            anchor.position = new Vector3(1f, 2f, 3f);
            anchor.rotation = Quaternion.Euler(25f, 90f, 0f); // pitched anchor, heading 90°
            var indicator = world.AppWorld.Indicator.transform;
            // The 0.5 offset along x gives the reset to zero something to undo.
            indicator.localPosition = new Vector3(0.5f, 0f, 0f);
            var before = (world.AppWorldTransform.position, world.AppWorldTransform.rotation);
            try
            {
                world.ApplyAppWorld(anchor);

                Assert.True(Vector3.Distance(new Vector3(1f, 2f, 3f), world.AppWorldTransform.position) < 1e-4f);
                // Upright: the world's up stays the global up whatever the anchor's pitch and roll.
                Assert.True(Vector3.Angle(Vector3.up, world.AppWorldTransform.up) < 0.01f);
                Assert.Equal(90f, world.AppWorldTransform.eulerAngles.y, 2);
                Assert.Equal(Vector3.zero, indicator.localPosition);
            }
            finally
            {
                world.AppWorldTransform.SetPositionAndRotation(before.position, before.rotation);
                Object.Destroy(anchor.gameObject);
            }
        }
    }
}
