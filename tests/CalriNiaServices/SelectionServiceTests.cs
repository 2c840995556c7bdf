/*
 * Checks that the selection service, registered together with the object interaction service,
 * turns transforms into hierarchy elements, and that it selects and deselects them with change
 * events. The test builds a small model with two children and has the hierarchy service create a
 * tree from it. A Ready callback then hands the tree to the selection service, as the app does.
 * The test selects both children, deselects one and clears the rest, ticking the session until
 * each change event arrives.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using Cysharp.Threading.Tasks;
using CalriNia.Services.HierarchyService;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using UnityEngine;
using Xunit;

namespace Tests.CalriNiaServices
{
    [Collection(AresAppCollection.Name)]
    public class SelectionServiceTests
    {
        private readonly AresAppFixture _app;
        public SelectionServiceTests(AresAppFixture app) => _app = app;

        [Fact]
        public void ObjectInteractionRegistersSelectionWhichSelectsAndDeselectsTreeElementsWithEvents()
        {
            Assert.True(_app.AllServicesInitialized);
            Assert.NotNull(CalnoDex.GetService<ICalriNiaObjectInteractionService>());
            var selection = CalnoDex.GetService<ICalriNiaSelectionService>();
            Assert.NotNull(selection.RayCast);

            var model = new GameObject("Valve");
            var body = new GameObject("Body");
            // Parenting both children under the model makes them part of the tree that is built
            // from model.transform below.
            body.transform.SetParent(model.transform, false);
            var handle = new GameObject("Handle");
            handle.transform.SetParent(model.transform, false);
            var hierarchy = CalnoDex.GetService<IHierarchyService>();
            // As the ARES selection panel mediator does: trees that become ready are handed to the selection service.
            var ready = new List<HierarchyTree>();
            hierarchy.Register(HierarchyStatus.Ready, args =>
            {
                selection.OnHierarchyTreeAdded(args.Roots, args.HierarchyTree);
                ready.Add(args.HierarchyTree);
            });
            // AsTask turns the asynchronous build into a Task whose IsCompleted can be polled
            // while the session ticks.
            var build = hierarchy.CreateTreeFromTransform(model.transform, false).AsTask();
            // Waits for three things before elements are looked up from transforms: the build task
            // must finish, the Ready callback must have run, and the ready tree must hold a node
            // for the model.
            Assert.True(_app.Session.TickUntil(() => build.IsCompleted && ready.Any(t => t.GetHierarchyNode(model.transform) != null), 10));

            var changes = new List<SelectionChangedEventArgs>();
            void OnChanged(object sender, SelectionChangedEventArgs e) => changes.Add(e);
            selection.SelectionChangedEvent += OnChanged;
            try
            {
                var elements = selection.TransformsToElements(new[] { body.transform, handle.transform });
                // Both child transforms must resolve to elements through the tree that was handed
                // over in the Ready callback.
                Assert.Equal(2, elements.Count);
                selection.SetSelection(elements, true, false, null, false);
                Assert.True(_app.Session.TickUntil(() => changes.Count > 0, 5));
                // Names are sorted before comparison, so the order in which the selection is
                // enumerated does not matter.
                Assert.Equal(new[] { "Body", "Handle" }, selection.CurrentlySelectedHierarchyElements.Select(e => e.ModelName).OrderBy(n => n));
                Assert.Equal(new[] { "Body", "Handle" }, changes.Last().After.Select(e => e.ModelName).OrderBy(n => n));

                // Deselecting one element leaves the other selected and reports the new selection.
                selection.SetDeselectAll(selection.TransformsToElements(new[] { body.transform }), true, false, null, false);
                // The deselect raises a second change event, so the wait is for more than one.
                Assert.True(_app.Session.TickUntil(() => changes.Count > 1, 5));
                Assert.Equal(new[] { "Handle" }, selection.CurrentlySelectedHierarchyElements.Select(e => e.ModelName));
                Assert.Equal(new[] { "Handle" }, changes.Last().After.Select(e => e.ModelName));
                // The current selection is copied into a set before it is handed back for
                // deselection. The emptiness check follows without ticking, so this clear must
                // take effect at once.
                selection.SetDeselectAll(selection.CurrentlySelectedHierarchyElements.ToHashSet(), false, false, null, false);
                Assert.Empty(selection.CurrentlySelectedHierarchyElements);
            }
            finally
            {
                // Removes the handler from the fixture-wide service whether or not the assertions
                // passed.
                selection.SelectionChangedEvent -= OnChanged;
            }
        }
    }
}
