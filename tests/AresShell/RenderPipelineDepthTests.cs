/*
 * Checks that the depth texture of both pipeline assets follows the collision visual modes of the
 * hand and the mesh. The test resolves the mediator that sets those modes and waits until it and
 * the hand collision panel mediator are initialized. It reads the two assets out of the pipeline
 * controller, then checks them after each mode change. The finally block sets both modes back to
 * Standard, so later tests in the shared app start without depth.
 */
using CalriNia.ARES.Systems.HandToolVisualizer;
using Tests.CalriNiaServices;
using UnityEngine.Rendering.Universal;
using UnityEngine;
using Xunit;

namespace Tests.AresShell
{
    /// <summary>
    /// The render-pipeline depth switch: the collision visuals turn the depth texture of both URP assets (standard and Pro) on
    /// while the hand or the mesh mode is Intersection, and off once neither is.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class RenderPipelineDepthTests
    {
        private readonly AresAppFixture _app;
        public RenderPipelineDepthTests(AresAppFixture app) => _app = app;

        [Fact]
        public void DepthTextureStaysOnWhileEitherCollisionModeIsIntersection()
        {
            Assert.True(_app.AllServicesInitialized);
            var visuals = _app.Session.Container.Resolve<MeshCollisionVisualMediator>();
            Assert.True(_app.Session.WaitUntilInitialized(visuals));
            Assert.True(_app.Session.WaitUntilInitialized(Object.FindObjectOfType<CalriNia.ARES.Systems.CollisionTools.HandCollisionPanelGUIMediator>()));
            var pipeline = _app.Session.Container.Resolve<CalriNia.ARES.RenderPipelineRuntimeController>();
            // The scene's two pipeline assets, as its inspector holds them.
            UniversalRenderPipelineAsset Asset(string field) => (UniversalRenderPipelineAsset)pipeline.GetType()
                .GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(pipeline);
            // GetField returns null for a renamed field, so a rename fails here with a
            // NullReferenceException rather than at an assertion.
            var assets = new[] { Asset("_universalRenderPipelineAsset"), Asset("_universalRenderPipelineAssetPro") };
            try
            {
                visuals.SetCollisionVisual(CollisionVisualType.Intersection, isHandMesh: true);
                Assert.All(assets, a => Assert.True(a.supportsCameraDepthTexture));
                // The mesh mode becomes Intersection before the hand mode leaves it, so at no
                // point is neither mode Intersection, and depth must stay on. Only the next step,
                // which leaves hand Outline and mesh Standard, turns depth off.
                visuals.SetCollisionVisual(CollisionVisualType.Intersection, isHandMesh: false);
                visuals.SetCollisionVisual(CollisionVisualType.Outline, isHandMesh: true);
                Assert.All(assets, a => Assert.True(a.supportsCameraDepthTexture));
                visuals.SetCollisionVisual(CollisionVisualType.Standard, isHandMesh: false);
                Assert.All(assets, a => Assert.False(a.supportsCameraDepthTexture));
            }
            finally
            {
                visuals.SetCollisionVisual(CollisionVisualType.Standard, isHandMesh: true);
                visuals.SetCollisionVisual(CollisionVisualType.Standard, isHandMesh: false);
            }
        }
    }
}
