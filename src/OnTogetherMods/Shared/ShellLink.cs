using System;
using System.Collections;
using UnityEngine;

namespace OnTogetherMods.Shared
{
    /// <summary>
    /// How the shared shell meets the mods behind it: a mod only calls Add, and the shell reads the
    /// table from the domain both load into.
    /// </summary>
    internal static class ShellLink
    {
        // The table's name on the domain both mods load into.
        public const string CommandsKey = "OnTogetherMods.BubbleShell.Commands";

        // What each entry of the table's entries is.
        public const int ModIndex = 0;         // the window's heading for it
        public const int UsageIndex = 1;       // the usage line
        public const int HelpIndex = 2;        // one sentence for help
        public const int RunIndex = 3;         // string[] args -> the bubble's reply
        public const int CompleteIndex = 4;    // string[] args, index -> suggestions (may be null)
        /// <summary>
        /// Every entry is built with exactly this many slots, in the index order above.
        /// </summary>
        public const int Size = 5;

        // A running count of hand-backs, on the same domain as everything else this mod shares.
        public const string HandBackKey = "OnTogetherMods.BubbleShell.HandBack";

        // The frame on which the console last marked itself as typing; it counts as typing for that frame and the next.
        public const string TypingKey = "OnTogetherMods.BubbleShell.TypingFrame";

        /// <summary>
        /// Put one of this mod's commands into the table, keyed by its lower-case name.
        /// </summary>
        public static void Add(string name, string mod, string usage, string help, Func<string[], string> run, Func<string[], int, string[]> complete = null)
        {
            // The array's order must follow ModIndex through CompleteIndex. A name already in the
            // table, in any letter case, is replaced.
            Table()[name.ToLowerInvariant()] = new object[] { mod, usage, help, run, complete };
        }

        public static void HandBackKeys()
        {
            // A missing value, or one that isn't an int, starts the count at zero.
            int count = AppDomain.CurrentDomain.GetData(HandBackKey) is int stored ? stored : 0;
            AppDomain.CurrentDomain.SetData(HandBackKey, count + 1);
        }

        public static int HandBackCount
        {
            get
            {
                // A missing value, or one that isn't an int, counts as zero.
                return AppDomain.CurrentDomain.GetData(HandBackKey) is int count ? count : 0;
            }
        }
        public static bool ConsoleTyping
        {
            get
            {
                if (AppDomain.CurrentDomain.GetData(TypingKey) is int frame)
                {
                    // Example: marked on frame 100, this is true on frames 100 and 101 and false
                    // from frame 102.
                    return Time.frameCount - frame <= 1;
                }

                return false;
            }
        }
        /// <summary>
        /// Has to be called again every frame while typing, since each mark lasts only one more
        /// frame.
        /// </summary>
        public static void MarkConsoleTyping()
        {
            AppDomain.CurrentDomain.SetData(TypingKey, Time.frameCount);
        }


        /// <summary>
        /// Data on the AppDomain is seen by every assembly loaded into it, so separate mods reach
        /// the same table by its name alone.
        /// </summary>
        public static Hashtable Table()
        {
            var commands = AppDomain.CurrentDomain.GetData(CommandsKey) as Hashtable;
            // The first caller, from whichever mod, creates and publishes the table, and later
            // callers get that same instance.
            if (commands is null)
            {
                commands = new Hashtable();
                AppDomain.CurrentDomain.SetData(CommandsKey, commands);
            }

            return commands;
        }
    }
}
