using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace CalriNia.Ares.CadExchangerIntegration
{
    public static class UniversalConverterHelper
    {
        /// <summary>
        /// Puts Plugins/x86_64 under Application.dataPath at the front of this process's PATH,
        /// using the Windows ';' separator. It is skipped when already present.
        /// </summary>
        public static void UpdateSystemEnvironment()
        {
            var paths = string.Empty;

            var pathArray = new List<string>{ Path.Combine(Application.dataPath, "Plugins", "x86_64") };

            // Build up the new path string
            foreach (var path in pathArray)
            {
                paths += (path + ";");
            }

            var currentValue = Environment.ExpandEnvironmentVariables("%PATH%");
            // Add the new paths to the path variable if it doesn't already exist
            if (!currentValue.Contains(paths))
            {
                var environmentValue = paths + currentValue;

                // Save the new path
                Environment.SetEnvironmentVariable("PATH", environmentValue);
            }
        }
    }
}
