/*
 * Gives the shared shell a spot command that lists, saves, deletes, renames and teleports to saved
 * spots. Register hands Run and Complete to ShellLink.Add. Run dispatches on the first word, and
 * every path returns the bubble's reply, starting with ! for errors and ~ for hints. Find resolves
 * spots from a number or a name. Game.WhyBusy is checked before saving or teleporting. Every
 * change to the list goes through Saved, so it is written to disk before the reply is given.
 */
using OnTogetherMods.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine.SceneManagement;

namespace TeleportSpots
{
    /// <summary>
    /// The spot command, put on the shared shell's table.
    /// </summary>
    internal static class ShellCommands
    {
        /// <summary>
        /// Channel only looks up the text channel manager while the active scene has this build
        /// index. In any other scene, saving and teleporting answer Join a world first.
        /// </summary>
        private const int WorldScene = 2;

        public static void Register()
        {
            ShellLink.Add("spot", "Teleport Spots",
                          "spot [name | save <name> | delete <name> | rename <name> <new name>]",
                          "spot lists your saved spots. spot home teleports you to the spot called home (or its number). " +
                          "spot save home saves where you're standing as home (moving it, if you had one already); " +
                          "spot delete home and spot rename home house change the list.",
                          Run, Complete);
        }

        /// <summary>
        /// The shell passes the words already split, so a multi-word name is rejoined with single
        /// spaces. For example, spot save my house passes my house to Save. A first word that is
        /// not a subcommand is taken as a spot to go to, so a spot called save, list or delete can
        /// only be reached by its number.
        /// </summary>
        private static string Run(string[] args)
        {
            var store = SpotsWindow.Store;
            if (store is null)
            {
                return "! Teleport Spots isn't ready yet.";
            }
            if ((args.Length == 0) || Is(args[0], "list"))
            {
                return List(store);
            }
            if (Is(args[0], "save"))
            {
                // With nothing after save, the joined name is empty, and Save falls back to
                // NextDefaultName.
                return Save(store, string.Join(" ", args, 1, args.Length - 1));
            }
            if (Is(args[0], "delete") || Is(args[0], "remove"))
            {
                if (args.Length < 2)
                {
                    return "! Which spot? Usage: spot delete <name>";
                }
                // Delete takes every remaining word as the name, so spot delete my house needs no
                // quotes.
                var target = Find(store, string.Join(" ", args, 1, args.Length - 1), out string why);
                if (target is null)
                {
                    return "! " + why;
                }
                store.Spots.Remove(target);
                return Saved(store, $"Deleted {target.Name}.");
            }
            if (Is(args[0], "rename"))
            {
                if (args.Length < 3)
                {
                    return "! Usage: spot rename <name> <new name> (put a name with spaces in \"quotes\").";
                }
                // Only the second word names the target, so an old name with spaces must arrive as
                // one argument. All later words form the new name.
                var target = Find(store, args[1], out string why);
                if (target is null)
                {
                    return "! " + why;
                }
                // The new name goes through the same cleaning as saved names, so control
                // characters and names over 32 characters are handled alike.
                var named = SpotStore.CleanName(string.Join(" ", args, 2, args.Length - 2));
                if (named.Length == 0)
                {
                    return "! The new name is empty.";
                }
                var old = target.Name;
                target.Name = named;
                return Saved(store, $"Renamed {old} to {named}.");
            }
            return Go(store, string.Join(" ", args));
        }

        /// <summary>
        /// The numbers shown are the 1-based positions that Find accepts. The format {i + 1,2}
        /// right-aligns them in two columns, e.g. " 3" and "12", so the names line up.
        /// </summary>
        private static string List(SpotStore store)
        {
            if (store.Spots.Count == 0)
            {
                return "~ No spots saved yet. spot save home saves where you're standing.";
            }
            var text = new StringBuilder("Your spots:");
            for (var i = 0; i < store.Spots.Count; i++)
            {
                text.Append('\n').Append($"  {i + 1,2}  {store.Spots[i].Name}");
            }
            text.Append("\n~ spot <name> takes you there.");
            return text.ToString();
        }

        /// <summary>
        /// Resolves the name before checking the world. A mistyped name is therefore reported even
        /// outside a world, and the busy check runs only for a real target.
        /// </summary>
        internal static string Go(SpotStore store, string typed)
        {
            var spot = Find(store, typed, out string why);
            if (spot is null)
            {
                return "! " + why;
            }
            var channel = Channel();
            if (channel == null)
            {
                return "! Join a world first.";
            }
            var busy = Game.WhyBusy(channel);
            if (busy is not null)
            {
                return "! " + busy + ".";
            }
            Game.Teleport(channel.MainMovementController, spot, Plugin.Settings.RestoreView.Value);
            return $"Teleported to {spot.Name}.";
        }

