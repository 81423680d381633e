/*
 * Runs the game's scripts from a text script, one command per line, read from a file argument or
 * the console. Main loops over the lines. Command hands each line to Run and always ends with one
 * 1/30 s EngineLoop frame, whether the command worked or failed. The static fields carry state
 * between commands: the scene, the handler that got the last press, the handler last entered and
 * the quit flag. Start must run before any command, because Run, Click and Screen all read the
 * scene. Pointer commands find handlers by rounding positions, and Screen renders menus, slots,
 * modes and the board as text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The host: does Unity's part for the game's scripts. Reads commands, one a line, from a file
/// argument or standard input, runs a frame of 1/30 s after each, and prints the screen on show.
/// </summary>
public static class Program
{
    /// <summary>
    /// Each frame advances by this fixed step, so replaying a script gives the same timing.
    /// </summary>
    private const float Frame = 1f / 30f;
    private static Scene scene;
    /// <summary>
    /// The handler found by the last press; move and release send it their events, and release
    /// clears it.
    /// </summary>
    private static Component pressed;
    /// <summary>
    /// Move compares against this, so an enter event goes out only when the handler under the
    /// pointer changes.
    /// </summary>
    private static Component hovered;
    private static bool quit;

    public static void Main(string[] args)
    {
        // Game code that quits the application ends the read loop the same way the quit command
        // does.
        Application.quitting += () => quit = true;
        Start();
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        string line;
        // The quit flag is checked before each read, so nothing after a quit is read; end of input
        // also ends the loop.
        while (!quit && (line = input.ReadLine()) != null)
        {
            // Blank lines and lines starting with # are skipped without running a frame.
            if (line.Trim().Length > 0 && !line.Trim().StartsWith("#"))
            {
                Console.WriteLine("> " + line.Trim());
                try
                {
                    Command(line);
                }
                catch (Exception e)
                {
                    // Click calls GameMenu through reflection, which wraps the game's exception in
                    // TargetInvocationException; unwrapping it prints the game's own message. The
                    // loop then goes on to the next line.
                    Console.WriteLine("error: " + (e is TargetInvocationException ? e.InnerException : e).Message);
                }
            }
        }
    }

    /// <summary>
    /// Builds the scene and runs its first frame.
    /// </summary>
    public static Scene Start()
    {
        scene = Scene.Build();
        // The pointer fields are cleared because their handlers belong to the scene that Build has
        // just emptied.
        pressed = hovered = null;
        EngineLoop.Step(Frame);
        return scene;
    }

    /// <summary>
    /// Runs one command, then a frame.
    /// </summary>
    public static void Command(string line)
    {
        try
        {
            // Empty entries are dropped, so "press  3   5" becomes press, 3, 5.
            Run(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries));
        }
        finally
        {
            // The frame is stepped in finally, so a command that throws still advances exactly one
            // frame.
            EngineLoop.Step(Frame);
        }
    }

    private static void Run(string[] words)
    {
        // A missing argument throws IndexOutOfRangeException and a non-number throws
        // FormatException; Main prints either one, and the frame still runs.
        switch (words[0])
        {
            case "click":
                Click(words[1], words.Length > 2 ? words[2] : null);
                break;
            case "board":
                Board(words[1]);
                break;
            case "press":
                // The mouse is placed and held before the lookup, so OnPointerDown sees the new
                // position in Input.
                Pointer(int.Parse(words[1]), int.Parse(words[2]), true);
                pressed = HandlerAt<IPointerDownHandler>(int.Parse(words[1]), int.Parse(words[2]));
                (pressed as IPointerDownHandler)?.OnPointerDown(new PointerEventData(EventSystem.current));
                break;
            case "move":
                Move(int.Parse(words[1]), int.Parse(words[2]));
                break;
            case "release":
                // The button is released even if nothing was pressed. The up event goes only to a
                // pressed handler that also implements IPointerUpHandler.
                Input.mouseButtonHeld = false;
                (pressed as IPointerUpHandler)?.OnPointerUp(new PointerEventData(EventSystem.current));
                pressed = null;
                break;
            case "wait":
                // Counting starts at one frame because Command's finally steps the last one. "wait
                // 1" therefore gives about 30 frames in all.
                for (float waited = Frame; waited < float.Parse(words[1]); waited += Frame)
                {
                    EngineLoop.Step(Frame);
                }
                break;
            case "show":
                // Write is used rather than WriteLine because every line of Screen's text already
                // ends with a line break.
                Console.Write(Screen());
                break;
            case "quit":
                quit = true;
                break;
            default:
                Console.WriteLine("unknown command: " + words[0]);
                break;
        }
    }

    /// <summary>
    /// Calls GameMenu's public method as a scene button would, with an int or bool argument; the
    /// scene's key buttons do nothing while they are off.
    /// </summary>
    private static void Click(string method, string argument)
    {
        GameMenu m = scene.Menu;
        var buttons = new Dictionary<string, Selectable>
        {
            { "SaveBoard", m.ButtonSaveMap }, { "PlayPlayPuzzle", m.ButtonPlayMap }, { "PlayTestPuzzle", m.ButtonPlayMap },
            { "OnlinePlayPuzzle", m.ButtonPlayMap }, { "MenuPuzzleOnlineFindBoard", m.ButtonAttack },
            { "MenuPuzzlePlayLoadNext", m.UIPuzzleEndNextButton }, { "ReturnToOnlinePlayingPuzzle", m.ButtonOnlineEndRestart }
        };
        // Only the seven listed methods are checked; any other name is called at once. Three play
        // methods share ButtonPlayMap, so turning that button off blocks all three.
        if (buttons.TryGetValue(method, out Selectable button) && !button.interactable)
        {
            Console.WriteLine(button.name + " is off");
            return;
        }
        // Overloads are told apart only by having zero or one parameter. First throws when no
        // public method matches.
        MethodInfo info = typeof(GameMenu).GetMethods().First(m => m.Name == method && m.GetParameters().Length == (argument == null ? 0 : 1));
        // "true" or "false" in any case becomes a bool, and anything else must parse as an int:
        // "click Foo 3" calls Foo(3), "click Foo True" calls Foo(true).
        object[] arguments = argument == null ? null : new object[] { bool.TryParse(argument, out bool flag) ? flag : int.Parse(argument) };
        info.Invoke(scene.Menu, arguments);
    }

    private static void Board(string name)
    {
        // Searches every page under the list's content and takes the first button whose object
        // name matches; First throws when none does.
        Button button = scene.Menu.PuzzleList.GetComponent<ScrollRect>().content.GetComponentsInTree<Button>().First(b => b.gameObject.name == name);
        button.Select();
        button.onClick.Invoke();
    }

    private static void Pointer(int x, int z, bool held)
    {
        // The second number goes into the y of mousePosition, while HandlerAt matches it against
        // world z.
        Input.mousePosition = new Vector3(x, z, 0);
        Input.mouseButtonHeld = held;
    }

    /// <summary>
    /// Drags there: the pressed handler gets the drag, the handler under the pointer the enter.
    /// </summary>
    private static void Move(int x, int z)
    {
        // The mouse counts as held only while a press found a handler.
        Pointer(x, z, pressed != null);
        (pressed as IDragHandler)?.OnDrag(new PointerEventData(EventSystem.current));
        // Enter is sent only when the handler under the pointer differs from the last one. Leaving
        // a handler sends no event.
        Component under = HandlerAt<IPointerEnterHandler>(x, z);
        if (under != hovered)
        {
            hovered = under;
            (under as IPointerEnterHandler)?.OnPointerEnter(new PointerEventData(EventSystem.current));
        }
    }

    private static Component HandlerAt<T>(int x, int z)
    {
        // When several objects share a spot, the first one in AllObjects order wins. The y
        // coordinate is ignored.
        foreach (GameObject gameObject in EngineLoop.AllObjects())
        {
            Vector3 at = gameObject.transform.position;
            // Math.Round rounds halves to even, so 2.5 matches 2 and 3.5 matches 4.
            if (gameObject.activeInHierarchy && Math.Round(at.x) == x && Math.Round(at.z) == z && gameObject.GetComponent<T>() is Component handler)
            {
                return handler;
            }
        }
        return null;
    }

    /// <summary>
    /// Walks depth-first, parents before children, and checks only descendants, not the root
    /// itself.
    /// </summary>
    private static IEnumerable<T> GetComponentsInTree<T>(this Transform root)
    {
        foreach (Transform child in root)
        {
            if (child.GetComponent<T>() is T found)
            {
                yield return found;
            }
            foreach (T inner in child.GetComponentsInTree<T>())
            {
                yield return inner;
            }
        }
    }

    /// <summary>
    /// Active panels and popups, key buttons, texts, the open list, online slots, modes and state,
    /// time scale, music, and the board with its travellers.
    /// </summary>
    public static string Screen()
    {
        GameMenu m = scene.Menu;
        var text = new StringBuilder();
        // These prefab and list-container fields are left out, together with every field starting
        // ListName or PanelList.
        string[] hidden = { "UIBoardPage", "UIBoardButton", "UIPage_CreateButton", "UIPage_NewButton", "ListName", "PuzzleList" };
        IEnumerable<string> panels = typeof(GameMenu).GetFields()
            .Where(f => f.FieldType == typeof(GameObject) && !hidden.Contains(f.Name) && !f.Name.StartsWith("ListName") && !f.Name.StartsWith("PanelList"))
            .Select(f => (GameObject)f.GetValue(m))
            .Where(g => g && g.activeInHierarchy)
            .Select(g => g.name);
        text.AppendLine("Panels: " + string.Join(", ", panels));
        text.AppendLine("Buttons: " + string.Join(", ", new Selectable[] { m.ButtonPlayMap, m.ButtonSaveMap, m.ButtonAttack, m.ButtonOnlineEndRestart, m.UIPuzzleEndNextButton, m.ButtonSpeedUp, m.ButtonSpeedUpPuzzlePlay }
            .Where(b => b.gameObject.activeInHierarchy)
            .Select(b => b.name + (b.interactable ? "" : " (off)") + (b is Toggle t && t.isOn ? " (on)" : ""))));
        text.AppendLine($"Hops: {m.HopsCount.text}  Arrows N/E/S/W: {m.PuzzlePlayArrowNorth.text}/{m.PuzzlePlayArrowEast.text}/{m.PuzzlePlayArrowSouth.text}/{m.PuzzlePlayArrowWest.text}  Foxes: {m.TextFoxUsed.text}  Spikes: {m.TextSpikeUsed.text}  Notify: {m.PurchaseNotify.text}");
        if (m.PuzzleList.activeInHierarchy)
        {
            text.AppendLine("List: " + m.ListName.GetComponent<TextMeshProUGUI>().text);
            foreach (Transform page in m.PuzzleList.GetComponent<ScrollRect>().content)
            {
                IEnumerable<string> buttons = page.GetComponentsInTree<Button>().Select(b =>
                    b.GetComponentInChildren<TextMeshProUGUI>().text + ":" + b.name + (b.image.sprite == m.PuzzleListIconComplete ? " (solved)" : ""));
                text.AppendLine("  page " + page.name + ": " + string.Join(", ", buttons));
            }
        }
        if (m.PuzzleMenuOnline.activeInHierarchy)
        {
            for (int i = 0; i < m.PuzzleOnlineSlots.Length; i++)
            {
                DefendSlot slot = m.PuzzleOnlineSlots[i];
                // A slot whose stats panel is off prints as locked. Otherwise its name comes from
                // the profile entry at the same index, or "empty" if that entry is null.
                text.AppendLine($"Slot {i}: " + (slot.StatsPanel.activeSelf
                    ? $"{GameManager.Profile.OnlineBoardNames[i] ?? "empty"}, picture {Picture(slot.SlotIcon.image.sprite)}, defended {slot.Defended.text}, missed {slot.Miss.text}"
                    : "locked"));
            }
            text.AppendLine($"Attacks: won {m.AttackSlot.Defended.text}, missed {m.AttackSlot.Miss.text}");
        }
        // Only these four music sources are checked, in this order, and the first one playing is
        // named.
        AudioSource music = new[] { scene.Audio.BGM_Menu, scene.Audio.BGM_Play, scene.Audio.BGM_Create, scene.Audio.BGM_Place }.FirstOrDefault(a => a.isPlaying);
        // The camera with the higher priority is reported. Scene gives vcam 20 and vcam2 10, so
        // the view starts as top.
        text.AppendLine($"Mode: {GameManager.BoardMode} {GameManager.GameMode}  State: {GameManager.GameState}  Online: {GameManager.Online}  Board: {m.selectedBoardName ?? "none"}  Time scale: {Time.timeScale:0.##}  Music: {(music ? music.name : "none")}  Ground: {ObjectPool.Instance.BoardGround.GetComponent<Renderer>().sharedMaterials[0]?.name}  View: {(ObjectPool.Instance.vcam.Priority > ObjectPool.Instance.vcam2.Priority ? "top" : "side")}");
        if (GameManager.Board && ObjectPool.Instance.BoardGround.activeSelf)
        {
            text.Append(Grid());
        }
        return text.ToString();
    }

    private static string Picture(Sprite sprite)
    {
        // A sprite with a texture is reported by its size, and one without a texture by its name.
        return !sprite ? "none" : sprite.texture ? $"{sprite.texture.width}x{sprite.texture.height} PNG" : sprite.name;
    }

    /// <summary>
    /// North up. Walls | and -, arrows ^ > v &lt;, O hole, G goal, S spawner, H hop, F fox, . floor.
    /// </summary>
    private static string Grid()
    {
        // The structure is treated as square: the length of the first dimension serves for both
        // axes.
        int[,] grid = GameManager.Board.Structure;
        int width = grid.GetLength(0);
        var travellers = new Dictionary<(int, int), char>();
        // Each traveller is keyed by its nearest tile. When two share a tile, the one later in
        // AllObjects shows.
        foreach (GameObject gameObject in EngineLoop.AllObjects().Where(g => g.activeInHierarchy && g.GetComponent<Traveller>() != null))
        {
            Vector3 at = gameObject.transform.position;
            travellers[(Nearest(at.x), Nearest(at.z))] = gameObject.GetComponent<Fox>() != null ? 'F' : 'H';
        }
        // Only odd columns, the tile columns, are numbered, by their last digit: width 7 gives
        // digits 1, 3 and 5 with blanks between.
        var text = new StringBuilder("    " + string.Concat(Enumerable.Range(0, width).Select(x => x % 2 == 1 ? (char)('0' + x % 10) : ' ')) + "\n");
        // Rows run from the highest z down so that north is at the top; each row is labelled with
        // z padded to three characters.
        for (int z = width - 1; z >= 0; z--)
        {
            text.Append(z.ToString().PadLeft(3) + " ");
            for (int x = 0; x < width; x++)
            {
                int cell = grid[x, z];
                if (x % 2 == 0 && z % 2 == 0)
                {
                    text.Append('+');
                }
                else if (x % 2 == 0 || z % 2 == 0)
                {
                    // A cell with exactly one even coordinate is a wall slot. Value -2 draws | at
                    // an even x and - at an even z; any other value leaves a gap.
                    text.Append(cell == -2 ? (x % 2 == 0 ? '|' : '-') : ' ');
                }
                else if (travellers.TryGetValue((x, z), out char traveller))
                {
                    text.Append(traveller);
                }
                else
                {
                    // Values 0 to 15 index the symbol string in Item's order, four each for arrow,
                    // hole, spawner and goal: 5 gives O and 9 gives S. Anything else is floor.
                    text.Append(cell >= 0 && cell < 16 ? "^>v<OOOOSSSSGGGG"[cell] : '.');
                }
            }
            text.AppendLine();
        }
        return text.ToString();
    }

    /// <summary>
    /// The tile a traveller is on or walking over.
    /// </summary>
    private static int Nearest(float coordinate)
    {
        // Tiles sit at odd coordinates. For 4.2, (4.2-1)/2 = 1.6 rounds to 2, giving tile 5; for
        // 3.9, 1.45 rounds to 1, giving tile 3.
        return (int)Math.Round((coordinate - 1) / 2) * 2 + 1;
    }
}
