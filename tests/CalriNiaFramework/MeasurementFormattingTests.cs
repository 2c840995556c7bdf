/*
 * Formats distance and angle measurements under the invariant culture, so the decimal separator is
 * a dot, and restores the previous culture in finally. Format builds a measurement along the x
 * axis, so its length is to minus from, and formats it in the chosen unit system.
 */
using System.Globalization;
using CalriNia.ARES.Systems.ContentCreation.Measurement;
using CalriNia.VeldeLin.Utilities.FloatUtilities;
using UnityEngine;
using Xunit;

namespace Tests.CalriNiaFramework
{
    public class MeasurementFormattingTests
    {
        [Fact]
        public void DistancesFormatInMetricOrImperialUnitsAndAnglesInDegrees()
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                string Format(float from, float to, FloatUtilities.System system) =>
                    new DistanceMeasurement { StartPoint = new Vector3(from, 0, 0), EndPoint = new Vector3(to, 0, 0) }
                        .Length.ToUnitString(DistanceMeasurement.MEASUREMENT_DISTANCE_FORMAT, system);

                Assert.Equal("2.5 m", Format(0, 2.5f, FloatUtilities.System.Metric));
                // 2.5 / 0.9144 ≈ 2.73 yards.
                Assert.Equal("2.73 yd", Format(0, 2.5f, FloatUtilities.System.Imperial));
                // The unit follows the size. 1.05 − 1 = 0.05 m shows as 5 cm or 0.05 / 0.0254 ≈
                // 1.97 in. 2000 m moves up to 2 km or 2000 / 1609.344 ≈ 1.24 mi.
                Assert.Equal("5 cm", Format(1, 1.05f, FloatUtilities.System.Metric));
                Assert.Equal("1.97 in", Format(1, 1.05f, FloatUtilities.System.Imperial));
                Assert.Equal("2 km", Format(0, 2000, FloatUtilities.System.Metric));
                Assert.Equal("1.24 mi", Format(0, 2000, FloatUtilities.System.Imperial));
                Assert.Equal("4 mm", Format(0, 0.004f, FloatUtilities.System.Metric));

                var angle = new AngleMeasurement();
                angle.UpdatePositions(new UpdateArgs { Start = new Vector3(1, 0, 0), Middle = Vector3.zero, End = new Vector3(0, 0, 1) });
                // The x axis and the z axis meet at a right angle at the origin, so the two angles
                // are 90 and 270 and sum to 360 within three decimal places.
                Assert.Equal(360f, angle.Angle1 + angle.Angle2, 3);
                Assert.Equal("90 °", Mathf.Min(angle.Angle1, angle.Angle2).ToString(DistanceMeasurement.MEASUREMENT_ANGLE_FORMAT));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
