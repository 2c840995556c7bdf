using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Core;
using CalriNia.ARES.Runtime.Systems.FlexibleParts.Scripts;
using CalriNia.Services.HierarchyService;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using Tests.AresShell;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using Cysharp.Threading.Tasks;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// Flexible parts: generating one for a model's element spawns the wire from the "WirePrefab" resource, named after the
    /// element, and reports the generation as in progress for that element before it reports the outcome.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class FlexiblePartsTests
    {
        private readonly AresAppFixture _app;
        public FlexiblePartsTests(AresAppFixture app) => _app = app;

        [Fact]
        public void GeneratingSpawnsTheWireForTheTargetedElement()
        {
            Assert.True(_app.AllServicesInitialized);
            var manager = _app.Session.Container.Resolve<FlexiblePartsManager>();
            var cable = new GameObject("Cable");
            var hierarchy = CalnoDex.GetService<IHierarchyService>();
            var build = hierarchy.CreateTreeFromTransform(cable.transform, false).AsTask();
            Assert.True(_app.Session.TickUntil(() => build.IsCompleted, 10));
            var element = hierarchy.GetAllElementsFromAllTrees().First(e => e.ModelNode == cable.transform);

            var states = new List<(FlexiblePartGenerationState state, GameObject wire)>();
            void OnState(FlexiblePartGenerationState state, bool? success, HierarchyTreeElement target, GameObject wire) => states.Add((state, wire));
            manager.GenerationStateUpdated += OnState;
            try
            {
                manager.TargetObject = element;
                _app.Session.InFrame(manager.GenerateAsync);
                Assert.True(_app.Session.TickUntil(() => states.Count >= 2, 10));
                Assert.Equal(FlexiblePartGenerationState.InProgress, states[0].state);
                Assert.Equal("Flexible: Cable", states[0].wire.name);
                Assert.NotNull(states[0].wire.GetComponent<Wire>());
            }
            finally
            {
                manager.GenerationStateUpdated -= OnState;
                manager.TargetObject = null;
                Object.Destroy(cable);
            }
        }
    }
}
