using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Random = UnityEngine.Random;


namespace UtilityBox
{
    /// <summary>
    /// Static string helpers used across the game. The parsing methods throw on input they cannot
    /// handle, while the check methods return false.
    /// </summary>
    public static class StringUtil
    {
        #region TYPE



        /// <summary>
        /// Check if the string is all numbers
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool IsNumber(string str)
        {
            if (!str.IsValidString())
            {
                return false;
            }

            // char.IsDigit accepts any Unicode decimal digit, not only 0-9. A sign or decimal
            // point fails the check, so "-5" and "1.5" both return false.
            return str.All(char.IsDigit);
        }

        /// <summary>
        /// Check if the string contains any number in it
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool IsContainNumber(string str)
        {
            if (!str.IsValidString())
            {
                return false;
            }

            // A single digit anywhere is enough: "Level2" returns true.
            return str.Any(char.IsDigit);
        }


        /// <summary>
        /// Check if the input string is null, "", " " (whitespace)
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static bool IsNullEmptyOrWhitespace(string input)
        {
            // This is true for null, "", and strings made only of whitespace, such as "\t \n".
            return string.IsNullOrEmpty(input) || string.IsNullOrWhiteSpace(input);
        }

        #endregion
        #region STRING OPERATION

        /// <summary>
        /// Generates a randon string
        /// </summary>
        /// <param name="strLength">Desired string length</param>
        /// <param name="addUpperCase">Characters should be upper case</param>
        /// <param name="addNumeric">Contains digits</param>
        /// <returns></returns>
        public static string RandomString(int strLength, bool addUpperCase = true, bool addNumeric = true)
        {
            const string lowerCaseChars = "abcdefghijklmnopqrstuvwxyz";
            const string upperCaseChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            const string numericChars = "0123456789";

            string characters = lowerCaseChars;
            // The pool has 26 characters by default. Upper case adds 26 and digits add 10, so the
            // full pool is 62.
            characters = addUpperCase ? characters + upperCaseChars : characters;
            characters = addNumeric ? characters + numericChars : characters;

            // The result starts as null, so a strLength of 0 or less returns null rather than "".
            string randomStr = null;
            for(int i = 0; i < strLength; i++)
            {
                // The int overload of Random.Range excludes the max, so the index stays within 0
                // to Length - 1. UnityEngine.Random is shared global state and is called from the
                // main thread.
                char charRandom = characters[Random.Range(0, characters.Length)];
                randomStr += charRandom.ToString();
            }
            return randomStr;
        }


        /// <summary>
        /// Generates an array of random strings
        /// </summary>
        /// <param name="strLength">Each item string length </param>
        /// <param name="arrayLength">Total number of items in array</param>
        /// <returns></returns>
        public static string[] RandomString(int strLength, int arrayLength)
        {
            // Every entry uses the default flags, so upper case and digits are always included. An
            // arrayLength of 0 gives an empty array.
            var randomStrList = new System.Collections.Generic.List<string>();
            for (int z = 0; z < arrayLength; z++)
            {
                string randomStr = RandomString(strLength);

                // adding to arrat
                randomStrList.Add(randomStr);
            }

            return randomStrList.ToArray();
        }


        /// <summary>
        /// Get only alpha numeric characters
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string GetAlphanumeric(string str)
        {
            // This keeps ASCII letters, digits, space and hyphen. The hyphen at the end of the
            // class is literal. For example, "Héllo, wörld-1!" becomes "Hllo wrld-1", because
            // accented letters are dropped.
            str = new Regex(@"[^a-zA-Z0-9 -]").Replace(str, "");
            return str;
        }



        /// <summary>
        /// Removes all the emoji text
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string RemoveEmojiText(string text)
        {
            return Regex.Replace(text, "[←-⇿]|[☀-⛿]|[✀-➿]|[\u3000-〿]|" + @"\uD83C[\uDF00-\uDFFF]|\uD83D[\uDC00-\uDE4F]|\uD83D[\uDE80-\uDEFF]", "");
        }


        /// <summary>
        /// Convert input string to date time struct
        /// </summary>
        /// <param name="inputStr"></param>
        /// <param name="format"></param>
        /// <returns></returns>
        public static DateTime GetDateTime(string inputStr, string format = @"ddd MMM dd HH:mm:ss +ffff yyyy")
        {
            // The en-US culture keeps day and month names in English whatever the device culture
            // is. ParseExact throws FormatException when the input does not match the format
            // exactly.
            return DateTime.ParseExact(inputStr, format, new CultureInfo("en-US"));
        }



        /// <summary>
        /// Get number of lines in given input string
        /// </summary>
        /// <param name="inputStr"></param>
        /// <returns></returns>
        public static int GetLinesCount(string inputStr)
        {
            // The result is the count of '\n' plus one, so "" gives 1 and "a\n" gives 2. A '\r'
            // before each '\n' does not change the count.
            return inputStr.Split('\n').Length;
        }


        /// <summary>
        /// Removes the new lines
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string RemoveNewLines(string text)
        {
            // Only '\n' is removed. The '\r' from "\r\n" endings stays in the text.
            return text.Replace("\n", string.Empty);
        }


