using CalriNia.ARES.Input;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// VR fly and teleport navigation in the running app: the navigation mediator restores the saved mode (teleport on the
    /// controller input mediator when nothing is saved) and, as the streamed device is no HoloLens 2, puts the play space back
    /// where it was when something moves it.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class FlyNavigationTests
    {
        private readonly AresAppFixture _app;
        public FlyNavigationTests(AresAppFixture app) => _app = app;

        [Fact]
        public void OffHoloLens2ThePlaySpaceSnapsBackAfterAMove()
        {
            Assert.True(_app.AllServicesInitialized);
            var navigation = _app.Session.SceneComponent<FlyCameraNavigationMediator>();
            Assert.Equal(navigation.CurrentFlyMode == VrFlyMode.Teleport, _app.Session.SceneComponent<HandControllerInputMediator>().IsTeleportEnabled);
            var playSpace = Camera.main.transform.parent;
            _app.Session.Tick(2);
            var pose = playSpace.position;

            playSpace.position = pose + new Vector3(0f, 0f, 2f);
            _app.Session.Tick(2);

            Assert.Equal(pose, playSpace.position);
        }
    }
}
