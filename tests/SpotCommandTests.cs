/*
 * Drives the spot console command through the host, covering listing, saving, refusals in busy
 * states, teleporting, lookups, delete, rename, tab completion and the JSON spots file. Lines
 * starting with a slash change the game state the host keeps: position, look, named fields and
 * scene. The other lines are typed at the console. Each Run starts the host again over the same
 * folder, so the config and spots file carry over from one run to the next.
 */
using Newtonsoft.Json.Linq;
using System.IO;
using System.Linq;
using Xunit;

namespace TeleportSpots.Tests
{
    public class SpotCommandTests
    {
        [Fact]
        public void SpotAndSpotListGiveTheHintThenTheNumberedList()
        {
            using var game = new GameFolder();
            // The first "spot" finds no spots and prints the hint. The list then numbers spots
            // from 1 in the order they were saved.
            var output = game.Run("spot", "spot save Home", "spot save Shop", "spot list");
            Assert.Contains("~ No spots saved yet. spot save home saves where you're standing.", output);
            Assert.Contains("Your spots:\n   1  Home\n   2  Shop\n~ spot <name> takes you there.", output);
        }

        [Fact]
        public void SaveKeepsPlaceFacingAndCameraYawUnderTheNameOrTheNextFreeOne()
        {
            using var game = new GameFolder();
            // The unnamed save takes Spot 1. "HOME" matches Home with case ignored, so it moves
            // that spot instead of adding one.
            var output = game.Run("/move 1 2 3 90", "/look 45", "spot save", "spot save Home",
                                  "/move 4 5 6 -90", "spot save HOME", "/scene 1", "spot save Away");
            // After the switch to scene 1, saving is refused.
            Assert.Contains("Saved Spot 1.\nSaved Home.\nMoved Home to where you're standing.\n! Join a world first.", output);
            var spots = JObject.Parse(File.ReadAllText(game.SpotsFile))["Spots"];
            Assert.Equal(new object[] { "Spot 1", 1f, 2f, 3f, 90f, 45f }, Values(spots[0]));
            // A facing of -90 is stored as 270 because Quaternion.Euler wraps it: (-90 % 360 +
            // 360) % 360 = 270. The camera yaw of 45 carries over from the earlier /look.
            Assert.Equal(new object[] { "Home", 4f, 5f, 6f, 270f, 45f }, Values(spots[1]));
        }

        private static object[] Values(JToken spot) => new object[]
        {
            (string)spot["Name"], (float)spot["Position"]["x"], (float)spot["Position"]["y"], (float)spot["Position"]["z"], (float)spot["Facing"], (float)spot["CameraYaw"]
        };

        [Fact]
        public void EachBusyStateRefusesSaveAndTeleportWithItsOwnMessage()
        {
            // Each entry holds the /set that turns a busy state on, the value that turns it off
            // again, and the refusal that state should print.
            var states = new[]
            {
                ("PlayerFocusController.IsFocus true", "false", "Stand up first."),
                ("TaskManager.LockState Music", "Free", "Stop playing music first."),
                ("TaskManager.LockState Menu", "Free", "Close the open menu first."),
                ("TaskManager.IsWriting true", "false", "Close the chat first."),
                ("FishingManager.FishingState Fishing", "None", "Stop fishing first."),
                ("BasketBallManager.IsBallOnMyHand true", "false", "Let go of the ball first."),
                ("PlayerMovementController.IsStair true", "false", "Get off the stairs first."),
                ("PlayerMovementController.IsAnimation true", "false", "Wait for the animation to finish."),
                ("PlayerMovementController.GroundState InAir", "OnMesh", "Land first."),
            };
            using var game = new GameFolder();
            // For each state, set it, try both a save and a teleport, then clear it before the
            // next state.
            var lines = states.SelectMany(s => new[] { "/set " + s.Item1, "spot save Busy", "spot Home", "/set " + s.Item1.Split(' ')[0] + " " + s.Item2 });
            var output = game.Run(new[] { "spot save Home" }.Concat(lines).Append("spot save Free").ToArray());
            var expected = string.Join("\n", states.SelectMany(s => new[] { "! " + s.Item3, "! " + s.Item3 }));
            // Each refusal appears twice in order, once for the save and once for the teleport.
            // The last save succeeds, which shows every state was cleared.
            Assert.Contains(expected + "\nSaved Free.", output);
        }

