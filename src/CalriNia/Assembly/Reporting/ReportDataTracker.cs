/*
 * Collects the data for one training report between StartTracking and StopTracking. Starting
 * resets the report, starts the work time tracker, records the current device and difficulty, and
 * subscribes to platform and difficulty changes. Those changes add devices and can turn the
 * difficulty into "Mixed". Stopping unsubscribes and fills the remaining fields: user, machine,
 * result, training name, display name, immersive mode and per-step work times. StopTracking uses
 * the tracker and platform provider set by StartTracking, so it must come after it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.Reporting.Enums;
using CalriNia.Assembly.Scripts.DataBinding.MVVM;
using CalriNia.Assembly.TimeMarkers;
using CalriNia.Assembly.TimeMarkers.Utils;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Platform;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using CalriNia.VeldeLin.Definitions.UserManagementService;
using CalriNia.Services.UserManagementService;
using UnityEngine;

namespace CalriNia.Assembly.Reporting
{
    public class ReportDataTracker
    {
        private const string MISSING_ENTRY_VALUE = " - ";
        
        /// <summary>
        /// Devices missing from this map are reported with ImmersiveMode.NA.
        /// </summary>
        private static readonly Dictionary<DeviceModel, ImmersiveMode> DeviceToImmersiveModeMap = new()
        {
            { DeviceModel.HoloLens_2, ImmersiveMode.AR },
            { DeviceModel.QuestPro, ImmersiveMode.VR },
            { DeviceModel.MetaQuest3, ImmersiveMode.VR},
            { DeviceModel.ARCore, ImmersiveMode.AR },
            { DeviceModel.ViveXrDevice, ImmersiveMode.VR },
            { DeviceModel.WMRHeadset, ImmersiveMode.VR},
            { DeviceModel.ARKit, ImmersiveMode.AR},
            { DeviceModel.ARFoundation, ImmersiveMode.AR },
            { DeviceModel.UnsupportedARDevice, ImmersiveMode.AR },
            { DeviceModel.ARPlaneHit, ImmersiveMode.AR }
        };

        /// <summary>
        /// Used as the only row when the tracker returns no work times.
        /// </summary>
        private static readonly ReportWorkTimeEntry EmptyWorkTimeEntry = new()
        {
            Description = "<none>",
            PartName = "<none>",
            WorkTime = MISSING_ENTRY_VALUE,
            StartTime = MISSING_ENTRY_VALUE
        };

        /// <summary>
        /// ReportData is a struct, so this returns a copy, and later tracking does not change a
        /// value already read.
        /// </summary>
        public ReportData ReportData => _reportData;

        private ReportData _reportData;
        private WorkInstructionsModel _workInstructionsModel;
        private IWorkTimeTracker _workTimeTracker;
        private ICalriNiaPlatformProvider _platformProvider;

        public void StartTracking(WorkInstructionsModel workInstructionsModel)
        {
            // A fresh report discards any data from a previous session.
            _reportData = new ReportData();
            _workInstructionsModel = workInstructionsModel;
            _workTimeTracker = workInstructionsModel.CurrentWorkTimeTracker;
            _workTimeTracker.StartTracking();

            StartTrackingDevices();
            StartTrackingDifficulty();
        }


        public void StopTracking()
        {
            _workTimeTracker.StopTracking();
            StopTrackingDevices();
            StopTrackingDifficulty();
            
            ICalriNiaUserAccount currentUser = CalnoDex.UserManagementService.GetCurrentUser();

            _reportData.UserName = currentUser.Credentials.UserName;
            _reportData.ComputerName = Environment.MachineName;
            _reportData.Result = _workInstructionsModel.WasLastTrainingSuccessful
                ? TrainingResult.Success.ToString()
                : TrainingResult.Fail.ToString();

            SaveTrainingName();
            SaveDisplayName(currentUser);
            SaveImmersiveMode();
            SaveWorkTimeData();
        }
        
        private void StartTrackingDifficulty()
        {
            // Set directly rather than through AddDifficulty, so the starting difficulty becomes
            // the baseline that later changes compare against.
            _reportData.Difficulty = AppManager.CurrentAssemblyData.AttachmentManager.Difficulty.ToString();
            AppManager.CurrentAssemblyData.AttachmentManager.DifficultyChanged += AttachmentManager_DifficultyChanged;
        }
        
        private void StartTrackingDevices()
        {
            _platformProvider = CalnoDex.GetService<ICalriNiaPlatformProvider>();
            _platformProvider.XrPlatformChanged += PlatformProvider_XrPlatformChanged;
            
            // The starting device is recorded without the Unknown, Test and MRDevKit filter that
            // platform changes go through.
            DeviceModel device = _platformProvider.MixedRealityPlatform.RemoteDevice;
            _reportData.AddDevice(device.ToString());
        }

        private void StopTrackingDifficulty()
        {
            AppManager.CurrentAssemblyData.AttachmentManager.DifficultyChanged -= AttachmentManager_DifficultyChanged;
        }

        private void StopTrackingDevices()
        {
            _platformProvider.XrPlatformChanged -= PlatformProvider_XrPlatformChanged;
        }

        private void SaveTrainingName()
        {
            string assemblyName = AppManager.CurrentAssemblyData.AssemblyConfigInfo.FileName;
            // Strips directory and extension; for example, "Configs/Pump.xml" becomes "Pump".
            assemblyName = Path.GetFileNameWithoutExtension(assemblyName);
            _reportData.TrainingName = assemblyName;
        }

        private void SaveDisplayName(ICalriNiaUserAccount calriNiaUserAccount)
        {
            // If the property exists but is not a DisplayName, the cast yields null and the
            // placeholder " - " is used.
            if (calriNiaUserAccount.UserAccountProperties.ContainsKey(typeof(IDisplayNameUserAccountProperty)))
            {
                _reportData.DisplayName =
                    (calriNiaUserAccount.UserAccountProperties[typeof(IDisplayNameUserAccountProperty)] as
                        DisplayName)?.Property;
            }

            _reportData.DisplayName ??= MISSING_ENTRY_VALUE;
        }

        private void SaveImmersiveMode()
        {
            // A mode is reported only when exactly one device was recorded. Example:
            // ["HoloLens_2"] parses and maps to AR, while ["HoloLens_2", "QuestPro"] gives NA.
            // Adding the same device twice through a platform change also gives NA.
            if (_reportData.Devices.Length == 1 &&
                Enum.TryParse(
                    _reportData.Devices[0],
                    out DeviceModel deviceModel) &&
                DeviceToImmersiveModeMap.TryGetValue(deviceModel,
                    out ImmersiveMode immersiveMode))
            {
                _reportData.ImmersiveMode = immersiveMode.ToString();
            }
            else
            {
                _reportData.ImmersiveMode = ImmersiveMode.NA.ToString();   
            }
        }

        private void SaveWorkTimeData()
        {
            WorkTime[] workTimes = _workTimeTracker.GetWorkTimes();
            _reportData.WorkTimes = ConvertWorkTimes(workTimes);
            _reportData.TotalWorkTime = ConvertTimeToHHMMSSMMM(_workTimeTracker.GetTotalWorkTime());
        }

        private void AttachmentManager_DifficultyChanged(object sender, TrainingDifficulty newDifficulty)
        {
            // Skips a change to the value already stored, so staying on the starting difficulty
            // never turns it into "Mixed". Once a different value arrives, the stored value is
            // "Mixed", and every later change calls AddDifficulty again, which keeps it "Mixed".
            if (newDifficulty.ToString().Equals(_reportData.Difficulty))
            {
                return;
            }

            _reportData.AddDifficulty(newDifficulty.ToString());
        }

        private void PlatformProvider_XrPlatformChanged(object sender, ICalriNiaXRPlatform newDevice)
        {
            DeviceModel device = newDevice.RemoteDevice;
            if (device == DeviceModel.Unknown || device == DeviceModel.Test || device == DeviceModel.MRDevKit)
            {
                return;
            }
            
            _reportData.AddDevice(device.ToString());
        }

        private static ReportWorkTimeEntry[] ConvertWorkTimes(WorkTime[] workTimes)
        {
            if (workTimes == null || workTimes.Length == 0)
            {
                Debug.Log("No work times will be added to report, because none were provided.");
                return new[] { EmptyWorkTimeEntry };
            }

            ReportWorkTimeEntry[] reportWorkTimes = new ReportWorkTimeEntry[workTimes.Length];

            for (int i = 0; i < workTimes.Length; i++)
            {
                reportWorkTimes[i] = ConvertWorkTime(workTimes[i]);
            }

            return reportWorkTimes;
        }

        private static ReportWorkTimeEntry ConvertWorkTime(WorkTime workTime)
        {
            // StartTime uses a 12-hour clock with the current culture's AM/PM designator.
            string partName = TimeMarkerUtils.GetStepName(workTime.TimeMarker.Step);
            return new ReportWorkTimeEntry
            {
                PartName = partName,
                WorkTime = ConvertTimeToHHMMSSMMM(
                    TimeSpan.FromMilliseconds(workTime.WorkTimeMs)),
                StartTime =
                    workTime.StartTime.ToString("h:mm:ss tt", System.Globalization.CultureInfo.CurrentCulture),
                Description = workTime.TimeMarker.Description
            };
        }

        /// <summary>
        /// Hours and minutes are left out when zero, and milliseconds are padded to three digits.
        /// Example: 1 h, 0 min and 5.2 s give "1 h. 5.200 sec.", and 0.045 s gives "0.045 sec.".
        /// Hours is the 0–23 component of the TimeSpan, so whole days are not shown.
        /// </summary>
        private static string ConvertTimeToHHMMSSMMM(TimeSpan timeSpan)
        {
            StringBuilder stringBuilder = new StringBuilder();

            if (timeSpan.Hours > 0)
            {
                stringBuilder.Append($"{timeSpan.Hours} h. ");
            }
            
            if (timeSpan.Minutes > 0)
            {
                stringBuilder.Append($"{timeSpan.Minutes} m. ");
            }
            
            stringBuilder.Append($"{timeSpan.Seconds}.{timeSpan.Milliseconds:D3} sec.");

            return stringBuilder.ToString();
        }
    }
}
