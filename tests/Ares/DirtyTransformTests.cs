using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Systems.Hierarchy;
using CalriNia.ARES.Systems.MultiUser.HierarchySync;
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.Player.Ares;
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
using Zenject;

namespace Tests.Ares
{
    /// <summary>
    /// The space's dirty-transform tracking as the scene services start it: a part moved with the manipulation service is
    /// marked dirty, the space reports the change, the changed transforms are listed under their model's root for saving,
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
            var mediators = new GameObject("Hierarchy mediators");
            mediators.SetActive(false);
            var spaceManager = mediators.AddComponent<SpaceManagerMediator>();
            SerializedData.Set(spaceManager, "_hierarchySynchronizationMediator", mediators.AddComponent<HierarchySynchronizationMediator>());
            // As SceneMonoInstaller binds them (the scene's space manager stands in the scene; its own references are not needed here).
            var container = _app.Session.Container.CreateSubContainer();
            container.Bind<SpaceManagerMediator>().FromMethod(_ => spaceManager);
            container.Bind<SceneChangedObjectManager>().FromNew().AsSingle();
            var changes = container.Resolve<SceneChangedObjectManager>();
            // As SceneManagementServices starts it.
            changes.Initialize();
            int reported = 0;
            changes.SceneObjectHasChanged += (_, _) => reported++;

            var crane = new GameObject("Crane").transform;
            var boom = new GameObject("Boom").transform;
            boom.SetParent(crane, false);
            var profile = ScriptableObject.CreateInstance<HierarchyTreeProfile>();
            profile.Properties = new[] { new SystemType(typeof(ElementSelectedProperty)), new SystemType(typeof(ElementIsDirtyProperty)) };
            var manipulation = CalnoDex.GetService<ICalriNiaManipulationService>();
            var config = (CalriNiaManipulationServiceConfiguration)((CalriNiaObjectInteractionServiceConfiguration)_app.Session.Configuration.ObjectInteractionServiceConfiguration).ManipulationServiceConfiguration;
            void Move(Vector3 by)
            {
                var objects = new List<ManipulationObjectInformation> { new ManipulationObjectInformation(boom, boom) };
                var args = new ManipulationArgs(null, objects, MultipleObjectBehaviorType.Individual, ReferenceSpace.Global, BoundsType.Dynamic,
                    ReferencePosition.Pivot, config.AvailableToolConfigurations.Single(t => t.name == "MoveTool"), LockAxes.None,
                    config.AvailableConstraintConfigurations.Single(c => c.name == "FreeConstraint"), new FreeConstraintArgs(), TapToPlaceRotation.GravityAligned);
                Assert.True(manipulation.StartManipulation(out int id, args, new ManipulationEventArgs(), this));
                manipulation.UpdateManipulation(id, new ManipulationEventArgs { Position = by });
                manipulation.EndManipulation(id);
            }
            try
            {
                var hierarchy = CalnoDex.GetService<IHierarchyService>();
                var build = hierarchy.CreateTreeFromTransform(crane, false, profile).AsTask();
                Assert.True(_app.Session.TickUntil(() => build.IsCompleted && hierarchy.GetAllElementsFromAllTrees().Any(e => e.ModelNode == boom), 10));

                Move(new Vector3(0, 1, 0));
                Assert.True(_app.Session.TickUntil(() => reported > 0, 5));
                Assert.True(changes.HasDirtyObjects);
                ModelTransformUpdateInfo changed = Assert.Single(changes.GetAllChangedTransformsWithRoots());
                Assert.Same(crane, changed.Root);
                Assert.Equal(new[] { boom }, changed.ChangedTransforms);

                changes.Reset();
                Assert.False(changes.HasDirtyObjects);
                Assert.Empty(changes.GetAllChangedTransformsWithRoots());

                // While a space loads, its placed parts are not reported as changes.
                changes.StopWatching();
                int before = reported;
                Move(new Vector3(1, 0, 0));
                _app.Session.Tick(3);
                Assert.Equal(before, reported);
                Assert.False(changes.HasDirtyObjects);
            }
            finally
            {
                changes.StartWatching();
                changes.Reset();
                Object.Destroy(crane.gameObject);
                Object.Destroy(mediators);
                _app.Session.Tick(1);
            }
        }
    }
}