        [Fact]
        public void ATeleportMovesThePlayerFollowerAndCameraAndSettlesTheTail()
        {
            using var game = new GameFolder();
            // The player moves away and turns the camera, then teleports back by the lower-case
            // name.
            var output = game.Run("/move 1 2 3 90", "/look 45", "spot save Home", "/move 9 9 9 0", "/look 0", "spot home", "/where");
            Assert.Contains("Teleported to Home.\nplayer (1.00, 2.00, 3.00) facing 90; camera yaw 45; follower (1.00, 2.00, 3.00); PreviousStateIsValid False; tail resets 1", output);

            // Home is still in the spots file from the run before. With RestoreView off, the
            // position and facing are restored but the camera keeps the /look value of 10.
            File.WriteAllLines(game.Config, new[] { "[Teleport]", "RestoreView = false" });
            output = game.Run("/look 10", "spot home", "/where");
            Assert.Contains("player (1.00, 2.00, 3.00) facing 90; camera yaw 10;", output);
        }

        [Fact]
        public void AnExactNameWinsOverAPrefixAndMissesAreExplained()
        {
            using var game = new GameFolder();
            // "shop" matches Shop exactly. "sh" matches both spots and lists them in save order.
            // "4" is past the three saved spots.
            var output = game.Run("spot save Shop floor", "spot save Shop", "spot save Home",
                                  "spot shop", "spot sh", "spot garden", "spot 4");
            Assert.Contains("Teleported to Shop.\n! 2 spots start with sh: Shop floor, Shop.\n! No spot called garden. spot lists them.\n! Pick a spot from 1 to 3.", output);
        }

        [Fact]
        public void DeleteAndRenameChangeTheListOrSayWhatIsWrong()
        {
            using var game = new GameFolder();
            // A rename needs quotes around a name with spaces. A new name of one space cleans to
            // empty. "remove" deletes like "delete" does, so the following delete finds nothing.
            var output = game.Run("spot save Shop floor", "spot save Home", "spot delete", "spot rename \"Shop floor\" Market",
                                  "spot rename Market", "spot rename Market \" \"", "spot remove home", "spot delete home", "spot");
            Assert.Contains("! Which spot? Usage: spot delete <name>\nRenamed Shop floor to Market.\n" +
                            "! Usage: spot rename <name> <new name> (put a name with spaces in \"quotes\").\n! The new name is empty.\n" +
                            "Deleted Home.\n! No spot called home. spot lists them.\nYour spots:\n   1  Market\n", output);
        }

        [Fact]
        public void TabOffersSubcommandsAndNamesStartingWithTheWord()
        {
            using var game = new GameFolder();
            // A bare tab offers the subcommands and then all names. After "h" it offers names
            // starting with that letter, case ignored. After a subcommand it offers only names.
            var output = game.Run("spot save Home", "spot save Harbour", "spot \t", "spot h\t", "spot delete ha\t");
            Assert.Contains("save  delete  rename  list  Home  Harbour\nHome  Harbour\nHarbour\n", output);
        }

        [Fact]
        public void TheFileIsWrittenOnEachChangeReadAtTheNextStartAndSetAsideWhenUnreadable()
        {
            using var game = new GameFolder();
            // The file is rewritten after every change, so the deleted Shop is gone from it.
            game.Run("spot save Home", "spot save Shop", "spot delete Shop");
            Assert.DoesNotContain("Shop", File.ReadAllText(game.SpotsFile));
            Assert.Contains("Your spots:\n   1  Home\n", game.Run("spot"));

            // The unreadable file is copied to .bad with its content unchanged, and the store
            // starts with no spots.
            File.WriteAllText(game.SpotsFile, "{ not json");
            var output = game.Run("spot");
            Assert.Contains($"Couldn't read {game.SpotsFile}, so it was copied to {game.SpotsFile}.bad", output);
            Assert.Contains("~ No spots saved yet.", output);
            Assert.Equal("{ not json", File.ReadAllText(game.SpotsFile + ".bad"));
        }
    }
}
