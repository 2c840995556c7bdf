/*
 * Serves one HTTP response on a free loopback port so a test can point the version check at it.
 * The constructor picks the port, starts the listener and runs Loop on a background task. Serve
 * can be called at any time and changes what later GET requests of Path receive. Dispose stops the
 * listener, and that ends Loop.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Tests.AresShell
{
    /// <summary>
    /// The product-versioning manifest server on 127.0.0.1 that the version check's URL setting points at: answers GET of
    /// <see cref="Path"/> with the status and JSON body the test sets; any other path is 404.
    /// </summary>
    public sealed class LoopbackVersionServer : IDisposable
    {
        /// <summary>
        /// Url ends in this path, so requests to Url take the known branch in Loop. Any other path,
        /// or any method other than GET, gets 404 with an empty body.
        /// </summary>
        public const string Path = "/notif/AresProductVersioning.json";
        private readonly HttpListener _listener = new HttpListener();
        /// <summary>
        /// Until Serve is first called, the known path also answers 404 with an empty body. The
        /// fields are volatile because Loop reads them on a pool thread while the test thread
        /// writes them.
        /// </summary>
        private volatile int _status = 404;
        private volatile string _body = "";

        public string Url { get; }

        public LoopbackVersionServer()
        {
            // Port 0 lets the operating system choose a free port, and stopping the probe releases
            // that port for the HttpListener prefix.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            Url = $"http://127.0.0.1:{port}{Path}";
            Task.Run(Loop);
        }

        /// <summary>What the next requests get.</summary>
        public void Serve(int status, string body)
        {
            _body = body;
            _status = status;
        }

        private async Task Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                // GetContextAsync throws once Dispose has stopped the listener, and returning here
                // ends the loop.
                try { context = await _listener.GetContextAsync(); }
                catch { return; }
                bool known = context.Request.HttpMethod == "GET" && context.Request.Url.AbsolutePath == Path;
                byte[] bytes = Encoding.UTF8.GetBytes(known ? _body : "");
                context.Response.StatusCode = known ? _status : 404;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                // A write to a client that has gone away throws, and ignoring it keeps the loop
                // serving later requests.
                try { await context.Response.OutputStream.WriteAsync(bytes); }
                catch (Exception) { }
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            try { _listener.Stop(); } catch (ObjectDisposedException) { }
            _listener.Close();
        }
    }
}
