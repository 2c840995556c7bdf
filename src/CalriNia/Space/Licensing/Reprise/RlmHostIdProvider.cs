/*
 * Gets this machine's host id by running the bundled rlmutil tool from streaming assets with an
 * rlmhostid argument chosen from HostIdType. Its console output is read asynchronously. Any output
 * line containing Hostid is split at the colon, stored in HostId and reported through HostIdFound,
 * which is raised from the Process output callback, not on the caller's thread. ReadHostId returns
 * once the process starts, so callers have to wait for the event instead of reading HostId right
 * away.
 */
using UnityEngine;
using System.Diagnostics;
using System;
using System.IO;


namespace CalriNia.Space.Licensing.Reprise
{
    public class RlmHostIdProvider
    {
        public HostIdType HostIdType;

        public string HostId = "";

        /// <summary>
        /// Held so the Exited handler can dispose it; it is set back to null there.
        /// </summary>
        private Process _rlmUtilsProcess;

        public event Action<string> HostIdFound;

        /// <summary>
        /// Gets the computer identification.
        /// </summary>
        public void ReadHostId()
        {
            var fileName = System.IO.Path.Combine(Application.streamingAssetsPath, "rlmutil.exe");
            var arguments = CreateProcessArguments();

            var startInfo = new ProcessStartInfo
            {
                FileName = fileName,
                Arguments = arguments,
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };
            startInfo.RedirectStandardOutput = true;
            _rlmUtilsProcess = new Process { StartInfo = startInfo };

            _rlmUtilsProcess.OutputDataReceived += RlmUtilsProcess_OutputDataReceived;
            _rlmUtilsProcess.ErrorDataReceived += RlmUtilsProcess_OutputDataReceived;
            _rlmUtilsProcess.Exited += RlmUtilsProcess_Exited;

            try
            {
                _rlmUtilsProcess.Start();
            }
            catch (Exception e)
            {
                // If rlmutil is missing or cannot start, only a warning is logged and HostIdFound
                // never fires.
                UnityEngine.Debug.LogWarning("Could not start RlmUtils: " + e.Message);
                return;
            }

            // Starts asynchronous line reading; without this call OutputDataReceived is never
            // raised.
            _rlmUtilsProcess.BeginOutputReadLine();
        }

        private string CreateProcessArguments()
        {
            // uuid is the fallback for BiosId and for any value not listed below.
            var hostIdArg = "uuid";
            switch (HostIdType)
            {
                case HostIdType.Ip:
                    hostIdArg = "ip";
                    break;
                case HostIdType.DiskSerial:
                    hostIdArg = "disksn";
                    break;
                case HostIdType.EtherMac:
                    hostIdArg = "ether";
                    break;
                case HostIdType.Host:
                    hostIdArg = "host";
                    break;
                case HostIdType.User:
                    hostIdArg = "user";
                    break;
                case HostIdType.BiosId:
                    // Uses the default "uuid" argument here, since rlmutil tool has no own argument for this computer identifier.
                    break;
                default:
                    break;
            }

            // example: rlmhostid ip
            return $"rlmhostid {hostIdArg}";
        }

        private void OnHostIdFound()
        {
            HostIdFound?.Invoke(HostId);
        }

        #region process-event-handler

        private void RlmUtilsProcess_OutputDataReceived(object sendingProcess, DataReceivedEventArgs consoleResult)
        {
            // Null Data marks the end of the output stream.
            if (consoleResult.Data == null)
                return;

            // Only lines carrying the Hostid label hold the id; other tool output is ignored.
            if (!consoleResult.Data.Contains("Hostid"))
                return;

            HostId = ParseHostId(consoleResult.Data);
            OnHostIdFound();
        }

        private void RlmUtilsProcess_Exited(object sender, EventArgs e)
        {
            if (_rlmUtilsProcess == null)
                return;

            _rlmUtilsProcess.Dispose();
            _rlmUtilsProcess = null;
        }

        #endregion

        private string ParseHostId(string result)
        {
            // Returns the text between the first and second colon, trimmed: "Hostid of this
            // machine: 0a1b2c" gives "0a1b2c". With no colon it returns empty, and for a value
            // that itself contains colons it returns only the first segment.
            var splitted = result.Split(':');
            if (splitted.Length < 2)
                return "";

            return splitted[1].Trim();
        }
    }
}
