using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
using CalriNia.Services.ManipulationService;
using CalriNia.Services.ObjectInteractionService;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// A drag of the imported model's part under ARES's stepwise constraint: the move and rotate tools hand the constraint the
    /// offset from where the drag started on every update, and the part stands at the step nearest to that offset, however many
    /// updates the drag had.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class StepwiseDragTests
    {
        private readonly AresAppFixture _app;
        public StepwiseDragTests(AresAppFixture app) => _app = app;

        [Fact]
        public void EveryUpdateOfADragSnapsTheOffsetFromItsStartNotTheSumOfTheUpdates()
        {
            Assert.True(_app.AllServicesInitialized);
            var service = CalnoDex.GetService<ICalriNiaManipulationService>();
            var config = (CalriNiaManipulationServiceConfiguration)((CalriNiaObjectInteractionServiceConfiguration)_app.Session.Configuration.ObjectInteractionServiceConfiguration).ManipulationServiceConfiguration;
            // The imported model's cover, dragged as its bounding box drags it.
            var lever = ImportedModel.Pump(_app).Part("Cover").ModelNode;
            var pose = (lever.position, lever.rotation);
            int Start(string tool)
            {
                var objects = new List<ManipulationObjectInformation> { new ManipulationObjectInformation(lever, lever) };
                var args = new ManipulationArgs(null, objects, MultipleObjectBehaviorType.Individual, ReferenceSpace.Global, BoundsType.Dynamic,
                    ReferencePosition.Pivot, config.AvailableToolConfigurations.Single(t => t.name == tool), LockAxes.None,
                    config.AvailableConstraintConfigurations.Single(c => c.name == "StepwiseConstraint"), new StepwiseConstraintArgs(0.5f, 15f, 0.25f),
                    TapToPlaceRotation.GravityAligned);
                Assert.True(service.StartManipulation(out int id, args, new ManipulationEventArgs(), this));
                return id;
            }
            try
            {
                int move = Start("MoveTool");
                foreach (float x in new[] { 0.2f, 0.4f, 0.6f })
                    service.UpdateManipulation(move, new ManipulationEventArgs { Position = new Vector3(x, 0, 0) });
                // 0.6 m from the start: the nearest 0.5 m step.
                Assert.Equal(pose.position.x + 0.5f, lever.position.x, 4);
                service.EndManipulation(move);

                int rotate = Start("RotateTool");
                foreach (float angle in new[] { 10f, 20f })
                    service.UpdateManipulation(rotate, new ManipulationEventArgs { Rotation = Quaternion.Euler(0, angle, 0) });
                // 20° from the start: the nearest 15° step.
                Assert.True(Quaternion.Angle(Quaternion.Euler(0, 15, 0) * pose.rotation, lever.rotation) < 0.1f, lever.rotation.eulerAngles.ToString());
                service.EndManipulation(rotate);
            }
            finally
            {
                service.ResetAllManipulations(out _, out _);
                _app.Session.Container.Resolve<CalriNia.ARES.Systems.SceneManagement.SceneChangedObjectManager>().Reset();
            }
        }
    }
}
