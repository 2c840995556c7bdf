using System.Reflection;
using CalriNia.ARES.Systems.AppWorldManager;
using CalriNia.ARES.Systems.Notifications;
using CalriNia.VeldeLin.Core.Application;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// World realignment to a tracked reference (the pose a QR scan hands over): outside a session the scene's realignment
    /// mediator asks with its three-button dialog; cancel leaves the app world where it is, "move the world" calls the scan's
    /// confirmation and puts the app world upright on the reference, and reports the realignment done.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class RealignmentTests
    {
        private readonly AresAppFixture _app;
        public RealignmentTests(AresAppFixture app) => _app = app;

        [Fact]
        public void TheConfirmedReferenceMovesTheAppWorldAndACancelDoesNot()
        {
            Assert.True(_app.AllServicesInitialized);
            var realignment = _app.Session.SceneComponent<RealignmentMediator>();
            var dialog = (BaseARESNotificationContainer)typeof(RealignmentMediator)
                .GetField("_setAppWorldCancelConfirmationContainer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(realignment);
            Assert.True(_app.Session.TickUntil(() => dialog.ButtonContainer[0].NotificationCallbackAction != null, 10));
            var world = CalnoDex.AppWorldService.AppWorldTransform;
            var before = (world.position, world.rotation);
            var reference = new GameObject("QR reference").transform;
            reference.SetPositionAndRotation(new Vector3(1f, 0.5f, 2f), Quaternion.Euler(20f, 90f, 0f));
            int confirmed = 0, cancelled = 0;
            Transform done = null;
            void OnDone(Transform t) => done = t;
            realignment.OnReAlignedDone += OnDone;
            try
            {
                realignment.StartRealignmentConfirmation(reference, () => cancelled++, () => confirmed++);
                dialog.ButtonContainer[2].NotificationCallbackAction(); // cancel
                Assert.Equal((1, 0), (cancelled, confirmed));
                Assert.Equal(before.position, world.position);

                realignment.StartRealignmentConfirmation(reference, () => cancelled++, () => confirmed++);
                dialog.ButtonContainer[0].NotificationCallbackAction(); // move the world
                Assert.Equal((1, 1), (cancelled, confirmed));
                Assert.True(Vector3.Distance(new Vector3(1f, 0.5f, 2f), world.position) < 1e-4f);
                Assert.Equal(90f, world.eulerAngles.y, 2);
                Assert.True(Vector3.Angle(Vector3.up, world.up) < 0.01f);
                Assert.Same(reference, done);
            }
            finally
            {
                realignment.OnReAlignedDone -= OnDone;
                world.SetPositionAndRotation(before.position, before.rotation);
                Object.Destroy(reference.gameObject);
            }
        }
    }
}
