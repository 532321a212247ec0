using System;
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// `dotnet run --project Host -- [frames] [start scene]`: starts the backend stand-in, boots the game
    /// and runs the player loop for the given frames (default 600, 10 s of game time), printing the log, then quits
    /// the game as closing its window does.
    /// Exits 1 when an exception was logged, 0 otherwise.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int frames = args.Length > 0 ? int.Parse(args[0]) : 600;
            string startScene = args.Length > 1 ? args[1] : AssetName.Scene.MainMenu;
            int exceptions = 0;
            Debug.Logged += (type, message) =>
            {
                if (type == LogType.Exception)
                {
                    exceptions++;
                }
            };

            BackendStandIn.EnsureStarted();
            GameHost.Start(startScene);
            for (int frame = 0; frame < frames && !Application.IsQuitRequested; frame++)
            {
                EngineLoop.RunFrame();
            }
            if (!Application.IsQuitRequested)
            {
                // The frames are over: the window is closed, and the game quits as the player quits it.
                Application.Quit();
            }

            Console.WriteLine($"Host: {EngineLoop.FrameCount} frames, scene {UnityEngine.SceneManagement.SceneManager.GetActiveScene().name}, {exceptions} exception(s).");
            return exceptions == 0 ? 0 : 1;
        }
    }
}
