/*
 * Extension and static helper methods for Unity code, grouped into static classes in one
 * namespace. Color helpers edit channels of Color copies, set brightness through a round trip to
 * HSV, map ColorType values to colors and pick random ones. Every random pick goes through
 * CollectionExtensions.RandomItem, which runs a reservoir sample driven by UnityEngine.Random.
 * EnumUtil reads enum values by reflection and tests flag bits by converting values to int or
 * long. The remaining classes slice arrays, let code await a Unity AsyncOperation, edit lists in
 * place, and log null references together with the caller's file and line.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace UtilityBox
{
    /// <summary>
    /// Color is a struct, so each Set method receives a copy and returns the changed copy; the
    /// caller must assign the result, as in c = c.SetAlpha(0.5f).
    /// </summary>
    public static class ColorUtil
    {
        /// <summary>
        /// The six values picked from by GetRandomColor6; GetColor maps each of them to a built-in
        /// Unity constant whose largest channel is 1.
        /// </summary>
        private static readonly ColorType[] sixPrimaryColors = new ColorType[]
        {
            ColorType.Red, ColorType.Green, ColorType.Blue,
            ColorType.Yellow, ColorType.Cyan, ColorType.Magenta
        };

        public static float GetAlpha(this Color color)
        {
            return color.a;
        }

        public static Color SetAlpha(this Color c, float a)
        {
            c.a = a;
            return c;
        }

        public static Color SetRed(this Color c, float r)
        {
            c.r = r;
            return c;
        }

        public static Color SetBlue(this Color c, float b)
        {
            c.b = b;
            return c;
        }

        public static Color SetGreen(this Color c, float g)
        {
            c.g = g;
            return c;
        }

        /// <summary>
        /// Takes r, g and b from color but keeps c's own alpha: c = (0, 0, 0, 0.3) and color = (1,
        /// 0, 0, 1) give (1, 0, 0, 0.3).
        /// </summary>
        public static Color SetColorWithoutAlpha(this Color c, Color color)
        {
            c.r = color.r;
            c.g = color.g;
            c.b = color.b;
            return c;
        }

        /// <summary>
        /// Keeps hue and saturation and replaces only V. The result is built by HSVToRGB from h, s
        /// and brightness alone, so the input's alpha is not passed through. Pure red (1, 0, 0)
        /// with brightness 0.5 becomes (0.5, 0, 0).
        /// </summary>
        public static Color SetBrightness(this Color color, float brightness)
        {
            Color.RGBToHSV(color, out var h, out var s, out var v);
            return Color.HSVToRGB(h, s, brightness);
        }

        /// <summary>
        /// V in HSV is the largest of the three channels, so (0.2, 0.6, 0.4) gives 0.6.
        /// </summary>
        public static float GetBrightness(this Color color)
        {
            Color.RGBToHSV(color, out var h, out var s, out var v);
            return v;
        }

        /// <summary>
        /// Forwards to GetRandomColor(Color[], float), so null or empty arrays fail the same way
        /// that method does.
        /// </summary>
        public static Color GetRandom(this Color[] colors, float brightness = 1f) =>
            GetRandomColor(colors, brightness);

        /// <summary>
        /// Alpha is dropped; r, g and b become x, y and z.
        /// </summary>
        public static Vector3 ToVector3(this Color color) => new Vector3(color.r, color.g, color.b);

        /// <summary>
        /// The first nine cases return Unity constants. The rest are built from Color32 bytes,
        /// which convert to floats by dividing by 255, so Orange becomes about (1, 0.502, 0). Any
        /// value without a case, such as an integer cast to ColorType, logs an error and falls back
        /// to white.
        /// </summary>
        public static Color GetColor(ColorType colorType)
        {
            switch (colorType)
            {
                case ColorType.Red: return Color.red;
                case ColorType.Green: return Color.green;
                case ColorType.Blue: return Color.blue;
                case ColorType.Gray: return Color.gray;
                case ColorType.Yellow: return Color.yellow;
                case ColorType.Cyan: return Color.cyan;
                case ColorType.Magenta: return Color.magenta;
                case ColorType.Black: return Color.black;
                case ColorType.White: return Color.white;
                case ColorType.Orange: return new Color32(255, 128, 0, 255);
                case ColorType.Brown: return new Color32(128, 64, 0, 255);
                case ColorType.Violet: return new Color32(128, 0, 255, 255);
                case ColorType.Purple: return new Color32(128, 0, 128, 255);
                case ColorType.SkyBlue: return new Color32(135, 206, 235, 255);
            }

            Debug.LogError("Color not found, returning default color");
            return Color.white;
        }

        public static Color GetRandomColor(float brightness = 1f)
        {
            // Each channel is uniform in [0, 1]. SetBrightness then overwrites V, so only hue and
            // saturation stay random, and with the default brightness of 1 the largest channel
            // always ends at 1.
            var color = new Color(Random.Range(0, 1f), Random.Range(0, 1f), Random.Range(0, 1f));
            color = color.SetBrightness(brightness);
            return color;
        }

        public static Color GetRandomColor6(float brightness = 1f)
        {
            // The six source colors already have V = 1, so the default brightness returns one of
            // them unchanged.
            var color = GetColor(sixPrimaryColors.RandomItem());
            color = color.SetBrightness(brightness);
            return color;
        }

        public static Color GetRandomColor(Color[] colors, float brightness = 1f)
        {
            // An empty array makes SampleRandom return an empty list, and FirstItem then throws on
            // index 0; a null array throws ArgumentNullException from SampleRandom.
            var color = colors.RandomItem();
            color = color.SetBrightness(brightness);
            return color;
        }

        public static Color GetRandomColorType(float brightness = 1f)
        {
            // Picks from every ColorType value, not only the bright ones. Black and Gray have
            // saturation 0, so brightness 1 turns both into white.
            var color = GetColor(EnumUtil.GetRandomEnum<ColorType>());
            color = color.SetBrightness(brightness);
            return color;
        }

        public static string ToJson(this Color color) => ColorToJson(color);
        
        public static string ToJson(this Color[] colors) => ColorsToJson(colors);
        
        /// <summary>
        /// JsonUtility writes Color's public r, g, b and a fields as a JSON object.
        /// </summary>
        public static string ColorToJson(Color color)
        {
            return JsonUtility.ToJson(color);
        }

        public static Color JsonToColor(string jsonColor, Color defaultColor = default)
        {
            // Input that IsNullOrEmpty rejects returns defaultColor without any parse attempt.
            if (jsonColor.IsNullOrEmpty(true)) 
                return defaultColor;
            
            var result = JsonUtility.FromJson<Color>(jsonColor);
            
            // A parsed result equal to default(Color), which is transparent black (0, 0, 0, 0),
            // counts as a failed parse. That value is therefore never returned as parsed: the
            // caller gets defaultColor when it is not itself default, and otherwise white.
            if (result == default) //safe mechanism
            {
                Debug.Log("Unable to parse json to color, returning default color");
                
                if (defaultColor != default)
                    return defaultColor;

                return Color.white;
            }

            return result;
        }
        
        /// <summary>
        /// Array conversion is handed to JsonUtil in both directions; ColorsToJson is the matching
        /// writer.
        /// </summary>
        public static Color[] JsonToColors(string jsonColors)
        {
            return JsonUtil.JsonToArray<Color>(jsonColors);
        }
        
        public static string ColorsToJson(Color[] colors)
        {
            return JsonUtil.ArrayToJson(colors);
        }
    }

    /// <summary>
    /// Enum helpers built on System.Enum reflection; the flag helpers convert values to int or long
    /// and combine them bitwise.
    /// </summary>
    public static class EnumUtil
    {
        /// <summary>
        /// Returns a list of values of the enum
        /// </summary>
        /// <typeparam name="TEnum">Type of enum</typeparam>
        public static TEnum[] GetEnumToArray<TEnum>() where TEnum : System.IConvertible
        {
            // The IConvertible constraint also admits primitives such as int, so the enum check
            // has to happen at run time; a non-enum type logs an error and returns null.
            if (!typeof(TEnum).IsEnum)
            {
                Debug.LogError("Input is not an enum");
                return null;
            }

            // The array from Enum.GetValues has the runtime type TEnum[], so the as-cast succeeds.
            // Values come sorted by unsigned magnitude, and a value declared under two names
            // appears twice.
            var finalValues = System.Enum.GetValues(typeof(TEnum)) as TEnum[];
            return finalValues;
        }
        
        /// <summary>
        /// Returns a list of values of the enum, enum to string array
        /// </summary>
        /// <typeparam name="TEnum">Type of enum</typeparam>
        public static string[] GetEnumToStringArray<TEnum>() where TEnum : System.IConvertible
        {
            var enumTypeArray = GetEnumToArray<TEnum>();
            var list = new List<string>();
            
            for (int i = 0; i < enumTypeArray.Length; i++)
                list.Add(enumTypeArray[i].ToString());
            
            return list.ToArray();
        }

        /// <summary>
        ///  Returns string list of enum in a single line fetching string one by one.
        /// </summary>
        /// <typeparam name="TEnum">Type of enum</typeparam>
        public static string GetEnumToString<TEnum>(string delimiter = " ") where TEnum : System.Enum
        {
            // Puts the delimiter only between items, giving "A B C". result starts as null and
            // concatenating null with a string yields a string, so an enum with no members returns
            // null rather than "".
            var enumTypeArray = GetEnumToArray<TEnum>();
            string result = null;
            
            for (int i = 0; i < enumTypeArray.Length; i++)
            {
                var lastLineCondition = i == enumTypeArray.Length - 1;
                var lastChar = lastLineCondition ? string.Empty : delimiter;
                result += $"{enumTypeArray[i]}{lastChar}";
            }

            return result;
        }

        /// <summary>
        /// Uniform over the value array, so a value declared under two names is twice as likely to
        /// be picked.
        /// </summary>
        public static TEnum GetRandomEnum<TEnum>() where TEnum : System.Enum
        {
            var enums = GetEnumToArray<TEnum>();
            return enums.RandomItem();
        }

        /// <summary>
        /// Return index from given enum value
        /// </summary>
        /// <typeparam name="TEnum">Enum type</typeparam>
        /// <param name="inputEnum">Enum type instance</param>
        /// <returns>Extracted enum value index</returns>
        public static int GetEnumIndex<TEnum>(TEnum inputEnum) where TEnum : System.IConvertible
        {
            if (!typeof(TEnum).IsEnum)
            {
                Debug.LogError("Input is not an enum");
                return 0;
            }

            // Gives the underlying numeric value, not the position among members: for enum { A =
            // 1, B = 2 }, B returns 2. An underlying value outside int range makes ToInt32 throw
            // OverflowException.
            int index = inputEnum.ToInt32(null);
            return index;
        }

        /// <summary>
        /// Convert enum name of any enum type to that array type enum,
        /// debug when couldn't parse, default value would be returned.
        /// Note: type enum should be case sensitive,
        /// </summary>
        /// <typeparam name="TEnum">Type of enum from which it would be converted</typeparam>
        /// <param name="enumName">String enum value that should be converted in TEnum</param>
        /// <param name="debugLog">Debug if anything fails?</param>
        /// <returns>TEnum value out</returns>
        public static TEnum GetEnumFromString<TEnum>(string enumName, bool debugLog = true)
            where TEnum : struct
        {
            // When parsing fails, the out value is default(TEnum), the member with value 0 if one
            // exists. Unlike the Try version, logging is on by default here.
            TEnum enumPartName;
            TryGetEnumFromString(enumName, out enumPartName, debugLog);
            return enumPartName;
        }
        
        public static bool TryGetEnumFromString<TEnum>(string enumStr, out TEnum result, bool debugLog = false)
            where TEnum : struct
        {
            if (!typeof(TEnum).IsEnum)
            {
                Debug.LogError("Input type is not an enum");
                result = default;
                return false;
            }
            
            // This overload of Enum.TryParse is case-sensitive. It also accepts comma-separated
            // names and numeric strings such as "7", even when no member has that value.
            var parse = Enum.TryParse<TEnum>(enumStr, out result);

            if (debugLog && !parse)
            {
                Debug.LogError("Enum parsing failed");
            }

            return parse;
        }

        /// <summary>
        /// Returns next enum value, if it's max, returns the one from "first one"
        /// </summary>
        /// <typeparam name="TEnum">Enum type</typeparam>
        /// <param name="curValue">Current enum value</param>
        /// <returns>Next enum value list</returns>
        public static TEnum GetEnumNextValue<TEnum>(TEnum curValue) where TEnum : System.IConvertible
        {
            // The numeric value plus one is used as an array index and wraps to 0 when it reaches
            // the count. For enum { A, B, C } with values 0, 1, 2, C gives 3, which wraps to 0, so
            // the result is A. This only matches declaration order when the values run 0..n-1 with
            // no gaps.
            var enumerable = GetEnumToArray<TEnum>();
            int intValue = curValue.ToInt32(null);
            intValue++;
            intValue = intValue == enumerable.Length ? 0 : intValue;
            return enumerable[intValue];
        }
        
        /// <summary>
        /// Throws ArgumentException instead of logging. Every flag helper below passes true, so
        /// they all reject enums that lack [Flags].
        /// </summary>
        public static void CheckIsEnum<T>(bool withFlags)
        {
            if (!typeof(T).IsEnum)
                throw new ArgumentException(String.Format("Type '{0}' is not an enum", typeof(T).FullName));
            if (withFlags && !Attribute.IsDefined(typeof(T), typeof(FlagsAttribute)))
                throw new ArgumentException(String.Format("Type '{0}' doesn't have the 'Flags' attribute", typeof(T).FullName));
        }
        
        /// <summary>
        /// Widening to long fits every underlying type. The result is true when any bit is shared:
        /// value 0b0101 with flag 0b0110 gives 0b0100, so true. A composite flag therefore counts
        /// as set when any one of its bits is on, and a zero-valued flag never counts as set.
        /// </summary>
        public static bool IsFlagSet<T>(this T value, T flag) where T : Enum
        {
            CheckIsEnum<T>(true);
            long lValue = Convert.ToInt64(value);
            long lFlag = Convert.ToInt64(flag);
            return (lValue & lFlag) != 0;
        }
        
        /// <summary>
        /// Values come out lazily, in GetValues order, whenever their IsFlagSet result equals
        /// flaggedAs. Because this is an iterator, the CheckIsEnum exception is raised on the first
        /// MoveNext, not at the call.
        /// </summary>
        public static IEnumerable<T> GetAllFlagEnums<T>(this T value, bool flaggedAs) where T : Enum
        {
            CheckIsEnum<T>(true);
            IEnumerable<T> values = GetEnumToArray<T>();
            foreach (T flag in values)
                if (value.IsFlagSet(flag) == flaggedAs)
                    yield return flag;
        }
        
        public static string PrintFlags<T>(this T value) where T : Enum
        {
            CheckIsEnum<T>(true);
            T[] values = GetEnumToArray<T>();
            string finalText = null;
            
            // Uses Has, which needs all of the flag's bits, not IsFlagSet, which needs any one of
            // them. A zero-valued member therefore always reports IsSet True.
            foreach (T flag in values)
                finalText += $"flagName= {flag} IsSet= {value.Has(flag)} \n";

            Debug.Log(finalText);
            return finalText;
        }

        public static Dictionary<TEnum, bool> FlagEnumToDictionary<TEnum>(TEnum flagEnum) where TEnum : Enum
        {
            CheckIsEnum<TEnum>(true);
            var flagEnums = GetEnumToArray<TEnum>();
            // Filled with the same Has test. A value declared under two names becomes the same key
            // twice, and Dictionary.Add throws ArgumentException on the second one.
            var dictionary = new Dictionary<TEnum, bool>(flagEnums.Length);

            for (int i = 0; i < flagEnums.Length; i++)
            {
                var curEnum = flagEnums[i];
                bool hasFlag = Has(flagEnum, curEnum);
                dictionary.Add(curEnum, hasFlag);
            }
            return dictionary;
        }
        
        public static KeyValuePair<TEnum, bool>[] FlagEnumToKeyValueArray<TEnum>(TEnum flagEnum) where TEnum : Enum
        {
            CheckIsEnum<TEnum>(true);
            var flagEnums = GetEnumToArray<TEnum>();
            // Same pairs as FlagEnumToDictionary, but kept in order as an array, so repeated
            // values are allowed.
            var keyValues = new List<KeyValuePair<TEnum, bool>>();

            for (int i = 0; i < flagEnums.Length; i++)
            {
                var curEnum = flagEnums[i];
                bool hasFlag = Has(flagEnum, curEnum);
                keyValues.Add(new KeyValuePair<TEnum, bool>(curEnum, hasFlag));
            }
            return keyValues.ToArray();
        }

        public static string GetTextFromFlagEnum<TEnum>(TEnum flagEnum, bool flaggedAs, string delimiter = " ")
            where TEnum : Enum
        {
            CheckIsEnum<TEnum>(true);
            // Selects members with IsFlagSet (any shared bit) and joins their names with the
            // delimiter between them; when nothing matches, the result is null.
            var enumFlaggedList = System.Linq.Enumerable.ToArray(flagEnum.GetAllFlagEnums(flaggedAs));
            string result = null;
            
            for (int i = 0; i < enumFlaggedList.Length; i++)
            {
                var lastLineCondition = i == enumFlaggedList.Length - 1;
                var lastChar = lastLineCondition ? string.Empty : delimiter;
                result += $"{enumFlaggedList[i]}{lastChar}";
            }

            return result;
        }

        /// <summary>
        /// Parses text such as "A,C" into a combined flag value: with A = 1 and C = 4 the result is
        /// 5. The result is returned boxed as Enum, and empty text returns null.
        /// </summary>
        public static Enum GetFlagEnumFromText<TEnum>(string enumText, char delimiter = ',') where TEnum : Enum
        {
            CheckIsEnum<TEnum>(true);
            if (enumText.IsNullOrEmpty(false)) return null;
            var enumValue = default(TEnum);
            
            enumValue.SetAllFlags(false);

            // Splits on a single character. Enum.Parse ignores surrounding whitespace, so "A, C"
            // works, while an empty part from "A,,C" throws and is logged and skipped.
            var stringEnumsArray = enumText.Split(delimiter);

            if (stringEnumsArray.IsNullOrEmptyList(true))
            {
                return null;
            }

            for (int i = 0; i < stringEnumsArray.Length; i++)
            {
                var stringEnum = stringEnumsArray[i];
                TEnum realEnum = default;

                try
                {
                    // Enum.Parse is case-sensitive here. It throws on unknown names, and the catch
                    // turns that into a log entry and skips the part.
                    realEnum = (TEnum) Enum.Parse(typeof(TEnum), stringEnum);
                }
                catch
                {
                    Debug.LogError($"Error parsing string [{stringEnum}] to enum of type [{typeof(TEnum)}]");
                    continue;
                }
                
                // Each parsed value is ORed into the running value by SetFlag.
                enumValue = enumValue.SetFlag(true, realEnum);
            }

            return enumValue;
        }

        public static bool IsFlagEnum<TEnum>() where TEnum : Enum
        {
            var t = typeof(TEnum);
            // Returns false instead of throwing, unlike CheckIsEnum. Inherited attributes are not
            // checked.
            return t.IsEnum && t.IsDefined(typeof(FlagsAttribute), false);
        }

        public static bool Has<T>(this Enum type, T value)
        {
            try
            {
                // Unboxing to int succeeds only for enums whose underlying type is int; for byte
                // or long enums the cast throws, and the catch returns false. The result is true
                // when every bit of value is present: 0b0111 with 0b0101 gives true. A value of 0
                // is always true.
                return (((int)(object)type & (int)(object)value) == (int)(object)value);
            }
            catch
            {
                return false;
            }
        }

        public static bool Is<T>(this Enum type, T value)
        {
            try
            {
                // Numeric equality of the two values, with the same int-only unboxing and false on
                // any cast failure.
                return (int)(object)type == (int)(object)value;
            }
            catch
            {
                return false;
            }
        }

        public static T SetFlag<T>(this Enum type, bool on, T value)
        {
            try
            {
                // on ORs the bits in; off clears them with AND NOT, so 0b0111 with 0b0010 turned
                // off gives 0b0101. The int result is unboxed straight into T, and any cast
                // failure is rewrapped as ArgumentException naming T.
                return (T)(object)(on ? ((int)(object)type | (int)(object)value) : ((int)(object)type & ~(int)(object)value));
            }
            catch (Exception ex)
            {
                throw new ArgumentException(string.Format("Could not append value from enumerated type '{0}'.", typeof(T).Name), ex);
            }
        }
        
        public static TEnum SetAllFlags<TEnum>(this TEnum @enum, bool on) where TEnum : Enum
        {
            CheckIsEnum<TEnum>(true);
            var type = typeof(TEnum);
            // The result is built from the declared members, starting at 0.
            ulong val = 0;
            
            foreach (var enumVal in Enum.GetValues(type))
            {
                long ival = (long)Convert.ChangeType(enumVal, TypeCode.Int64);

                // Skips odd values other than 1, so 1 and all even values are used. For None = 0,
                // A = 1, AB = 3, B = 2, C = 4 with on, the result is 0|1|2|4 = 7, and AB is
                // skipped.
                if (ival != 1 && ival % 2 != 0) continue;

                // With on the bits are ORed in. With off, val is ANDed starting from 0, so it
                // stays 0 and the zero value is returned.
                if (on)
                    val |= (ulong) ival;
                else
                    val &= (ulong) ival;
            }
            
            return (TEnum)Enum.ToObject(type, val);
        }

        public static bool IsAllFlagEnumSetAs<T>(this T value, bool flagStatus) where T : Enum
        {
            CheckIsEnum<T>(true);
            IEnumerable<T> values = GetEnumToArray<T>();
            // Every member's IsFlagSet result must equal flagStatus. A zero-valued member never
            // counts as set, so asking for true fails whenever the enum declares one.
            foreach (T flag in values)
                if (value.IsFlagSet(flag) != flagStatus) return false;
            return true;
        }
    }
    
    public static class ArrayExtensions
    {
        public static T[] GetRange<T>(this T[] array, int index, int length)
        {
            // Only length is checked against the array size, not index plus length. For a
            // five-element array, index 0 and length 8 is clamped to 5 and copies everything,
            // while index 2 and length 4 makes Array.Copy throw ArgumentException.
            if (length > array.Length)
            {
                Debug.LogError("The range is more than the input array length");
                length = array.Length;
            }
        
            var newArray = new T[length];
            System.Array.Copy(array, index, newArray, 0, length);
            return newArray;
        }
        
        /// <summary>
        /// Returns -1 when the element is absent; matching uses the element's default equality.
        /// </summary>
        public static int IndexOf<T>(this T[] array, T currentElement) => System.Array.IndexOf(array, currentElement);
    }

    public static class AsyncAwaitExtensions
    {
        /// <summary>
        /// Lets code write "await asyncOp": a TaskCompletionSource is completed from the
        /// operation's completed event. Its null result is hidden by casting to the non-generic
        /// Task.
        /// </summary>
        public static System.Runtime.CompilerServices.TaskAwaiter GetAwaiter(this UnityEngine.AsyncOperation asyncOp)
        {
            var tcs = new System.Threading.Tasks.TaskCompletionSource<object>();
            
            asyncOp.completed += obj =>
            {
                // Completing the task resumes whatever awaits it; the operation passed to the
                // handler is not read.
                tcs.SetResult(null);
            };
            
            return ((System.Threading.Tasks.Task)tcs.Task).GetAwaiter();
        }
    }

    /// <summary>
    /// All Collection extensions
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// A null collection throws NullReferenceException here, unlike IsNullOrEmptyList, which
        /// reports it as empty.
        /// </summary>
        public static bool IsEmpty<T>(this System.Collections.Generic.ICollection<T> collection) =>
            collection.Count == 0;
        
        /// <summary>
        /// Adds a range of items from an enumerable into a collection
        /// </summary>
        /// <typeparam name="T">Collection item type</typeparam>
        /// <param name="collection">Collection to which items are to be added e.g. List</param>
        /// <param name="itemsToAdd">Items to add in collection</param>
        /// <param name="debugLog">Put true to show the debug log</param>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> itemsToAdd,
            bool debugLog = false)
        {
            // Null arguments return without adding anything and are logged only when debugLog is
            // set.
            if (itemsToAdd == null)
            {
                if (debugLog)
                {
                    Debug.LogError("items is null");
                }

                return;
            }

            if (collection == null)
            {
                if (debugLog)
                {
                    Debug.LogError("Nothing to add, source collection is null");
                }

                return;
            }

            foreach (var item in itemsToAdd)
            {
                // Null items are skipped. For value types the comparison is always true, so every
                // item is added.
                if (item != null)
                {
                    collection.Add(item);
                }
            }
        }
        
        /// <summary>
        /// Remove given items from a source list
        /// </summary>
        /// <typeparam name="T">List of type item</typeparam>
        /// <param name="sourceList">Target list from the source items should be removed</param>
        /// <param name="itemsToRemove">Items to be removed</param>
        /// <param name="debugLog">Put in arguments for debug message, false by default</param>
        public static void RemoveRange<T>(this IList<T> sourceList, IEnumerable<T> itemsToRemove, bool debugLog = false)
        {
            if (itemsToRemove == null)
            {
                if(debugLog) 
                    Debug.LogError("Nothing to remove, itemsToRemove is null");
                
                return;
            }
            
            if (sourceList == null)
            {
                if(debugLog)
                    Debug.LogError("Nothing to remove, sourceList is null");
                
                return;
            }

            // List.Remove deletes only the first match, so removing [a] from [a, a, b] leaves [a,
            // b]; duplicates in the list need matching duplicates in itemsToRemove.
            foreach (var item in itemsToRemove)
            {
                if (item != null)
                {
                    sourceList.Remove(item);
                }
            }
        }

        public static string ToFormattedString<T>(this System.Collections.Generic.IEnumerable<T> source)
        {
            if (source == null)
            {
                return "null";
            }

            // Counting and the loop each enumerate source once, so it is read twice. [1, 2]
            // formats as "2 [1, 2,  ]", with a trailing separator before the closing bracket.
            string output = System.Linq.Enumerable.Count(source) + " [";
            foreach (var item in source)
            {
                output += item + ", ";
            }
            output += " ]";
            return output;
        }
        /// <summary>
        /// Print a list with it's item
        /// this is a custom print method in case you don't want just number of elements
        /// </summary>
        /// <param name="source">list to be printed</param>
        /// <typeparam name="T">Type of items within the collection</typeparam>
        public static void PrintList<T>(this System.Collections.Generic.IEnumerable<T> source)
        {
            // A null source is ignored without any log.
            if (source  != null)
            {
                Debug.Log(ToFormattedString(source));
            }
        }

        /// <summary>
        /// Return a random element from an enumerable.
        /// </summary>
        /// <typeparam name="T">Type of items within the collection</typeparam>
        public static T RandomItem<T>(this System.Collections.Generic.IEnumerable<T> source)
        {
            // A sample of one gives every item the same chance. An empty source yields an empty
            // list, and FirstItem then throws on index 0.
            return SampleRandom(source, 1).FirstItem();
        }

        /// <summary>
        /// Selects k elements from n elements fairly. Instead of allocating an O(n) array, it 
        /// only holds memory O(k).
        /// </summary>
        /// <typeparam name="T">Type of items within the collection</typeparam>
        /// <param name="sampleCount">Number of elements to be sampled from an instance</param>
        public static System.Collections.Generic.IEnumerable<T> SampleRandom<T>(
            this System.Collections.Generic.IEnumerable<T> source, int sampleCount)
        {
            if (source == null) { throw new System.ArgumentNullException("source"); }

            if (sampleCount < 0) { throw new System.ArgumentOutOfRangeException("sampleCount"); }

            // Reservoir sampling keeps memory at sampleCount items. The first sampleCount items
            // fill the list. Each later item number i (counted from 1) replaces slot j, where j is
            // uniform in [0, i), whenever j < sampleCount, which happens with probability
            // sampleCount/i. With sampleCount 1, the third item replaces the held one with chance
            // 1/3.
            var items = new System.Collections.Generic.List<T>();

            int i = 1;
            foreach (var item in source)
            {
                if (i <= sampleCount)
                {
                    items.Add(item);
                }
                else
                {
                    // The int overload of Random.Range excludes its upper bound, so j runs from 0
                    // to i-1.
                    int j = UnityEngine.Random.Range(0, i);
                    if (j < sampleCount)
                    {
                        items[j] = item;
                    }
                }

                i++;
            }

            // A sampleCount of 0 returns an empty list. A source shorter than sampleCount is
            // returned whole, in its original order.
            return items;
        }

        public static void Shuffle<T>(this IList<T> source)
        {
            int n = source.Count;
            // Fisher–Yates shuffle from the end, done in place. k can equal n, so an element may
            // stay where it is, which keeps every permutation equally likely. Lists of 0 or 1
            // items are left untouched.
            while (n > 1)
            {
                n--;
                int k = UnityEngine.Random.Range(0, n + 1);
                T value = source[k];
                source[k] = source[n];
                source[n] = value;
            }
        }
        
        public static T Next<T>(this IList<T> list, T currentElement)
        {
            // Uses the first occurrence. An absent element gives -1, which becomes 0, so the first
            // item is returned. The last item wraps to the first, and an empty list throws
            // DivideByZeroException on the modulo.
            int idx = list.IndexOf(currentElement);
            idx = (idx + 1) % (list.Count);
            return list[idx];
        }
        
        public static T Previous<T>(this IList<T> list, T currentElement)
        {
            int idx = list.IndexOf(currentElement);
            // Adding Count keeps the operand non-negative, because C#'s % keeps the sign of the
            // left side, so the first item wraps to the last. An absent element in a five-item
            // list gives (-2 + 5) % 5 = 3.
            idx = (idx - 1 + list.Count) % (list.Count);
            return list[idx];
        }

        /// <summary>
        /// This checks if the list is null or has there 0 elements
        /// </summary>
        public static bool IsNullOrEmptyList(this System.Collections.ICollection collection, bool debugLog = false)
        {
            if (collection == null)
            {
                if (debugLog)
                {
                    Debug.LogError("Collection or list is null.");
                }

                return true;
            }
            
            if (collection.Count == 0)
            {
                if (debugLog)
                {
                    var type = collection.GetType();
                    Debug.LogError($"Collection or list of type [{type}] is empty.");
                }

                return true;
            }

            return false;
        }

        public static bool IsValidList(this System.Collections.ICollection collection, bool debugLog = false)
        {
            return !collection.IsNullOrEmptyList(debugLog);
        }
        
        public static bool IsNullOrEmptyEnumerable<T>(this System.Collections.Generic.IEnumerable<T> enumerables, bool debugLog = false)
        {
            // Enumerable.Count walks the whole sequence unless it is a collection, so lazy sources
            // are enumerated here.
            return (enumerables == null || System.Linq.Enumerable.Count(enumerables) == 0);
        }

        public static bool AddIfNotExist<T>(this System.Collections.Generic.List<T> data, T item, bool debugLog = false)
        {
            // Contains does a linear search with default equality, so each add costs O(n).
            if (data.Contains(item))
            {
                if (debugLog)
                {
                    Debug.Log($"Can't add. Item {item.ToString()} already exist in the list");
                }

                return false;
            }

            data.Add(item);
            return true;
        }

        public static bool RemoveIfExist<T>(this System.Collections.Generic.List<T> data, T item, bool debugLog = false)
        {
            if (data.Contains(item))
            {
                // Removes only the first occurrence of item.
                data.Remove(item);
                return true;
            }

            if (debugLog)
            {
                Debug.Log($"Can't remove. Item {item.ToString()} not exist in the list");
            }

            return false;
        }
 
        public static void AddItemsIfNotExist<T>(this System.Collections.Generic.List<T> data,
            System.Collections.Generic.List<T> itemList, bool debugMsg = true)
        {
            // Each check sees the items already added, so data [a] with itemList [a, b, b] becomes
            // [a, b].
            for (int i = 0; i < itemList.Count; i++)
                data.AddIfNotExist(itemList[i], debugMsg);
        }
        
        public static T RemoveFirst<T>(this IList<T> sourceList, bool debugMsg = true)
        {
            // An empty list throws from the indexer. On a List<T>, removing index 0 shifts every
            // remaining element.
            var item = sourceList[0];
            sourceList.RemoveAt(0);
            return item;
        }
        
        public static T RemoveLast<T>(this IList<T> sourceList, bool debugMsg = true)
        {
            // For a non-empty list the clamp leaves Count - 1. For an empty list it yields 0, and
            // the indexer then throws.
            int lastIndex = Mathf.Clamp(sourceList.Count - 1, 0, sourceList.Count - 1);
            var item = sourceList[lastIndex];
            sourceList.RemoveAt(lastIndex);
            return item;
        }

        public static void RemoveItemsIfExist<T>(this System.Collections.Generic.List<T> data,
            System.Collections.Generic.List<T> itemList, bool debugMsg = true)
        {
            for (int i = 0; i < itemList.Count; i++)
                data.RemoveIfExist(itemList[i], debugMsg);
        }

        public static T FirstItem<T>(this System.Collections.Generic.IEnumerable<T> source)
        {
            // An IList is indexed directly; any other sequence is first copied into a new List. An
            // empty source throws from the indexer.
            var list = source as System.Collections.Generic.IList<T> ??
                       System.Linq.Enumerable.ToList(source);
            return list[0];
        }

        public static T LastItem<T>(this System.Collections.Generic.IEnumerable<T> source)
        {
            var list = source as System.Collections.Generic.IList<T> ??
                       System.Linq.Enumerable.ToList(source);
            return list[list.Count - 1];
        }

        public static System.Collections.Generic.List<T> ToListItem<T>(this T[] array)
        {
            return System.Linq.Enumerable.ToList(array);
        }

        public static bool IsValidIndex<T>(this System.Collections.Generic.IList<T> source, int index, bool debugLog = false)
        {
            // Valid indexes run from 0 to Count - 1, so an empty list rejects every index and a
            // null list throws.
            bool validIndex = !(index < 0 || index > source.Count - 1);

            if (debugLog && !validIndex)
            {
                Debug.Log($"Input index is invalid");
            }

            return validIndex;
        }

        public static bool IsItemExistByCondition<T>(this IList<T> sourceList, System.Predicate<T> itemSelectCondition)
        {
            return sourceList.IsItemExistByCondition(itemSelectCondition, out _);
        }

        public static bool IsItemExistByCondition<T>(this IList<T> sourceList, System.Predicate<T> itemSelectCondition,
            out T resultObject)
        {
            // Returns the first match in index order. When nothing matches the out value is
            // default, which for value types can look like a real match, so rely on the bool.
            for (int i = 0; i < sourceList.Count; i++)
            {
                T item = sourceList[i];
                if (itemSelectCondition.Invoke(item))
                {
                    resultObject = item;
                    return true;
                }
            }

            resultObject = default;
            return false;
        }

        public static IList<T> RemoveNullItems<T>(this IList<T> items, bool debugLog = false)
        {
            if (items == null)
            {
                if (debugLog)
                {
                    Debug.LogError("items is null");
                }
                
                return null;
            }

            // After RemoveAt the following items shift down, and i-- re-examines the same slot:
            // [null, null, x] removes at 0 twice and leaves [x]. The list is changed in place and
            // the same instance is returned. A fixed-size IList such as an array throws
            // NotSupportedException on RemoveAt.
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i] == null)
                {
                    items.RemoveAt(i);
                    i--;
                }
            }

            return items;
        }
    }

    public static class DebugExtensions
    {
        /// <summary>
        /// stackFrame selects which stack frame is reported. Frame 0 is this method and 1 is the
        /// public overload, so the overloads pass 2 to report the code that called them. File and
        /// line are filled in only when debug symbols are available.
        /// </summary>
        static bool IsNull<T>(this T classType, bool debugLog = true, string debugPostfixMsg = null,
            UnityEngine.Object contextObj = null, int stackFrame = 1) where T : class
        {
            if (classType == null)
            {
                if (debugLog)
                {
                    var frame = new System.Diagnostics.StackTrace(true).GetFrame(stackFrame);

                    var fileName = FormatFileName(frame.GetFileName());
                    int lineNum = frame.GetFileLineNumber();
                    int colNumber = frame.GetFileColumnNumber();
                    var debugMsg = debugPostfixMsg == null ? string.Empty : debugPostfixMsg;

                    var message = $"Instance of type {typeof(T)} is null. {debugMsg} \nFILE: {fileName} LINE: {lineNum}";

                    if (contextObj == null)
                    {
                        // Without a context object, the non-public static
                        // Debug.LogPlayerBuildError is found and called by reflection with the
                        // message, file, line and column; the null target is ignored for a static
                        // method. With a context object, LogError links the console entry to that
                        // object.
                        var debugType = typeof(Debug);
                        var logPlayerBuildError = debugType.GetMethod("LogPlayerBuildError",
                            System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
                        logPlayerBuildError.Invoke(contextObj, new object[] {message, fileName, lineNum, colNumber});
                    }
                    else
                    {
                        Debug.LogError(message, contextObj);
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Application.dataPath ends in "Assets", and this cuts everything before that folder:
        /// dataPath "/proj/Assets" has length 12, minus 6 removes "/proj/", so
        /// "/proj/Assets/Scripts/A.cs" becomes "Assets/Scripts/A.cs".
        /// </summary>
        static string FormatFileName(string file) => file.Remove(0, Application.dataPath.Length - "Assets".Length);

        /// <summary>
        /// Always logs when null and appends debugPostfixMsg to the message.
        /// </summary>
        public static bool IsNull<T>(this T classType, string debugPostfixMsg, UnityEngine.Object contextObj = null,
            int stackFrame = 2) where T : class =>
            IsNull(classType, true, debugPostfixMsg, contextObj, stackFrame);

        public static bool IsNull<T>(this T classType, bool debugLog = true, UnityEngine.Object contextObj = null,
            int stackFrame = 2) where T : class =>
            IsNull(classType, debugLog, null, contextObj, stackFrame);

        /// <summary>
        /// Calls the core directly with frame 2, so the reported frame is the caller of IsValid.
        /// </summary>
        public static bool IsValid<T>(this T classType, bool debugLog = true, UnityEngine.Object contextObj = null)
            where T : class =>
            !IsNull(classType, debugLog, null, contextObj, 2);

        public static void Print<T>(this T valueType, string prefix = null, UnityEngine.Object contextObj = null)
            where T : struct =>
            prefix = prefix == null ? valueType.GetType().Name : prefix;
    }
}
