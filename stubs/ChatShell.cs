// Stand-in for the chat shell, the other mod that runs the commands mods put on ShellLink's table,
// which it reads from the AppDomain by its key.
using System;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

internal static class ChatShell
{
    private const string CommandsKey = "OnTogetherMods.BubbleShell.Commands";
    private const string TypingKey = "OnTogetherMods.BubbleShell.TypingFrame";

    /// <summary>
    /// Runs a typed line and returns what to print: a command's reply, or with a Tab at the end the
    /// suggestions for the word being completed.
    /// </summary>
    public static string Type(string line)
    {
        AppDomain.CurrentDomain.SetData(TypingKey, Time.frameCount);
        var table = AppDomain.CurrentDomain.GetData(CommandsKey) as Hashtable ?? new Hashtable();
        var complete = line.EndsWith("\t");
        // A "quoted name" is one word.
        var words = Regex.Matches(line, "\"([^\"]*)\"|\\S+").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToList();
        if (words.Count == 0)
        {
            return null;
        }
        if (words[0].ToLowerInvariant() == "help")
        {
            return string.Join("\n", table.Keys.Cast<string>().OrderBy(k => k).Select(k => (object[])table[k]).Select(e => $"{e[0]}: {e[1]}\n  {e[2]}"));
        }
        if (!(table[words[0].ToLowerInvariant()] is object[] entry))
        {
            return $"Unknown command {words[0]}. help lists them.";
        }
        if (!complete)
        {
            return ((Func<string[], string>)entry[3])(words.Skip(1).ToArray());
        }
        if (words.Count == 1 || char.IsWhiteSpace(line[line.Length - 2]))
        {
            words.Add("");
        }
        var args = words.Skip(1).ToArray();
        var offered = (entry[4] as Func<string[], int, string[]>)?.Invoke(args, args.Length - 1) ?? new string[0];
        return string.Join("  ", offered.Where(o => o.StartsWith(args[args.Length - 1], StringComparison.OrdinalIgnoreCase)));
    }
}
