/*
 * The test waits until the scene's tracking has started, builds a two-level Crane/Boom hierarchy
 * tree, and moves Boom through the manipulation service's start, update and end calls. It then
 * reads dirtiness and the grouped changes from SceneChangedObjectManager. Reset and StopWatching
 * are exercised in order. The finally block restarts watching and resets the manager so the shared
 * app does not keep tracking switched off.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.Services.HierarchyService;
using CalriNia.Services.ManipulationService;
using CalriNia.Services.ObjectInteractionService;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using Cysharp.Threading.Tasks;
using Microsoft.MixedReality.Toolkit.Utilities;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// The space's dirty-transform tracking as the scene services start it: a part moved with the manipulation service is
    /// marked dirty, the space counts as changed, the changed transforms are listed under their model's root for saving,
    /// and a reset clears them. While a space loads, changes are not reported.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class DirtyTransformTests
    {
        private readonly AresAppFixture _app;
        public DirtyTransformTests(AresAppFixture app) => _app = app;

        [Fact]
        public void MovedPartIsDirtyUnderItsModelRootUntilResetAndUnreportedWhileASpaceLoads()
        {
            Assert.True(_app.AllServicesInitialized);
            // Bound by SceneMonoInstaller and started by the scene's SceneManagementServices once its mediator initialises
            // (CalnoDex runs one all-services-initialised callback a frame).
            var changes = _app.Session.Container.Resolve<SceneChangedObjectManager>();
            // The test waits for the mediator's ModelMerger and then one more tick, after which
            // the manager must report nothing dirty as a baseline.
            Assert.True(_app.Session.TickUntil(() => _app.Session.SceneComponent<SceneManagementMediator>().ModelMerger != null, 10));
            _app.Session.Tick(1);
            Assert.False(changes.HasDirtyObjects);

            var crane = new GameObject("Crane").transform;
            var boom = new GameObject("Boom").transform;
            // With false, Boom keeps its local pose under Crane.
            boom.SetParent(crane, false);
            var profile = ScriptableObject.CreateInstance<HierarchyTreeProfile>();
            // The tree is built with only these two element properties, and ElementIsDirtyProperty
            // is among them.
            profile.Properties = new[] { new SystemType(typeof(ElementSelectedProperty)), new SystemType(typeof(ElementIsDirtyProperty)) };
            var manipulation = CalnoDex.GetService<ICalriNiaManipulationService>();
            // The cast chain throws InvalidCastException if the app is set up with other
            // configuration types.
            var config = (CalriNiaManipulationServiceConfiguration)((CalriNiaObjectInteractionServiceConfiguration)_app.Session.Configuration.ObjectInteractionServiceConfiguration).ManipulationServiceConfiguration;
            void Move(Vector3 by)
            {
                // Boom is passed as both transforms of its information entry, so it is both what
                // is manipulated and what moves.
                var objects = new List<ManipulationObjectInformation> { new ManipulationObjectInformation(boom, boom) };
                // The move uses global space, per-object handling, the tool named "MoveTool" and
                // the "FreeConstraint" constraint. Each is found by name with Single, which throws
                // if the name is missing or repeated.
                var args = new ManipulationArgs(null, objects, MultipleObjectBehaviorType.Individual, ReferenceSpace.Global, BoundsType.Dynamic,
                    ReferencePosition.Pivot, config.AvailableToolConfigurations.Single(t => t.name == "MoveTool"), LockAxes.None,
                    config.AvailableConstraintConfigurations.Single(c => c.name == "FreeConstraint"), new FreeConstraintArgs(), TapToPlaceRotation.GravityAligned);
                // The id returned here ties the update and the end call to this manipulation.
                Assert.True(manipulation.StartManipulation(out int id, args, new ManipulationEventArgs(), this));
                // One update moves Boom by the given offset, then the manipulation ends.
                manipulation.UpdateManipulation(id, new ManipulationEventArgs { Position = by });
                manipulation.EndManipulation(id);
            }
            try
            {
                var hierarchy = CalnoDex.GetService<IHierarchyService>();
                var build = hierarchy.CreateTreeFromTransform(crane, false, profile).AsTask();
                // Both the tree task and an element for Boom must exist before moving, up to 10.
                Assert.True(_app.Session.TickUntil(() => build.IsCompleted && hierarchy.GetAllElementsFromAllTrees().Any(e => e.ModelNode == boom), 10));

                Move(new Vector3(0, 1, 0));
                Assert.True(_app.Session.TickUntil(() => changes.HasDirtyObjects, 5));
                // Exactly one group: Crane as the model root, with Boom as its only changed
                // transform.
                ModelTransformUpdateInfo changed = Assert.Single(changes.GetAllChangedTransformsWithRoots());
                Assert.Same(crane, changed.Root);
                Assert.Equal(new[] { boom }, changed.ChangedTransforms);

                changes.Reset();
                Assert.False(changes.HasDirtyObjects);
                Assert.Empty(changes.GetAllChangedTransformsWithRoots());

                // While a space loads, its placed parts are not reported as changes.
                changes.StopWatching();
                Move(new Vector3(1, 0, 0));
                // Three ticks give any deferred report time to arrive before checking that nothing
                // turned dirty.
                _app.Session.Tick(3);
                Assert.False(changes.HasDirtyObjects);
                // The test expects the listing still to hold one entry while HasDirtyObjects stays
                // false.
                Assert.Single(changes.GetAllChangedTransformsWithRoots());
            }
            finally
            {
                // Watching restarts even when an assert failed, so later tests keep tracking.
                changes.StartWatching();
                changes.Reset();
                // Destroy takes effect at the end of the frame, so the tick lets it happen before
                // the next test.
                Object.Destroy(crane.gameObject);
                _app.Session.Tick(1);
            }
        }
    }
}
