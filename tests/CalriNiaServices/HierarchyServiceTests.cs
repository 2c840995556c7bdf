/*
 * Checks that the hierarchy service turns a small transform tree into a model tree, moves that
 * tree into the space tree and out again, and then deletes it. Each build is asynchronous, so it
 * is turned into a task and the fixture's session is ticked until the task completes. The space
 * steps run only once the space root tree reports initialized.
 */
using System.Linq;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Xunit;

namespace Tests.CalriNiaServices
{
    [Collection(AresAppCollection.Name)]
    public class HierarchyServiceTests
    {
        private readonly AresAppFixture _app;
        public HierarchyServiceTests(AresAppFixture app) => _app = app;

        [Fact]
        public void ModelTreeIsBuiltFromTheTransformHierarchyAddedToTheSpaceAndDeleted()
        {
            Assert.True(_app.AllServicesInitialized);
            var hierarchy = CalnoDex.GetService<IHierarchyService>();
            var model = new GameObject("Pump");
            var housing = new GameObject("Housing");
            housing.transform.SetParent(model.transform, false);
            new GameObject("Impeller").transform.SetParent(housing.transform, false);
            new GameObject("Motor").transform.SetParent(model.transform, false);
            // Counted before the build so the check below proves exactly one tree was added,
            // whatever trees other tests sharing the fixture left behind.
            int treesBefore = hierarchy.AllModelTrees.Count;

            var build = hierarchy.CreateTreeFromTransform(model.transform, false).AsTask();
            Assert.True(_app.Session.TickUntil(() => build.IsCompleted, 10));
            // GetResult rethrows any exception the build raised, which checking IsCompleted alone
            // would not show.
            build.GetAwaiter().GetResult();

            var tree = hierarchy.AllModelTrees.Last();
            Assert.Equal(treesBefore + 1, hierarchy.AllModelTrees.Count);
            // Names are sorted before comparing, so the assertion does not depend on the order in
            // which the tree lists its nodes.
            Assert.Equal(new[] { "Housing", "Impeller", "Motor", "Pump" }, tree.HierarchyNodes.Select(n => n.ModelName).OrderBy(n => n));
            var impeller = tree.GetHierarchyNodeByName("Impeller");
            Assert.Equal("Housing", impeller.ParentHierarchyTreeNode.ModelName);
            // Depth counts from the model root: Pump is 0, Housing 1 and Impeller 2.
            Assert.Equal(2, impeller.DepthInHierarchy);
            Assert.Equal(4, tree.HierarchyNodes.Select(n => n.HierarchyTreeElementIdentifier).Distinct().Count());

            // The space tree (as the ARES scene builds it from the app world's model root) takes model trees in.
            if (hierarchy.SpaceRootTree == null)
            {
                // The shared fixture may already have built the space tree; only when it has not
                // is it built here from the app world's model root.
                var space = hierarchy.CreateTreeFromTransform(CalnoDex.AppWorldService.ModelRoot.transform, true).AsTask();
                Assert.True(_app.Session.TickUntil(() => space.IsCompleted, 10));
            }
            Assert.True(_app.Session.TickUntil(() => hierarchy.SpaceRootTree.IsInitialized, 10));
            hierarchy.AddModelTreeToSpace(tree);
            // Adding is awaited by ticking, whereas removal and deletion are asserted right after
            // their calls, so those two take effect synchronously.
            Assert.True(_app.Session.TickUntil(() => hierarchy.AllModelInSpace.Contains(tree), 10));
            hierarchy.RemoveModelTreeFromSpace(tree);
            Assert.DoesNotContain(tree, hierarchy.AllModelInSpace);
            hierarchy.DeleteTree(tree);
            Assert.DoesNotContain(tree, hierarchy.AllModelTrees);
        }
    }
}
