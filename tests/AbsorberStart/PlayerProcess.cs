using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;

namespace Tests.AbsorberStart
{
    /// <summary>`player absorber` started as a process of its own (the other peer of a session), in its own --root, its output
    /// kept; it is killed at the end if it still runs.</summary>
    internal sealed class PlayerProcess : IDisposable
    {
        static readonly string PlayerDir = typeof(PlayerProcess).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
            .Single(a => a.Key == "PlayerDir").Value;

        readonly Process _process;
        readonly StringBuilder _output = new();

        public PlayerProcess(string root, params string[] args)
        {
            Directory.CreateDirectory(root);
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                WorkingDirectory = root,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            foreach (var arg in new[] { "exec", Path.Combine(PlayerDir, "player.dll"), "absorber", "--root", root }.Concat(args))
                start.ArgumentList.Add(arg);
            _process = Process.Start(start)!;
            _process.OutputDataReceived += (_, e) => { lock (_output) _output.AppendLine(e.Data); };
            _process.ErrorDataReceived += (_, e) => { lock (_output) _output.AppendLine(e.Data); };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
        }

        public string Output
        {
            get { lock (_output) return _output.ToString(); }
        }

        /// <summary>Waits until the output holds the text (false if the process ended or the time ran out first).</summary>
        public bool WaitFor(string text, double seconds = 60)
        {
            var clock = Stopwatch.StartNew();
            while (!Output.Contains(text))
            {
                if (_process.HasExited || clock.Elapsed.TotalSeconds > seconds) return Output.Contains(text);
                System.Threading.Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>The exit code once the process has ended by itself, or null when it still runs after the time.</summary>
        public int? ExitCode(double seconds = 30)
        {
            if (!_process.WaitForExit(TimeSpan.FromSeconds(seconds))) return null;
            _process.WaitForExit();
            return _process.ExitCode;
        }

        /// <summary>Ctrl+C: the player quits the app as its own code would.</summary>
        public void Interrupt() => Process.Start("kill", $"-INT {_process.Id}")!.WaitForExit();

        public void Kill()
        {
            if (!_process.HasExited) _process.Kill(true);
            _process.WaitForExit();
        }

        public void Dispose()
        {
            Kill();
            _process.Dispose();
        }

        /// <summary>A TCP port on loopback that nothing listens on now.</summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
