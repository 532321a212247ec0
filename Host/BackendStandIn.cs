using System;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

namespace Host
{
    /// <summary>
    /// Starts the backend stand-in server (stubs/BackendServer) in this process on 127.0.0.1, unless
    /// one already listens on the port the game's BackendServerSettings point at.
    /// </summary>
    public static class BackendStandIn
    {
        public const int Port = 5080;

        public static void EnsureStarted()
        {
            if (IsListening())
            {
                return;
            }

            var entryPoint = Assembly.Load("BackendServer").EntryPoint;
            var thread = new Thread(() => entryPoint.Invoke(null, new object[] { new[] { "--port", Port.ToString() } }))
            {
                IsBackground = true,
                Name = "Backend stand-in"
            };
            thread.Start();
            for (int attempt = 0; attempt < 100 && !IsListening(); attempt++)
            {
                Thread.Sleep(100);
            }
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
