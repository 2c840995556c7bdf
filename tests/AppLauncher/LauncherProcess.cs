/*
 * Runs the built launcher as a separate mono process in a fresh temporary folder and gathers what
 * it writes to standard error. The constructor copies the build output in, lets the caller fill
 * the parent folder, then starts the process with both streams redirected and read asynchronously.
 * Error lines go into a buffer under a lock, and StandardError reads that buffer back. WaitForExit
 * waits up to a limit and then drains the readers. Dispose kills whatever still runs and deletes
 * the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Text;

namespace Tests.AppLauncher
{
    /// <summary>
    /// Runs the built AppLauncher.exe under mono as its own process. Each run gets a fresh folder:
    /// the launcher is copied into root/launcher/, so root/ is the "parent folder" it searches for
    /// Holo*.exe. TMPDIR points at root/ too (or at tmpDir), so Mono's IPC socket (CommandArgsChannel)
    /// is made there.
    /// </summary>
    public sealed class LauncherProcess : IDisposable
    {
        private readonly Process _process;
        /// <summary>
        /// The asynchronous error reader appends to this buffer while the test thread may read it
        /// through StandardError, so every access locks on the builder itself.
        /// </summary>
        private readonly StringBuilder _stderr = new StringBuilder();

        public string RootDir { get; }

        public LauncherProcess(string[] args, Action<string> prepareParentFolder = null, string tmpDir = null)
        {
            // The "N" format gives 32 hex digits without hyphens, so each run gets its own root
            // under the system temp folder.
            RootDir = Path.Combine(Path.GetTempPath(), "applauncher-test-" + Guid.NewGuid().ToString("N"));
            string launcherDir = Path.Combine(RootDir, "launcher");
            Directory.CreateDirectory(launcherDir);
            // Every file of the build output is copied, not only the exe, so whatever lies beside
            // it in that folder comes along; the folder is new, so the overwrite flag only guards
            // against a repeated name.
            foreach (string file in Directory.GetFiles(BuiltDir()))
            {
                File.Copy(file, Path.Combine(launcherDir, Path.GetFileName(file)), true);
            }
            // The callback runs before Start, so anything it places in the root already exists
            // when the launcher first looks; a null callback is skipped.
            prepareParentFolder?.Invoke(RootDir);

            // UseShellExecute must be false for the redirection and for the Environment entries
            // below to apply.
            var startInfo = new ProcessStartInfo("mono")
            {
                WorkingDirectory = launcherDir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            // The first argument to mono is the launcher's own path; ArgumentList passes each
            // entry as one argument, so paths with spaces stay whole.
            startInfo.ArgumentList.Add(Path.Combine(launcherDir, "AppLauncher.exe"));
            foreach (string arg in args)
            {
                startInfo.ArgumentList.Add(arg);
            }
            startInfo.Environment["TMPDIR"] = tmpDir ?? RootDir;
            startInfo.Environment["MONO_IOMAP"] = "all";

            _process = new Process { StartInfo = startInfo };
            // At end of stream e.Data is null, and AppendLine(null) then adds just a line break.
            _process.ErrorDataReceived += (_, e) => { lock (_stderr) { _stderr.AppendLine(e.Data); } };
            // Standard output is redirected and read but thrown away, so the child is not left
            // blocked on a full pipe.
            _process.OutputDataReceived += (_, e) => { };
            _process.Start();
            // The asynchronous reads can only begin after Start.
            _process.BeginErrorReadLine();
            _process.BeginOutputReadLine();
        }

        public bool HasExited => _process.HasExited;
        public int ExitCode => _process.ExitCode;

        public string StandardError
        {
            get { lock (_stderr) { return _stderr.ToString(); } }
        }

        /// <summary>
        /// On timeout it returns false and leaves the process running; Dispose kills it later.
        /// </summary>
        public bool WaitForExit(int timeoutMs)
        {
            if (!_process.WaitForExit(timeoutMs))
            {
                return false;
            }
            // The timed overload can return before the asynchronous readers have delivered their
            // last lines; the untimed call waits for them.
            _process.WaitForExit(); // flushes the redirected streams
            return true;
        }

        /// <summary>The output folder of 012_CalriNia/AppLauncher.csproj, which Tests.csproj builds first.</summary>
        private static string BuiltDir()
        {
            // Single throws if the test assembly carries no "AppLauncherDir" metadata, or carries
            // it twice.
            string dir = typeof(LauncherProcess).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
                .Single(a => a.Key == "AppLauncherDir").Value;
            if (!File.Exists(Path.Combine(dir, "AppLauncher.exe")))
            {
                throw new FileNotFoundException("AppLauncher.exe is not built", Path.Combine(dir, "AppLauncher.exe"));
            }
            return dir;
        }

        public void Dispose()
        {
            if (!_process.HasExited)
            {
                // Kill(true) ends the whole process tree. The following wait lets the process
                // release its files before the folder is deleted.
                _process.Kill(true);
                _process.WaitForExit();
            }
            _process.Dispose();
            // Only an IOException from the delete is swallowed, which leaves the folder in temp;
            // other exceptions propagate.
            try
            {
                Directory.Delete(RootDir, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
