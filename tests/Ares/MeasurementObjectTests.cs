using System.Linq;
using CalriNia.ARES.Systems.ContentCreation.Measurement;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Utilities.FloatUtilities;
using Tests.CalriNiaServices;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// A measurement on the imported model in the running app: the measurement manager makes the measurement object from its GUI
    /// profile's option for the mode, under the space's measurement root, numbered by mode, with its label showing the length
    /// between the parts in the app's unit system.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class MeasurementObjectTests
    {
        private readonly AresAppFixture _app;
        public MeasurementObjectTests(AresAppFixture app) => _app = app;

        [Fact]
        public void ADistanceGetsItsProfileObjectUnderTheMeasurementRootLabelledWithItsLength()
        {
            Assert.True(_app.Session.MediatorsInitialized);
            var manager = _app.Session.SceneComponent<MeasurementManager>();
            // From the imported model's housing to its cover (their centres stand 2 m apart).
            var model = Tests.Ares.ImportedModel.Pump(_app);
            var distance = new DistanceMeasurement
            {
                StartPoint = model.Part("Housing").ModelNode.GetComponent<Renderer>().bounds.center,
                EndPoint = model.Part("Cover").ModelNode.GetComponent<Renderer>().bounds.center, IsInteractable = true,
            };

            manager.AddMeasurement(distance);

            var created = Assert.IsType<DistanceMeasurementObject>(manager.Measurements.MeasurementObjects.Last());
            Assert.Same(CalnoDex.AppWorldService.MeasurementRoot.transform, created.transform.parent);
            Assert.StartsWith(distance.Name + " ", created.name);
            Assert.Equal(2f.ToUnitString("##0.##", manager.GetCurrentUnitsSystem()), created.GetComponentInChildren<TextMeshPro>(true).text);
        }
    }
}
