/*
 * Starts two sleeping processes, one carrying the killer's target name and one with a similar
 * name. It asks the killer to end spectator processes and checks which of the two exited.
 */
using System.Diagnostics;
using System.IO;
using Tests.CalriNiaServices;
using Xunit;

namespace Tests.AresShell
{
    /// <summary>
    /// The ISAR components' spectator-process killer ends every process named SpectatorServer and leaves other processes alone.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class KillSpectatorTests
    {
        private readonly AresAppFixture _app;
        public KillSpectatorTests(AresAppFixture app) => _app = app;

        /// <summary>Starts a sleeping process under the given program name (a copy of sleep).</summary>
        private Process Start(string name)
        {
            string program = Path.Combine(_app.Root, name);
            // Each name's copy is made once and reused; the execute bit is set every time so the
            // copy can be started.
            if (!File.Exists(program)) File.Copy("/bin/sleep", program);
            File.SetUnixFileMode(program, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            // sleep 30 keeps the process alive long enough for the checks; with UseShellExecute
            // off the copy is started directly, so its process name is the file name.
            return Process.Start(new ProcessStartInfo(program, "30") { UseShellExecute = false });
        }

        [Fact]
        public void EndsTheSpectatorServerProcessesOnly()
        {
            Assert.True(_app.AllServicesInitialized);
            var killer = _app.Session.Container.Resolve<KillSpectatorSignaling>();
            using Process spectator = Start("SpectatorServer");
            using Process other = Start("SpectatorHelper");
            try
            {
                killer.KillAllSpectatorProcesses();
                // Waits up to 5000 milliseconds for the target to end.
                Assert.True(spectator.WaitForExit(5000));
                Assert.False(other.HasExited);
            }
            finally
            {
                // Ends any process still running so that none outlives the test.
                if (!spectator.HasExited) spectator.Kill();
                if (!other.HasExited) other.Kill();
            }
        }
    }
}
