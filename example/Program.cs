// The start: does the loader's part (creates Plugin and calls Load) and the game's (the lobby's
// loadout page, its cameras and the game's cursor), then runs one frame per command line read from
// standard input and prints what the frame drew and the state of both cursors.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LobbyNotes.Example
{
    public static class Lobby
    {
        public const int UiLayer = 5;
        private static LoadoutPage _page;
        private static Transform _cursor;
        private static int _seated;

        /// <summary>The renderer of the game's cursor, which the plug-in hides while the editor is open.</summary>
        public static Renderer CursorSprite { get; private set; }

        public static void Main()
        {
            Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                try { Command(line); }
                catch (Exception e) when (e is FormatException or ArgumentException or IndexOutOfRangeException) { Console.WriteLine(e.Message); continue; }
                Print();
            }
        }

        /// <summary>Loads the plug-in as the loader does, then builds the lobby with its loadout page open.</summary>
        public static void Start()
        {
            new Plugin().Load();
            // The UI camera's world units are GUI points counted from the screen's centre.
            var ui = Make("UICamera", null, UiLayer, new Vector3(0f, 0f, -10f)).AddComponent<Camera>();
            ui.orthographicSize = Screen.height / 2f;
            ui.cullingMask = 1 << UiLayer;
            ui.depth = 1f;
            var world = Make("WorldCamera", null, 0, new Vector3(0f, 0f, -10f)).AddComponent<Camera>();
            world.cullingMask = ~(1 << UiLayer);

            _page = Make("PageLoadout", null, UiLayer, default).AddComponent<LoadoutPage>();
            _page.m_playerLobbyBars = new PlayerLobbyBar[4];
            for (int i = 0; i < 4; i++)
            {
                var bar = Make($"PlayerLobbyBar{i}", _page.transform, UiLayer, default);
                var nick = Make("NickText", bar.transform, UiLayer, default).AddComponent<Renderer>();
                // Nameplates 200x30 points along the top of the screen, centred at x = -720, -240, 240, 720.
                nick.bounds = new Bounds(new Vector3(-720f + 480f * i, 400f, 0f), new Vector3(200f, 30f, 0f));
                _page.m_playerLobbyBars[i] = new PlayerLobbyBar { m_nickText = nick };
            }
            MainMenuGuiLayer.Current = new MainMenuGuiLayer { PageLoadout = _page };
            GameStateManager.CurrentStateName = eGameStateName.Lobby;

            _cursor = Make("Cursor", null, UiLayer, default).transform;
            CursorSprite = Make("CursorSprite", _cursor, UiLayer, default).AddComponent<Renderer>();
            CursorSprite.bounds = new Bounds(default, new Vector3(16f, 16f, 0f));
        }

        private static GameObject Make(string name, Transform parent, int layer, Vector3 position)
        {
            var go = new GameObject(name) { layer = layer };
            go.transform.parent = parent;
            go.transform.position = position;
            return go;
        }

        /// <summary>Carries out one command, then runs one frame with its input.</summary>
        public static void Command(string line)
        {
            var words = line.Trim().Split(' ', 2);
            string arg = words.Length > 1 ? words[1] : "";
            var events = new List<Event>();
            switch (words[0])
            {
                case "": break;
                case "player": Seat(arg.Split(' ', StringSplitOptions.RemoveEmptyEntries)); break;
                case "state": GameStateManager.CurrentStateName = Enum.Parse<eGameStateName>(arg); break;
                case "page": _page.gameObject.SetActive(arg == "on"); break;
                case "mouse":
                    var m = Point(arg);
                    Input.mousePosition = new Vector3(m.x, Screen.height - m.y, 0f);
                    break;
                case "cursor":
                    var c = Point(arg);
                    _cursor.position = new Vector3(c.x - Screen.width / 2f, Screen.height / 2f - c.y, 0f);
                    break;
                case "lock": Cursor.lockState = CursorLockMode.Locked; Cursor.visible = false; break;
                case "unlock": Cursor.lockState = CursorLockMode.None; Cursor.visible = true; break;
                case "click": events.Add(new Event { type = EventType.MouseDown }); break;
                case "type": events.AddRange(arg.Select(ch => Key(KeyCode.None, ch, false))); break;
                case "key": events.AddRange(Keys(arg)); break;
                default: throw new ArgumentException($"unknown command '{words[0]}'");
            }
            Frame.Run(events.ToArray());
        }

        private static void Seat(string[] a)
        {
            _page.m_playerLobbyBars[_seated++].m_player = new LobbyPlayer
            {
                NickName = a[0], Lookup = ulong.Parse(a[1]), IsBot = a.Contains("bot"), IsLocal = a.Contains("local"),
            };
        }

        private static Vector2 Point(string arg)
        {
            var xy = arg.Split(' ');
            return new Vector2(float.Parse(xy[0]), float.Parse(xy[1]));
        }

        private static Event Key(KeyCode code, char ch, bool ctrl) => new Event { type = EventType.KeyDown, keyCode = code, character = ch, control = ctrl };

        // Enter comes as a key event and then a character event, as the engine sends it.
        private static Event[] Keys(string name) => name switch
        {
            "esc" => new[] { Key(KeyCode.Escape, '\0', false) },
            "enter" => new[] { Key(KeyCode.Return, '\0', false), Key(KeyCode.None, '\n', false) },
            "ctrl+enter" => new[] { Key(KeyCode.Return, '\0', true), Key(KeyCode.None, '\n', true) },
            "backspace" => new[] { Key(KeyCode.Backspace, '\0', false) },
            _ => throw new ArgumentException($"unknown key '{name}'"),
        };

        /// <summary>What the last frame drew, then the OS cursor and the game's cursor.</summary>
        public static void Print()
        {
            foreach (var d in GUI.Painted)
                Console.WriteLine($"  {d.Kind} ({d.Rect.x:0}, {d.Rect.y:0}, {d.Rect.width:0}x{d.Rect.height:0}) {d.Color}" +
                                  (d.Text.Length > 0 ? $" \"{d.Text}\"" : ""));
            Console.WriteLine($"  OS cursor: {Cursor.lockState}, {(Cursor.visible ? "shown" : "hidden")}; " +
                              $"game cursor: {(CursorSprite.enabled ? "shown" : "hidden")}");
        }
    }
}
