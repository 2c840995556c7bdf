/*
 * Extends the angle measurement item with a second length, copied from the measurement and also
 * added as a Length2Item child.
 */
using CalriNia.ARES.Systems.ContentCreation.Measurement;
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class AngleDistanceItem : AngleItem
    {
        public float Length2;

        public AngleDistanceItem(AngleDistanceMeasurement measure) : base(measure)
        {
            Length2 = measure.Length2;
            AddItem(new Length2Item(Length2));

        }
    }
}
