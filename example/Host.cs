// The host's part of Unity: boot, the frame loop driven by typed commands, and the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Host
{
    /// <summary>
    /// Mirrors Application.QuitRequested. Wait stops advancing frames, and Program stops reading
    /// commands, as soon as it is true.
    /// </summary>
    public static bool Quit { get { return Application.QuitRequested; } }

    /// <summary>
    /// True between the first "drag" of a gesture and "release". Only the first drag sends
    /// OnPointerDown, and later drags only move the stick. Boot clears it so a new session starts
    /// unpressed.
    /// </summary>
    static bool dragging;

    /// <summary>
    /// Maps a BaseObject's tag to its character in ShowField's grid. A tag missing here is drawn as
    /// 'x'; for example, the planted bomb prefab gets no tag.
    /// </summary>
    static readonly Dictionary<string, char> Letters = new Dictionary<string, char>
    {
        { "Player", 'P' }, { "Door", 'D' }, { "Block", '#' }, { "Drop", 'o' }, { "Gem", '*' }, { "Cloud", 'c' },
        { "ThunderableCloud", 't' }, { "Ice", 'i' }, { "Star", 's' }, { "leftRightPipe", '>' }, { "topBotPipe", 'v' },
        { "rightLeftPipe", '<' }, { "botTopPipe", '^' }, { "horPipe", '-' }, { "verPipe", '|' }, { "4pipe", '+' },
        { "DroppingBomb", 'b' }, { "EatableBomb", 'e' }, { "DistanceBomb", 'B' }, { "Terminal", 'T' }, { "Enemy", 'E' }
    };

    /// <summary>
    /// Printed under every grid. 'O' and 'Z' are not in Letters; ShowField swaps them in for an
    /// opened door and for a thunder cloud whose animator has Thunder set.
    /// </summary>
    const string Legend = "P player, D/O door closed/open, # block, o drop, * gem, c cloud, t/Z thunder cloud calm/in thunder, " +
        "i ice, s star, > < v ^ - | + pipes, b dropping bomb, e eatable bomb, x planted bomb, B distance bomb, T terminal, E enemy";

    /// <summary>
    /// Resets the engine and ad state and fixes a 720x1280 screen. It points the persistent data
    /// path at dataFolder, creating it if needed, and the data path at the program's folder, where
    /// LoadLevels looks for a Levels folder. Every scene builder is registered by name before the
    /// persistent objects are built and the menu is loaded.
    /// </summary>
    public static void Boot(string dataFolder)
    {
        Engine.Reset();
        AppodealAds.Unity.Api.Appodeal.Reset();
        dragging = false;
        // Drag and Swipe place their touches as fractions of this size, so their pixel offsets are
        // relative to 720x1280.
        Screen.width = 720;
        Screen.height = 1280;
        Directory.CreateDirectory(dataFolder);
        Application.persistentDataPath = Path.GetFullPath(dataFolder);
        Application.dataPath = AppContext.BaseDirectory;
        SceneManager.Register("Menu", BuildMenu);
        SceneManager.Register("Levels", BuildLevels);
        SceneManager.Register("Shop", BuildShop);
        SceneManager.Register("PlayScene1", BuildPlay);
        SceneManager.Register("PlayScene2", BuildPlay);
        SceneManager.Register("Editor", BuildEditor);
        // Built before any scene, so menu scripts that look for these managers when they wake find
        // them already there.
        BuildPersistent();
        SceneManager.LoadScene("Menu");
        // The load is followed by ApplyPending and one Frame, so the menu's objects are in place
        // before Program prints the first show.
        Engine.ApplyPending();
        Engine.Frame();
    }

    /// <summary>
    /// Splits the line on spaces and dispatches on the first word. Commands that act on the game
    /// then run one frame, or two when the active scene changed during it. The extra frame lets a
    /// new scene's scripts run before the next command. wait, show, quit and unknown words return
    /// early and skip that frame. Any exception is printed to stderr and returned as "error: " plus
    /// its message.
    /// </summary>
    public static string Run(string line)
    {
        // Runs of spaces give no empty words: "  tap  PlayButton " becomes ["tap", "PlayButton"].
        // A missing word, as in a bare "set", throws IndexOutOfRange, which the catch reports.
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0)
        {
            return "";
        }
        try
        {
            switch (w[0])
            {
                // Everything after the target is rejoined with single spaces into one argument, so
                // "tap A.B x  y" passes "x y".
                case "tap": Tap(w[1], w.Length > 2 ? string.Join(" ", w.Skip(2)) : null); break;
                case "set": Set(w[1], w[2]); break;
                case "drag": Drag(F(w[1]), F(w[2])); break;
                case "release": Joystick().OnEndDrag(new PointerEventData()); dragging = false; break;
                case "swipe": Swipe(F(w[1]), F(w[2])); break;
                case "click": Click(F(w[1]), F(w[2])); break;
                case "gui": GUI.Press(string.Join(" ", w.Skip(1))); break;
                // wait advances its own frames, so it returns before the trailing frame.
                case "wait": Wait(F(w[1])); return "";
                case "show": return Show();
                case "quit": Application.Quit(); return "";
                default: return "unknown command: " + w[0];
            }
            // The scene name is taken before the frame so that a switch made inside it can be
            // detected afterwards.
            string scene = SceneManager.GetActiveScene().name;
            Engine.Frame();
            if (scene != SceneManager.GetActiveScene().name)
            {
                // A second frame after a switch lets the newly built scene's scripts run before
                // the next command or show.
                Engine.Frame();
            }
            return "";
        }
        catch (Exception e)
        {
            // Methods called through MethodInfo.Invoke, as in Tap, arrive wrapped in
            // TargetInvocationException. Unwrapping shows the game's own error message.
            e = e is TargetInvocationException ? e.InnerException : e;
            // The full trace goes to stderr, while stdout gets only the one-line message.
            Console.Error.WriteLine(e);
            return "error: " + e.Message;
        }
    }

    /// <summary>
    /// Runs one Frame per 0.02 s, rounded to nearest (Mathf rounds halves to even). 1 s gives 50
    /// frames, 0.03 s gives round(1.5) = 2, and 0.01 s gives round(0.5) = 0. The loop also ends
    /// early once a quit is requested.
    /// </summary>
    public static void Wait(float seconds)
    {
        for (int i = 0; i < Mathf.RoundToInt(seconds / 0.02f) && !Quit; i++)
        {
            Engine.Frame();
        }
    }

    static float F(string s)
    {
        // Invariant culture so "0.5" parses the same on any system locale. Bad text throws
        // FormatException, which Run reports.
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Wraps GameObject.Find so an absent name throws with a readable message instead of returning
    /// null to every caller.
    /// </summary>
    static GameObject Find(string name)
    {
        GameObject go = GameObject.Find(name);
        if (!go)
        {
            throw new ArgumentException("nothing visible is called " + name);
        }
        return go;
    }

    static Component Get(GameObject go, Type type)
    {
        // GetComponent<T> is called through reflection because the component type is only known at
        // run time from the command text. The result is null-like when the object lacks it.
        return (Component)typeof(GameObject).GetMethod("GetComponent", Type.EmptyTypes).MakeGenericMethod(type).Invoke(go, null);
    }

    // tap Component.Method [arg], tap Object/Component.Method [arg], or tap ButtonObject
    static void Tap(string target, string arg)
    {
        // The last dot splits off the method name. Text without any dot is taken as the name of a
        // button object.
        int dot = target.LastIndexOf('.');
        if (dot < 0)
        {
            Button button = Find(target).GetComponent<Button>();
            // A button that is not interactable is refused, so the command cannot press what a
            // player could not.
            if (!button.interactable)
            {
                throw new ArgumentException(target + " is turned off");
            }
            button.onClick.Invoke();
            return;
        }
        int slash = target.IndexOf('/');
        // With no slash, slash is -1, so the type name starts at 0. For
        // "Canvas/MenuNavigation.OpenScene", slash is 6 and dot is 21, giving Substring(7, 14) =
        // "MenuNavigation".
        string typeName = target.Substring(slash + 1, dot - slash - 1);
        // The type is looked up by name in the assembly that holds GameManager, so only the game's
        // own scripts can be named.
        Type type = typeof(GameManager).Assembly.GetType(typeName) ?? throw new ArgumentException("no script " + typeName);
        // Without an object part, every active scene object is searched; with one, only that
        // object found by name.
        IEnumerable<GameObject> objects = slash < 0 ? Engine.SceneObjects.Where(g => g.activeInHierarchy) : new[] { Find(target.Substring(0, slash)) };
        // The component comes from the first object that has one. The predicate c => c uses the
        // engine object's bool conversion, so missing components are passed over.
        Component component = objects.Select(g => Get(g, type)).FirstOrDefault(c => c) ?? throw new ArgumentException("no visible " + typeName);
        // A public method is matched by name and by parameter count: none when no argument was
        // typed, one otherwise. Among equal matches, the first one GetMethods returns is used.
        MethodInfo method = type.GetMethods().FirstOrDefault(m => m.Name == target.Substring(dot + 1) && m.GetParameters().Length == (arg == null ? 0 : 1))
            ?? throw new ArgumentException("no method " + target.Substring(dot + 1));
        // The single argument is converted to the parameter's declared type before the call.
        method.Invoke(component, arg == null ? null : new[] { Parse(arg, method.GetParameters()[0].ParameterType) });
    }

    /// <summary>
    /// GameObject parameters are resolved by object name through Find, and strings pass unchanged.
    /// Any other type goes through Convert.ChangeType with invariant culture, so "3" becomes int 3
    /// and "true" becomes bool true.
    /// </summary>
    static object Parse(string arg, Type type)
    {
        if (type == typeof(GameObject))
        {
            return Find(arg);
        }
        return type == typeof(string) ? arg : Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Checks for a Slider first, then a Dropdown, then a Toggle. The value text is parsed as
    /// float, int or bool to match the control found.
    /// </summary>
    static void Set(string name, string value)
    {
        GameObject go = Find(name);
        if (go.GetComponent<Slider>())
        {
            go.GetComponent<Slider>().value = F(value);
        }
        else if (go.GetComponent<Dropdown>())
        {
            go.GetComponent<Dropdown>().value = int.Parse(value);
        }
        else
        {
            go.GetComponent<Toggle>().isOn = bool.Parse(value);
        }
    }

    static JoysticField Joystick()
    {
        // Only BuildPlay creates a JoysticField, so outside a level every joystick command throws.
        return UnityEngine.Object.FindObjectOfType<JoysticField>() ?? throw new ArgumentException("no joystick shown");
    }

    // The stick is pressed at a fixed point of the screen and dragged by dx, dy pixels from there.
    static void Drag(float dx, float dy)
    {
        // The press point is 20% across and 25% up the screen: (144, 320) at 720x1280. "drag 30 0"
        // moves the stick to (174, 320).
        Vector2 press = new Vector2(Screen.width * 0.2f, Screen.height * 0.25f);
        if (!dragging)
        {
            Joystick().OnPointerDown(new PointerEventData { position = press });
            dragging = true;
        }
        Joystick().OnDrag(new PointerEventData { position = press + new Vector2(dx, dy) });
    }

    /// <summary>
    /// Swipes from the screen centre, (360, 640) at 720x1280. It sends Began, then Moved by dx, dy,
    /// each followed by a frame. The Ended touch is left set for Run's trailing frame to process.
    /// </summary>
    static void Swipe(float dx, float dy)
    {
        Vector2 start = new Vector2(Screen.width / 2f, Screen.height / 2f);
        // A held tongue is a finger on its button, the first touch, as on a phone.
        PlayerMovement player = UnityEngine.Object.FindObjectOfType<PlayerMovement>();
        // The held touch is listed first, so the swipe is always the second touch while the tongue
        // is held.
        Touch[] held = player && player.tonguePressed ? new[] { new Touch { phase = TouchPhase.Stationary } } : new Touch[0];
        Input.SetTouches(held.Append(new Touch { position = start, phase = TouchPhase.Began }).ToArray());
        Engine.Frame();
        Input.SetTouches(held.Append(new Touch { position = start + new Vector2(dx, dy), phase = TouchPhase.Moved }).ToArray());
        Engine.Frame();
        Input.SetTouches(held.Append(new Touch { position = start + new Vector2(dx, dy), phase = TouchPhase.Ended }).ToArray());
    }

    // A press released on the field cell x, y.
    static void Click(float x, float y)
    {
        // Converts the field cell through the main camera to a screen point, then reports Fire1
        // released there. Camera.main exists only in play scenes.
        Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(x, y, 0));
        Input.SetButtonUp("Fire1");
    }

    /// <summary>
    /// Builds a scene name header, then the grid and status when a GamePlayVariables is present,
    /// which is only in play scenes. Then it adds the UI tree of each active root object.
    /// </summary>
    public static string Show()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("[" + SceneManager.GetActiveScene().name + "]");
        GamePlayVariables vars = UnityEngine.Object.FindObjectOfType<GamePlayVariables>();
        if (vars)
        {
            ShowField(sb, vars);
        }
        // Roots are copied to a list before being walked.
        foreach (GameObject root in Engine.SceneObjects.Where(g => !g.transform.parent && g.activeSelf).ToList())
        {
            ShowUI(sb, root.transform, 0);
        }
        // TrimEnd drops the final newline so Program's WriteLine adds no blank line.
        return sb.ToString().TrimEnd();
    }

    /// <summary>
    /// Places every BaseObject at its rounded position and draws the level's rectangle plus a
    /// one-cell border. Rows run from the top row down, and empty cells show '.'. Status text and
    /// the camera's position and size follow the legend.
    /// </summary>
    static void ShowField(StringBuilder sb, GamePlayVariables vars)
    {
        LevelCoords level = FieldCeller.fieldInstance.levelScript;
        Dictionary<Vector2, char> grid = new Dictionary<Vector2, char>();
        foreach (BaseObject obj in UnityEngine.Object.FindObjectsOfType<BaseObject>())
        {
            // Rounding snaps objects caught between cells to the nearest one: x = 2.6 is drawn in
            // column 3.
            Vector2 at = new Vector2(Mathf.Round(obj.transform.position.x), Mathf.Round(obj.transform.position.y));
            char c;
            if (!Letters.TryGetValue(obj.tag, out c))
            {
                c = 'x';
            }
            if (c == 'D' && obj.GetComponent<Door>().opened)
            {
                c = 'O';
            }
            if (c == 't' && obj.GetComponent<Animator>().GetBool("Thunder"))
            {
                c = 'Z';
            }
            // The player is never overwritten in a shared cell. Any other object replaces whatever
            // was drawn there before.
            if (!grid.ContainsKey(at) || grid[at] != 'P')
            {
                grid[at] = c;
            }
        }
        // With START_FROM (0, 0) and END_AT (5, 7), columns run from -1 to 6 and rows from 8 down
        // to -1.
        Vector2 from = level.START_FROM_VECTOR - Vector2.one, to = level.END_AT_VECTOR + Vector2.one;
        for (float y = to.y; y >= from.y; y--)
        {
            // Each row starts with its y value padded to three characters and a space, matching
            // the four spaces before the column footer.
            sb.Append(y.ToString().PadLeft(3)).Append(' ');
            for (float x = from.x; x <= to.x; x++)
            {
                char c;
                sb.Append(grid.TryGetValue(new Vector2(x, y), out c) ? c : '.');
            }
            sb.AppendLine();
        }
        sb.Append("    ");
        for (float x = from.x; x <= to.x; x++)
        {
            // The footer shows each column's x modulo 10, so column 12 is labelled 2.
            sb.Append((int)x % 10);
        }
        sb.AppendLine().AppendLine(Legend);
        sb.AppendLine("health " + vars.healthText.text + ", gems " + vars.gemsText.text + ", bombs " + vars.eatableBombsAmount.text
            + ", score " + vars.score + ", time " + vars.secondsPassed + "s" + (GameManager.instance.paused ? ", paused" : ""));
        Camera cam = Camera.main;
        sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "camera at ({0:0.0}, {1:0.0}), size {2:0.00}",
            cam.transform.position.x, cam.transform.position.y, cam.orthographicSize));
    }

    /// <summary>
    /// Walks the hierarchy depth-first, indenting two spaces per level, and skips inactive objects
    /// with their whole subtrees. Children are written to their own builder first so that an empty
    /// parent can be dropped. A button's child named "Label" is not listed; its text is appended to
    /// the button's line instead.
    /// </summary>
    static void ShowUI(StringBuilder sb, Transform t, int depth)
    {
        GameObject go = t.gameObject;
        if (!go.activeSelf)
        {
            return;
        }
        StringBuilder children = new StringBuilder();
        Text label = null;
        for (int i = 0; i < t.childCount; i++)
        {
            if (go.GetComponent<Button>() && t.GetChild(i).name == "Label")
            {
                label = t.GetChild(i).GetComponent<Text>();
                continue;
            }
            ShowUI(children, t.GetChild(i), depth + 1);
        }
        // When Describe returns null, the concatenation treats it as empty text.
        string line = Describe(go) + (label ? " " + label.text : "");
        // An object with nothing to say and no shown descendants is left out entirely.
        if (line.Length == 0 && children.Length == 0)
        {
            return;
        }
        // An object with shown children but no description of its own is printed by its name as a
        // heading.
        sb.Append(' ', depth * 2).AppendLine(line.Length > 0 ? line : go.name);
        sb.Append(children);
    }

    /// <summary>
    /// The first matching kind wins, in this order: text, slider, dropdown, toggle, button, 2D
    /// rigidbody, image with a sprite. It returns null otherwise. Text shows only its last three
    /// lines joined by " / ". A button shows "(off)" when not interactable, its normal colour when
    /// that is not white, and its sprite name.
    /// </summary>
    static string Describe(GameObject go)
    {
        Text text = go.GetComponent<Text>();
        Image image = go.GetComponent<Image>();
        Button button = go.GetComponent<Button>();
        Rigidbody2D body = go.GetComponent<Rigidbody2D>();
        if (text)
        {
            return go.name + ": " + string.Join(" / ", text.text.Split('\n').TakeLast(3)) + (text.canvasAlpha <= 0 ? " (faded)" : "");
        }
        if (go.GetComponent<Slider>())
        {
            return go.name + " = " + go.GetComponent<Slider>().value.ToString(CultureInfo.InvariantCulture);
        }
        if (go.GetComponent<Dropdown>())
        {
            return go.name + " = " + go.GetComponent<Dropdown>().value;
        }
        if (go.GetComponent<Toggle>())
        {
            return go.name + " = " + go.GetComponent<Toggle>().isOn;
        }
        if (button)
        {
            return "[" + go.name + "]" + (button.interactable ? "" : " (off)") + (button.colors.normalColor.Equals(Color.white) ? "" : " colour " + button.colors.normalColor)
                + (image && image.sprite ? " " + image.sprite.name : "");
        }
        if (body)
        {
            // Used for rotating bodies such as the fortune wheel: angle in degrees about z and
            // angular velocity in degrees per second.
            return string.Format(CultureInfo.InvariantCulture, "{0}: angle {1:0}, turning {2:0} deg/s", go.name, go.transform.rotation.eulerAngles.z, body.angularVelocity);
        }
        if (image && image.sprite)
        {
            return go.name + ": " + image.sprite.name;
        }
        return null;
    }
}
