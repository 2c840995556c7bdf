using Calrinia.Stream.Runtime.MRTK.SceneUnderstanding;
using CalriNia.Player.Ares;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.SpatialAwareness;
using UnityEngine;
using Xunit;

namespace Tests.CalriNiaServices
{
    /// <summary>
    /// 020: the MRTK spatial awareness system of the started app made the stream scene-understanding observer from the ARES
    /// profile; it runs under the Isar XR loader, which streams no mesh or planes here, so nothing is observed or placed.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class SceneUnderstandingTests
    {
        private readonly AresAppFixture _app;
        public SceneUnderstandingTests(AresAppFixture app) => _app = app;

        [Fact]
        public void TheProfilesObserverRunsUnderTheIsarLoaderAndObservesNothingWithoutAStream()
        {
            Assert.True(_app.AllServicesInitialized);
            var system = (IMixedRealityDataProviderAccess)CoreServices.SpatialAwarenessSystem;
            var observer = system.GetDataProvider<CalriniaStreamSceneUnderstandingObserver>(SceneUnderstandingProfile.ObserverName);
            Assert.NotNull(observer);
            var profile = Assert.IsType<CalriniaStreamSceneUnderstandingObserverProfile>(observer.ConfigurationProfile);
            Assert.Equal(profile.UpdateInterval, observer.UpdateInterval);
            Assert.Equal(profile.QueryRadius, observer.QueryRadius);
            Assert.True(observer.IsEnabled);

            _app.Session.Tick(5);
            Assert.Empty(observer.SceneObjects);
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => observer.TryFindCentermostPlacement(1, Vector2.one, out _));
        }
    }
}
