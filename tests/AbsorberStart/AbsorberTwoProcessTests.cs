using System.IO;
using System.Linq;
using _Absorber.Core.Network;
using _Absorber.Infrastructure.Managers.Absorber;
using _Absorber.Infrastructure.Managers.Network;
using _Absorber.Settings.Templates;
using Absorber.Player;
using Unity.Netcode;
using UnityEngine;
using Xunit;

namespace Tests.AbsorberStart
{
    /// <summary>Sessions of two `player absorber` processes on loopback: one started here through the player's start, the
    /// other as a process of its own, each in its own folder, on a free port given to both as the app's server port.</summary>
    public partial class AbsorberStartTests
    {
        /// <summary>A host of its own process on a free port, with the scene's password; its output says when it listens.</summary>
        PlayerProcess StartHostProcess(out int port, params string[] args)
        {
            port = PlayerProcess.FreePort();
            var host = new PlayerProcess(_root + "-host", new[] { "-AppMode", "DeveloperMode", "-ServerPort", port.ToString() }.Concat(args).ToArray());
            Assert.True(host.WaitFor("Launching in Host Mode"), "the host did not start:\n" + host.Output);
            return host;
        }

        [Fact]
        public void AClientJoinsTheHostOfAnotherProcessWithThePasswordAndAWrongOneIsRefusedWithTheReason()
        {
            using var host = StartHostProcess(out var port, "--password", "letmein");

            // A client with another password is turned away with the approval's reason and quits as the app says.
            using (var wrong = new PlayerProcess(_root + "-wrong", "-ServerPort", port.ToString(), "--password", "letmeout"))
            {
                Assert.Equal((int)ExitCodes.CLIENT_STOPPED, wrong.ExitCode());
                Assert.Contains("Client disconnected from server: Invalid Password!", wrong.Output);
            }

            // With the host's password it joins: its own client id, its player object, and the host's spawned objects.
            WriteSettings(isHost: false, serverPort: port);
            var session = global::Absorber.Player.AbsorberStart.Start(new AbsorberStartOptions { RootFolder = _root, Password = "letmein" });
            Assert.True(session.RunUntil(() => session.NetworkManager.IsConnectedClient), "the client did not join");
            Assert.False(session.NetworkManager.IsServer);
            Assert.Equal(2UL, session.NetworkManager.LocalClientId);
            Assert.True(session.RunUntil(() => session.NetworkManager.LocalClient?.PlayerObject != null), "no player object");
            Assert.Equal(AbsorberNetworkManager.ConnectionType.Client, AbsorberNetworkSingleton<AbsorberNetworkManager>.Instance.ConnectionStatus);
            Assert.True(host.WaitFor("Client 2 connected"), host.Output);
            System.Console.WriteLine(string.Join("\n", NetworkManager.Singleton.SpawnManager.SpawnedObjects.Values.Select(o => $"{o.NetworkObjectId} {o.name} owner {o.OwnerClientId} scene {o.gameObject.scene.name}")));
            session.RunUntil(() => false, 5);
            System.Console.WriteLine(string.Join("\n", NetworkManager.Singleton.SpawnManager.SpawnedObjects.Values.Select(o => $"{o.NetworkObjectId} {o.name} owner {o.OwnerClientId} scene {o.gameObject.scene.name}")));
            System.Console.WriteLine(host.Output);
            Assert.Equal(0, session.Quit());
        }
    }
}
