using System;
using System.IO;
using System.Threading;
using Xunit;

namespace Tests.AppLauncher
{
    /// <summary>Port 17321 is fixed, so every launcher test runs in this one collection, one after another.</summary>
    [CollectionDefinition(Name)]
    public class AppLauncherCollection
    {
        public const string Name = "AppLauncher on 127.0.0.1:17321";
    }

    /// <summary>Runs the built AppLauncher.exe under mono and talks to it over loopback TCP.</summary>
    [Collection(AppLauncherCollection.Name)]
    public class AppLauncherTests
    {
        private const int ExitTimeoutMs = 10000;

        [Fact]
        public void FirstInstance_AcksRegistrationWithPortFromRange_ThenSendsStoredArgsAfterFocus()
        {
            using var launcher = new LauncherProcess(new[] { "-open", "file.txt" });
            using var client = BrokerClient.Connect(launcher, "4242");

            client.Register(20000, 20003);
            Assert.Equal((BrokerClient.Ack, "20000"), client.Receive());

            // The broker writes at most one queued message per message it reads, so the stored
            // start-up args come after the client's next message.
            client.Send(BrokerClient.Focus);
            Assert.Equal((BrokerClient.CommandLineArgs, "-open<file.txt"), client.Receive());
        }

        [Fact]
        public void SecondClient_GetsNextFreePort_MalformedRequestIsAnsweredByClosing()
        {
            using var launcher = new LauncherProcess(Array.Empty<string>());
            using var first = BrokerClient.Connect(launcher, "5001");
            first.Register(20000, 20003);
            Assert.Equal((BrokerClient.Ack, "20000"), first.Receive());

            // Only the first client's range counts.
            using var second = BrokerClient.Connect(launcher, "5002");
            second.Register(30000, 30005);
            Assert.Equal((BrokerClient.Ack, "20001"), second.Receive());

            // The code has no Nak: a line that is not a request closes that connection unanswered.
            using var bad = BrokerClient.Connect(launcher, "5003");
            bad.SendLine("this is not json");
            Assert.Null(bad.Receive());
            Thread.Sleep(500);
            Assert.False(launcher.HasExited);
        }

        [Fact]
        public void FirstRegistrationWithUnreadableRange_EndsLauncherUnanswered()
        {
            // The first registration's Content is deserialized outside any try/catch on the client
            // thread, so an unreadable range kills the launcher process.
            using var launcher = new LauncherProcess(Array.Empty<string>());
            using var client = BrokerClient.Connect(launcher, "5101");
            client.Send(BrokerClient.Registration, "no range here");

            Assert.Null(client.Receive());
            Assert.True(launcher.WaitForExit(ExitTimeoutMs));
            Assert.NotEqual(0, launcher.ExitCode);
        }

        [Fact]
        public void ServerShutdown_ThenLastClientDisconnects_EndsLauncher()
        {
            using var launcher = new LauncherProcess(Array.Empty<string>());
            using (var client = BrokerClient.Connect(launcher, "5201"))
            {
                client.Register(20000, 20003);
                Assert.Equal((BrokerClient.Ack, "20000"), client.Receive());
                client.Send(BrokerClient.ServerShutdown);

                // A focused client is still there, so the launcher waits for it to leave.
                Thread.Sleep(1000);
                Assert.False(launcher.HasExited);
            }

            Assert.True(launcher.WaitForExit(ExitTimeoutMs));
            Assert.Equal(0, launcher.ExitCode);
        }

        [Fact]
        public void ExitArgument_EndsLauncherAtStart()
        {
            using var launcher = new LauncherProcess(new[] { "exit" });

            Assert.True(launcher.WaitForExit(ExitTimeoutMs));
            Assert.Equal(0, launcher.ExitCode);
        }

        [Fact]
        public void NoClientRegistered_StartsHoloExeFromParentFolder_WhichThenAsksForTheArgs()
        {
            // Under Mono on Linux, Process.Start with UseShellExecute runs a file that has the
            // execute bit as a program (a managed .exe is run through mono; any other file without
            // the bit fails with Win32Exception "Access denied"). So the stand-in client is an
            // executable bash script named HoloClient.exe: it registers with its own pid, sends Focus
            // and writes down what the broker sent, then leaves, which ends the launcher.
            const string script = """
                #!/bin/bash
                out="$(dirname "$0")/holo-client.txt"
                echo "started with $# args" > "$out.tmp"
                exec 3<>/dev/tcp/127.0.0.1/17321
                printf '{"MessageId":1,"ClientId":"%s","Type":0,"Content":"{\\"MinSignalingPort\\":9999,\\"MaxSignalingPort\\":10004}"}\n' $$ >&3
                read -r ack <&3; echo "$ack" >> "$out.tmp"
                printf '{"MessageId":2,"ClientId":"%s","Type":1,"Content":""}\n' $$ >&3
                read -r args <&3; echo "$args" >> "$out.tmp"
                mv "$out.tmp" "$out"
                """;
            using var launcher = new LauncherProcess(new[] { "-open", "file.txt" }, parent =>
            {
                string exe = Path.Combine(parent, "HoloClient.exe");
                File.WriteAllText(exe, script.Replace("\r\n", "\n") + "\n");
                File.SetUnixFileMode(exe, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            });

            Assert.True(launcher.WaitForExit(ExitTimeoutMs), "the launcher should end once the started client has left");
            string[] lines = File.ReadAllLines(Path.Combine(launcher.RootDir, "holo-client.txt"));
            Assert.Equal("started with 0 args", lines[0]);
            Assert.Equal("""{"MessageId":1,"Type":1,"Content":"9999"}""", lines[1]);
            Assert.Equal("""{"MessageId":2,"Type":0,"Content":"-open<file.txt"}""", lines[2]);
            Assert.Equal(0, launcher.ExitCode);
        }

        [Fact]
        public void SecondInstance_CannotForwardUnderMono_FailsOnTheIpcChannel()
        {
            // Mono keeps a named mutex inside one process, so the second instance also thinks it is
            // first, and then cannot open the IPC server channel the first instance holds.
            using var first = new LauncherProcess(Array.Empty<string>());
            using var client = BrokerClient.Connect(first, "5301");
            client.Register(20000, 20003);
            Assert.Equal((BrokerClient.Ack, "20000"), client.Receive());

            using var second = new LauncherProcess(new[] { "-open", "b.txt" }, tmpDir: first.RootDir);

            Assert.True(second.WaitForExit(ExitTimeoutMs));
            Assert.NotEqual(0, second.ExitCode);
            Assert.Contains("already a server listening", second.StandardError);
            Assert.False(first.HasExited);
        }
    }
}
