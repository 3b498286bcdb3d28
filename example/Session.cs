// The player's side of the example: typed commands, one a line, each acting through the stand-ins'
// input (keys, axes, IMGUI mouse and keyboard events) and running frames, or printing what the game
// and the plug-in show. Run(line) returns what a command prints; Main reads standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace ContainerCustomizer.Example;

/// <summary>
/// Keeps one World, the last screen print, the mouse position and read positions into the world's
/// log and the frame error list; every command that acts on the game runs at least one frame
/// through Step, so what it prints is the game's reaction.
/// </summary>
public class Session : IDisposable
{
    /// <summary>
    /// Only printed by help; Command's switch is what accepts verbs (it also takes exit), so a new
    /// command needs a case there as well as a line here.
    /// </summary>
    private const string Help = @"aim chest|barrel|other|far|signed|sign|sky   turn to look at a thing
press KEY[+KEY...]        hold keys for one frame (LeftAlt+L, LeftAlt+F, Escape)
screen [all]              run a frame, list what the GUI drew (all: also fills and clipped controls)
click N | click ""text""    click control N of the last screen print (a text field: focus it) | a button or toggle on screen
type TEXT | key KEY       type into the focused text field | send a key (Backspace, Return)
slide N VALUE             drag slider N of the last screen print to a value
down X Y | drag X Y | up X Y   mouse events at screen coordinates (y down)
wheel DELTA               turn the mouse wheel (0.1 = one notch towards the screen)
walk forward|back|left|right [FRAMES]   hotbar N
chat|console|menu|inventory|textinput open|close
language English|French|Russian|Chinese   frames N
hover (runs a frame) | status | labels | config | log | help | quit";

    public World World { get; }
    public bool Done { get; private set; }
    /// <summary>
    /// Every Step passes this to Frame.Run, so "frames 60" runs 60 steps of 1/60 s each with the
    /// default.
    /// </summary>
    public float FrameTime { get; set; } = 1f / 60f;
    /// <summary>
    /// Snapshot taken by the screen command; "click N" and "slide N" look controls up here, so
    /// their numbers keep referring to that print even after later frames have run.
    /// </summary>
    private IReadOnlyList<GUIRecord> _shown = Array.Empty<GUIRecord>();
    /// <summary>
    /// Kept in GUI coordinates with y down; the wheel command sends its event here, so it acts
    /// wherever the last click, slide or mouse command left the pointer.
    /// </summary>
    private Vector2 _mouse = new Vector2(960f, 540f);
    /// <summary>
    /// How many World.Log lines and Frame.Errors entries have already been printed, so each one is
    /// reported once.
    /// </summary>
    private int _logRead, _errorsRead;

    public Session(string configFolder, bool server = false)
    {
        // Frame and GUIPasses are static, so they are reset before the world loads; _errorsRead
        // starts at 0 and counts into Frame.Errors from there.
        Frame.Reset();
        GUIPasses.Reset();
        World = World.Load(configFolder, server);
    }

    /// <summary>
    /// Read fresh each time: null on a dedicated server, and State and Status check for that before
    /// using it.
    /// </summary>
    private static Controller C => Controller.Active;

