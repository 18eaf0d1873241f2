using OnTogetherMods.Shared;
using UnityEngine;

namespace TeleportSpots
{
    /// <summary>
    /// The teleport window: the saved spots, a click on one to go there, and a name field to save
    /// where the player stands. Opened by the toggle key or the map pin on the icon bar.
    /// </summary>
    internal sealed class SpotsWindow : MonoBehaviour
    {
        private const int WindowId = 0x7E1E;
        private const string NameField = "Spot name";
        private const float RowHeight = 24f;

        private static bool _open;
        private static bool _nameFocused;
        private static Rect _rect = new Rect(40f, 40f, 320f, 600f);

        private Vector2 _scroll;
        private string _name = "";
        private string _status = "";

        /// <summary>
        /// Null until Awake has loaded the spots.
        /// </summary>
        internal static SpotStore Store { get; private set; }

        /// <summary>
        /// True while the window's name field has the keyboard, so the game leaves the keys alone.
        /// </summary>
        internal static bool HoldsKeys => _open && _nameFocused;

        /// <summary>
        /// True while the mouse is over the open window, so a click there doesn't reach the world.
        /// </summary>
        internal static bool IsMouseOver =>
            _open && _rect.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));

        private void Awake()
        {
            var store = new SpotStore();
            store.Load();
            Store = store;
            IconBar.Add("TeleportSpots", MakeIcon(), Plugin.PluginName, () => Plugin.Settings.ShowIcon.Value, () => _open = !_open);
        }

        /// <summary>
        /// The toggle key does nothing while the console or the name field is being typed in.
        /// </summary>
        private void Update()
        {
            if (Input.GetKeyDown(Plugin.Settings.ToggleKey.Value) && !ShellLink.ConsoleTyping && !HoldsKeys)
            {
                _open = !_open;
            }
        }

        private void OnGUI()
        {
            if (_open)
            {
                _rect = GUILayout.Window(WindowId, _rect, DrawWindow, Plugin.PluginName);
            }
        }

        /// <summary>
        /// Without this a window destroyed while open would keep holding the game's keys.
        /// </summary>
        private void OnDestroy()
        {
            _open = false;
        }

        /// <summary>
        /// Saving and teleporting go through the spot command's own code, so the window replies as
        /// the command does.
        /// </summary>
        private void DrawWindow(int id)
        {
            _nameFocused = GUI.GetNameOfFocusedControl() == NameField;
            var current = Event.current;
            if (_nameFocused && (current.type == EventType.KeyDown) && (current.keyCode == KeyCode.Return))
            {
                current.Use();
                _status = ShellCommands.Save(Store, _name);
            }

            // The list is VisibleRows rows high and scrolls past that.
            _scroll = GUILayout.BeginScrollView(_scroll, GUILayout.Height(RowHeight * Plugin.Settings.VisibleRows.Value));
            for (var i = 0; i < Store.Spots.Count; i++)
            {
                if (GUILayout.Button($"{i + 1}  {Store.Spots[i].Name}", GUILayout.Height(RowHeight)))
                {
                    // By number, so the spot clicked is the one reached whatever its name.
                    _status = ShellCommands.Go(Store, (i + 1).ToString());
                    // Error replies start with !, so anything else is a teleport that went through.
                    if (!_status.StartsWith("!") && Plugin.Settings.CloseAfterTeleport.Value)
                    {
                        _open = false;
                    }
                }
            }
            GUILayout.EndScrollView();

            GUI.SetNextControlName(NameField);
            _name = GUILayout.TextField(_name);
            if (GUILayout.Button("Save"))
            {
                _status = ShellCommands.Save(Store, _name);
            }
            GUILayout.Label(_status);
        }

        /// <summary>
        /// Icon.Pixels as a texture. Its first row is the top, and a texture's rows count up from the
        /// bottom.
        /// </summary>
        private static Texture2D MakeIcon()
        {
            var rows = Icon.Pixels;
            var texture = new Texture2D(rows[0].Length, rows.Length);
            for (var row = 0; row < rows.Length; row++)
            {
                for (var column = 0; column < rows[row].Length; column++)
                {
                    texture.SetPixel(column, rows.Length - 1 - row, Colour(rows[row][column]));
                }
            }
            texture.Apply();
            return texture;
        }

        private static Color Colour(char pixel)
        {
            switch (pixel)
            {
                case 'K': return new Color(0.1f, 0.1f, 0.1f);
                case 'R': return new Color(0.85f, 0.15f, 0.15f);
                case 'r': return new Color(0.6f, 0.08f, 0.08f);
                case 'p': return new Color(1f, 0.6f, 0.6f);
                case 'W': return new Color(1f, 1f, 1f);
                case 'Y': return new Color(1f, 0.85f, 0.1f);
                default: return Color.clear;
            }
        }
    }
}
