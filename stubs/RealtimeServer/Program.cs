// Stand-in for the Photon realtime server program: runs the server core on a loopback TCP port (newline-delimited JSON), so two copies of the game can meet.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace RealtimeServer
{
    /// <summary>
    /// dotnet run --project stubs/RealtimeServer -- 127.0.0.1:5055 (or with GAME_SERVER set).
    /// One thread per connection reads requests; the core answers through the connection's writer.
    /// </summary>
    public static class RealtimeServerProgram
    {
        public static int Main(string[] args)
        {
            var address = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER");
            if (string.IsNullOrEmpty(address))
                address = string.Empty; // no fixed address: the caller names the port

            var split = address.LastIndexOf(':');
            IPAddress host;
            int port;
            if (split <= 0 || !IPAddress.TryParse(address.Substring(0, split) == "localhost" ? "127.0.0.1" : address.Substring(0, split), out host)
                || !int.TryParse(address.Substring(split + 1), out port))
            {
                Console.Error.WriteLine("Usage: RealtimeServer [host:port]   (for example 127.0.0.1:5055)");
                return 2;
            }
            if (!IPAddress.IsLoopback(host))
            {
                Console.Error.WriteLine("The realtime server listens on this machine only: use a loopback address such as 127.0.0.1.");
                return 2;
            }

            var core = new RealtimeServerCore();
            var listener = new TcpListener(host, port);
            listener.Start();
            Console.WriteLine("[RealtimeServer] listening on " + host + ":" + port);

            var ticker = new Thread(() =>
            {
                while (true)
                {
                    Thread.Sleep(1000);
                    core.Tick();
                }
            }) { IsBackground = true };
            ticker.Start();

            while (true)
            {
                var client = listener.AcceptTcpClient();
                new Thread(() => Serve(core, client)) { IsBackground = true }.Start();
            }
        }

        private static void Serve(RealtimeServerCore core, TcpClient client)
        {
            client.NoDelay = true;
            ServerPeer peer = null;
            try
            {
                var stream = client.GetStream();
                var reader = new StreamReader(stream, new UTF8Encoding(false));
                var writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                peer = core.Connect(line =>
                {
                    lock (writer)
                    {
                        writer.WriteLine(line);
                    }
                });
                Console.WriteLine("[RealtimeServer] " + peer + " connected from " + client.Client.RemoteEndPoint);

                string request;
                while ((request = reader.ReadLine()) != null)
                    core.Receive(peer, request);
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            finally
            {
                if (peer != null)
                    core.Drop(peer, "connection closed");
                client.Close();
            }
        }
    }
}
