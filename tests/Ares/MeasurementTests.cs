using System.Linq;
using CalriNia.ARES.Systems.ContentCreation.Measurement;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Utilities.Enums;
using CalriNia.VeldeLin.Utilities.FloatUtilities;
using Tests.AresShell;
using Tests.CalriNiaServices;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// A measurement on the imported model from the tools window's measurement tab: the user picks the measuring hand in the panel,
    /// and two air taps with the cursor in front of the index tip at the housing and at the cover make a distance under the space's
    /// measurement root, numbered by mode, labelled with its length in the app's unit system; its row's delete button deletes it.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class MeasurementTests
    {
        private readonly AresAppFixture _app;
        public MeasurementTests(AresAppFixture app) => _app = app;

        [Fact]
        public void TwoTapsAtThePartsMakeADistanceLabelledWithItsLengthAndItsRowsDeleteButtonDeletesIt()
        {
            Assert.True(_app.AllServicesInitialized);
            var model = ImportedModel.Pump(_app);
            var manager = _app.Session.SceneComponent<MeasurementManager>();
            HandMenuBar.OpenTool(_app, ContentCreationMode.Measurement);
            var hand = new RightHand(_app);
            try
            {
                HandMenuBar.Choose(_app, Object.FindObjectOfType<MeasurementPanelGUIElement>().HandTypeDropdown, "Right");
                foreach (var part in new[] { "Housing", "Cover", "Cover", "Housing" })
                {
                    var at = model.Part(part).ModelNode.GetComponent<Renderer>().bounds.center;
                    hand.PointAt(at, () => Vector3.Distance(manager.CursorObject.transform.position, at + new Vector3(0, 0, 0.15f)) < 1e-3f);
                    hand.Tap();
                }

                Assert.Equal(2, manager.Measurements.MeasurementObjects.Count);
                var created = Assert.IsType<DistanceMeasurementObject>(manager.Measurements.MeasurementObjects[0]);
                var kept = manager.Measurements.MeasurementObjects[1];
                Assert.Same(CalnoDex.AppWorldService.MeasurementRoot.transform, created.transform.parent);
                Assert.StartsWith(created.Measurement.Name + " 1", created.name);
                // Their centres stand 2 m apart.
                Assert.Equal(2f.ToUnitString("##0.##", manager.GetCurrentUnitsSystem()), created.GetComponentInChildren<TextMeshPro>(true).text);

                // The first's row's delete button takes it from the space, the panel's list and the space's tree; the second stays.
                var tree = CalnoDex.GetService<IHierarchyService>().SpaceRootTree;
                var deleted = created.transform;
                Assert.NotNull(tree.GetHierarchyNode(deleted));
                var measurement = created.Measurement;
                MeasurementListItem Row(DistanceMeasurement shown) =>
                    Object.FindObjectsOfType<MeasurementListItem>().SingleOrDefault(row => row.Value == shown && !row.IsDestroyed);
                _app.Session.WithoutExceptions(() => _app.Session.Click(Row(measurement).gameObject.Button("_onMeasurementDeleted")));
                Assert.Same(kept, Assert.Single(manager.Measurements.MeasurementObjects));
                Assert.True(deleted == null);
                Assert.Null(tree.GetHierarchyNode(deleted));
                Assert.Null(Row(measurement));
                Assert.NotNull(Row(kept.Measurement));
                Assert.NotNull(tree.GetHierarchyNode(kept.transform));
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
