// The stand-in host: loads the plugins as BepInEx's chainloader does, builds the game's world scene,
// then runs one frame for each line of standard input. See the README for its commands.
using BepInEx;
using Cinemachine;
using EZhex1991.EZSoftBone;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

internal static class Program
{
    private const int WorldScene = 2;

    private static PlayerMovementController player;
    private static EZSoftBone tail;
    private static string lastDrawn = "";

    private static void Main(string[] args)
    {
        var game = Path.GetFullPath(args.Length > 0 ? args[0] : ".");
        Paths.ConfigPath = Directory.CreateDirectory(Path.Combine(game, "BepInEx", "config")).FullName;
        var chainloader = new GameObject("BepInEx_Manager");
        Object.DontDestroyOnLoad(chainloader);
        // Every DLL under plugins is loaded in ordinal path order, and each plugin type is added
        // as it is found; BepInEx's chainloader instead sorts plugins by their declared
        // dependencies and skips a GUID it has already loaded.
        foreach (var dll in Directory.GetFiles(Path.Combine(game, "BepInEx", "plugins"), "*.dll", SearchOption.AllDirectories).Order(StringComparer.Ordinal))
        {
            foreach (var type in Assembly.LoadFrom(dll).GetTypes().Where(t => t.IsSubclassOf(typeof(BaseUnityPlugin)) && t.GetCustomAttribute<BepInPlugin>() != null))
            {
                chainloader.AddComponent(type);
            }
        }
        LoadScene(WorldScene);
        for (var line = Console.ReadLine(); line != null; line = Console.ReadLine())
        {
            RunFrame(line);
        }
    }

    private static void RunFrame(string line)
    {
        Event.current = new Event();
        var words = line.Split(' ', 2);
        var rest = words.Length > 1 ? words[1] : "";
        var numbers = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(n => float.TryParse(n, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : 0f).ToArray();
        var typed = line.Length > 0 && !line.StartsWith("/");
        switch (typed ? "" : words[0])
        {
            case "":
                break;
            case "/press":
                Input.pressed = Enum.Parse<KeyCode>(rest, true);
                Event.current.type = EventType.KeyDown;
                Event.current.keyCode = Input.pressed;
                break;
            case "/click":
                var control = GUI.drawn.FirstOrDefault(d => d.Clickable && d.Text == rest);
                if (control == null)
                {
                    Console.WriteLine($"Nothing drawn shows {rest}.");
                    break;
                }
                Click(control.Rect.x + control.Rect.width / 2, control.Rect.y + control.Rect.height / 2);
                GUI.clicked = rest;
                GUI.focused = control.Name;
                break;
            case "/mouse":
                Click(numbers[0], numbers[1]);
                GUI.focused = null;
                break;
            case "/type":
                GUI.typed = rest;
                break;
            case "/move":
                player.transform.SetPositionAndRotation(new Vector3(numbers[0], numbers[1], numbers[2]), Quaternion.Euler(0f, numbers[3], 0f));
                break;
            case "/look":
                MainSceneManager.I.PlayerFollower.rotation = Quaternion.Euler(0f, numbers[0], 0f);
                break;
            case "/set":
                Set(rest);
                break;
            case "/scene":
                LoadScene((int)numbers[0]);
                break;
            case "/where":
                var scene = MainSceneManager.I;
                Console.WriteLine($"player {player.transform.position} facing {player.transform.eulerAngles.y:0.#}; camera yaw {scene.PlayerFollower.eulerAngles.y:0.#}; " +
                                  $"follower {scene.PlayerFollower.position}; PreviousStateIsValid {scene.PlayerVCamera.PreviousStateIsValid}; tail resets {tail.Resets}");
                break;
            default:
                Console.WriteLine($"Unknown host command {words[0]}.");
                break;
        }

        GUI.drawn = new System.Collections.Generic.List<Drawn>();
        Frame.Run();
        var input = InputManager.I;
        if (input != null && (Input.GetKeyDown(KeyCode.Return) || Input.clicked))
        {
            Console.WriteLine($"InputManager saw Enter down {input.EnterKeyDown}, Enter up {input.EnterKeyUp}, left click {input.IsMouseButton0Down}; IsCancelInputs() {TaskManager.I.IsCancelInputs()}");
        }
        if (typed)
        {
            var reply = ChatShell.Type(line);
            if (reply != null)
            {
                Console.WriteLine(reply);
            }
        }
        Input.pressed = KeyCode.None;
        Input.clicked = false;
        GUI.clicked = GUI.typed = null;
        var drawn = string.Join("\n", GUI.drawn.Select(d => d.Line));
        if (drawn != lastDrawn)
        {
            Console.WriteLine(drawn.Length > 0 ? "-- drawn --\n" + drawn : "-- nothing drawn --");
            lastDrawn = drawn;
        }
    }

    /// <summary>A left click at a point of the screen, measured from the top-left as GUI rectangles are.</summary>
    private static void Click(float x, float y)
    {
        Input.mousePosition = new Vector3(x, Screen.height - y, 0f);
        Input.clicked = true;
        Event.current.type = EventType.MouseDown;
    }

    /// <summary>Sets a field or property of the live game object of that type, e.g. TaskManager.LockState Music.</summary>
    private static void Set(string text)
    {
        var parts = text.Split(new[] { '.', ' ' }, 3);
        var type = typeof(Program).Assembly.GetType(parts[0]);
        var target = GameObject.live.SelectMany(o => o.components).FirstOrDefault(c => type != null && type.IsInstanceOfType(c));
        var member = type?.GetMember(parts[1]).FirstOrDefault();
        if (target == null || member == null)
        {
            Console.WriteLine($"No {parts[0]}.{parts[1]} in this scene.");
            return;
        }
        var memberType = member is FieldInfo field ? field.FieldType : ((PropertyInfo)member).PropertyType;
        var value = memberType.IsEnum ? Enum.Parse(memberType, parts[2], true) : Convert.ChangeType(parts[2], memberType, CultureInfo.InvariantCulture);
        if (member is FieldInfo f)
        {
            f.SetValue(target, value);
        }
        else
        {
            ((PropertyInfo)member).SetValue(target, value);
        }
    }

    /// <summary>Loads a scene; the world scene comes with the game's managers, the player and the camera.</summary>
    private static void LoadScene(int index)
    {
        SceneManager.LoadScene(index);
        if (index != WorldScene)
        {
            return;
        }
        var managers = new GameObject("Managers");
        foreach (var manager in new[] { typeof(TaskManager), typeof(InputManager), typeof(FishingManager), typeof(BasketBallManager), typeof(TextChannelManager), typeof(MainSceneManager) })
        {
            managers.AddComponent(manager);
        }
        var body = new GameObject("Player");
        player = body.AddComponent<PlayerMovementController>();
        TextChannelManager.I.MainMovementController = player;
        TextChannelManager.I.MainFocusController = body.AddComponent<PlayerFocusController>();
        var bones = new GameObject("TailBones");
        tail = bones.AddComponent<EZSoftBone>();
        var mesh = new GameObject("Tail").AddComponent<SkinnedMeshRenderer>();
        mesh.transform.parent = bones.transform;
        body.AddComponent<PlayerCustomizationController>().OutfitMeshRenderers[OutfitType.TAIL] = mesh;
        var follower = new GameObject("PlayerFollower").AddComponent<FollowScript>();
        follower.Target = player.transform;
        MainSceneManager.I.PlayerFollower = follower.transform;
        MainSceneManager.I.PlayerVCamera = new GameObject("PlayerVCamera").AddComponent<CinemachineVirtualCamera>();
    }
}
