using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Systems.ObjectInteraction.Selection;
using CalriNia.Services.SelectionService;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.Services.HierarchyService;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using Cysharp.Threading.Tasks;
using Microsoft.MixedReality.Toolkit.Utilities;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// ARES's selection tools (box, sphere, cyclops, point-and-commit) as the selection panel uses them, on the imported model: the
    /// selection service hands out a tool for a tool configuration, the tool queries the service's ray cast provider (the
    /// dynamic raycast system, on the parts the app prepared when the model came in) with the widget's pose or the pointer's
    /// ray, and the service applies the hit parts to the hierarchy selection in the chosen mode.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class SelectionToolsTests
    {
        private readonly AresAppFixture _app;
        public SelectionToolsTests(AresAppFixture app) => _app = app;

        [Fact]
        public void BoxSphereCyclopsAndPointToolsSelectThePartsTheirWidgetOrRayReaches()
        {
            Assert.True(_app.AllServicesInitialized);
            var selection = CalnoDex.GetService<ICalriNiaSelectionService>();
            var model = ImportedModel.Pump(_app);
            Vector3 housing = model.Part("Housing").ModelNode.GetComponent<Renderer>().bounds.center;
            Bounds coverBounds = model.Part("Cover").ModelNode.GetComponent<Renderer>().bounds;
            Vector3 cover = coverBounds.center;
            // The parts lie along one axis of the space (rounded: the dynamic raycast system misses with a ray whose direction is
            // off an axis by float noise).
            var offset = cover - housing;
            var across = new Vector3(Mathf.Round(offset.x), Mathf.Round(offset.y), Mathf.Round(offset.z)).normalized;
            // Widgets a little larger than a part reach its faces (the queries test the parts' triangles).
            var partSize = coverBounds.size * 1.2f;
            try
            {
                string[] Select<TTool>(Vector3 position, Quaternion rotation, Vector3 scale, Ray ray)
                {
                    var tool = ScriptableObject.CreateInstance<BaseSelectionToolConfiguration>();
                    tool.ToolType = new SystemType(typeof(TTool));
                    tool.AvailableInstances = -1;
                    int id = selection.GetSelectionTool(new GetSelectionToolArgs(tool, null));
                    Assert.NotEqual(-1, id);
                    var args = new SelectionEventArgs(null, position, rotation, scale, ray, position, Vector3.zero, 0);
                    var mode = new SelectionArgs(new ReplaceSelectionMode(), false, ScriptableObject.CreateInstance<SelectionSmartSuggestionThresholdOption>(), false);
                    selection.ApplySelection(id, mode, args, true);
                    selection.CancelSelection(id);
                    return selection.CurrentlySelectedHierarchyElements.Select(e => e.ModelName).OrderBy(n => n).ToArray();
                }

                var noRay = new Ray(Vector3.zero, Vector3.up);
                Assert.Equal(new[] { "Cover" }, Select<BoxSelection>(cover, Quaternion.identity, partSize, noRay));
                // A box that reaches both parts replaces the selection with both.
                Assert.Equal(new[] { "Cover", "Housing" }, Select<BoxSelection>((cover + housing) / 2, Quaternion.identity, Vector3.Max(cover - housing, housing - cover) + partSize, noRay));
                Assert.Equal(new[] { "Housing" }, Select<SphereSelection>(housing, Quaternion.identity, partSize, noRay));
                // The cyclops box reaches 50 m deep along its view: looking across the housing, the cover behind it is caught as well.
                Assert.Equal(new[] { "Cover", "Housing" }, Select<CyclopsSelection>(housing - across * 2, Quaternion.LookRotation(across), partSize * 0.5f, noRay));
                // Point and commit takes the first part along the ray only.
                Assert.Equal(new[] { "Housing" }, Select<PointNCommitSelection>(Vector3.zero, Quaternion.identity, Vector3.one, new Ray(housing - across * 3, across)));
                // A widget that reaches nothing clears the selection.
                Assert.Empty(Select<SphereSelection>(housing + Vector3.up * 9, Quaternion.identity, partSize, noRay));
            }
            finally
            {
                selection.SetDeselectAll(selection.CurrentlySelectedHierarchyElements.ToHashSet(), false, false, null, false);
                _app.Session.Tick(1);
            }
        }
    }
}