        /// <summary>
        /// get integer from given input string
        /// </summary>
        /// <param name="input"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static int GetIntFromString(string input, int defaultValue)
        {
            // Null input and input without digits both fall back to defaultValue. Digit runs
            // beyond the int range still throw.
            int? output = GetIntFromString(input);
            return output ?? defaultValue;
        }
        /// <summary>
        /// Returns integer value from the string.  If string is null, empty or doesn't contain integer then it returns null.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static int? GetIntFromString(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                Debug.Log("Input string is null or empty");
                return null;
            }

            // Every non-digit run is removed and the remaining digits are joined together. So
            // "a1b2" gives 12, "-5" gives 5 and "3.7" gives 37.
            string output = Regex.Replace(input, @"[^0-9]+", string.Empty);
            if (string.IsNullOrEmpty(output))
            {
                Debug.Log("Input string doesn't contain any integer value");
                return null;
            }

            // Convert.ToInt32 throws OverflowException for values past int.MaxValue, such as
            // "9999999999".
            return Convert.ToInt32(output);
        }


        /// <summary>
        /// Returns the string value in between the start and end string value
        /// </summary>
        /// <param name="sourceString"></param>
        /// <param name="startString"></param>
        /// <param name="endString"></param>
        /// <param name="defaultString"></param>
        /// <returns></returns>
        public static string GetStringBetweenTwoStrings(string sourceString, string startString, string endString, string defaultString = "Default")
        {
            // Solution - http://stackoverflow.com/questions/9470094/regex-to-get-the-string-between-two-strings-in-a-string

            string subStringValue;

            // Both searches find the first occurrence in the whole source. startString must occur,
            // and the first endString must come after it, or Substring throws. For example, ("key
            // = value;", "=", ";") gives " value" before the cleanup below.
            int startIdx = sourceString.IndexOf(startString) + startString.Length;
            int endIdx = sourceString.IndexOf(endString);
            subStringValue = sourceString.Substring(startIdx, endIdx - startIdx);
            // Inner spaces are removed too, so "a b" becomes "ab".
            subStringValue = subStringValue.Replace(" ", string.Empty);
            subStringValue = subStringValue.Replace("\n", string.Empty);
            subStringValue = subStringValue.Replace("\r", string.Empty);
            subStringValue = subStringValue.Replace("\t", string.Empty);

            // A gap holding only whitespace yields defaultString.
            if (string.IsNullOrEmpty(subStringValue))
            {
                return defaultString;
            }

            return subStringValue;
        }


        /// <summary>
        /// Add spaces before capital letters
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string AddSpaceBeforeCapitalLetters(string val)
        {
            // "PlayerHealthBar" becomes "Player Health Bar". Each capital in a run is split, so
            // "UIPanel" becomes "U I Panel". TrimStart drops the space added before a leading
            // capital.
            return string.Concat(val.Select(_char => char.IsUpper(_char) ? " " + _char : _char.ToString())).TrimStart(' ');
        }




        /// <summary>
        /// Join input strings with a delimiter
        /// </summary>
        /// <param name="prefix"></param>
        /// <param name="stringsToJoin"></param>
        /// <param name="delimiter"></param>
        /// <param name="postfix"></param>
        /// <returns></returns>
        public static string JoinStringsWithDelimiter(string[] stringsToJoin, string delimiter = ", ", string prefix = null, string postfix = null)
        {
            // s starts as null. With an empty array and no prefix or postfix, null is returned.
            // The delimiter goes only between items, so {"a","b","c"} becomes "a, b, c".
            string s = null;
            if (prefix != null)
            {
                s += prefix;
            }
            for (int i = 0; i < stringsToJoin.Length; i++)
            {
                string o = stringsToJoin[i];
                string symbol = i < stringsToJoin.Length - 1 ? delimiter : string.Empty;
                s += o + symbol;
            }
            if (postfix != null)
            {
                s += postfix;
            }

            return s;
        }
        /// <summary>
        /// Get last name in input namespace string
        /// </summary>
        /// <param name="namespacedString"></param>
        /// <returns></returns>
        public static string GetLastNameInNamespacedString(string namespacedString)
        {
            string className = null;
            // Input without '.' logs an error and returns null. A bare name is not returned as it
            // is.
            if (namespacedString.Contains("."))
            {
                className = namespacedString.Split('.').LastItem();
            }
            else
            {
                Debug.LogError($"Namespace delimiter symbol (.) not found");
            }

            return className;
        }



        /// <summary>
        /// Returns string part of input string before symbol
        /// </summary>
        /// <param name="inputStr"></param>
        /// <param name="char"></param>
        /// <returns></returns>
        public static string GetStringBeforeChar(string inputStr, char @char)
        {
            string output = null;
            int equalIndex = inputStr.IndexOf(@char);
            // The check is > 0, so a missing char and a char at index 0 both return null.
            // "key=value" with '=' gives "key", and "=value" gives null.
            if (equalIndex > 0)
            {
                output = inputStr.Substring(0, equalIndex);
            }

            return output;
        }
        #endregion

    }
}
