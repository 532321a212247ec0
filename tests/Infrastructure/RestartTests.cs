using System;
using System.Diagnostics;
using System.IO;
using Host;
using Xunit;

namespace Game.Tests.Infrastructure
{
    /// <summary>The start run twice on the same saves, each in its own process with its own backend stand-in.</summary>
    public class RestartTests : GameTest
    {
        [Fact]
        public void ASecondStartOnTheSameSavesIsLetIn()
        {
            // Each start brings its own backend, as a player's second launch meets the server that kept the first.
            BackendStandIn.Stop();
            string saves = Path.Combine(DataRoot, "Player");

            var first = Start(saves);
            var second = Start(saves);

            Assert.Equal(0, first.exitCode);
            Assert.DoesNotContain("401", second.output);
            Assert.Equal(0, second.exitCode);
        }

        private static (int exitCode, string output) Start(string saves)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, WorkingDirectory = saves };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
            start.ArgumentList.Add("300");
            start.Environment["GAME_PERSISTENT_DATA"] = saves;
            Directory.CreateDirectory(saves);
            using var process = Process.Start(start);
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return (process.ExitCode, output);
        }
    }
}
