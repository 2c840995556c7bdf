using System.Collections.Generic;
using Calrinia.Stream.Runtime.MRTK.SceneUnderstanding;
using Microsoft.MixedReality.Toolkit.SpatialAwareness;
using UnityEngine;
using UnityEngine.XR.Management;
using Xunit;

namespace Tests.Utilities
{
    /// <summary>020: the scene-understanding observer, made from its profile as MRTK's spatial awareness system makes its observers.</summary>
    [Collection(EngineCollection.Name)]
    public class SceneUnderstandingObserverTests : EngineTest
    {
        [Fact]
        public void WithoutAnXrLoader_TheObserverReadsItsProfileButStaysDisabled_AndPlacesNothing()
        {
            var profile = ScriptableObject.CreateInstance<CalriniaStreamSceneUnderstandingObserverProfile>();
            var system = new MixedRealitySpatialAwarenessSystem(null);
            var observer = new CalriniaStreamSceneUnderstandingObserver(system, "Calrinia Stream Scene Understanding Observer", 10, profile);
            system.AddObserver(observer);

            Assert.Equal(profile.UpdateInterval, observer.UpdateInterval);
            Assert.Equal(profile.SurfaceTypes, observer.SurfaceTypes);
            Assert.Equal(profile.QueryRadius, observer.QueryRadius);
            Assert.True(observer.AutoUpdate);

            // No XR runtime here: XR management initializes without an active loader, so there is no
            // mesh or plane subsystem and the observer does not enable.
            XRGeneralSettings.Instance.Manager.InitializeLoaderSync();
            Assert.Null(XRGeneralSettings.Instance.Manager.activeLoader);
            observer.Initialize();
            observer.Enable();
            Assert.False(observer.IsEnabled);
            for (var i = 0; i < 5; i++)
            {
                system.Update();
                Engine.Tick(1f);
            }
            Assert.Empty(observer.SceneObjects);

            // No quad was ever observed, so there is nothing to place on.
            Assert.Throws<KeyNotFoundException>(() => observer.TryFindCentermostPlacement(1, Vector2.one, out _));
        }
    }
}
