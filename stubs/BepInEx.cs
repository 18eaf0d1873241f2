// Stand-in for BepInEx: the plugin attribute and base class, Paths, logging to the console, and the
// config file, kept as BepInEx keeps it in BepInEx/config/<GUID>.cfg.
using BepInEx.Configuration;
using BepInEx.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }

        public string GUID { get; }

        public string Name { get; }

        public string Version { get; }
    }

    public static class Paths
    {
        public static string ConfigPath { get; set; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            var info = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"), info);
        }

        public ManualLogSource Logger { get; }

        public ConfigFile Config { get; }
    }
}

namespace BepInEx.Logging
{
    public sealed class ManualLogSource
    {
        private readonly string sourceName;

        public ManualLogSource(string sourceName) => this.sourceName = sourceName;

        /// <summary>
        /// Writes straight to standard output, where BepInEx hands each entry to its log listeners,
        /// such as the console and the log file.
        /// </summary>
        public void LogInfo(object data) => Console.WriteLine($"[Info   :{sourceName,10}] {data}");

        public void LogError(object data) => Console.WriteLine($"[Error  :{sourceName,10}] {data}");
    }
}

namespace BepInEx.Configuration
{
    public sealed class ConfigFile
    {
        private readonly string path;
        private readonly BepInPlugin owner;
        private readonly Dictionary<string, string> inFile = new Dictionary<string, string>();
        private readonly List<ConfigEntryBase> entries = new List<ConfigEntryBase>();

        /// <summary>Reads the `Key = Value` lines under each [Section] of the file, if there is one.</summary>
        internal ConfigFile(string path, BepInPlugin owner)
        {
            this.path = path;
            this.owner = owner;
            var section = "";
            foreach (var line in File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Trim()) : new string[0])
            {
                var equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2);
                }
                else if (!line.StartsWith("#") && equals > 0)
                {
                    inFile[section + "." + line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                }
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(section, key, defaultValue, new ConfigDescription(description));

        /// <summary>Takes the file's value where it has one that reads as a T, else the default, and writes the file.</summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            var entry = new ConfigEntry<T>(section, key, defaultValue, configDescription);
            if (inFile.TryGetValue(section + "." + key, out var text))
            {
                try
                {
                    entry.Value = (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(text);
                }
                catch (Exception)
                {
                    // An unreadable value keeps the default, as BepInEx does.
                }
            }
            entries.Add(entry);
            Save();
            return entry;
        }

        private void Save()
        {
            // Keys read from the file but never bound are dropped when saving, where BepInEx
            // writes them back; this stub also omits the "# Setting type:" line that BepInEx
            // writes for each entry.
            var text = new List<string> { $"## Settings file was created by plugin {owner.Name} v{owner.Version}", $"## Plugin GUID: {owner.GUID}" };
            foreach (var section in entries.GroupBy(e => e.Section).OrderBy(g => g.Key, StringComparer.Ordinal))
            {
                text.Add("");
                text.Add($"[{section.Key}]");
                foreach (var entry in section)
                {
                    text.Add("");
                    text.Add("## " + entry.Description.Description);
                    text.Add("# Default value: " + Write(entry.DefaultValue));
                    if (entry.Description.AcceptableValues != null)
                    {
                        text.Add("# Acceptable value range: " + entry.Description.AcceptableValues.ToDescriptionString());
                    }
                    text.Add($"{entry.Key} = {Write(entry.BoxedValue)}");
                }
            }
            File.WriteAllLines(path, text);
        }

        private static string Write(object value) => TypeDescriptor.GetConverter(value).ConvertToInvariantString(value);
    }

    public abstract class ConfigEntryBase
    {
        internal string Section, Key;
        internal object DefaultValue;
        internal ConfigDescription Description;

        internal abstract object BoxedValue { get; }
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T value;

        internal ConfigEntry(string section, string key, T defaultValue, ConfigDescription description)
        {
            Section = section;
            Key = key;
            DefaultValue = defaultValue;
            Description = description;
            Value = defaultValue;
        }

        /// <summary>Held inside the entry's acceptable values.</summary>
        public T Value
        {
            get => value;
            // Setting a value here neither saves the file nor raises SettingChanged, as BepInEx's
            // entry does.
            set => this.value = Description.AcceptableValues is null ? value : (T)Description.AcceptableValues.Clamp(value);
        }

        internal override object BoxedValue => value;
    }

    public sealed class ConfigDescription
    {
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null)
        {
            Description = description;
            AcceptableValues = acceptableValues;
        }

        public string Description { get; }

        public AcceptableValueBase AcceptableValues { get; }
    }

    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);

        public abstract string ToDescriptionString();
    }

    public sealed class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        /// <summary>
        /// Any pair is accepted here, where BepInEx throws unless the minimum is below the maximum.
        /// </summary>
        public AcceptableValueRange(T minValue, T maxValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public T MinValue { get; }

        public T MaxValue { get; }

        public override object Clamp(object value) =>
            MinValue.CompareTo(value) > 0 ? MinValue : MaxValue.CompareTo(value) < 0 ? MaxValue : value;

        public override string ToDescriptionString() => $"From {MinValue} to {MaxValue}";
    }
}
