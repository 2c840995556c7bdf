/*
 * Immutable min/max pair with a linear remapping of a value from one range into another.
 */
using System;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Explosion{
    [Serializable]
    public struct Range {
        [SerializeField]
        private float _min;
        [SerializeField]
        private float _max;

        public float Min => _min;
        public float Max => _max;

        public Range(float min, float max) {
            // Equal bounds would make the remapping below divide by zero.
            if (Mathf.Approximately(min, max)) {
                throw new ArgumentException("min and max may not be equal! A range with size 0 is invalid!");
            }
            _min = min;
            _max = max;
        }

        public static Range DefaultRange => new Range(0f, 1f);

        public static float RemapRange(float value, Range inputRange, Range outputRange) {
            value = Mathf.Clamp(value, inputRange.Min, inputRange.Max);
            // Example: 0.25 from (0,1) into (10,20) gives 0.25 / 1 * 10 + 10 = 12.5; an input of 2
            // is clamped to 1 first and gives 20.
            return ((value - inputRange.Min) / (inputRange.Max - inputRange.Min)) * (outputRange.Max - outputRange.Min) + outputRange.Min;
        }
    }
}
