/*
 * Extends the distance measurement item with the angle's middle point, kept both as a field and as
 * a MiddlePointItem child.
 */
using CalriNia.ARES.Systems.ContentCreation.Measurement;
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class AngleItem : DistanceItem
    {
        public Vector3 MiddlePoint;

        public AngleItem(AngleMeasurement measure) : base(measure)
        {
            MiddlePoint = measure.MiddlePoint;
            AddItem(new MiddlePointItem(MiddlePoint));
        }
    }
}
