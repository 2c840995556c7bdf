using CalriNia.ARES.Systems.ObjectInteraction.CrossSection;
using CalriNia.ARES.Systems.ObjectInteraction.Visualization;
using CalriNia.Player.Ares;
using Microsoft.MixedReality.Toolkit.Utilities;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// Cross-section clipping as the object visualizer applies it: the visualization profile names the cross-section
    /// visualizer, and a widget's state (type, side, world pose and scale) becomes clipping properties on every material the
    /// visualizer holds.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class CrossSectionClippingTests
    {
        private readonly AresAppFixture _app;
        public CrossSectionClippingTests(AresAppFixture app) => _app = app;

        [Fact]
        public void BoxAndPlaneWidgetsSetClippingSwitchSideSizeAndTransformOnTheMaterials()
        {
            Assert.True(_app.AllServicesInitialized);
            var standardMode = new BaseVisualizationMode();
            SerializedData.Set(standardMode, "_mode", new SystemType(typeof(StandardVisualizationMode)));
            SerializedData.Set(standardMode, "_profile", ScriptableObject.CreateInstance<VisualizationModeProfile>());
            var crossSection = new NoModeSpecificVisualizerSetupContainer();
            SerializedData.Set(crossSection, "_visualizerType", new SystemType(typeof(CrossSectionSpecificVisualizer)));
            var profile = ScriptableObject.CreateInstance<VisualizationProfile>();
            SerializedData.Set(profile, "_standardMode", standardMode);
            profile.NoModeSpecificVisualizer.Add(crossSection);

            var visualizerObject = new GameObject("ObjectVisualizer");
            visualizerObject.SetActive(false);
            var visualizer = visualizerObject.AddComponent<ObjectVisualizer>();
            SerializedData.Set(visualizer, "_visualizationProfile", profile);
            try
            {
                visualizerObject.SetActive(true);
                Assert.True(_app.Session.TickUntil(() => visualizer.IsInitialized, 10));

                var rootMaterial = new Material(Shader.Find("Standard"));
                var modelMaterial = new Material(rootMaterial);
                visualizer.RegisterMaterialInstance(rootMaterial, modelMaterial);

                visualizer.SetValueToNoModeSpecificVisualizer(new CrossSectionVisualizeSetupContainer(
                    CrossSectionType.Box, ClippingSide.Outside, new Vector3(1, 2, 3), Quaternion.Euler(0, 90, 0), new Vector3(2, 4, 6)));
                Assert.Equal(1f, modelMaterial.GetFloat("_CLIPPING_BOX"));
                Assert.Equal(-1f, modelMaterial.GetFloat("_ClipBoxSide"));
                Assert.Equal(new Vector4(1, 2, 3, 0), modelMaterial.GetVector("_ClipBoxSize"));
                Matrix4x4 toBox = modelMaterial.GetMatrix("_ClipBoxInverseTransform");
                Assert.True(Vector3.Distance(Vector3.zero, toBox.MultiplyPoint(new Vector3(1, 2, 3))) < 1e-4f);
                // The box is turned 90° about y: its +z points along world +x.
                Assert.True(Vector3.Distance(new Vector3(0, 0, 1), toBox.MultiplyPoint(new Vector3(2, 2, 3))) < 1e-4f);

                visualizer.SetValueToNoModeSpecificVisualizer(new CrossSectionVisualizeSetupContainer(
                    CrossSectionType.Plane, ClippingSide.Outside, new Vector3(0, 2, 0), Quaternion.identity, Vector3.one));
                Assert.Equal(1f, modelMaterial.GetFloat("_CROSSSECTION_CLIPPING_PLANE"));
                Assert.Equal(-1f, modelMaterial.GetFloat("_CrossSectionClipPlaneSide"));
                Assert.Equal(new Vector4(0, 1, 0, 2), modelMaterial.GetVector("_CrossSectionClipPlane"));

                // Switching the box off clears its switch and leaves the plane on.
                visualizer.SetValueToNoModeSpecificVisualizer(new CrossSectionVisualizeSetupContainer(
                    CrossSectionType.Box, ClippingSide.Outside, Vector3.zero, Quaternion.identity, Vector3.one, false));
                Assert.Equal(0f, modelMaterial.GetFloat("_CLIPPING_BOX"));
                Assert.Equal(1f, modelMaterial.GetFloat("_CROSSSECTION_CLIPPING_PLANE"));
            }
            finally
            {
                Object.Destroy(visualizerObject);
                _app.Session.Tick(1);
            }
        }
    }
}
