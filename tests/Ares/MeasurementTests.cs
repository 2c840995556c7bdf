using System.Linq;
using CalriNia.ARES.Systems.ContentCreation.Measurement;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Utilities.Enums;
using CalriNia.VeldeLin.Utilities.FloatUtilities;
using Tests.CalriNiaServices;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// A measurement on the imported model from the tools window's measurement tab: the user picks the measuring hand in the panel,
    /// and two air taps with the cursor in front of the index tip at the housing and at the cover make a distance under the space's
    /// measurement root, numbered by mode, labelled with its length in the app's unit system.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class MeasurementTests
    {
        private readonly AresAppFixture _app;
        public MeasurementTests(AresAppFixture app) => _app = app;

        [Fact]
        public void TwoTapsAtThePartsMakeADistanceLabelledWithItsLength()
        {
            Assert.True(_app.AllServicesInitialized);
            var model = ImportedModel.Pump(_app);
            var manager = _app.Session.SceneComponent<MeasurementManager>();
            HandMenuBar.OpenTool(_app, ContentCreationMode.Measurement);
            var hand = new RightHand(_app);
            try
            {
                HandMenuBar.Choose(_app, Object.FindObjectOfType<MeasurementPanelGUIElement>().HandTypeDropdown, "Right");
                foreach (var part in new[] { "Housing", "Cover" })
                {
                    var at = model.Part(part).ModelNode.GetComponent<Renderer>().bounds.center;
                    hand.PointAt(at, () => Vector3.Distance(manager.CursorObject.transform.position, at + new Vector3(0, 0, 0.15f)) < 1e-3f);
                    hand.Tap();
                }

                var created = Assert.IsType<DistanceMeasurementObject>(Assert.Single(manager.Measurements.MeasurementObjects));
                Assert.Same(CalnoDex.AppWorldService.MeasurementRoot.transform, created.transform.parent);
                Assert.StartsWith(created.Measurement.Name + " 1", created.name);
                // Their centres stand 2 m apart.
                Assert.Equal(2f.ToUnitString("##0.##", manager.GetCurrentUnitsSystem()), created.GetComponentInChildren<TextMeshPro>(true).text);
            }
            finally
            {
                hand.Dispose();
                HandMenuBar.CloseTools(_app);
                var removal = manager.RemoveAllMeasurementsAsync().AsTask();
                _app.Session.TickUntil(() => removal.IsCompleted, 5);
            }
        }
    }
}
