/*
 * Calls SpotStore and ShellCommands directly, without the host, to check name cleaning, default
 * naming and the order in which Find matches a word.
 */
using System.IO;
using Xunit;

namespace TeleportSpots.Tests
{
    public class RuleTests
    {
        [Fact]
        public void CleanNameKeepsANameOnOneLineTrimmedAndCut()
        {
            Assert.Equal("", SpotStore.CleanName(null));
            // The leading tab and trailing space are trimmed. The newline and carriage return each
            // become one space, which gives two spaces between the words.
            Assert.Equal("Home  sweet", SpotStore.CleanName("\tHome\n\rsweet "));
            // Only the 31 a's are left, so the cut falls before the b's and the spaces in front of
            // it are dropped.
            Assert.Equal(new string('a', 31), SpotStore.CleanName(new string('a', 31) + "  bbbbbbbb"));
        }

        [Fact]
        public void NextDefaultNameCountsOnPastTakenNamesInAnyCase()
        {
            // Points BepInEx's config path at the temp folder before a store is built.
            BepInEx.Paths.ConfigPath = Path.GetTempPath();
            var store = new SpotStore();
            store.Spots.Add(new Spot { Name = "spot 2" });
            // "spot 2" counts as taken even in lower case. The next default is then Spot 3, not
            // the free Spot 1.
            Assert.Equal("Spot 3", store.NextDefaultName());
        }

        [Fact]
        public void FindTakesANumberFirstThenAnExactNameThenAPrefix()
        {
            BepInEx.Paths.ConfigPath = Path.GetTempPath();
            var store = new SpotStore();
            foreach (var name in new[] { "Shop floor", "1", "Shop" })
            {
                store.Spots.Add(new Spot { Name = name });
            }
            // "1" is both the first spot's number and the second spot's name, and the number wins.
            Assert.Equal("Shop floor", ShellCommands.Find(store, "1", out _).Name);
            // An exact name, with case ignored, beats the prefix match "Shop floor".
            Assert.Equal("Shop", ShellCommands.Find(store, "SHOP", out _).Name);
            Assert.Equal("Shop floor", ShellCommands.Find(store, "shop f", out _).Name);
        }
    }
}