        /// <summary>
        /// The world and busy checks come before the capture, so a spot is never taken while
        /// seated, fishing or in the air. A name matching an existing spot case-insensitively
        /// replaces it in place. For example, save HOME with Home already saved moves Home and
        /// keeps it spelled Home.
        /// </summary>
        internal static string Save(SpotStore store, string typed)
        {
            var channel = Channel();
            if (channel == null)
            {
                return "! Join a world first.";
            }
            var busy = Game.WhyBusy(channel);
            if (busy is not null)
            {
                return "! " + busy + ".";
            }
            var name = SpotStore.CleanName(typed);
            if (name.Length == 0)
            {
                name = store.NextDefaultName();
            }
            var spot = Game.Capture(channel.MainMovementController, name);
            var existing = store.Spots.FindIndex(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
            if (existing >= 0)
            {
                // The spot keeps its place in the list and its name as it was written.
                spot.Name = store.Spots[existing].Name;
                store.Spots[existing] = spot;
                return Saved(store, $"Moved {spot.Name} to where you're standing.");
            }
            store.Spots.Add(spot);
            return Saved(store, $"Saved {name}.");
        }

        /// <summary>
        /// The list in memory has already changed when this runs. A failed write leaves memory and
        /// file different until a later save succeeds.
        /// </summary>
        private static string Saved(SpotStore store, string message)
        {
            if (!store.Save())
            {
                return "! Couldn't save the spots file. See the BepInEx log.";
            }
            return message;
        }

        /// <summary>
        /// Tries, in order: an empty list, a number, an exact name, then a name prefix, all
        /// case-insensitive. Because numbers are tried first, a spot named 7 is read as position 7.
        /// Example: with Shop and Shop floor saved, shop picks Shop exactly, while sho matches both
        /// and lists them.
        /// </summary>
        internal static Spot Find(SpotStore store, string typed, out string why)
        {
            why = null;
            var spots = store.Spots;
            if (spots.Count == 0)
            {
                why = "No spots saved yet. spot save home saves where you're standing.";
                return null;
            }
            if (int.TryParse(typed, out int position))
            {
                if ((position >= 1) && (position <= spots.Count))
                {
                    return spots[position - 1];
                }
                why = $"Pick a spot from 1 to {spots.Count}.";
                return null;
            }
            // An exact name wins over a name that merely starts with it, so a spot called Shop is not hidden
            // behind one called Shop floor.
            bool SameName(Spot s) => string.Equals(s.Name, typed, StringComparison.OrdinalIgnoreCase);
            bool StartsWith(Spot s) => s.Name.StartsWith(typed, StringComparison.OrdinalIgnoreCase);
            // A stage with no matches falls through to the next. Only a single match is returned,
            // and several matches stop the search with their names.
            foreach (var match in new Func<Spot, bool>[] { SameName, StartsWith })
            {
                var found = spots.FindAll(s => match(s));
                if (found.Count == 1)
                {
                    return found[0];
                }
                if (found.Count > 1)
                {
                    why = $"{found.Count} spots start with {typed}: {string.Join(", ", found.ConvertAll(s => s.Name))}.";
                    return null;
                }
            }
            why = "No spot called " + typed + ". spot lists them.";
            return null;
        }

        private static TextChannelManager Channel()
        {
            // Outside the world scene this returns null rather than a manager left from another
            // scene.
            return SceneManager.GetActiveScene().buildIndex == WorldScene ? NetworkSingleton<TextChannelManager>.I : null;
        }

        private static bool Is(string word, string expected)
        {
            return string.Equals(word, expected, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// At the first word it offers the subcommands followed by every spot name. After delete,
        /// rename or save it offers the names. Anywhere else it returns null, for no suggestions.
        /// </summary>
        private static string[] Complete(string[] args, int index)
        {
            var store = SpotsWindow.Store;
            var names = (store is not null) ? store.Spots.ConvertAll(s => s.Name) : new List<string>();
            if (index == 0)
            {
                return new[] { "save", "delete", "rename", "list" }.Concat(names).ToArray();
            }
            if (index == 1 && args.Length > 0 &&
                (Is(args[0], "delete") || Is(args[0], "rename") || Is(args[0], "save")))
            {
                return names.ToArray();
            }
            return null;
        }
    }
}
