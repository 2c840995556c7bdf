using System.Linq;
using System.Reflection;
using _Absorber.Infrastructure.Managers.AlignmentAdjustment;
using _Absorber.Infrastructure.Managers.AlignmentAdjustment.Rooms;
using _Absorber.Core.Singleton;
using Dissonance;
using Unity.Netcode;
using UnityEngine;
using Xunit;

namespace Tests.AbsorberStart
{
    /// <summary>008's voice-chat glue in the host as `player absorber` starts it: users in the host's own room (its alignment
    /// space) are muted locally, as they are heard in person; the speaking indicator follows the speaking user.</summary>
    public partial class AbsorberStartTests
    {
        [Fact]
        public void VoiceChatMutesUsersInTheHostsRoomAndShowsWhoIsSpeaking()
        {
            var session = StartHostWithMap();
            var comms = Object.FindFirstObjectByType<DissonanceComms>();
            var membership = AlignmentSpaceMembershipManager.Instance;
            Assert.True(session.RunUntil(() => membership != null && membership.GetClientAlignmentSpace() != 0), "the host joined no room");
            var room = membership.GetClientAlignmentSpace();
            Assert.Equal(MonoBehaviourSingleton<AlignmentAdjustmentManager>.Instance.AlignmentSpaceHash, room);

            // Another user's player (client 7) joins the voice session, then tells the server which room it is in.
            var remote = Object.Instantiate(NetworkManager.Singleton.NetworkConfig.PlayerPrefab);
            remote.GetComponent<NetworkObject>().SpawnWithOwnership(7);
            var remoteVoice = comms.FindPlayer("7");
            Assert.NotNull(remoteVoice);
            Assert.Single(comms.Players, p => p.IsLocalPlayer);
            void JoinRoom(uint hash) => typeof(AlignmentSpaceMembershipManager)
                .GetMethod("UpdateAlignmentSpaceHash_ServerRpc", BindingFlags.Instance | BindingFlags.NonPublic)!
                .Invoke(membership, new object[] { 7ul, hash, new ServerRpcParams { Receive = new ServerRpcReceiveParams { SenderClientId = 7 } } });

            JoinRoom(room);
            Assert.True(session.RunUntil(() => remoteVoice.IsLocallyMuted), "a user in the host's room was not muted");
            JoinRoom(room + 1);
            Assert.True(session.RunUntil(() => !remoteVoice.IsLocallyMuted), "a user in another room stayed muted");

            // The speaking indicator shows on the speaking user's player only (each player's toggle looks for the voice
            // session every ten frames until it finds it).
            for (var frame = 0; frame < 12; frame++) Engine.Tick();
            var indicator = remote.transform.Find("SpeakingIndicator").gameObject;
            var localIndicator = NetworkManager.Singleton.LocalClient.PlayerObject.transform.Find("SpeakingIndicator").gameObject;
            comms.SetSpeaking("7", true);
            Assert.True(indicator.activeSelf);
            Assert.False(localIndicator.activeSelf);
            comms.SetSpeaking("7", false);
            Assert.False(indicator.activeSelf);
            Assert.Equal(0, session.Quit());
        }
    }
}
