using CalriNia.Assembly.Attachments;
using CalriNia.Assembly.Attachments.Screws;
using CalriNia.Assembly.ModularSystem.Core.Definitions;
using System;
using System.Text.RegularExpressions;

namespace CalriNia.Assembly.TimeMarkers.Utils
{
    public static class TimeMarkerUtils
    {
        private const string MODULAR_STEP_NAME_ENDING = "Data";
        private const string SCREW_NAME_PREFIX = "Screw: ";

        /// <summary>
        /// Get the name of a step which are indentifiable with a time marker. 
        /// </summary>
        /// <param name="step">The given step.</param>
        /// <returns>Human readable name from the given step.</returns>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public static string GetStepName(ITimeMarkableStep step)
        {
            // Screw must be tested before Attachable, because a Screw also matches the Attachable
            // pattern. Any other step type throws.
            return step switch
            {
                Screw screw => SCREW_NAME_PREFIX + screw.gameObject.name,
                Attachable attachable => attachable.gameObject.name,
                StepData stepData => GetModularStepName(stepData.StepTypeEditorName),
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        private static string GetModularStepName(string stepTypeEditorName)
        {
            // Replace strips every "Data", not only the ending: "PlaceScrewStepData" becomes
            // "PlaceScrewStep", then "Place Screw Step".
            return SplitCamelCase(stepTypeEditorName.Replace(MODULAR_STEP_NAME_ENDING, ""));
        }

        /// <summary>
        /// Splits a given string in camelcase format into a human-readable string format.
        /// </summary>
        /// <param name="input">The input string in camelcase.</param>
        /// <returns>The readable formatted string.</returns>
        private static string SplitCamelCase(string input)
        {
            // Splits only where a lowercase letter meets an uppercase one, so "ConfirmQRCode"
            // becomes "Confirm QRCode". Digits stay attached.
            return Regex.Replace(input, "(?<=[a-z])(?=[A-Z])", " ");
        }
    }
}
