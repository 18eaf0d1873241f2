/*
 * Sets the mod up when BepInEx loads it. It binds the settings, applies the Harmony patches in
 * this assembly, and creates a hidden object that survives scene loads to carry the teleport
 * window. It then registers the spot command with the shared shell. The static Log and Settings
 * are assigned before anything else, because the window and the shell commands read them. The host
 * object is destroyed when the plugin is.
 */
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;

namespace TeleportSpots
{
    [BepInPlugin(PluginGuid, PluginName, PluginVersion)]
    public class Plugin : BaseUnityPlugin
    {
        public const string PluginGuid = "cylatec.ontogether.teleportspots";
        public const string PluginName = "Teleport Spots";
        public const string PluginVersion = "0.2.5";

        /// <summary>
        /// Static so patches, the window and the shell commands can log without holding the plugin
        /// instance.
        /// </summary>
        internal static BepInEx.Logging.ManualLogSource Log;
        internal static Settings Settings;

        private GameObject _host;

        private void Awake()
        {
            Log = Logger;
            Settings = new Settings(Config);

            // PatchAll applies every HarmonyPatch class in this assembly, including the input
            // patches that keep typing in the window from acting in the world.
            new Harmony(PluginGuid).PatchAll();
            OnTogetherMods.Shared.IconBar.Patch();

            // HideAndDontSave keeps the object out of the hierarchy and out of saved scenes.
            // DontDestroyOnLoad lets it, and the SpotsWindow added to it, outlive scene changes.
            _host = new GameObject("TeleportSpots");
            _host.hideFlags = HideFlags.HideAndDontSave;
            DontDestroyOnLoad(_host);
            _host.AddComponent<SpotsWindow>();

            // Puts the spot command on the shared shell's table.
            ShellCommands.Register();

            // Reads the bound key's current value, so the log names whatever key the config file
            // holds.
            Log.LogInfo($"{PluginName} {PluginVersion} loaded. Press {Settings.ToggleKey.Value} to open the teleport window.");
        }

        private void OnDestroy()
        {
            if (_host != null)
            {
                Destroy(_host);
            }
        }
    }

    /// <summary>
    /// Each entry is bound once under a section and key of the plugin's config file. Callers read
    /// Value at the moment of use, as ShellCommands.Go does with RestoreView on each teleport.
    /// </summary>
    internal sealed class Settings
    {
        public readonly ConfigEntry<KeyCode> ToggleKey;
        public readonly ConfigEntry<bool> RestoreView;
        public readonly ConfigEntry<bool> CloseAfterTeleport;
        public readonly ConfigEntry<int> VisibleRows;
        public readonly ConfigEntry<bool> ShowIcon;

        public Settings(ConfigFile config)
        {
            ToggleKey = config.Bind(
                "Keys", "ToggleKey", KeyCode.F5,
                "Opens and closes the teleport window.");

            RestoreView = config.Bind(
                "Teleport", "RestoreView", true,
                "Also turn the camera to face the way it did when you saved the spot.");

            CloseAfterTeleport = config.Bind(
                "Teleport", "CloseAfterTeleport", false,
                "Close the window after you teleport.");

            // The AcceptableValueRange makes BepInEx keep the row count between 3 and 20.
            VisibleRows = config.Bind(
                "Display", "VisibleRows", 8,
                new ConfigDescription(
                    "How many spots the window shows before it scrolls.",
                    new AcceptableValueRange<int>(3, 20)));

            ShowIcon = config.Bind(
                "Display", "ShowIcon", true,
                "Show a map pin icon in the row of mod icons at the bottom-right. Clicking it opens and closes the window.");
        }
    }
}
