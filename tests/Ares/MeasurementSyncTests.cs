/*
 * Checks the multi-user round trip for measurements: the factory turns a distance and an angle
 * measurement into items, Odin serialises them to binary and reads them back, and the factory
 * rebuilds measurements from them. The assertions confirm that identity, mode, derived length or
 * angle, the interactable flag and the concrete subtype survive the trip.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Systems.ContentCreation.Measurement;
using CalriNia.ARES.Systems.SceneManagement;
using Sirenix.Serialization;
using UnityEngine;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// The measurements as MeasurementSynchronisationMediator sends them to the other users: turned into multi-user items by
    /// MeasurementFactory, Odin-binary encoded, decoded on the receiving side and rebuilt by the factory.
    /// </summary>
    public class MeasurementSyncTests
    {
        [Fact]
        public void DistanceAndAngleMeasurementsArriveWithTheirModeIdAndPoints()
        {
            // The points (0,0,0) and (0.3,0.4,0) form a 3-4-5 triangle, so the length received
            // back must be 0.5.
            var distance = new DistanceMeasurement { StartPoint = new Vector3(0, 0, 0), EndPoint = new Vector3(0.3f, 0.4f, 0), IsInteractable = true };
            var angle = new AngleMeasurement { StartPoint = new Vector3(1, 0, 0), MiddlePoint = Vector3.zero, EndPoint = new Vector3(0, 1, 0) };

            // The angle measurement goes into a List<DistanceMeasurement>, so AngleMeasurement
            // derives from DistanceMeasurement and travels as the same item type.
            List<DistanceItemMultiuser> items = MeasurementFactory.CreateMeasurementItemsMultiuser(new List<DistanceMeasurement> { distance, angle });
            byte[] payload = SerializationUtility.SerializeValue(items, DataFormat.Binary);
            var received = SerializationUtility.DeserializeValue<List<DistanceItemMultiuser>>(payload, DataFormat.Binary)
                .Select(MeasurementFactory.CreateMeasurementsMultiuser).ToList();

            Assert.Equal(2, received.Count);
            Assert.Equal(distance.Id, received[0].Id);
            Assert.Equal(MeasurementMode.Distance, received[0].Mode);
            Assert.Equal(0.5f, received[0].Length, 4);
            Assert.True(received[0].IsInteractable);

            // IsType requires the factory to rebuild the exact subtype from the item, not just the
            // base distance type.
            var receivedAngle = Assert.IsType<AngleMeasurement>(received[1]);
            Assert.Equal(angle.Id, receivedAngle.Id);
            Assert.Equal(Vector3.zero, receivedAngle.MiddlePoint);
            // Compared to three decimals, because the angle is computed again from the received
            // points.
            Assert.Equal(angle.Angle1, receivedAngle.Angle1, 3);
        }
    }
}
