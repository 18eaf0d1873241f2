using System;
using System.Diagnostics;
using System.IO;

namespace TeleportSpots.Tests
{
    /// <summary>
    /// A game folder with the plugin in its BepInEx/plugins, where the stand-in host is started as a
    /// user starts it.
    /// </summary>
    internal sealed class GameFolder : IDisposable
    {
        public readonly string Root = Directory.CreateTempSubdirectory("teleportspots").FullName;

        public GameFolder(params string[] settings)
        {
            var plugins = Directory.CreateDirectory(Path.Combine(Root, "BepInEx", "plugins")).FullName;
            foreach (var dll in new[] { "TeleportSpots.dll", "0Harmony.dll", "Newtonsoft.Json.dll" })
            {
                File.Copy(Path.Combine(AppContext.BaseDirectory, dll), Path.Combine(plugins, dll));
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Config));
            File.WriteAllLines(Config, settings);
        }

        public string Config => Path.Combine(Root, "BepInEx", "config", "cylatec.ontogether.teleportspots.cfg");

        public string SpotsFile => Path.Combine(Root, "BepInEx", "config", "TeleportSpots.json");

        /// <summary>Starts the host, gives it the lines, one frame each, and returns all it printed.</summary>
        public string Run(params string[] lines)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
            start.ArgumentList.Add(Root);
            using var host = Process.Start(start);
            var output = host.StandardOutput.ReadToEndAsync();
            foreach (var line in lines)
            {
                host.StandardInput.WriteLine(line);
            }
            host.StandardInput.Close();
            host.WaitForExit();
            return output.Result;
        }

        /// <summary>What the last frame that changed the screen drew.</summary>
        public static string LastDrawn(string output) => output.Substring(output.LastIndexOf("-- "));

        public void Dispose() => Directory.Delete(Root, true);
    }
}
