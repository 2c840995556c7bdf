using _Absorber.MRTK2App.Map.Controllers;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using UnityEngine;
using Xunit;

namespace Tests.AbsorberApp
{
    [Collection(EngineCollection.Name)]
    public class MapPositioningTests
    {
        // 015 map gestures: the map's orbital keeps the map at the wearer's height. Small head moves
        // (inside the 5 cm band) are cancelled out, larger ones lower the map, and once a second the
        // band re-centres on the current head height.
        [Fact]
        public void TheMapHoldsItsHeightAgainstSmallHeadMovesAndSettlesOnANewHeight()
        {
            EngineThread.Run(() =>
            {
                using var scene = new TestScene();
                var head = TestScene.Inactive("Head");
                head.tag = "MainCamera";
                head.AddComponent<Camera>();
                head.transform.position = new Vector3(0f, 1.6f, 0f);
                head.SetActive(true);

                var map = TestScene.Inactive("Map");
                var orbital = map.AddComponent<RadialView>();
                var positioning = map.AddComponent<MapPositioningController>();
                TestScene.Field(positioning, "orbital", orbital);
                map.SetActive(true);
                scene.Frames(2);
                Assert.Equal(-0.05f, orbital.FixedVerticalPosition, 4);

                head.transform.position = new Vector3(0f, 1.63f, 0f);
                scene.Frames(1);
                Assert.Equal(-0.08f, orbital.FixedVerticalPosition, 4);

                // Past the band the offset goes on from the band edge's -0.1, lowered by a
                // further 0.0075 at 0.1 above the centre, so the map does not pop up at the edge.
                head.transform.position = new Vector3(0f, 1.7f, 0f);
                scene.Frames(1);
                Assert.Equal(-0.1075f, orbital.FixedVerticalPosition, 4);

                scene.Frames(75);
                Assert.Equal(-0.05f, orbital.FixedVerticalPosition, 4);
            });
        }
    }
}
