/*
 * Holds the saved spots in memory and reads and writes them as indented JSON in TeleportSpots.json
 * under BepInEx's config folder. Load replaces the list with the file's contents, cleaning each
 * name and skipping entries without a position. Save rebuilds the file from the list and reports
 * failure as false instead of throwing. The private SpotFile, SavedSpot and SavedPosition classes
 * give the file its shape. Vector3 is copied field by field, so the file holds plain x, y and z
 * numbers.
 */
using BepInEx;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace TeleportSpots
{
    /// <summary>
    /// The saved spots, kept as JSON in BepInEx's config folder.
    /// </summary>
    internal sealed class SpotStore
    {
        /// <summary>
        /// CleanName cuts longer names to this many characters.
        /// </summary>
        public const int MaxNameLength = 32;

        /// <summary>
        /// The reference is readonly, but ShellCommands adds, removes and replaces entries
        /// directly, then calls Save.
        /// </summary>
        public readonly List<Spot> Spots = new List<Spot>();

        public string FilePath { get; } = Path.Combine(Paths.ConfigPath, "TeleportSpots.json");

        public void Load()
        {
            // Clearing first means a missing file, an empty file or one without a spots list all
            // leave no spots.
            Spots.Clear();
            if (!File.Exists(FilePath))
            {
                return;
            }
            try
            {
                var file = JsonConvert.DeserializeObject<SpotFile>(File.ReadAllText(FilePath));
                if (file?.Spots == null)
                {
                    return;
                }
                foreach (var saved in file.Spots)
                {
                    // Entries without a position are dropped rather than placed at the origin.
                    if (saved?.Position == null)
                    {
                        continue;
                    }
                    var spot = new Spot
                    {
                        Name = CleanName(saved.Name),
                        Position = new Vector3(saved.Position.x, saved.Position.y, saved.Position.z),
                        Facing = saved.Facing,
                        CameraYaw = saved.CameraYaw
                    };
                    // NextDefaultName counts the spots loaded so far. For example, a nameless
                    // third entry becomes Spot 3 unless that name is already taken.
                    if (spot.Name.Length == 0)
                    {
                        spot.Name = NextDefaultName();
                    }
                    Spots.Add(spot);
                }
                Plugin.Log.LogInfo($"Loaded {Spots.Count} teleport spots.");
            }
            catch (Exception e)
            {
                // Keep the unreadable file aside, so the next save doesn't lose what was in it.
                var bad = FilePath + ".bad";
                Plugin.Log.LogError("Couldn't read " + FilePath + ", so it was copied to " + bad + ": " + e.Message);
                try
                {
                    // Overwrites any earlier .bad copy, so only the latest unreadable file is
                    // kept.
                    File.Copy(FilePath, bad, true);
                }
                catch (Exception copyError)
                {
                    Plugin.Log.LogError(copyError);
                }
            }
        }

        public bool Save()
        {
            try
            {
                var file = new SpotFile();
                foreach (var spot in Spots)
                {
                    file.Spots.Add(new SavedSpot
                    {
                        Name = spot.Name,
                        Position = new SavedPosition { x = spot.Position.x, y = spot.Position.y, z = spot.Position.z },
                        Facing = spot.Facing,
                        CameraYaw = spot.CameraYaw
                    });
                }
                // Writes the whole list each time, replacing the file's previous contents.
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(file, Formatting.Indented));
                return true;
            }
            catch (Exception e)
            {
                Plugin.Log.LogError($"Couldn't save teleport spots to {FilePath}: {e}");
                return false;
            }
        }

        /// <summary>
        /// "Spot n", counting up from one past the number of spots until the name is free.
        /// </summary>
        public string NextDefaultName()
        {
            // Example: with three spots it tries Spot 4, then Spot 5 if that's taken. The match is
            // case-insensitive, like the one ShellCommands.Save makes.
            var number = Spots.Count + 1;
            // This ends within Count + 1 tries. The Count existing names can fill at most Count of
            // the numbers from Count + 1 upward.
            while (true)
            {
                var name = "Spot " + number;
                if (!Spots.Exists(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)))
                {
                    return name;
                }
                number++;
            }
        }

        /// <summary>
        /// Control characters become spaces, the ends are trimmed, and the name is cut to the longest allowed.
        /// </summary>
        public static string CleanName(string name)
        {
            // Null and empty both become "", which callers treat as no name.
            if (string.IsNullOrEmpty(name))
            {
                return "";
            }
            var text = new StringBuilder(name.Length);
            foreach (var c in name)
            {
                text.Append(char.IsControl(c) ? ' ' : c);
            }
            var cleaned = text.ToString().Trim();
            if (cleaned.Length <= MaxNameLength)
            {
                return cleaned;
            }
            // TrimEnd after the cut means a cut at a space leaves no trailing space, so the result
            // can be shorter than 32.
            return cleaned.Substring(0, MaxNameLength).TrimEnd();
        }

        private sealed class SpotFile
        {
            /// <summary>
            /// Written into every file; Load does not read it back.
            /// </summary>
            public int Version = 1;
            public List<SavedSpot> Spots = new List<SavedSpot>();
        }

        private sealed class SavedSpot
        {
            public string Name;
            public SavedPosition Position;
            public float Facing;
            public float CameraYaw;
        }

        private sealed class SavedPosition
        {
            public float x;
            public float y;
            public float z;
        }
    }
}
