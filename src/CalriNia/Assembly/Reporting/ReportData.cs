/*
 * Holds one training report as plain fields, with helpers that grow the device list and fold
 * several difficulties into one value.
 */
using System;

namespace CalriNia.Assembly.Reporting
{
    public struct ReportData
    {
        private const string MIXED_DIFFICULTY_STRING = "Mixed";
        
        public string TrainingName;
        public string UserName;
        public string DisplayName;
        public string ComputerName;
        public string Result;
        public string TotalWorkTime;
        public string ImmersiveMode;
        public string[] Devices;
        public string Difficulty;
        public ReportWorkTimeEntry[] WorkTimes;

        /// <summary>
        /// Appends one entry per call, growing the array by one each time; duplicates are kept.
        /// </summary>
        public void AddDevice(string deviceName)
        {
            if (Devices == null)
            {
                Devices = new[] { deviceName };
                return;
            }
            
            Array.Resize(ref Devices, Devices.Length + 1);
            Devices[^1] = deviceName;
        }

        /// <summary>
        /// The first value is stored; any later call, even with the same value, sets "Mixed".
        /// </summary>
        public void AddDifficulty(string difficulty)
        {
            if (Difficulty == null)
            {
                Difficulty = difficulty;
                return;
            }

            Difficulty = MIXED_DIFFICULTY_STRING;
        }
    }
}
