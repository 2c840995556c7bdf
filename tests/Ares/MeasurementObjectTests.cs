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
    /// Measurements in the running app: the measurement manager makes a measurement's object from its GUI profile's option for
    /// the mode, under the app world's measurement root, numbered by mode, with its label showing the measured length in the
    /// app's unit system.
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
            var distance = new DistanceMeasurement { StartPoint = Vector3.zero, EndPoint = new Vector3(0.3f, 0.4f, 0f), IsInteractable = true };

            manager.AddMeasurement(distance);

            var created = Assert.IsType<DistanceMeasurementObject>(manager.Measurements.MeasurementObjects.Last());
            Assert.Same(CalnoDex.AppWorldService.MeasurementRoot.transform, created.transform.parent);
            Assert.StartsWith(distance.Name + " ", created.name);
            Assert.Equal(0.5f.ToUnitString("##0.##", manager.GetCurrentUnitsSystem()), created.GetComponentInChildren<TextMeshPro>(true).text);
        }
    }
}
