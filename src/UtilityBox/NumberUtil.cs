using System;
using UnityEngine;

namespace UtilityBox
{
    /// <summary>
    /// Numeric helpers. The two IsNumberInRang overloads treat their bounds differently.
    /// </summary>
    public static class NumberUtil
    {
        /// <summary>
        /// Returns a random float in steps of a certain value
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static float RandomSteps(float min, float max, float step = 1f)
        {
            if (step <= 0f)
            {
                Debug.LogError("'step' must be more than zero");
                return 0f;
            }

            // Casts truncate toward zero. Range with int bounds excludes maxInt, so max is never
            // returned. With 0, 1 and step 0.25 the results are 0, 0.25, 0.5 and 0.75.
            int minInt = (int)(min / step);
            int maxInt = (int)(max / step);

            return UnityEngine.Random.Range(minInt, maxInt) * step;
        }

        /// <summary>
        /// Inclusive
        /// </summary>
        /// <param name="number"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static bool IsNumberInRang(int number, int min, int max)
        {
            // IsNumberInRang(1, 1, 2) is true here, but the float overload returns false for 1f,
            // 1f, 2f.
            return number >= min && number <= max;
        }

        /// <summary>
        /// Exclusive
        /// </summary>
        /// <param name="number"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static bool IsNumberInRang(float number, float min, float max)
        {
            return number > min && number < max;
        }

        /// <summary>
        /// Checks if value has changed based on the interval. 
        /// e.g. value 5 at interval 3, 0-2 1, 3-5 1, 6-8 2, 9-11 3
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="curValue"></param>
        /// <param name="interval"></param>
        /// <param name="onValueChange"></param>
        public static void OnValueChange(ref int oldValue, int curValue, int interval, Action<int> onValueChange)
        {
            // Same bucketing as MiscUtil.OnValueChange: with interval 3, values 0-2 share bucket
            // 0.
            MiscUtil.OnValueChange(
                currentValue: (int)(curValue / (float)interval),
                oldValue: ref oldValue,
                OnValueChange: onValueChange
            );
        }

        /// <summary>
        /// Calculates the percentage of a value from a total. Can make it so that 100% is 1 instead.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="totalValue"></param>
        /// <param name="maxIs100"></param>
        /// <returns></returns>
        public static float CalcPercentage(float value, float totalValue, bool maxIs100 = true)
        {
            // A zero total returns 0 instead of NaN or infinity.
            if (totalValue == 0)
            {
                return 0;
            }

            // 25 of 200 gives 12.5, or 0.125 when maxIs100 is false.
            return (value / totalValue) * (maxIs100 ? 100 : 1);
        }

        public static float PositiveToCenterCoordinate(float positiveValue)
        {
            return TweenUtil.LerpMinMaxValuePair(positiveValue, 0, 1, -1, 1);
        }

        public static int ToInt(this char _char)
        {
            // Throws FormatException for anything other than a decimal digit.
            return int.Parse(_char.ToString());
        }

        public static float RemoveNaNError(float value, float newValue = 0f)
        {
            // Only NaN is replaced. Infinities pass through unchanged.
            if (!float.IsNaN(value))
            {
                return value;
            }

            return newValue;
        }
    }
}
