/*
 * Checks the icon row through the host, with the pin drawn near the screen's bottom right, clicks
 * on it opening and closing the window, and a second mod sharing one host object and one row. Each
 * test builds a fresh game folder and runs the host with input lines, one frame each. The second
 * mod is this test assembly copied into the plugins folder.
 */
using BepInEx;
using OnTogetherMods.Shared;
using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace TeleportSpots.Tests
{
    public class IconBarTests
    {
        [Fact]
        public void ThePinIsDrawnAtTheBottomRightOnlyWhileShowIconIsOn()
        {
            using var game = new GameFolder();
            // On the 1920x1080 screen a 32-pixel pin at x 1884 leaves 4 pixels between its right
            // edge and the edge of the screen.
            Assert.Contains("(Teleport Spots) at 1884,1044 32x32", game.Run(""));
            // The config now holds only this setting, and the next start reads it.
            File.WriteAllLines(game.Config, new[] { "[Display]", "ShowIcon = false" });
            Assert.DoesNotContain("(Teleport Spots)", game.Run(""));
        }

        [Fact]
        public void ClickingThePinOpensAndClosesTheWindow()
        {
            using var game = new GameFolder();
            var output = game.Run("", "/click Teleport Spots");
            Assert.Contains("== Teleport Spots ==", GameFolder.LastDrawn(output));
            // The first click opens the window and the second closes it, so the frame drawn last
            // has no heading.
            output = game.Run("", "/click Teleport Spots", "/click Teleport Spots");
            Assert.DoesNotContain("== Teleport Spots ==", GameFolder.LastDrawn(output));
        }

        [Fact]
        public void TwoModsShareOneHostAndOneRow()
        {
            using var game = new GameFolder();
            // This assembly, with the shared files compiled in, is the other mod; it loads first.
            File.Copy(typeof(OtherMod).Assembly.Location, Path.Combine(game.Root, "BepInEx", "plugins", "OtherMod.dll"));
            var output = game.Run("");
            Assert.Contains("[Info   : Other Mod] one host", output);
            // Other Mod loads first and takes the 1884 slot. Teleport Spots comes next, 36 pixels
            // further left at 1848, which is one pin width plus the 4-pixel gap.
            Assert.Contains("(Other Mod) at 1884,1044 32x32\n(Teleport Spots) at 1848,1044 32x32", output);
        }
    }

    [BepInPlugin("tests.othermod", "Other Mod", "1.0")]
    public class OtherMod : BaseUnityPlugin
    {
        /// <summary>
        /// The object stored under IconBar.HostKey right after this mod's Awake, kept to compare
        /// with later frames.
        /// </summary>
        private object _host;

        private void Awake()
        {
            IconBar.Patch();
            _host = AppDomain.CurrentDomain.GetData(IconBar.HostKey);
            IconBar.Add("OtherMod", new Texture2D(16, 16), "Other Mod", () => true, () => { });
        }

        private void Update()
        {
            // Logs "one host" only while the object under HostKey is still the same reference,
            // which means the later plugin reused it rather than replacing it.
            Logger.LogInfo(ReferenceEquals(_host, AppDomain.CurrentDomain.GetData(IconBar.HostKey)) ? "one host" : "a second host");
        }
    }
}
