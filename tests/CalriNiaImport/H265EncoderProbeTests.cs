using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

namespace Tests.CalriNiaImport
{
    /// <summary>
    /// The Pro features' H.265 hardware-encoder probe reads the Media Foundation transforms from the Windows
    /// registry. Here there is no registry: the probe logs the failure and answers that no encoder is present.
    /// </summary>
    [Collection("Engine")]
    public class H265EncoderProbeTests
    {
        [Fact]
        public async Task Probe_WithoutTheWindowsRegistry_ReportsNoEncoder()
        {
            var errors = new List<string>();
            Application.LogCallback onLog = (condition, _, type) =>
            {
                if (type == LogType.Exception) errors.Add(condition);
            };
            Application.logMessageReceivedThreaded += onLog;
            try
            {
                Assert.False(OperatingSystem.IsWindows());
                Assert.False(await MediaFoundation.IsH265HardwareEncoderPresentAsync());
                Assert.Single(errors);
            }
            finally
            {
                Application.logMessageReceivedThreaded -= onLog;
            }
        }
    }
}
