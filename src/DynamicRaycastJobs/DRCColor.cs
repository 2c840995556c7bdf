/*
 * Supplies shared colors: a random opaque color per call and fixed red, blue and green tones in
 * two sets.
 */
using UnityEngine;

namespace DynamicRaycastJobs
{
    public static class DRCColor
    {
        public static Color RandomColor()
        {
            return new Color(Random.value, Random.value, Random.value);
        }
        public static Color RedColor = new Color(0.84f, 0.45f, 0.41f);
        public static Color BlueColor = new Color(0.2f, 0.54f, 0.66f);
        public static Color GreenColor = new Color(0.41f, 0.645f, 0.39f);
   
        /// <summary>
        /// The Light_ colors set alpha to 1 explicitly; lodGroup holds the same values as
        /// Light_Green.
        /// </summary>
        public static Color Light_Red = new Color(0.86f, 0.29f, 0.14f, 1f);
        public static Color Light_Blue = new Color(0f, 0.7f, 0.86f, 1f);
        public static Color Light_Green = new Color(0.5f, 0.75f, 0.28f, 1f);
        public static Color lodGroup = new Color(0.5f, 0.75f, 0.28f, 1f);
    }
}
