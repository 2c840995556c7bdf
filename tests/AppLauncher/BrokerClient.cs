using System;
using System.IO;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;

namespace Tests.AppLauncher
{
    /// <summary>
    /// Plays a client of the launcher's broker on 127.0.0.1:17321: newline-delimited JSON requests
    /// {MessageId, ClientId, Type, Content}; responses {MessageId, Type, Content}.
    /// </summary>
    public sealed class BrokerClient : IDisposable
    {
        public const int Port = 17321;
        public const int Registration = 0, Focus = 1, ServerShutdown = 2;
        public const int CommandLineArgs = 0, Ack = 1;

        private readonly TcpClient _tcp;
        private readonly StreamReader _reader;
        private readonly StreamWriter _writer;
        private int _messageId;

        public string ClientId { get; }

        private BrokerClient(TcpClient tcp, string clientId)
        {
            _tcp = tcp;
            _tcp.ReceiveTimeout = 10000;
            ClientId = clientId;
            NetworkStream stream = tcp.GetStream();
            _reader = new StreamReader(stream);
            _writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\n" };
        }

        /// <summary>
        /// Retries until the broker listens. No probe connection is made first: the launcher treats
        /// any connection that closes while no client is registered as "last client gone" and quits.
        /// </summary>
        public static BrokerClient Connect(LauncherProcess launcher, string clientId)
        {
            DateTime deadline = DateTime.UtcNow.AddSeconds(20);
            while (true)
            {
                var tcp = new TcpClient();
                try
                {
                    tcp.Connect("127.0.0.1", Port);
                    return new BrokerClient(tcp, clientId);
                }
                catch (SocketException)
                {
                    tcp.Dispose();
                    if (launcher.HasExited || DateTime.UtcNow > deadline)
                    {
                        throw new InvalidOperationException("The launcher's broker did not listen. " + launcher.StandardError);
                    }
                    Thread.Sleep(100);
                }
            }
        }

        public void Send(int type, string content = "")
        {
            _messageId++;
            SendLine(JsonSerializer.Serialize(new { MessageId = _messageId, ClientId, Type = type, Content = content }));
        }

        public void Register(int minSignalingPort, int maxSignalingPort)
        {
            Send(Registration, JsonSerializer.Serialize(new { MinSignalingPort = minSignalingPort, MaxSignalingPort = maxSignalingPort }));
        }

        public void SendLine(string line)
        {
            _writer.WriteLine(line);
        }

        /// <summary>The next response as (Type, Content), or null when the broker closed the connection.</summary>
        public (int Type, string Content)? Receive()
        {
            string line;
            try
            {
                line = _reader.ReadLine();
            }
            catch (IOException e) when (e.InnerException is SocketException { SocketErrorCode: SocketError.ConnectionReset })
            {
                line = null;
            }
            if (line == null)
            {
                return null;
            }
            using JsonDocument doc = JsonDocument.Parse(line);
            return (doc.RootElement.GetProperty("Type").GetInt32(), doc.RootElement.GetProperty("Content").GetString());
        }

        public void Dispose()
        {
            _tcp.Dispose();
        }
    }
}