    /// <summary>
    /// Blank lines and lines starting with # return an empty string, which Main does not print. The
    /// verb is lowercased but the arguments keep their case; rest is the raw text after the verb,
    /// e.g. for `click "Save all"` it is `"Save all"` with quotes, which splitting on spaces would
    /// break apart.
    /// </summary>
    public string Run(string line)
    {
        var output = new StringBuilder();
        line = (line ?? "").Trim();
        if (line.Length == 0 || line.StartsWith("#")) return "";
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string rest = line.Substring(words[0].Length).Trim();
        // Only these four exception types become an "error:" line; a missing argument (a[0] on an
        // empty array) lands here as IndexOutOfRangeException and bad numbers as FormatException,
        // while any other exception reaches Main.
        try { Command(words[0].ToLowerInvariant(), words.Skip(1).ToArray(), rest, output); }
        catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is IndexOutOfRangeException || ex is InvalidOperationException)
        { output.AppendLine("error: " + ex.Message); }
        // Reports every exception Frame recorded since the previous Run, including those from
        // frames this command just ran.
        for (; _errorsRead < Frame.Errors.Count; _errorsRead++)
            output.AppendLine("! exception in a frame: " + Frame.Errors[_errorsRead].GetType().Name + ": " + Frame.Errors[_errorsRead].Message);
        // Drops the final newline so Main's WriteLine does not leave a blank line.
        return output.ToString().TrimEnd('\n', '\r');
    }

    private void Command(string verb, string[] a, string rest, StringBuilder o)
    {
        switch (verb)
        {
            case "help": o.AppendLine(Help); break;
            case "aim":
                // AimPoint aims at the sky for any name it does not know, so this check keeps a
                // mistyped target from silently looking upwards.
                if (a[0] != "sky" && !World.Targets.ContainsKey(a[0])) throw new ArgumentException("unknown target " + a[0]);
                Vector3 point = World.AimPoint(a[0]);
                // The frame after turning lets the player recompute its hover text before Hover
                // reads it.
                World.Look(point); Step();
                o.AppendLine("looking at " + a[0] + " (" + Vector3.Distance(World.Player.transform.position, point).ToString("0.0", Inv) + " m)");
                o.AppendLine(Hover()); break;
            case "press":
                // "LeftAlt+L" becomes [LeftAlt, L], all held in the same frame.
                KeyCode[] keys = a[0].Split('+').Select(Key).ToArray();
                Hold(keys); o.AppendLine(State()); break;
            case "hotbar":
                // Key rejects names starting with a digit, so slot 3 is sent as Alpha3.
                Hold(Key("Alpha" + int.Parse(a[0], Inv)));
                o.AppendLine("selected hotbar slot: " + World.Player.m_selectedSlot); break;
            case "screen":
                // Draws a fresh frame first, so the numbers printed match the records later clicks
                // and slides use.
                Step(); _shown = GUIPasses.LastFrame.ToList();
                Screen(a.Length > 0 && a[0] == "all", o); break;
            case "click": Click(rest, o); break;
            case "type": GUIPasses.Type(rest); Step(); o.AppendLine(Field()); break;
            case "key": GUIPasses.Key(Key(a[0])); Step(); o.AppendLine(Field()); break;
            case "slide": Slide(Shown(a[0]), float.Parse(a[1], Inv), o); break;
            case "down": case "drag": case "up":
                // Input.mousePosition counts y up from the bottom while GUI events count it down
                // from the top: "down 100 200" on a screen 1080 high puts the input position at y
                // 880.
                _mouse = new Vector2(float.Parse(a[0], Inv), float.Parse(a[1], Inv));
                Input.mousePosition = new Vector3(_mouse.x, UnityEngine.Screen.height - _mouse.y, 0f);
                // Taken before the event so Changed can add the state line only when this event
                // altered it.
                string before = State();
                if (verb == "down") GUIPasses.MouseDown(_mouse); else if (verb == "up") GUIPasses.MouseUp(_mouse); else GUIPasses.MouseDrag(_mouse);
                Step(); o.AppendLine("mouse " + verb + " at " + F(_mouse.x) + "," + F(_mouse.y) + Changed(before)); break;
            case "wheel": Wheel(float.Parse(a[0], Inv), o); break;
            // Walks for 30 frames when no count is given.
            case "walk": Walk(a[0], a.Length > 1 ? int.Parse(a[1], Inv) : 30, o); break;
            case "chat": case "console": case "menu": case "inventory": case "textinput":
                // Any word other than "open" closes.
                bool open = a[0] == "open";
                if (verb == "chat") World.Chat.SetFocus(open);
                else if (verb == "console") Console.SetVisible(open);
                else if (verb == "menu") Menu.SetVisible(open);
                else if (verb == "inventory") World.InventoryGui.Show(open);
                else TextInput.SetVisible(open);
                Step(); o.AppendLine(verb + (open ? " open" : " closed") + "; " + State()); break;
            case "language":
                Localization.instance.SetLanguage(a[0]); Step();
                // Looked up by name among all loaded fonts; only reported when the plug-in's
                // language is Chinese.
                Font font = Resources.FindObjectsOfTypeAll<Font>().FirstOrDefault(f => f.name == "ContainerCustomizer_ChineseFont");
                o.AppendLine("game language " + Localization.instance.GetSelectedLanguage() + ": $item_ironore = " + Localization.instance.Localize("$item_ironore") +
                    ", $piece_chest_wood = " + Localization.instance.Localize("$piece_chest_wood"));
                o.AppendLine("plug-in language " + Translations.Language + ": ui.edit = " + Strings.Get("edit") + ", ui.save = " + Strings.Get("save") +
                    "; UI font " + (Translations.Language == "Chinese" && font != null ? font.fontNames.FirstOrDefault() + " (made from the OS font)" : "default")); break;
            case "frames":
                // A count of zero or less runs no frame but still prints the time.
                int n = int.Parse(a[0], Inv); for (int i = 0; i < n; i++) Step();
                o.AppendLine("ran " + n + " frames; time " + Time.time.ToString("0.00", Inv) + " s"); break;
            case "hover": Step(); o.AppendLine(Hover()); break;
            case "status": Status(o); break;
            case "labels": Labels(o); break;
            case "config": o.AppendLine(File.Exists(World.ConfigFile) ? File.ReadAllText(World.ConfigFile).TrimEnd() : "no config file " + World.ConfigFile); break;
            case "log": o.AppendLine(NewLog()); break;
            case "quit": case "exit":
                // Done stops Main's loop and makes Dispose do nothing further; the line below then
                // checks that unloading cleared the plug-in instance, the controller and every
                // Harmony patch under the plug-in's id.
                World.Dispose(); Done = true;
                o.AppendLine("plug-in unloaded: instance " + (Plugin.Instance == null ? "cleared" : "still set") + ", controller " +
                    (Controller.Active == null ? "gone" : "still there") + ", patches left: " + (HarmonyLib.Harmony.HasAnyPatches(Plugin.Guid) ? "yes" : "none"));
                break;
            default: throw new ArgumentException("unknown command '" + verb + "' (help lists them)");
        }
    }

    /// <summary>
    /// Used for all parsing and number printing, so "0.5" means one half and output uses a dot
    /// whatever the machine's culture.
    /// </summary>
    private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    private void Step() => Frame.Run(FrameTime);

    /// <summary>
    /// Case-insensitive, so "leftalt" works. Names starting with a digit are refused because
    /// Enum.TryParse also accepts numbers: "5" would become the KeyCode with value 5 rather than
    /// Alpha5. An empty name throws IndexOutOfRangeException, which Run prints as an error.
    /// </summary>
    private static KeyCode Key(string name) =>
        !char.IsDigit(name.Trim()[0]) && Enum.TryParse(name.Trim(), true, out KeyCode key) ? key : throw new ArgumentException("unknown key " + name);

    // Held during one frame, released for the next, so the next press is a new key-down.
    private void Hold(params KeyCode[] keys)
    {
        foreach (KeyCode key in keys) Input.SetKey(key, true);
        Step();
        foreach (KeyCode key in keys) Input.SetKey(key, false);
        // A press therefore always costs two frames, and commands read the game state only after
        // both.
        Step();
    }

    private GUIRecord Shown(string number)
    {
        // Accepts "3" or "#3", the form the screen print shows.
        int index = int.Parse(number.TrimStart('#'), Inv);
        // Matches the record's own Index, not its list position, since controls hidden from the
        // print leave gaps in the numbers.
        return _shown.FirstOrDefault(r => r.Index == index) ?? throw new ArgumentException("no control #" + index + " in the last screen print");
    }

    private void Screen(bool all, StringBuilder o)
    {
        // Plain fills are recognised by the name of Unity's white texture.
        string white = Texture2D.whiteTexture.name;
        int skipped = 0;
        foreach (GUIRecord r in _shown)
        {
            // Without "all", hidden records and white fills are counted instead of printed; their
            // numbers still work for click and slide.
            if (!all && (!r.Visible || (r.Kind == "texture" && r.Text == white))) { skipped++; continue; }
            // Newlines in a control's text become " | " so each control stays on one line.
            o.Append('#').Append(r.Index).Append(' ').Append(r.Kind).Append(" \"").Append(r.Text.Replace("\n", " | ")).Append('"');
            if (r.Value != null) o.Append(" = ").Append(r.Value);
            o.Append(" (").Append(F(r.Rect.x)).Append(',').Append(F(r.Rect.y)).Append(' ').Append(F(r.Rect.width)).Append('x').Append(F(r.Rect.height)).Append(')');
            if (!r.Enabled) o.Append(" disabled");
            if (!r.Visible) o.Append(" hidden");
            if (r.Focused) o.Append(" focused");
            o.AppendLine();
        }
        // Tests the whole list, not what was printed: a frame where everything was skipped prints
        // only the skipped note below.
        if (_shown.Count == 0) o.AppendLine("(nothing drawn)");
        if (skipped > 0) o.AppendLine("(" + skipped + " plain fills or clipped controls not listed: screen all)");
    }

    private void Click(string what, StringBuilder o)
    {
        GUIRecord r;
        var list = _shown;
        if (what.StartsWith("\""))
        {
            // By text: among what is on screen now (the frame just drawn).
            string text = what.Trim('"');
            // Clicking by text searches the latest frame rather than _shown, so it works without a
            // prior screen command; list is then also what clipping uses.
            list = GUIPasses.LastFrame.ToList();
            var candidates = list.Where(x => x.Visible && (x.Kind == "button" || x.Kind == "toggle")).ToList();
            // An exact match (ignoring case) wins over a partial one: with buttons "Save all" and
            // "Save" drawn in that order, "save" clicks "Save"; "sav" clicks "Save all".
            r = candidates.FirstOrDefault(x => string.Equals(x.Text, text, StringComparison.OrdinalIgnoreCase))
                ?? candidates.FirstOrDefault(x => x.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                ?? throw new ArgumentException("no button or toggle \"" + text + "\" on screen");
        }
        else r = Shown(what);
        // Clicks the middle of the unclipped part, so a control half scrolled out of its view is
        // still hit inside the view.
        _mouse = VisiblePart(r, list).center;
        string before = State();
        GUIPasses.Click(_mouse);
        Step();
        // Finds the same control in the new frame to print a toggle's new value; if the click
        // changed its text or index, nothing matches and the value is left out.
        GUIRecord now = GUIPasses.LastFrame.FirstOrDefault(x => x.Index == r.Index && x.Kind == r.Kind && x.Text == r.Text);
        o.AppendLine("clicked #" + r.Index + " " + r.Kind + " \"" + r.Text + "\"" + (r.Enabled ? "" : " (disabled)") +
            (r.Kind == "toggle" && now != null ? ": " + now.Value : "") + Changed(before));
        if (r.Kind == "textfield") o.AppendLine(Field());
    }

    // The part of a control not clipped by the windows and scroll views drawn before it around it.
    private static Rect VisiblePart(GUIRecord r, IReadOnlyList<GUIRecord> drawn)
    {
        // A control at 0,90 sized 100x40 inside a window at 0,0 sized 200x100 is cut to 0,90
        // 100x10, so the click lands at 50,95.
        Rect rect = r.Rect;
        // Only scroll views and windows drawn earlier and overlapping the control's full rect are
        // applied, each intersected in turn.
        foreach (GUIRecord group in drawn.Where(g => g.Index < r.Index && (g.Kind == "scrollview" || g.Kind == "window") && g.Rect.Overlaps(r.Rect)))
        {
            float x = Mathf.Max(rect.xMin, group.Rect.xMin), y = Mathf.Max(rect.yMin, group.Rect.yMin);
            rect = new Rect(x, y, Mathf.Min(rect.xMax, group.Rect.xMax) - x, Mathf.Min(rect.yMax, group.Rect.yMax) - y);
        }
        // If clipping leaves nothing, the full rect is used instead.
        return rect.width > 0f && rect.height > 0f ? rect : r.Rect;
    }

    private void Slide(GUIRecord r, float value, StringBuilder o)
    {
        if (r.Kind != "slider") throw new ArgumentException("#" + r.Index + " is a " + r.Kind + ", not a slider");
        // Maps the value to a fraction of the slider's width: range 0 to 2, value 1.5 gives t
        // 0.75, so a slider at x 100 that is 200 wide is pressed at x 250; values outside the
        // range press an end.
        float t = Mathf.Clamp01((value - r.Range.x) / (r.Range.y - r.Range.x));
        _mouse = new Vector2(r.Rect.x + t * r.Rect.width, r.Rect.center.y);
        string before = State();
        // Press and release at the same point, with no drag between them.
        GUIPasses.MouseDown(_mouse); GUIPasses.MouseUp(_mouse);
        Step();
        // The slider is found again by its top-left corner.
        GUIRecord now = GUIPasses.LastFrame.FirstOrDefault(x => x.Kind == "slider" && x.Rect.x == r.Rect.x && x.Rect.y == r.Rect.y);
        o.AppendLine("slider #" + r.Index + " " + r.Value + " -> " + (now?.Value ?? "?") + Changed(before));
    }

    private void Wheel(float delta, StringBuilder o)
    {
        float distance = World.GameCamera.m_distance, scroll = World.InventoryGui.m_scroll;
        // The wheel goes two ways: the input axis the game reads for camera zoom and menus, and an
        // IMGUI scroll event with the sign turned and scaled by 30, so 0.1 becomes -3.
        Input.SetAxis("Mouse ScrollWheel", delta);
        GUIPasses.ScrollWheel(_mouse, -delta * 30f);
        Step();
        // Read while the axis is still set; it is reset to 0 next so later frames do not keep
        // scrolling.
        float menu = ZInput.GetMouseScrollWheel();
        Input.SetAxis("Mouse ScrollWheel", 0f);
        o.AppendLine("camera distance " + F2(distance) + " -> " + F2(World.GameCamera.m_distance) + " m; menu wheel (ZInput) reads " + F2(menu) +
            "; inventory scroll " + F2(scroll) + " -> " + F2(World.InventoryGui.m_scroll));
        var views = GUIPasses.LastFrame.Where(r => r.Kind == "scrollview").Select(r => "#" + r.Index + " at " + r.Value).ToList();
        if (views.Count > 0) o.AppendLine("scroll views: " + string.Join(", ", views));
    }

    private void Walk(string direction, int frames, StringBuilder o)
    {
        if (direction != "forward" && direction != "back" && direction != "left" && direction != "right") throw new ArgumentException("walk forward|back|left|right");
        // forward and back drive Vertical (+1, -1), right and left Horizontal (+1, -1).
        string axis = direction == "left" || direction == "right" ? "Horizontal" : "Vertical";
        float value = direction == "back" || direction == "left" ? -1f : 1f;
        Vector3 start = World.Player.transform.position;
        Input.SetAxis(axis, value);
        for (int i = 0; i < frames; i++) Step();
        Input.SetAxis(axis, 0f);
        Vector3 end = World.Player.transform.position;
        // The distance is straight from start to end, not along the path.
        o.AppendLine("player at " + V(end) + " (moved " + F2(Vector3.Distance(start, end)) + " m)");
    }

    private string Field()
    {
        // Takes the first focused record of the latest frame.
        GUIRecord field = GUIPasses.LastFrame.FirstOrDefault(r => r.Focused);
        return field == null ? "no focused text field (click one first)" : "field #" + field.Index + " = \"" + field.Value + "\"";
    }

    private string Hover()
    {
        string text = World.Player.m_hoverText;
        return string.IsNullOrEmpty(text) ? "hover: (nothing)" : "hover: " + text.Replace("\n", " | ");
    }

    /// <summary>
    /// A container that is not among the targets prints empty parentheses, since FirstOrDefault
    /// then gives a null key.
    /// </summary>
    private string Name(ContainerHandle h) =>
        GameLocalization.Localize(h.Piece.m_name) + " (" + World.Targets.FirstOrDefault(t => t.Value == h.Piece.gameObject).Key + ")";

    // One line: windows open, the status shown, the cursor.
    private string State()
    {
        if (C == null) return "no controller (dedicated server)";
        var windows = new List<string>();
        if (C.Editing != null) windows.Add("editor on " + Name(C.Editing) + " " + F(C.EditorRect.width) + "x" + F(C.EditorRect.height));
        if (C.SearchOpen) windows.Add(C.SearchNavigating ? "search (explore box)" : "search");
        // The status text counts only while unscaled time is before StatusUntil; after that it
        // prints as "-".
        bool shown = !string.IsNullOrEmpty(C.Status) && Time.unscaledTime < C.StatusUntil;
        return "windows: " + (windows.Count == 0 ? "none" : string.Join(", ", windows)) + "; status: " + (shown ? "\"" + C.Status + "\"" : "-") +
            "; cursor " + (Cursor.lockState == CursorLockMode.Locked ? "locked" : "free") + (Cursor.visible ? " visible" : " hidden");
    }

    /// <summary>
    /// Returns nothing when the state line is unchanged, keeping command output to one line in that
    /// case.
    /// </summary>
    private string Changed(string before) { string after = State(); return after == before ? "" : Environment.NewLine + after; }

    private void Status(StringBuilder o)
    {
        o.AppendLine(State());
        if (C == null) return;
        o.AppendLine("player at " + V(World.Player.transform.position) + "; game language " + Localization.instance.GetSelectedLanguage() +
            "; editor height setting " + F(Plugin.EditorHeight.Value) + "; label distance " + F(Plugin.LabelDistance.Value) + " m");
        // Draft details print only while a draft exists.
        Style s = C.Draft;
        if (s != null)
            o.AppendLine("draft: name \"" + s.Name + "\", icon \"" + s.Icon + "\" " + s.IconMode + ", background " + s.Background + ", wood " + Hex(s.Wood) +
                ", text " + Hex(s.Text) + ", icon colour " + Hex(s.IconColor) + ", text " + F(s.TextScale * 100f) + "%, icon " + F(s.IconScale * 100f) +
                "%, face " + (s.Faces ? "on" : "off") + ", lid " + (s.Lid ? "on" : "off"));
        // The search query and results print only while search is open.
        if (!C.SearchOpen) return;
        var results = C.Results.ToList();
        o.AppendLine("search \"" + C.Query + "\" within " + F(Plugin.SearchRadius.Value) + " m: " + results.Count + " result(s)");
        foreach (ContainerHandle h in results)
            o.AppendLine("  " + C.MatchName(h.Container) + " in " + Name(h) + " at " +
                F2(Vector3.Distance(World.Player.transform.position, h.Container.transform.position)) + " m");
    }

    private void Labels(StringBuilder o)
    {
        // The sign has no Container, so it is skipped.
        foreach (var (key, target) in World.Targets)
        {
            Container container = target.GetComponent<Container>();
            if (container == null) continue;
            Transform anchor = target.transform;
            var block = new MaterialPropertyBlock();
            // Reads the tint from the renderer's property block; an empty block prints as
            // "untinted".
            target.GetComponent<MeshRenderer>().GetPropertyBlock(block);
            Color tint = block.GetColor("_Color");
            o.AppendLine(key + " (" + target.name + ", " + F2(Vector3.Distance(World.Player.transform.position, anchor.position)) + " m): wood " +
                (block.isEmpty ? "untinted" : Hex(tint)));
            // Both are looked for by exact name directly under the container.
            Transform root = Child(anchor, "ContainerCustomizer_Labels"), highlight = Child(anchor, "Highlight");
            if (root == null && highlight == null) { o.AppendLine("  no labels"); continue; }
            if (root != null) o.AppendLine("  labels " + (root.gameObject.activeInHierarchy ? "shown" : "hidden (beyond the label distance)"));
            // Every transform under the label root, each child before its own children.
            foreach (Transform t in root != null ? Walk(root) : Enumerable.Empty<Transform>()) Describe(t, o);
            if (highlight != null) Describe(highlight, o);
        }
    }

    private static Transform Child(Transform parent, string name)
    {
        // Direct children only; the first child with that name wins.
        for (int i = 0; i < parent.childCount; i++) if (parent.GetChild(i).name == name) return parent.GetChild(i);
        return null;
    }

    private static IEnumerable<Transform> Walk(Transform t)
    {
        for (int i = 0; i < t.childCount; i++)
        {
            yield return t.GetChild(i);
            foreach (Transform below in Walk(t.GetChild(i))) yield return below;
        }
    }

    // A text, icon or plate: what it shows, its colour, size and place, and whether it shows.
    private static void Describe(Transform t, StringBuilder o)
    {
        TextMesh text = t.GetComponent<TextMesh>();
        MeshRenderer renderer = t.GetComponent<MeshRenderer>();
        // Counts as shown only when active in the hierarchy and its renderer exists and is
        // enabled.
        bool shows = t.gameObject.activeInHierarchy && renderer != null && renderer.enabled;
        // Adds the parent's name unless the parent is the label root or the container itself, e.g.
        // "Plate/Icon" for an icon inside a plate.
        string path = t.parent.name != "ContainerCustomizer_Labels" && t.parent.GetComponent<Container>() == null ? t.parent.name + "/" + t.name : t.name;
        if (text != null)
            o.AppendLine("  " + path + " text \"" + text.text + "\" " + Hex(text.color) + " size " + text.characterSize.ToString("0.###", Inv) +
                " at " + V(t.position) + (shows ? " shown" : " hidden"));
        else if (renderer != null && (t.name == "Icon" || t.name == "Background"))
        {
            Material m = renderer.sharedMaterial;
            o.AppendLine("  " + path + " " + (m != null ? Hex(m.color) : "no material") + (m?.mainTexture != null ? " " + m.mainTexture.name : "") +
                " size " + V(renderer.bounds.size) + " at " + V(t.position) + (shows ? " shown" : " hidden"));
        }
    }

    private string NewLog()
    {
        // Only lines added since the previous call; Main calls this once at start to print what
        // loading logged.
        var lines = World.Log.Skip(_logRead).ToList();
        _logRead = World.Log.Count;
        return lines.Count == 0 ? "(no new log lines)" : string.Join(Environment.NewLine, lines);
    }

    /// <summary>
    /// F rounds to whole numbers; F2 keeps up to two decimals and drops trailing zeros, so 1.50
    /// prints as "1.5".
    /// </summary>
    private static string F(float v) => Mathf.RoundToInt(v).ToString(Inv);
    private static string F2(float v) => v.ToString("0.##", Inv);
    private static string V(Vector3 v) => "(" + F2(v.x) + ", " + F2(v.y) + ", " + F2(v.z) + ")";
    /// <summary>
    /// Goes through Color32, so (1, 0, 0) prints as #FF0000; alpha is left out.
    /// </summary>
    private static string Hex(Color c) { Color32 b = c; return "#" + b.r.ToString("X2") + b.g.ToString("X2") + b.b.ToString("X2"); }

    /// <summary>
    /// After quit the world is already disposed, so this only unloads when the session ended
    /// without it.
    /// </summary>
    public void Dispose() { if (!Done) { World.Dispose(); Done = true; } }

    // dotnet run --project example [-- --server] [--config DIR]; commands on standard input.
    public static int Main(string[] args)
    {
        bool server = args.Contains("--server");
        int at = Array.IndexOf(args, "--config");
        // Without --config, or with it as the last argument, a temporary folder named after the
        // process id is used and deleted at exit.
        bool own = at < 0 || at + 1 >= args.Length;
        string folder = own ? Path.Combine(Path.GetTempPath(), "ContainerCustomizer.Example-" + Environment.ProcessId) : args[at + 1];
        var session = new Session(folder, server);
        // When input comes from a file or pipe, each command is echoed after "> " so the output
        // reads as a transcript.
        bool echo = System.Console.IsInputRedirected;
        System.Console.WriteLine("Container Customizer example" + (server ? " (dedicated server)" : "") + "; config " + session.World.ConfigFile + "; type help");
        System.Console.WriteLine(session.Run("log"));
        string line;
        // Ends on quit or at the end of input.
        while (!session.Done && (line = System.Console.ReadLine()) != null)
        {
            string output = session.Run(line);
            if (echo && line.Trim().Length > 0 && !line.TrimStart().StartsWith("#")) System.Console.WriteLine("> " + line.Trim());
            if (output.Length > 0) System.Console.WriteLine(output);
        }
        // Input that ends without quit still unloads the plug-in and prints the unload report.
        if (!session.Done) System.Console.WriteLine(session.Run("quit"));
        // Only the folder this program made is deleted; an IOException while deleting is ignored.
        if (own) try { Directory.Delete(folder, true); } catch (IOException) { }
        return 0;
    }
}
