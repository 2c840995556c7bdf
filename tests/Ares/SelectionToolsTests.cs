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
    /// ARES's selection tools (box, sphere, cyclops, point-and-commit) as the selection panel uses them: the selection service
    /// hands out a tool for a tool configuration, the tool queries the service's ray cast provider with the widget's pose or
    /// the pointer's ray, and the service applies the hit parts to the hierarchy selection in the chosen mode.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class SelectionToolsTests
    {
        private readonly AresAppFixture _app;
        public SelectionToolsTests(AresAppFixture app) => _app = app;

        private static Transform Part(Transform parent, string name, Vector3 position)
        {
            var part = GameObject.CreatePrimitive(PrimitiveType.Cube);
            part.name = name;
            Object.Destroy(part.GetComponent<Collider>());
            part.transform.SetParent(parent, false);
            part.transform.localPosition = position;
            return part.transform;
        }

        [Fact]
        public void BoxSphereCyclopsAndPointToolsSelectThePartsTheirWidgetOrRayReaches()
        {
            Assert.True(_app.AllServicesInitialized);
            var selection = CalnoDex.GetService<ICalriNiaSelectionService>();
            var hierarchy = CalnoDex.GetService<IHierarchyService>();
            var rack = new GameObject("Rack").transform;
            Transform left = Part(rack, "Left", new Vector3(-2, 0, 5));
            Transform right = Part(rack, "Right", new Vector3(2, 0, 5));
            Transform back = Part(rack, "Back", new Vector3(2, 0, 20));
            try
            {
                var build = hierarchy.CreateTreeFromTransform(rack, false).AsTask();
                HierarchyTree Tree() => build.IsCompleted ? hierarchy.AllModelTrees.FirstOrDefault(t => t.GetHierarchyNode(rack) != null) : null;
                Assert.True(_app.Session.TickUntil(() => Tree() != null, 10));
                // As the selection panel mediator does with a tree that is ready: it is handed to the selection service, whose
                // ray cast provider prepares the colliders of its parts.
                selection.OnHierarchyTreeAdded(Tree().Roots, Tree());
                Assert.True(_app.Session.TickUntil(() => back.GetComponent<MeshCollider>() != null, 10));

                string[] Select<TTool>(Vector3 position, Vector3 scale, Ray ray)
                {
                    var tool = ScriptableObject.CreateInstance<BaseSelectionToolConfiguration>();
                    tool.ToolType = new SystemType(typeof(TTool));
                    tool.AvailableInstances = -1;
                    int id = selection.GetSelectionTool(new GetSelectionToolArgs(tool, null));
                    Assert.NotEqual(-1, id);
                    var args = new SelectionEventArgs(null, position, Quaternion.identity, scale, ray, position, Vector3.zero, 0);
                    var mode = new SelectionArgs(new ReplaceSelectionMode(), false, ScriptableObject.CreateInstance<SelectionSmartSuggestionThresholdOption>(), false);
                    selection.ApplySelection(id, mode, args, true);
                    selection.CancelSelection(id);
                    return selection.CurrentlySelectedHierarchyElements.Select(e => e.ModelName).OrderBy(n => n).ToArray();
                }

                var noRay = new Ray(Vector3.zero, Vector3.up);
                Assert.Equal(new[] { "Left" }, Select<BoxSelection>(new Vector3(-2, 0, 5), Vector3.one, noRay));
                // A box that reaches both parts replaces the selection with both.
                Assert.Equal(new[] { "Left", "Right" }, Select<BoxSelection>(new Vector3(0, 0, 5), new Vector3(5, -1, 1), noRay));
                Assert.Equal(new[] { "Right" }, Select<SphereSelection>(new Vector3(2, 0, 4), Vector3.one, noRay));
                // The cyclops box reaches 50 m deep along the view: the part behind is caught as well.
                Assert.Equal(new[] { "Back", "Right" }, Select<CyclopsSelection>(new Vector3(2, 0, 0), new Vector3(0.5f, 0.5f, 0.01f), noRay));
                // Point and commit takes the first part along the ray only.
                Assert.Equal(new[] { "Right" }, Select<PointNCommitSelection>(Vector3.zero, Vector3.one, new Ray(new Vector3(2, 0, 0), Vector3.forward)));
                // A widget that reaches nothing clears the selection.
                Assert.Empty(Select<SphereSelection>(new Vector3(0, 9, 5), Vector3.one, noRay));
            }
            finally
            {
                selection.SetDeselectAll(selection.CurrentlySelectedHierarchyElements.ToHashSet(), false, false, null, false);
                Object.Destroy(rack.gameObject);
                _app.Session.Tick(1);
            }
        }
    }
}
