using System;
using Grpc.Core;
using Launcher.Protocol;
using Xunit;

namespace Tests.AbsorberStart
{
    /// <summary>001's launcher gRPC server: the status streams the launcher holds open.</summary>
    public partial class AbsorberStartTests
    {
        [Fact]
        public void TheRoomStatusStreamOpensWithAnAckAndThenCarriesTheRoomAsItIs()
        {
            var session = StartWithLauncherServer(out var channel);
            try
            {
                var client = new UnityRoomService.UnityRoomServiceClient(channel);
                var options = new CallOptions(deadline: DateTime.UtcNow.AddSeconds(20)).WithWaitForReady();
                using var stream = client.GetRoomStatusStream(new RoomStatusStreamRequest { LauncherGuid = new LauncherId { Guid = "launcher-1" } }, options);
                RoomStatusResponse Next()
                {
                    var next = stream.ResponseStream.MoveNext();
                    Assert.True(session.RunUntil(() => next.IsCompleted), "the stream sent nothing");
                    Assert.True(next.Result, "the stream ended");
                    return stream.ResponseStream.Current;
                }

                var opened = Next();
                Assert.Equal(Result.Ok, opened.Result.Result);
                Assert.Null(opened.Data);
                // The app's messenger answers a new stream with the room as it is: the host is its one user. Its update loop
                // then sends the room again whenever it changes (its active time counts, so every few seconds).
                var room = Next().Data;
                Assert.Equal(session.SettingsManager.RoomName, room.RoomName);
                Assert.Equal(1u, room.ConnectedUsers);
                Assert.Equal(room.RoomName, Next().Data.RoomName);

                // Closed by the launcher, the stream ends.
                var close = client.CloseRoomStatusStreamAsync(new RoomStatusStreamRequest { LauncherGuid = new LauncherId { Guid = "launcher-1" } }, options);
                Assert.True(session.RunUntil(() => close.ResponseAsync.IsCompleted), "no answer to the close");
                Assert.Equal(Result.Ok, close.ResponseAsync.Result.Result);
                var end = stream.ResponseStream.MoveNext();
                Assert.True(session.RunUntil(() => end.IsCompleted), "the stream stayed open");
                Assert.False(end.Result);

                Assert.Equal(0, session.Quit());
            }
            finally
            {
                channel.ShutdownAsync().Wait();
            }
        }
    }
}
