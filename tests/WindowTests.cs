/*
 * Drives the teleport window through the host, covering the toggle key, the scrolling list, clicks
 * on spots, the name field and Save button, the status line, and what the game's own input sees
 * while the window holds keys and clicks. The host prints a "-- drawn --" block for frames that
 * change the screen. Opened and GameFolder.LastDrawn read those blocks.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace TeleportSpots.Tests
{
    public class WindowTests
    {
        /// <summary>
        /// Counts drawn frames in which the window heading comes on the second line after the
        /// marker.
        /// </summary>
        private static int Opened(string output) => Regex.Matches(output, "-- drawn --\n[^\n]*\n== Teleport Spots ==").Count;

        [Fact]
        public void TheToggleKeyOpensAndClosesTheWindowButNotWhileTheConsoleTypes()
        {
            using var game = new GameFolder();
            // F5 opens and then closes the window. After "spot" is typed at the console, the next
            // F5 does not open it, so it opened only once.
            var output = game.Run("/press F5", "/press F5", "spot", "/press F5");
            Assert.Equal(1, Opened(output));
            // After an empty frame following the typed command, F5 opens the window again.
            Assert.Equal(2, Opened(output + game.Run("spot", "", "/press F5")));
        }

        [Fact]
        public void TheListShowsVisibleRowsOfSpotsThenScrolls()
        {
            using var game = new GameFolder();
            var save = new string[10];
            System.Array.Fill(save, "spot save");
            // Ten unnamed saves make Spot 1 to Spot 10. With the default of 8 visible rows, the
            // window shows eight and notes the two below.
            var output = GameFolder.LastDrawn(game.Run(save) + game.Run("/press F5"));
            Assert.Contains("  [1  Spot 1]\n", output);
            Assert.Contains("  [8  Spot 8]\n  (scrolls: 2 more below)\n", output);
        }

        [Fact]
        public void AClickOnASpotTeleportsAndClosesTheWindowOnlyWithCloseAfterTeleport()
        {
            using var game = new GameFolder();
            // The row button is clicked by its label, and the window stays open with the result on
            // its status line.
            var output = game.Run("/move 1 2 3 0", "spot save Home", "/move 9 9 9 0", "", "/press F5", "/click 1  Home", "/where");
            Assert.Contains("player (1.00, 2.00, 3.00)", output);
            Assert.Contains("== Teleport Spots ==", GameFolder.LastDrawn(output));
            Assert.Contains("  Teleported to Home.", GameFolder.LastDrawn(output));

            // With CloseAfterTeleport on, the same click also closes the window.
            File.WriteAllLines(game.Config, new[] { "[Teleport]", "CloseAfterTeleport = true" });
            output = game.Run("/press F5", "/click 1  Home", "");
            Assert.DoesNotContain("== Teleport Spots ==", GameFolder.LastDrawn(output));
        }

        [Fact]
        public void TheNameFieldSavesWithTheButtonOrEnterAndAnEmptyNameTakesTheNextDefault()
        {
            using var game = new GameFolder();
            // Save with an empty field takes Spot 1. The field keeps "Home" after saving, so
            // typing " 2" makes "Home 2", which Enter saves as the third spot.
            var output = game.Run("/press F5", "/click Save", "/click Spot name", "/type Home", "/click Save",
                                  "/click Spot name", "/type  2", "/press Return");
            Assert.Contains("  [Save]\n  Saved Spot 1.", output);
            Assert.Contains("  [Save]\n  Saved Home.", output);
            Assert.Contains("  [3  Home 2]\n  Spot name: [Home 2] (focused)\n  [Save]\n  Saved Home 2.", output);
        }

        [Fact]
        public void ABusyRefusalShowsInTheStatusLine()
        {
            using var game = new GameFolder();
            var output = game.Run("/set TaskManager.LockState Music", "/press F5", "/click Save");
            // The busy refusal goes to the window's status line, prefixed with "!" as in the
            // console.
            Assert.Contains("  [Save]\n  ! Stop playing music first.", output);
        }

        [Fact]
        public void TheNameFieldHoldsTheKeysAndTheOpenWindowTakesClicksOverIt()
        {
            using var game = new GameFolder();
            // Focus on the name field; Enter; the toggle key, held by the field; clicks over the window,
            // beside it, and where it was once closed.
            var output = game.Run("/press F5", "/click Spot name", "/press Return", "/press F5", "/mouse 100 100", "/mouse 1000 1000", "/press F5", "/mouse 100 100");
            const string Saw = "InputManager saw Enter down False, Enter up False, ";
            // In the two frames where the focused field holds Enter and F5, IsCancelInputs is
            // True. A click over the open window does not reach the game, while a click beside it
            // and a click after it has closed do. Enter never reaches the game in these frames.
            Assert.Equal(new[]
            {
                Saw + "left click False; IsCancelInputs() True",
                Saw + "left click False; IsCancelInputs() True",
                Saw + "left click False; IsCancelInputs() False",
                Saw + "left click True; IsCancelInputs() False",
                Saw + "left click True; IsCancelInputs() False",
            }, output.Split('\n').Where(l => l.StartsWith("InputManager saw")));
        }
    }
}
