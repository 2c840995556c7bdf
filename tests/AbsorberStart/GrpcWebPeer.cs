using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Logging;

namespace Tests.AbsorberStart
{
    /// <summary>
    /// A device's gRPC-web endpoint on loopback (HTTP/2 without TLS, binary gRPC-web framing, served by Kestrel): it keeps
    /// each call's method path and request bytes and answers every call with the given message and status OK.
    /// </summary>
    internal sealed class GrpcWebPeer : IDisposable
    {
        private readonly WebApplication _app;
        public readonly ConcurrentQueue<(string Path, byte[] Request)> Calls = new();

        public GrpcWebPeer(int port, IMessage answer)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, port, listen => listen.Protocols = HttpProtocols.Http2));
            _app = builder.Build();
            _app.Run(async context =>
            {
                var body = new MemoryStream();
                await context.Request.Body.CopyToAsync(body);
                Calls.Enqueue((context.Request.Path.Value, Unframe(body.ToArray())));

                context.Response.ContentType = "application/grpc-web+proto";
                var reply = new MemoryStream();
                WriteFrame(reply, 0x00, answer.ToByteArray());
                WriteFrame(reply, 0x80, Encoding.ASCII.GetBytes("grpc-status: 0\r\ngrpc-message: \r\n"));
                await context.Response.Body.WriteAsync(reply.ToArray());
            });
            Task.Run(() => _app.StartAsync()).GetAwaiter().GetResult();
        }

        // A frame: one flag byte (0x80 marks the trailers), the big-endian length, the payload.
        private static void WriteFrame(Stream stream, byte flag, byte[] payload)
        {
            stream.WriteByte(flag);
            stream.Write(new[] { (byte)(payload.Length >> 24), (byte)(payload.Length >> 16), (byte)(payload.Length >> 8), (byte)payload.Length });
            stream.Write(payload);
        }

        private static byte[] Unframe(byte[] body)
        {
            var length = body[1] << 24 | body[2] << 16 | body[3] << 8 | body[4];
            return body.AsSpan(5, length).ToArray();
        }

        // Off the calling thread: a test's thread carries the engine's main-thread context, which runs posted work only
        // between frames. The app keeps its channel to the device open, so the stop does not wait for it.
        public void Dispose() => Task.Run(async () =>
        {
            await _app.StopAsync(new CancellationTokenSource(TimeSpan.FromSeconds(1)).Token);
            await _app.DisposeAsync();
        }).GetAwaiter().GetResult();
    }
}
