/*
 * Runs real gRPC calls over loopback against small test implementations of the launcher room, user
 * and comm services and the absorber camera service. Serve starts a Grpc.Core server on a port
 * chosen by the OS and opens an insecure channel to it. It hands the channel to the test's calls
 * and shuts both down afterwards, even if the calls throw. ReadAll drains a server stream into a
 * list. One test makes unary and server-streaming calls on each service, and the other calls a
 * method that the user service does not override and expects an Unimplemented status.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Grpc.Core;
using Launcher.Protocol;
using Xunit;
using AbsorberProtocol = Absorber.Protocol;

namespace Tests.Protocol
{
    // The service bases that 001's AbsServer binds (UnityRoomService, UserService,
    // LauncherCommService), and the CameraService that 001 calls, served by Grpc.Core on
    // loopback and called by real clients over a socket.
    public class GrpcServiceTests
    {
        /// <summary>
        /// Answers the unary room status call with a fixed status. The streaming call sends three
        /// updates with connected user counts 1, 2 and 3.
        /// </summary>
        private sealed class RoomService : UnityRoomService.UnityRoomServiceBase
        {
            public override Task<RoomStatusResponse> GetRoomStatus(GenericRequest request, ServerCallContext context)
                => Task.FromResult(new RoomStatusResponse
                {
                    Result = new GenericResponse { Description = "Got it!", Result = Result.Ok },
                    Data = new RoomStatus { RoomId = 4, RoomName = "Ops" },
                });

            public override async Task GetRoomStatusStream(RoomStatusStreamRequest request,
                IServerStreamWriter<RoomStatusResponse> responseStream, ServerCallContext context)
            {
                // Each write is awaited before the next starts, so the client sees 1, 2 and 3 in
                // order. Returning from the method ends the stream.
                for (uint users = 1; users <= 3; users++)
                    await responseStream.WriteAsync(new RoomStatusResponse { Data = new RoomStatus { ConnectedUsers = users } });
            }
        }

        /// <summary>
        /// Overrides only ChangeUserName, echoing the requested name as the description. Any method
        /// of the base that is not overridden answers with an Unimplemented status.
        /// </summary>
        private sealed class UserServiceImpl : UserService.UserServiceBase
        {
            public override Task<GenericResponse> ChangeUserName(ChangeUserNameRequest request, ServerCallContext context)
                => Task.FromResult(new GenericResponse { Description = request.UserName, Result = Result.Ok });
        }

        /// <summary>
        /// Pushes two notifications, the second carrying the subscriber's launcher GUID, and then
        /// ends the stream.
        /// </summary>
        private sealed class CommService : LauncherCommService.LauncherCommServiceBase
        {
            public override async Task Subscribe(MessageSubscriptionRequest request,
                IServerStreamWriter<MessageNotificationResponse> responseStream, ServerCallContext context)
            {
                await responseStream.WriteAsync(new MessageNotificationResponse { NotificationLevel = NotificationType.Info, Text = "Got it!" });
                await responseStream.WriteAsync(new MessageNotificationResponse { NotificationLevel = NotificationType.Warning, Text = request.LauncherGuid.Guid });
            }
        }

        /// <summary>
        /// Acknowledges a PTZ request and echoes its pan value in the description.
        /// </summary>
        private sealed class CameraService : AbsorberProtocol.CameraService.CameraServiceBase
        {
            public override Task<AbsorberProtocol.GenericResponse> ControlPTZ(AbsorberProtocol.PtzControlRequest request, ServerCallContext context)
                => Task.FromResult(new AbsorberProtocol.GenericResponse { Result = AbsorberProtocol.Result.Ack, Description = $"pan {request.Pan}" });
        }

        /// <summary>
        /// Generic over the result so that a test can return something from its calls, such as a
        /// caught exception.
        /// </summary>
        private static async Task<T> Serve<T>(System.Func<Channel, Task<T>> call)
        {
            // Port 0 lets the OS pick a free port. BoundPort below reads the port actually bound
            // once Start has run.
            var server = new Server
            {
                Services =
                {
                    UnityRoomService.BindService(new RoomService()),
                    UserService.BindService(new UserServiceImpl()),
                    LauncherCommService.BindService(new CommService()),
                    AbsorberProtocol.CameraService.BindService(new CameraService()),
                },
                Ports = { new ServerPort("127.0.0.1", 0, ServerCredentials.Insecure) },
            };
            server.Start();
            // Single relies on exactly one port having been added above.
            var channel = new Channel("127.0.0.1", server.Ports.Single().BoundPort, ChannelCredentials.Insecure);
            try
            {
                return await call(channel);
            }
            finally
            {
                // The channel is shut down first and then the server. Both shutdowns run whether
                // the calls succeeded or threw.
                await channel.ShutdownAsync();
                await server.ShutdownAsync();
            }
        }

        private static async Task<List<T>> ReadAll<T>(IAsyncStreamReader<T> stream)
        {
            var items = new List<T>();
            // MoveNext returns false once the server has ended the stream, which ends the loop.
            while (await stream.MoveNext(System.Threading.CancellationToken.None))
                items.Add(stream.Current);
            return items;
        }

        [Fact]
        public async Task ServedServicesAnswerRealClients()
        {
            await Serve(async channel =>
            {
                var room = new UnityRoomService.UnityRoomServiceClient(channel);
                var status = await room.GetRoomStatusAsync(new GenericRequest());
                Assert.Equal(Result.Ok, status.Result.Result);
                Assert.Equal("Ops", status.Data.RoomName);

                // The streaming call is disposed when the lambda returns.
                using var roomStream = room.GetRoomStatusStream(new RoomStatusStreamRequest { LauncherGuid = new LauncherId { Guid = "L1" } });
                // The three items match the three writes in RoomService.
                Assert.Equal(new uint[] { 1, 2, 3 }, (await ReadAll(roomStream.ResponseStream)).Select(r => r.Data.ConnectedUsers));

                var renamed = await new UserService.UserServiceClient(channel).ChangeUserNameAsync(new ChangeUserNameRequest { UserId = 2, UserName = "anna" });
                Assert.Equal("anna", renamed.Description);

                using var push = new LauncherCommService.LauncherCommServiceClient(channel)
                    .Subscribe(new MessageSubscriptionRequest { LauncherGuid = new LauncherId { Guid = "L1" } });
                // The second text is the GUID sent in the request, echoed back by CommService.
                Assert.Equal(new[] { "Got it!", "L1" }, (await ReadAll(push.ResponseStream)).Select(m => m.Text));

                var ptz = await new AbsorberProtocol.CameraService.CameraServiceClient(channel).ControlPTZAsync(new AbsorberProtocol.PtzControlRequest { CameraId = "cam", Pan = 15 });
                Assert.Equal(AbsorberProtocol.Result.Ack, ptz.Result);
                Assert.Equal("pan 15", ptz.Description);
                // Serve needs a result, but this value is not used.
                return 0;
            });
        }

        [Fact]
        public async Task AMethodTheServiceDoesNotOverrideAnswersUnimplemented()
        {
            // ThrowsAsync returns the caught RpcException, which Serve passes back out after
            // shutting down.
            var error = await Serve(channel => Assert.ThrowsAsync<RpcException>(async () =>
                await new UserService.UserServiceClient(channel).StartRecordAsync(new StartUserRecordRequest { UserId = 2 })));

            Assert.Equal(StatusCode.Unimplemented, error.StatusCode);
        }
    }
}
