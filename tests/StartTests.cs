/*
 * Checks startup through the host: the plugin's load message, its window and help line, the
 * settings file it writes with default values, and that edits to that file take effect at the next
 * start.
 */
using System.IO;
using Xunit;

namespace TeleportSpots.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheHostLoadsThePluginWhichWritesItsSettingsAndPutsItsWindowAndCommandInPlace()
        {
            using var game = new GameFolder();
            // F5 is the default toggle key, and help lists the spot command's usage.
            var output = game.Run("/press F5", "help");
            Assert.Contains("[Info   :Teleport Spots] Teleport Spots 0.2.5 loaded. Press F5 to open the teleport window.", output);
            Assert.Contains("== Teleport Spots ==", output);
            Assert.Contains("Teleport Spots: spot [name | save <name> | delete <name> | rename <name> <new name>]", output);
            var settings = File.ReadAllText(game.Config);
            // Each of these default values is written into the new config file.
            foreach (var line in new[] { "ToggleKey = F5", "RestoreView = True", "CloseAfterTeleport = False", "VisibleRows = 8", "ShowIcon = True" })
            {
                Assert.Contains(line, settings);
            }
        }

        [Fact]
        public void TheNextStartTakesTheEditedToggleKeyAndHoldsVisibleRowsInItsRange()
        {
            using var game = new GameFolder();
            // A run with no input still starts the plugin, which writes the default config.
            game.Run();
            File.WriteAllText(game.Config, File.ReadAllText(game.Config).Replace("ToggleKey = F5", "ToggleKey = F6").Replace("VisibleRows = 8", "VisibleRows = 50"));
            // F6 opens and closes the window; F5 then leaves it closed.
            var output = game.Run("/press F6", "/press F6", "/press F5");
            Assert.Contains("Press F6 to open", output);
            Assert.Contains("== Teleport Spots ==", output);
            // F6 opened and then closed the window, and F5 no longer toggles it, so the frame
            // drawn last has no heading.
            Assert.DoesNotContain("== Teleport Spots ==", GameFolder.LastDrawn(output));
            // The out-of-range 50 is written back as 20.
            Assert.Contains("VisibleRows = 20", File.ReadAllText(game.Config));
        }
    }
}
