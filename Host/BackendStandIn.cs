using System;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

namespace Host
{
    /// <summary>
    /// Starts the backend stand-in server (stubs/BackendServer) in this process on 127.0.0.1, unless
    /// one already listens on the port the game's BackendServerSettings point at. It keeps its store in the persistent
    /// data folder, so a later start on the same saves finds the players, tokens and activities it was sent.
    /// </summary>
    public static class BackendStandIn
    {
        public const int Port = 5080;

        private static Thread _server;

        public static void EnsureStarted()
        {
            if (IsListening())
            {
                return;
            }

            var entryPoint = Assembly.Load("BackendServer").EntryPoint;
            string store = Path.Combine(UnityEngine.Application.persistentDataPath, "BackendStandIn", "store.json");
            var thread = new Thread(() => entryPoint.Invoke(null, new object[] { new[] { "--port", Port.ToString(), "--store", store } }))
            {
                IsBackground = true,
                Name = "Backend stand-in"
            };
            thread.Start();
            _server = thread;
            for (int attempt = 0; attempt < 100 && !IsListening(); attempt++)
            {
                Thread.Sleep(100);
            }
        }

        /// <summary>Stops the server this process started, as the end of its process does.</summary>
        public static void Stop()
        {
            if (_server == null)
            {
                return;
            }

            lock (StandInServer.Running)
            {
                StandInServer.Running[Port].Lifetime.StopApplication();
                StandInServer.Running.Remove(Port);
            }
            _server.Join();
            _server = null;
        }

        private static bool IsListening()
        {
            try
            {
                using var client = new TcpClient();
                client.Connect("127.0.0.1", Port);
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }
}
