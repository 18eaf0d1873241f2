using System;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace OnTogetherMods.Shared
{
    /// <summary>
    /// The row of mod icons at the bottom-right of the screen. Every mod compiles this file in, so what
    /// they share lives on the domain they all load into, under the keys below.
    /// </summary>
    internal static class IconBar
    {
        // The object whose IconBarHost draws the bar, one for all mods.
        public const string HostKey = "OnTogetherMods.IconBar.Host";

        // The icons, keyed by name.
        public const string IconsKey = "OnTogetherMods.IconBar.Icons";

        // What each entry of the icons is.
        public const int TextureIndex = 0;     // Texture2D
        public const int TooltipIndex = 1;     // string
        public const int ShownIndex = 2;       // Func<bool>: whether the icon is drawn now
        public const int ClickIndex = 3;       // Action: what a click does

        // Icons are this many pixels square, with this gap between them and from the screen's edges.
        private const float Size = 32f;
        private const float Gap = 4f;

        /// <summary>
        /// Puts the bar's host in place, unless another mod, or an earlier call, already did.
        /// </summary>
        public static void Patch()
        {
            if (AppDomain.CurrentDomain.GetData(HostKey) != null)
            {
                return;
            }
            var host = new GameObject("OnTogetherMods.IconBar");
            // Hidden, never saved with a scene, and kept across scene loads.
            host.hideFlags = HideFlags.HideAndDontSave;
            UnityEngine.Object.DontDestroyOnLoad(host);
            host.AddComponent<IconBarHost>();
            AppDomain.CurrentDomain.SetData(HostKey, host);
        }

        /// <summary>
        /// Put one of this mod's icons on the bar. An icon already there under the same name is replaced.
        /// </summary>
        public static void Add(string name, Texture2D texture, string tooltip, Func<bool> shown, Action click)
        {
            // The array's order must follow TextureIndex through ClickIndex.
            Icons()[name] = new object[] { texture, tooltip, shown, click };
        }

        /// <summary>
        /// Draws the shown icons in a row from the bottom-right corner, and runs the click of the one
        /// clicked. A host that isn't the one on the domain draws nothing.
        /// </summary>
        public static void HostGUI(GameObject host)
        {
            if (!ReferenceEquals(AppDomain.CurrentDomain.GetData(HostKey), host))
            {
                return;
            }
            var icons = Icons();
            var x = Screen.width - Gap - Size;
            // In order of name, so the row doesn't depend on which mod loaded first.
            foreach (var name in icons.Keys.Cast<string>().OrderBy(n => n, StringComparer.Ordinal))
            {
                var icon = (object[])icons[name];
                if (!((Func<bool>)icon[ShownIndex])())
                {
                    continue;
                }
                var position = new Rect(x, Screen.height - Gap - Size, Size, Size);
                if (GUI.Button(position, new GUIContent((Texture2D)icon[TextureIndex], (string)icon[TooltipIndex])))
                {
                    ((Action)icon[ClickIndex])();
                }
                x -= Size + Gap;
            }
        }

        /// <summary>
        /// Forgets the host, so the next Patch puts a new one in place.
        /// </summary>
        public static void HostDestroyed()
        {
            AppDomain.CurrentDomain.SetData(HostKey, null);
        }

        /// <summary>
        /// The first caller, from whichever mod, creates and publishes the icons; later callers get
        /// that same instance.
        /// </summary>
        private static Hashtable Icons()
        {
            var icons = AppDomain.CurrentDomain.GetData(IconsKey) as Hashtable;
            if (icons is null)
            {
                icons = new Hashtable();
                AppDomain.CurrentDomain.SetData(IconsKey, icons);
            }

            return icons;
        }
    }
}
