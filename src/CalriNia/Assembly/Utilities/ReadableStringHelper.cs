using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using CalriNia.Assembly.Core;

namespace  CalriNia.Assembly.Utilities
{
    public static class ReadableStringHelper
    {
        static readonly string[] _knownAbbreviations = new string[] { "QR", "OP", "FVR" }; // Add more abbreviations as needed

        /// <summary>
        /// Requires an active assembly with an AssemblyRoot. For example,
        /// "Gear_Box[v2023.1.0.5](Clone)" becomes "Gear Box". QR removal runs before underscores
        /// become spaces, because its pattern relies on them.
        /// </summary>
        public static string GetReadableNameFromAssemblyRoot()
        {
            var fromFile = AppManager.CurrentAssemblyData.AssemblyRoot.name;
            var result = RemoveQrFromName(
                RemoveVersionNumber(fromFile).Replace("(Clone)", ""))
                .Replace('_', ' ');
            return result;
        }

        /// <summary>
        /// For example, "AssemblySequence_pump_op_check[v2023.1.0.12].manifest.json" becomes
        /// "pump_op_check", then "Pump OP Check".
        /// </summary>
        public static string GetReadableNameFromTrainingFile()
        {
            string fromFile = AppManager.CurrentAssemblyData.ActiveTraining.Name;
            var sequenceStringStrippedByPrefix = Regex.Replace(fromFile, @"^AssemblySequence_", "");
            var sequenceWithoutManifestExtension = Regex.Replace(sequenceStringStrippedByPrefix, @"\.manifest.*", "");
            var result = ConvertToTitleCase(
                    RemoveQrFromName(
                    RemoveVersionNumber(
                            sequenceWithoutManifestExtension))
                    .Replace('_', ' '));
            Debug.Log(result);
            return result;
        }

        /// <summary>
        /// The middle two parts must be single digits, so "[v2023.10.0.1]" is left unchanged.
        /// </summary>
        static string RemoveVersionNumber(string input)
        {
            // Define the regex pattern to match a string exactly matching "[v0000.0.0.xx]"
            string pattern = @"\[v\d{4}\.\d{1}\.\d{1}\.\d{1,2}\]";

            // Replace all occurrences of the pattern with an empty string
            return Regex.Replace(input, pattern, "");
        }
        /// <summary>
        /// The match is removed whole, which joins its neighbours, so "a_QR_b" becomes "ab".
        /// </summary>
        static string RemoveQrFromName(string input)
        {
            // Define the regex pattern to match "_QR_", "_QR " or " QR "
            string pattern = @"(?i)_qr_|_qr | qr ";

            // Replace all occurrences of the pattern (case insensitive) with an empty string
            return Regex.Replace(input, pattern, "");
        }


        /// <summary>
        /// Splits on single spaces only. Runs of spaces yield empty words, which still append a
        /// space, so inner double spaces survive. Known abbreviations are matched
        /// case-insensitively, so "qr code" becomes "QR Code".
        /// </summary>
        public static string ConvertToTitleCase(string input)
        {
            // Split the input string into words
            string[] words = input.Split(' ');

            // Create a StringBuilder to store the result
            StringBuilder result = new StringBuilder();

            // Iterate over each word
            foreach (string word in words)
            {
                // Check if the word is a known abbreviation
                if (_knownAbbreviations.Contains(word.ToUpper()))
                {
                    // Append the abbreviation in all uppercase
                    result.Append(word.ToUpper());
                }
                else if (word.Length > 0)
                {
                    // Append the first character in uppercase and the remaining characters in lowercase
                    result.Append(char.ToUpper(word[0]));
                    result.Append(word.Substring(1).ToLower());
                }
                result.Append(' ');
            }
            return result.ToString().TrimEnd();
        }
    }
}
