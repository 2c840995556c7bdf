/*
 * Builds a station with one cube part, turns it into a hierarchy tree and waits until the
 * visualizer has prepared that tree's materials. It then drives the part's x-ray property through
 * each mode and finally selects the part, reading which material instance the renderer shows each
 * time. A local helper makes one mode change and waits for the renderer's material to change, so
 * each step must ask for a mode whose material differs from the current one.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Systems.ObjectInteraction.Visualization;
using CalriNia.Player.Ares;
using CalriNia.Services.HierarchyService;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using Cysharp.Threading.Tasks;
using Microsoft.MixedReality.Toolkit.Utilities;
using Tests.CalriNiaServices;
using UnityEngine;
using VeldeLin.Definitions.HierarchyService;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// The model visualization modes as the object visualizer applies them: once a model's tree is ready the standard mode
    /// prepares a material instance per state and x-ray level, and a change of an element's x-ray data or selection swaps the
    /// renderer's material for the matching instance (x-ray shader with its level, edge detection with its outline).
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class VisualizationModeTests
    {
        private readonly AresAppFixture _app;
        public VisualizationModeTests(AresAppFixture app) => _app = app;

        [Fact]
        public void XRayLevelsEdgeDetectionAndSelectionSwapTheRenderersMaterial()
        {
            Assert.True(_app.AllServicesInitialized);
            // The scene's object visualizer with its visualization profile (the standard mode, its shaders and comparison materials).
            var visualizer = _app.Session.SceneComponent<ObjectVisualizer>();
            // The shaders are looked up by name so each shown material's shader can be compared by
            // reference.
            Shader xRay = Shader.Find("CalriNia/XRay"), edges = Shader.Find("CalriNia/EdgeDetection");
            var station = new GameObject("Station").transform;
            var pump = GameObject.CreatePrimitive(PrimitiveType.Cube);
            pump.name = "Pump";
            pump.transform.SetParent(station, false);
            var renderer = pump.GetComponent<MeshRenderer>();
            // Naming the cube's material gives the instance names a known prefix, checked later in
            // Steel_BaseMode_Normal and Steel_BaseMode_Selected.
            renderer.sharedMaterial.name = "Steel";
            var treeProfile = ScriptableObject.CreateInstance<HierarchyTreeProfile>();
            // The tree's elements carry these three properties; the x-ray one is the property the
            // helper below sets.
            treeProfile.Properties = new[]
            {
                new SystemType(typeof(ElementSelectedProperty)), new SystemType(typeof(ElementPreviewSelectedProperty)),
                new SystemType(typeof(ElementXRayProperty)),
            };
            var selection = CalnoDex.GetService<ICalriNiaSelectionService>();
            // Stays null until a selection is made, so the finally block only deselects what this
            // test selected.
            HashSet<HierarchyTreeElement> selected = null;
            try
            {
                Assert.True(_app.Session.TickUntil(() => visualizer.IsInitialized, 10));
                bool prepared = false;
                // Subscribed before the tree is created so the finish event is not missed; the |=
                // keeps the flag set once the station has appeared among the prepared roots, even
                // if later events name other roots.
                visualizer.OnModeInitializationFinished += (_, roots) => prepared |= roots.Contains(station);
                var hierarchy = CalnoDex.GetService<IHierarchyService>();
                // Forget starts the UniTask without awaiting it; the wait below watches for the
                // visualizer's event instead.
                hierarchy.CreateTreeFromTransform(station, false, treeProfile).Forget();
                Assert.True(_app.Session.TickUntil(() => prepared, 10));
                // Picks the element whose model node is the cube, searching across all trees.
                HierarchyTreeElement element = hierarchy.GetAllElementsFromAllTrees().First(e => e.ModelNode == pump.transform);

                Material Shown(HierarchyVisualizationModes mode)
                {
                    // As the hierarchy's visualization panel sets an element's x-ray mode.
                    var xRayProperty = element.GetProperty<ElementXRayProperty>();
                    Material before = renderer.sharedMaterial;
                    xRayProperty.HierarchyVisualizationData = new HierarchyVisualizationData { HierarchyVisualizationModes = mode };
                    // Off also clears the property's value; every other mode sets it to true.
                    xRayProperty.Value = mode != HierarchyVisualizationModes.Off;
                    // Because the wait is for a different material, the helper returns only once
                    // the visualizer has swapped it; a mode whose material equals the current one
                    // would time out.
                    Assert.True(_app.Session.TickUntil(() => renderer.sharedMaterial != before, 5));
                    // Being a key of this map shows that the material is an instance the
                    // visualizer made, not the cube's own material.
                    Assert.True(visualizer.InstanceMaterialToRootMaterialMap.ContainsKey(renderer.sharedMaterial));
                    return renderer.sharedMaterial;
                }

                // The order high, low, edge detection, off makes every step change the material,
                // as the helper requires; each instance is then checked for its shader and its
                // level or outline value.
                Material high = Shown(HierarchyVisualizationModes.XRayHigh);
                Assert.Same(xRay, high.shader);
                Assert.Equal(0.15f, high.GetFloat(VisualizationModeSetup.XRayModeID));
                Material low = Shown(HierarchyVisualizationModes.XRayLow);
                Assert.Same(xRay, low.shader);
                Assert.Equal(0.75f, low.GetFloat(VisualizationModeSetup.XRayModeID));
                Material edge = Shown(HierarchyVisualizationModes.EdgeDetection);
                Assert.Same(edges, edge.shader);
                Assert.Equal(0.001f, edge.GetFloat(VisualizationModeSetup.EdgeOutlineThicknessID));

                Material normal = Shown(HierarchyVisualizationModes.Off);
                // Off returns the normal instance, whose name is built from the root material's
                // name.
                Assert.Equal("Steel_BaseMode_Normal", normal.name);
                // A selected part shows its selected instance.
                selected = new HashSet<HierarchyTreeElement> { element };
                // Selecting only the part makes the renderer show the selected instance, with its
                // selection flag at 1.
                selection.SetSelection(selected, true, false, null, false);
                Assert.True(_app.Session.TickUntil(() => renderer.sharedMaterial.name == "Steel_BaseMode_Selected", 5));
                Assert.Equal(1f, renderer.sharedMaterial.GetFloat(VisualizationModeSetup.IsSelectedID));
            }
            finally
            {
                // Clears this test's selection so later tests in the collection start with nothing
                // selected; the station's destruction takes effect on the next tick.
                if (selected != null) selection.SetDeselectAll(selected, false, false, null, false);
                Object.Destroy(station.gameObject);
                _app.Session.Tick(1);
            }
        }
    }
}
