using System;
using System.IO;
using CalriNia.Assembly.Recording.Screenshot;
using CalriNia.Assembly.Utilities;

namespace CalriNia.Assembly.Recording.Utilities
{
    public static class FileNameHelper
    {
        private static int _screenshotCounter = 0;

        /// <summary>
        /// Builds "&lt;dir&gt;/&lt;NN&gt;_&lt;II&gt;_&lt;name&gt;_&lt;HH_mm_ss&gt;.&lt;ext&gt;".
        /// For example, 3 matching files, index 4 and "Bolt_M8" at 10:15:42 give
        /// "04_05_Bolt_10_15_42.jpg".
        /// </summary>
        public static string GenerateUniqueScreenshotName(string modelName = null, string objectName = null, int? objectIndex = null, ScreenshotRecorder.Format screenshotFormat = ScreenshotRecorder.Format.JPG)
        {
            modelName = !string.IsNullOrEmpty(modelName)
                    ? Path.GetFileNameWithoutExtension(modelName)
                    : "Unspecified";

            // A space is checked before an underscore: "Bolt M8_x" gives "Bolt". A name with
            // neither, or one that starts with the separator, is used whole.
            string shortenedObjectName = string.IsNullOrEmpty(objectName)
                    ? "Part"
                    : objectName.Contains(" ")
                        ? objectName[..objectName.IndexOf(" ", StringComparison.Ordinal)]
                        : objectName.Contains("_")
                            ? objectName[..objectName.IndexOf("_", StringComparison.Ordinal)]
                            : null;

            if (string.IsNullOrEmpty(shortenedObjectName))
            {
                shortenedObjectName = objectName;
            }

            objectIndex = objectIndex ?? 0;

            // Use the current date and time for directory organization
            DateTime now = DateTime.Now;
            string saveDirectory = AssemblyFileIOUtilities.GetScreenshotSaveDirectoryPath(modelName, now);

            // Ensure the directory exists
            if (!Directory.Exists(saveDirectory))
            {
                Directory.CreateDirectory(saveDirectory);
            }

            // Specify the search pattern to count files in the directory that end with .jpg or .png
            string searchPattern = $"*.{screenshotFormat.ToString().ToLower()}";

            // Count the number of files that match the search pattern in the specified directory
            _screenshotCounter = Directory.GetFiles(saveDirectory, searchPattern, SearchOption.TopDirectoryOnly).Length;

            // The format "00" pads to at least two digits. A count of 100 gives "101" with no
            // truncation.
            string uniqueFileName = string.Format("{0}/{1:00}_{2:00}_{3}_{4:HH_mm_ss}.{5}", saveDirectory, _screenshotCounter + 1, objectIndex + 1, shortenedObjectName, now, screenshotFormat.ToString().ToLower());
            _screenshotCounter++; // Increment after generating the name

            return uniqueFileName;
        }
    }
}
