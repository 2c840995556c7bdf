using CalriNia.ARES.Systems.AppWorldManager;
using CalriNia.VeldeLin.Core.Application;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.AresShell
{
    /// <summary>
    /// The app world's manual realignment: started, the app world's indicator is shown with a pointer to it; placed and
    /// confirmed, the set-app-world question's "set" moves the app world to the indicator's place and heading, and the pointer
    /// goes away (the question's own answers for a tracked reference: tests/Ares/RealignmentTests).
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class RealignmentTests
    {
        private readonly AresAppFixture _app;
        public RealignmentTests(AresAppFixture app) => _app = app;

        [Fact]
        public void PlacedAndConfirmedIndicatorBecomesTheAppWorld()
        {
            Assert.True(_app.AllServicesInitialized);
            var manager = Object.FindObjectOfType<AppWorldManager>();
            var realignment = _app.Session.Container.Resolve<RealignmentMediator>();
            Assert.True(_app.Session.WaitUntilInitialized(manager));
            Assert.True(_app.Session.WaitUntilInitialized(realignment));
            var world = CalnoDex.AppWorldService;
            var indicator = world.AppWorld.Indicator.GetComponent<AppWorldIndicator>();
            var pointer = Object.FindObjectOfType<Microsoft.MixedReality.Toolkit.Utilities.Solvers.DirectionalIndicator>(true);
            var question = (CalriNia.ARES.Systems.Notifications.ARESCancelConfirmationNotificationContainer)typeof(RealignmentMediator)
                .GetField("_setAppWorldCancelConfirmationContainer", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(realignment);
            var start = (world.AppWorldTransform.position, world.AppWorldTransform.rotation);
            Transform done = null;
            void OnDone(Transform reference) => done = reference;
            realignment.OnReAlignedDone += OnDone;
            try
            {
                _app.Session.InFrame(manager.StartRealignWorldOrigin);
                Assert.True(indicator.IsAligning);
                Assert.True(pointer.gameObject.activeSelf);
                // Placed 2 m ahead, turned to 90°, confirmed and set.
                indicator.transform.SetPositionAndRotation(new Vector3(0f, 0f, 2f), Quaternion.Euler(0f, 90f, 0f));
                _app.Session.InFrame(indicator.ConfirmAlignment);
                Assert.False(indicator.IsAligning);
                _app.Session.InFrame(question.ButtonContainer[0].NotificationCallbackAction);
                Assert.NotNull(done);
                Assert.True(Vector3.Distance(new Vector3(0f, 0f, 2f), world.AppWorldTransform.position) < 1e-4f);
                Assert.True(Quaternion.Angle(Quaternion.Euler(0f, 90f, 0f), world.AppWorldTransform.rotation) < 0.01f);
                Assert.False(pointer.gameObject.activeSelf);
            }
            finally
            {
                realignment.OnReAlignedDone -= OnDone;
                world.AppWorldTransform.SetPositionAndRotation(start.position, start.rotation);
            }
        }
    }
}
