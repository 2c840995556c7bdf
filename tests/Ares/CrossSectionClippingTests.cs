/*
 * Each test passes widget states to the scene's ObjectVisualizer through
 * SetValueToNoModeSpecificVisualizer and reads the resulting clipping properties back off the
 * shared material of the pump's "Cover" part. Setting a state takes effect on the material within
 * the call, since the asserts follow with no ticks. The last constructor argument switches a
 * widget off. Each finally block switches the widget it used off, so the shared model stays
 * unclipped for later tests.
 */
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
    /// Cross-section clipping on the imported model as the scene's object visualizer applies it when a widget moves: the scene's
    /// visualization profile names the cross-section visualizer, and a widget's state (type, side, world pose and scale)
    /// becomes clipping properties on the materials the visualizer gave the model's parts.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class CrossSectionClippingTests
    {
        private readonly AresAppFixture _app;
        public CrossSectionClippingTests(AresAppFixture app) => _app = app;

        [Fact]
        public void BoxAndPlaneWidgetsSetClippingSwitchSideSizeAndTransformOnTheModelsMaterials()
        {
            Assert.True(_app.AllServicesInitialized);
            var visualizer = _app.Session.SceneComponent<ObjectVisualizer>();
            // The material is read through sharedMaterial, which is the material the visualizer
            // assigned, not a per-renderer copy.
            var modelMaterial = ImportedModel.Pump(_app).Part("Cover").ModelNode.GetComponent<Renderer>().sharedMaterial;
            try
            {
                // The box sits at (1, 2, 3), is turned 90° about y and is scaled (2, 4, 6).
                visualizer.SetValueToNoModeSpecificVisualizer(new CrossSectionVisualizeSetupContainer(
                    CrossSectionType.Box, ClippingSide.Outside, new Vector3(1, 2, 3), Quaternion.Euler(0, 90, 0), new Vector3(2, 4, 6)));
                Assert.Equal(1f, modelMaterial.GetFloat("_CLIPPING_BOX"));
                // ClippingSide.Outside is written as -1.
                Assert.Equal(-1f, modelMaterial.GetFloat("_ClipBoxSide"));
                // The size stored is half the scale: (2, 4, 6) / 2 = (1, 2, 3), with w left at 0.
                Assert.Equal(new Vector4(1, 2, 3, 0), modelMaterial.GetVector("_ClipBoxSize"));
                // The inverse transform carries the box's position and rotation but not its scale.
                // The box's centre (1, 2, 3) maps to the origin, and a point 1 m off along x maps
                // to exactly 1 on box z, not 1/6 as the z scale of 6 would give.
                Matrix4x4 toBox = modelMaterial.GetMatrix("_ClipBoxInverseTransform");
                Assert.True(Vector3.Distance(Vector3.zero, toBox.MultiplyPoint(new Vector3(1, 2, 3))) < 1e-4f);
                // The box is turned 90° about y: its +z points along world +x.
                Assert.True(Vector3.Distance(new Vector3(0, 0, 1), toBox.MultiplyPoint(new Vector3(2, 2, 3))) < 1e-4f);

                visualizer.SetValueToNoModeSpecificVisualizer(new CrossSectionVisualizeSetupContainer(
                    CrossSectionType.Plane, ClippingSide.Outside, new Vector3(0, 2, 0), Quaternion.identity, Vector3.one));
                // The plane switch is its own property, independent of the box switch.
                Assert.Equal(1f, modelMaterial.GetFloat("_CROSSSECTION_CLIPPING_PLANE"));
                Assert.Equal(-1f, modelMaterial.GetFloat("_CrossSectionClipPlaneSide"));
                // The plane is stored as normal and distance. With identity rotation the normal is
                // (0, 1, 0), and its dot product with the position (0, 2, 0) gives w = 2.
                Assert.Equal(new Vector4(0, 1, 0, 2), modelMaterial.GetVector("_CrossSectionClipPlane"));

                // Switching the box off clears its switch and leaves the plane on.
                visualizer.SetValueToNoModeSpecificVisualizer(new CrossSectionVisualizeSetupContainer(
                    CrossSectionType.Box, ClippingSide.Outside, Vector3.zero, Quaternion.identity, Vector3.one, false));
                // Switching the box off clears only the box switch, as the plane assert shows.
                Assert.Equal(0f, modelMaterial.GetFloat("_CLIPPING_BOX"));
                Assert.Equal(1f, modelMaterial.GetFloat("_CROSSSECTION_CLIPPING_PLANE"));
            }
            finally
            {
                // The plane is switched off so later tests see the model unclipped by it.
                visualizer.SetValueToNoModeSpecificVisualizer(new CrossSectionVisualizeSetupContainer(
                    CrossSectionType.Plane, ClippingSide.Outside, Vector3.zero, Quaternion.identity, Vector3.one, false));
            }
        }

        [Fact]
        public void ABoxSwitchedOnAgainWhereItWasSwitchedOffClipsThere()
        {
            Assert.True(_app.AllServicesInitialized);
            var visualizer = _app.Session.SceneComponent<ObjectVisualizer>();
            var modelMaterial = ImportedModel.Pump(_app).Part("Cover").ModelNode.GetComponent<Renderer>().sharedMaterial;
            try
            {
                // The sequence is: on at (1, 2, 3) with scale (2, 4, 6), off at the origin, then
                // on again at the origin with unit scale.
                visualizer.SetValueToNoModeSpecificVisualizer(new CrossSectionVisualizeSetupContainer(
                    CrossSectionType.Box, ClippingSide.Outside, new Vector3(1, 2, 3), Quaternion.identity, new Vector3(2, 4, 6)));
                // Switched off at the origin, then on again there.
                visualizer.SetValueToNoModeSpecificVisualizer(new CrossSectionVisualizeSetupContainer(
                    CrossSectionType.Box, ClippingSide.Outside, Vector3.zero, Quaternion.identity, Vector3.one, false));
                visualizer.SetValueToNoModeSpecificVisualizer(new CrossSectionVisualizeSetupContainer(
                    CrossSectionType.Box, ClippingSide.Outside, Vector3.zero, Quaternion.identity, Vector3.one));
                Assert.Equal(1f, modelMaterial.GetFloat("_CLIPPING_BOX"));
                // The size is 0.5 per axis, half the new unit scale, not the earlier (1, 2, 3).
                // Switching back on takes the pose passed with the switch.
                Assert.Equal(new Vector4(0.5f, 0.5f, 0.5f, 0), modelMaterial.GetVector("_ClipBoxSize"));
                // The origin maps to the origin, so the box's centre is the new position, not (1,
                // 2, 3).
                Assert.True(Vector3.Distance(Vector3.zero, modelMaterial.GetMatrix("_ClipBoxInverseTransform").MultiplyPoint(Vector3.zero)) < 1e-4f);
            }
            finally
            {
                // The box is switched off again so later tests see the model unclipped.
                visualizer.SetValueToNoModeSpecificVisualizer(new CrossSectionVisualizeSetupContainer(
                    CrossSectionType.Box, ClippingSide.Outside, Vector3.zero, Quaternion.identity, Vector3.one, false));
            }
        }
    }
}
