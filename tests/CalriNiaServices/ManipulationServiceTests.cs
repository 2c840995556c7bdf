/*
 * Exercises the manipulation service with the tool and constraint configurations taken from the
 * app's object interaction configuration. A snapshot of one object is taken; then a move, a rotate
 * and a scale manipulation are each started, updated once and ended. The test checks the resulting
 * transform after each step, the start and end events in order, and that resetting restores the
 * snapshot. Event handlers and the object are removed in finally because the fixture is shared
 * across tests.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
using CalriNia.Services.ManipulationService;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using UnityEngine;
using Xunit;

namespace Tests.CalriNiaServices
{
    [Collection(AresAppCollection.Name)]
    public class ManipulationServiceTests
    {
        private readonly AresAppFixture _app;
        public ManipulationServiceTests(AresAppFixture app) => _app = app;

        [Fact]
        public void ObjectInteractionRegistersManipulationWhoseToolsMoveRotateAndScaleUnderTheirConstraintsAndReset()
        {
            Assert.True(_app.AllServicesInitialized);
            var service = CalnoDex.GetService<ICalriNiaManipulationService>();
            // The casts reach down from the session configuration to the manipulation
            // configuration; they throw if the app is configured with other types.
            var config = (CalriNiaManipulationServiceConfiguration)((CalriNia.Services.ObjectInteractionService.CalriNiaObjectInteractionServiceConfiguration)_app.Session.Configuration.ObjectInteractionServiceConfiguration).ManipulationServiceConfiguration;
            // Configurations are looked up by asset name; Single throws if none or more than one
            // carries that name.
            BaseManipulationToolConfiguration Tool(string name) => config.AvailableToolConfigurations.Single(t => t.name == name);
            BaseManipulationConstraintConfiguration Constraint(string name) => config.AvailableConstraintConfigurations.Single(c => c.name == name);

            var valve = new GameObject("Valve").transform;
            valve.position = new Vector3(1, 0, 0);
            // The snapshot is taken at position (1, 0, 0) and unit scale, before any manipulation;
            // the reset below returns to it.
            service.UpdateOriginalTransform(valve);
            var objects = new List<ManipulationObjectInformation> { new ManipulationObjectInformation(valve, valve) };
            var events = new List<string>();
            void Started(IManipulationTool tool, ManipulationEventArgs args) => events.Add("start " + tool.Configuration.name);
            void Ended(IManipulationTool tool) => events.Add("end " + tool.Configuration.name);
            service.BeforeManipulationStart += Started;
            service.BeforeManipulationEnd += Ended;

            int Start(string tool, string constraint, ConstraintArgs constraintArgs)
            {
                // Every manipulation shares these settings apart from the tool, the constraint and
                // its arguments: objects handled individually, global space, pivot reference and
                // no locked axes.
                var args = new ManipulationArgs(null, objects, MultipleObjectBehaviorType.Individual, ReferenceSpace.Global, BoundsType.Dynamic,
                    ReferencePosition.Pivot, Tool(tool), LockAxes.None, Constraint(constraint), constraintArgs, TapToPlaceRotation.GravityAligned);
                // StartManipulation reports success and hands back the id that the update and end
                // calls need.
                Assert.True(service.StartManipulation(out int id, args, new ManipulationEventArgs(), this));
                return id;
            }
            try
            {
                // Moves snap to the stepwise constraint's 0.5 m steps.
                int move = Start("MoveTool", "StepwiseConstraint", new StepwiseConstraintArgs(0.5f, 15f, 0.25f));
                // The expected (1.5, 0, 0) matches snapping 0.7 on x down to 0.5 and 0.2 on z down
                // to 0, on top of the starting x of 1.
                service.UpdateManipulation(move, new ManipulationEventArgs { Position = new Vector3(0.7f, 0, 0.2f) });
                service.EndManipulation(move);
                Assert.Equal(new Vector3(1.5f, 0, 0), valve.position);

                int rotate = Start("RotateTool", "FreeConstraint", new FreeConstraintArgs());
                service.UpdateManipulation(rotate, new ManipulationEventArgs { Rotation = Quaternion.Euler(0, 90, 0) });
                service.EndManipulation(rotate);
                // Compared to three decimal places because the euler angle read back from the
                // quaternion carries float error.
                Assert.Equal(90.0, valve.rotation.eulerAngles.y, 3);

                int scale = Start("ScaleTool", "FreeConstraint", new FreeConstraintArgs());
                service.UpdateManipulation(scale, new ManipulationEventArgs { Scale = new Vector3(2, 2, 2) });
                service.EndManipulation(scale);
                Assert.Equal(new Vector3(2, 2, 2), valve.localScale);
                // Each tool's start and end events come before the next tool starts, so the events
                // arrive in pairs.
                Assert.Equal(new[] { "start MoveTool", "end MoveTool", "start RotateTool", "end RotateTool", "start ScaleTool", "end ScaleTool" }, events);

                // Reset puts every manipulated object back where its snapshot was taken.
                service.ResetAllManipulations(out var before, out var after);
                // The single entry in before belongs to the one object that was snapshotted and
                // manipulated.
                Assert.Single(before);
                Assert.Equal(new Vector3(1, 0, 0), valve.position);
                Assert.Equal(Vector3.one, valve.localScale);
            }
            finally
            {
                // Handlers are removed so later tests on the shared service do not write into this
                // list.
                service.BeforeManipulationStart -= Started;
                service.BeforeManipulationEnd -= Ended;
                Object.Destroy(valve.gameObject);
            }
        }
    }
}
