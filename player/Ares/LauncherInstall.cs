using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// Lays out the runtime broker beside the app as the ARES set-up does: AppLauncher (012, built for net48) in the folder
    /// next to the app's data folder, with the StartBroker.bat that 035's CommandLineArgsMediator searches for (LauncherSearch)
    /// and its ClientHost starts when it cannot reach the broker on 127.0.0.1:17321. Off Windows the .bat is a shell script
    /// (execute bit set, so Process.Start runs it) that starts AppLauncher.exe under mono.
    /// </summary>
    public static class LauncherInstall
    {
        public const string FolderName = "Launcher";
        public const string ScriptName = "StartBroker.bat";

        /// <summary>The broker's address (035's ClientHostSettings).</summary>
        public const int Port = 17321;

        /// <summary>Waits until nothing listens on the broker's port any more; false when something still does after the time given.</summary>
        public static bool WaitUntilGone(TimeSpan timeout)
        {
            var until = DateTime.UtcNow + timeout;
            while (true)
            {
                try
                {
                    using var probe = new System.Net.Sockets.TcpClient();
                    probe.Connect(System.Net.IPAddress.Loopback, Port);
                }
                catch (System.Net.Sockets.SocketException)
                {
                    return true;
                }
                if (DateTime.UtcNow > until) return false;
                System.Threading.Thread.Sleep(100);
            }
        }

        /// <summary>The folder the player's build put AppLauncher's output in.</summary>
        public static string BuiltDir => typeof(LauncherInstall).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
            .Single(a => a.Key == "AppLauncherDir").Value;

        static string Quoted(System.Collections.Generic.IEnumerable<string> arguments) =>
            arguments == null ? "" : string.Concat(arguments.Select(a => " '" + a.Replace("'", "'\\''") + "'"));

        /// <summary>Copies AppLauncher into rootFolder/Launcher and writes StartBroker.bat; false (logged) when it is not built.</summary>
        public static bool Install(string rootFolder, System.Collections.Generic.IEnumerable<string> arguments = null)
        {
            var built = BuiltDir;
            if (!File.Exists(Path.Combine(built, "AppLauncher.exe")))
            {
                Debug.LogWarning($"ARES: AppLauncher is not built ({built}); the app will find no runtime broker.");
                return false;
            }
            var dir = Path.Combine(Path.GetFullPath(rootFolder), FolderName);
            Directory.CreateDirectory(dir);
            foreach (var file in Directory.GetFiles(built)) File.Copy(file, Path.Combine(dir, Path.GetFileName(file)), true);
            var script = Path.Combine(dir, ScriptName);
            // Mono's IPC channel file (CommandArgsChannel) goes to TMPDIR: the launcher's own folder.
            File.WriteAllText(script, "#!/bin/sh\ncd \"$(dirname \"$0\")\"\nexport TMPDIR=\"$PWD\" MONO_IOMAP=all\nexec mono AppLauncher.exe" + Quoted(arguments) + " >/dev/null 2>&1\n");
            if (!OperatingSystem.IsWindows())
                File.SetUnixFileMode(script, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute |
                                             UnixFileMode.GroupRead | UnixFileMode.GroupExecute | UnixFileMode.OtherRead | UnixFileMode.OtherExecute);
            return true;
        }
    }
}
