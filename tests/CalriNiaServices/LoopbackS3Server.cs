/*
 * Runs an in-process HTTP server on a free loopback port that answers S3-style object requests
 * from an in-memory dictionary keyed "bucket/key". The constructor picks the port, starts the
 * listener and launches a background loop. The loop takes one request at a time and dispatches it
 * by method. The list, chunk-decoding and write helpers build the responses. Tests read Objects
 * directly to check what clients uploaded, and Dispose stops the listener, which ends the loop.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading.Tasks;

namespace Tests.CalriNiaServices
{
    /// <summary>
    /// A small S3-compatible peer on 127.0.0.1 for the tests (path-style requests): PUT, GET, HEAD and DELETE of objects and
    /// ListObjectsV2 with prefix and delimiter. Request signatures are not checked; aws-chunked upload bodies are decoded.
    /// </summary>
    public sealed class LoopbackS3Server : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        public ConcurrentDictionary<string, byte[]> Objects { get; } = new ConcurrentDictionary<string, byte[]>(); // "bucket/key"
        public string Endpoint { get; }

        public LoopbackS3Server()
        {
            // Binding a TcpListener to port 0 lets the OS choose a free port; it is stopped again
            // so HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Endpoint = $"http://127.0.0.1:{port}";
            _listener.Prefixes.Add(Endpoint + "/");
            _listener.Start();
            // The task is not kept; the loop ends on its own once the listener stops.
            Task.Run(Loop);
        }

        private async Task Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch { return; }
                // Requests are handled one after another on this loop, so a slow request delays
                // the next.
                try { Handle(context); }
                catch (Exception e)
                {
                    // Any exception from Handle becomes a 500 with an XML error body; the message
                    // is XML-escaped so it cannot break the document.
                    context.Response.StatusCode = 500;
                    Write(context.Response, "application/xml", $"<Error><Code>InternalError</Code><Message>{SecurityElement.Escape(e.Message)}</Message></Error>");
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            // With path-style addressing, "/bkt/a%20b/c" gives bucket "bkt" and key "a b/c"; with
            // no slash, the whole path is the bucket and the key is empty.
            string path = Uri.UnescapeDataString(request.Url.AbsolutePath.TrimStart('/'));
            int slash = path.IndexOf('/');
            string bucket = slash < 0 ? path : path.Substring(0, slash);
            string key = slash < 0 ? "" : path.Substring(slash + 1);

            switch (request.HttpMethod)
            {
                case "PUT":
                {
                    var body = new MemoryStream();
                    request.InputStream.CopyTo(body);
                    byte[] data = body.ToArray();
                    // A signed streaming upload is recognized by either the STREAMING payload-hash
                    // header or aws-chunked content encoding; only then are the chunk headers
                    // stripped.
                    if ((request.Headers["x-amz-content-sha256"] ?? "").StartsWith("STREAMING") ||
                        (request.Headers["Content-Encoding"] ?? "").Contains("aws-chunked"))
                        data = DecodeAwsChunked(data);
                    // A second PUT to the same key replaces the stored bytes.
                    Objects[bucket + "/" + key] = data;
                    // The ETag is the lowercase hex MD5 of the stored bytes, wrapped in double
                    // quotes.
                    response.Headers["ETag"] = "\"" + Convert.ToHexString(System.Security.Cryptography.MD5.HashData(data)).ToLowerInvariant() + "\"";
                    response.StatusCode = 200;
                    response.Close();
                    return;
                }
                // A GET with no key is a bucket listing; a missing prefix becomes empty, while a
                // missing delimiter stays null and disables grouping.
                case "GET" when key.Length == 0:
                    Write(response, "application/xml", List(bucket, request.QueryString["prefix"] ?? "", request.QueryString["delimiter"]));
                    return;
                case "GET":
                case "HEAD":
                    // HEAD shares the lookup with GET but sends no body; a missing key gives 404
                    // with an XML error for GET and an empty reply for HEAD.
                    if (!Objects.TryGetValue(bucket + "/" + key, out var stored))
                    {
                        response.StatusCode = 404;
                        if (request.HttpMethod == "GET") Write(response, "application/xml", "<Error><Code>NoSuchKey</Code><Message>The specified key does not exist.</Message></Error>");
                        else response.Close();
                        return;
                    }
                    response.StatusCode = 200;
                    response.ContentType = "application/octet-stream";
                    // The content length is set for HEAD too, so it reports the object size
                    // without sending the bytes.
                    response.ContentLength64 = stored.Length;
                    if (request.HttpMethod == "GET") response.OutputStream.Write(stored, 0, stored.Length);
                    response.Close();
                    return;
                case "DELETE":
                    // Deleting a key that does not exist still answers 204.
                    Objects.TryRemove(bucket + "/" + key, out _);
                    response.StatusCode = 204;
                    response.Close();
                    return;
                default:
                    // Any other method, for example POST, gets 405.
                    response.StatusCode = 405;
                    response.Close();
                    return;
            }
        }

        private string List(string bucket, string prefix, string delimiter)
        {
            // Keys are kept for this bucket only, made bucket-relative, filtered by prefix and
            // sorted ordinally, so the listing is in byte order whatever the culture.
            var keys = Objects.Keys.Where(k => k.StartsWith(bucket + "/")).Select(k => k.Substring(bucket.Length + 1))
                              .Where(k => k.StartsWith(prefix)).OrderBy(k => k, StringComparer.Ordinal).ToList();
            var sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?><ListBucketResult xmlns=\"http://s3.amazonaws.com/doc/2006-03-01/\">");
            // Every matching key goes into this one response, so IsTruncated is always false.
            sb.Append($"<Name>{bucket}</Name><Prefix>{SecurityElement.Escape(prefix)}</Prefix><IsTruncated>false</IsTruncated>");
            var prefixes = new System.Collections.Generic.SortedSet<string>(StringComparer.Ordinal);
            int count = 0;
            foreach (var k in keys)
            {
                // The delimiter is searched only after the prefix: with prefix "a/" and delimiter
                // "/", key "a/b/c" rolls up into "a/b/" while "a/d" is listed as an object.
                int cut = string.IsNullOrEmpty(delimiter) ? -1 : k.IndexOf(delimiter, prefix.Length, StringComparison.Ordinal);
                if (cut >= 0) { prefixes.Add(k.Substring(0, cut + delimiter.Length)); continue; }
                count++;
                sb.Append($"<Contents><Key>{SecurityElement.Escape(k)}</Key><Size>{Objects[bucket + "/" + k].Length}</Size><StorageClass>STANDARD</StorageClass></Contents>");
            }
            foreach (var p in prefixes) sb.Append($"<CommonPrefixes><Prefix>{SecurityElement.Escape(p)}</Prefix></CommonPrefixes>");
            // KeyCount adds the listed objects to the distinct common prefixes; one object and two
            // prefixes give 3.
            sb.Append($"<KeyCount>{count + prefixes.Count}</KeyCount></ListBucketResult>");
            return sb.ToString();
        }

        /// <summary>aws-chunked: "hex-size[;chunk-signature=..]\r\n data \r\n" ... "0[;..]\r\n" then optional trailers.</summary>
        private static byte[] DecodeAwsChunked(byte[] body)
        {
            var output = new MemoryStream();
            int pos = 0;
            while (pos < body.Length)
            {
                int lineEnd = IndexOfCrLf(body, pos);
                // Without another CRLF there is no further size line, so decoding stops with what
                // has been gathered.
                if (lineEnd < 0) break;
                string header = Encoding.ASCII.GetString(body, pos, lineEnd - pos);
                // The size is the hex number before any ";" extension, so
                // "400;chunk-signature=..." means 1024 bytes.
                int size = Convert.ToInt32(header.Split(';')[0].Trim(), 16);
                pos = lineEnd + 2;
                // A zero-size chunk ends the body, so any trailers after it are ignored.
                if (size == 0) break;
                output.Write(body, pos, size);
                // Skips the chunk data and the CRLF after it to reach the next size line.
                pos += size + 2;
            }
            return output.ToArray();
        }

        private static int IndexOfCrLf(byte[] data, int from)
        {
            // Stops one byte short of the end so data[i + 1] stays in range; returns -1 when no
            // CRLF follows the starting index.
            for (int i = from; i + 1 < data.Length; i++)
                if (data[i] == '\r' && data[i + 1] == '\n') return i;
            return -1;
        }

        /// <summary>
        /// Sets the type and length before writing, then closes the response, which sends it.
        /// </summary>
        private static void Write(HttpListenerResponse response, string contentType, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        public void Dispose()
        {
            // Stopping makes the pending GetContextAsync in Loop throw, which ends it;
            // ObjectDisposedException is swallowed so a second Dispose does nothing.
            try { _listener.Stop(); _listener.Close(); } catch (ObjectDisposedException) { }
        }
    }
}
