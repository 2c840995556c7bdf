using System;
using System.Collections.Generic;
using System.Linq;

namespace CalriNia.VeldeLin.Utilities.EnumUtils
{
    /// <summary>
    /// Helpers for flag enums.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// True when value and flag share at least one bit. A zero flag is never set.
        /// </summary>
        public static bool IsFlagSet<T>(this T value, T flag) where T : struct, Enum
        {
            long lValue = Convert.ToInt64(value);
            long lFlag = Convert.ToInt64(flag);
            return (lValue & lFlag) != 0;
        }

        /// <summary>
        /// Sets (set = true) or clears (set = false) the given flags in value.
        /// </summary>
        public static T SetFlags<T>(this T value, T flags, bool set) where T : struct, Enum
        {
            long lValue = Convert.ToInt64(value);
            long lFlags = Convert.ToInt64(flags);
            lValue = set ? lValue | lFlags : lValue & ~lFlags;
            return (T)Enum.ToObject(typeof(T), lValue);
        }

        /// <summary>
        /// All values of the enum.
        /// </summary>
        public static T[] GetEnumValues<T>() where T : struct, Enum
        {
            return (T[])Enum.GetValues(typeof(T));
        }

        /// <summary>
        /// Combines the given flags into one value.
        /// </summary>
        public static T CombineFlags<T>(IEnumerable<T> flags) where T : struct, Enum
        {
            long combined = flags.Aggregate(0L, (current, flag) => current | Convert.ToInt64(flag));
            return (T)Enum.ToObject(typeof(T), combined);
        }

        /// <summary>
        /// The enum value with the given underlying value.
        /// </summary>
        public static T ToEnum<T>(this byte value) where T : Enum
        {
            return (T)Enum.ToObject(typeof(T), value);
        }

        /// <summary>
        /// The enum value with the given underlying value.
        /// </summary>
        public static T ToEnum<T>(this int value) where T : Enum
        {
            return (T)Enum.ToObject(typeof(T), value);
        }
    }
}
