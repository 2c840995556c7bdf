/*
 * Serves files over HTTP on a loopback port. The port is found by binding a TcpListener to port 0,
 * reading the port and stopping it. A background task answers requests one at a time: it records
 * each request's path in Requested, then asks the function for a body and answers 200 with that
 * body or 404 when it gets null. Dispose closes the listener, and the loop returns when
 * GetContextAsync then fails.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace Tests.Absorber
{
    /// <summary>A file server on loopback serving the given paths (or the bodies a function gives, null for 404); it keeps
    /// the path of every request.</summary>
    internal sealed class LoopbackFileServer : IDisposable
    {
        private readonly HttpListener _listener = new();
        public readonly string BaseUrl;
        public readonly ConcurrentQueue<string> Requested = new();

        /// <summary>
        /// An unknown path makes TryGetValue fail, so the lambda returns null and the request gets
        /// a 404.
        /// </summary>
        public LoopbackFileServer(Dictionary<string, byte[]> files) : this(path => files.TryGetValue(path, out var body) ? body : null) { }

        public LoopbackFileServer(Func<string, byte[]> files)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = $"http://127.0.0.1:{port}";
            _listener.Prefixes.Add(BaseUrl + "/");
            _listener.Start();
            _ = System.Threading.Tasks.Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await _listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    // The path is queued before the body is looked up, so requests that end in a
                    // 404 are recorded too.
                    Requested.Enqueue(context.Request.Url!.AbsolutePath);
                    var body = files(context.Request.Url!.AbsolutePath);
                    if (body != null)
                    {
                        context.Response.StatusCode = 200;
                        await context.Response.OutputStream.WriteAsync(body);
                    }
                    else context.Response.StatusCode = 404;
                    // The response is closed on both branches, which ends the reply for the
                    // client.
                    context.Response.Close();
                }
            });
        }

        public void Dispose() => _listener.Close();
    }
}
