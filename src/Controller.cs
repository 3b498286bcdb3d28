/*
 * Keeps an index of the containers near the local player, attaches a Visual to each one, and runs
 * an item search and a style editor over them. Containers enter a static set through the
 * Container.Awake patch. Update rebuilds the nearby list every 1.5 seconds through Refresh.
 * Refresh buckets containers into 10-metre cells, keeps those inside the search radius, indexes
 * their item names and drops visuals for containers that have left the range. The shortcuts open
 * either the editor or the search window, which takes the cursor until Close restores it. While a
 * window is open, the input patches return false and camera mouse capture is skipped.
 */
using BepInEx.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ContainerCustomizer;

/// <summary>Editor and search orchestration. Player input is suppressed while our window is open
/// so panel interactions cannot also fire Valheim actions, hotbar selection or movement.</summary>
internal sealed class Controller : MonoBehaviour
{
    /// <summary>
    /// The live instance that the static Harmony patches read; it is set in Awake and cleared in
    /// OnDestroy.
    /// </summary>
    internal static Controller Active;
    /// <summary>
    /// Static so the Container.Awake patch can add to it directly; destroyed entries stay until
    /// Refresh prunes them.
    /// </summary>
    private static readonly HashSet<Container> Registered = new HashSet<Container>();
    /// <summary>
    /// Grid buckets keyed by Cell, rebuilt from scratch on each Refresh and used only to narrow the
    /// radius check.
    /// </summary>
    private readonly Dictionary<Vector2Int, List<ContainerHandle>> _cells = new Dictionary<Vector2Int, List<ContainerHandle>>();
    /// <summary>
    /// Localized item names for each nearby container, written by Index and read by RefreshMatches.
    /// </summary>
    private readonly Dictionary<Container, List<string>> _searchItems = new Dictionary<Container, List<string>>();
    /// <summary>
    /// The first item name that satisfied the query for each matched container, exposed through
    /// MatchName.
    /// </summary>
    private readonly Dictionary<Container, string> _matchNames = new Dictionary<Container, string>();
    /// <summary>
    /// A case-insensitive sorted union of indexed names, exposed as ItemNames; Index stops adding
    /// once it holds 512.
    /// </summary>
    private readonly SortedSet<string> _itemNames = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);
    private readonly List<ContainerHandle> _nearby = new List<ContainerHandle>();
    private readonly Dictionary<Container, Visual> _visuals = new Dictionary<Container, Visual>();
    private readonly HashSet<Container> _matches = new HashSet<Container>();
    internal string Query = "", Status = "";
    internal string EmojiGroup = "all", EmojiQuery = "";
    /// <summary>
    /// Set by the hover-text patch; LookAtContainer only trusts it for 0.5 seconds of unscaled
    /// time.
    /// </summary>
    private static Container _lastHovered;
    private static float _lastHoverTime;
    private float _nextRefresh;
    internal ContainerHandle Editing;
    internal Style Draft;
    internal bool SearchOpen;
    internal bool SearchNavigating;
    internal float StatusUntil;
    internal Rect EditorRect, SearchRect;
    internal bool EditorResizing;
    internal float EditorResizeStartY, EditorResizeStartHeight;
    internal Vector2 SearchScroll, EditorScroll;
    internal int EditorSection, ColorTarget, ColorEditMode;
    internal bool ShowRecent, ShowEmojiFilters;
    internal Vector2 EmojiScroll;
    internal bool ShowFavorites, ShowItemPicker;
    internal Vector2 ItemScroll;
    /// <summary>
    /// Cursor state captured when the UI first takes the cursor, so RestoreCursor can put it back.
    /// </summary>
    private CursorLockMode _previousCursorLock;
    private bool _previousCursorVisible, _uiOwnsCursor;

    internal IEnumerable<string> ItemNames => _itemNames;
    /// <summary>
    /// In navigation mode the search stays open but does not count as a window, so the player can
    /// move while results stay highlighted.
    /// </summary>
    internal bool IsWindowOpen => Editing != null || (SearchOpen && !SearchNavigating);

    /// <summary>
    /// Unscaled time keeps the 5-second expiry running even while game time is paused or scaled.
    /// </summary>
    internal void ShowStatus(string message) { Status = message; StatusUntil = Time.unscaledTime + 5f; }

    private void Awake()
    {
        Active = this;
        // Seeds the set with containers already present, since the Awake patch only reports
        // containers that wake after it is applied.
        foreach (Container container in FindObjectsOfType<Container>()) Registered.Add(container);
    }

    internal static void Register(Container container) { if (container != null) Registered.Add(container); }
    internal static void Unregister(Container container) { if (container != null) Registered.Remove(container); }
    internal static void RecordHover(Container container) { _lastHovered = container; _lastHoverTime = Time.unscaledTime; }

    private void OnDestroy()
    {
        // Close runs first so the cursor is restored and highlights are cleared before the visuals
        // are destroyed.
        Close();
        foreach (Visual visual in _visuals.Values) if (visual != null) Destroy(visual);
        _visuals.Clear();
        Registered.Clear();
        _lastHovered = null;
        Active = null;
    }

    private void Update()
    {
        // Runs at the top of every frame, ahead of all early returns, with both configured
        // shortcuts.
        ShortcutInput.BeginFrame(new KeyboardShortcut[] { Plugin.EditorKey.Value, Plugin.SearchKey.Value });
        // Only while a world is actually loaded: menus and loading screens have no
        // local player, so shortcuts must not act there.
        if (Player.m_localPlayer == null)
        {
            // Leaving the world closes any open window, which also hands the cursor back.
            if (Editing != null || SearchOpen) Close();
            return;
        }
        // Containers register in Container.Awake; the nearby index is rebuilt
        // from them every 1.5 seconds.
        if (Time.time >= _nextRefresh) { _nextRefresh = Time.time + 1.5f; Refresh(); }
        // Escape closes either window and skips all other shortcut handling for that frame.
        if (Input.GetKeyDown(KeyCode.Escape) && (Editing != null || SearchOpen)) { Close(); return; }

        if (SearchOpen)
        {
            // The search key toggles. During navigation it reopens the panel and retakes the
            // cursor; otherwise it closes the search.
            if (ShortcutInput.IsDown(Plugin.SearchKey.Value))
            {
                if (SearchNavigating) { SearchNavigating = false; OpenCursor(); }
                else Close();
            }
            // While search is open, even in navigation mode, the editor shortcut is ignored.
            return;
        }
        if (Editing != null) return;
        // A non-null reason means another game UI has focus; a pressed shortcut is then only
        // logged.
        string blocker = GameUiFocus.BlockingReason();
        if (blocker != null)
        {
            if (ShortcutInput.IsDown(Plugin.EditorKey.Value) || ShortcutInput.IsDown(Plugin.SearchKey.Value))
                Plugin.LogInfo("Shortcut detected but blocked by " + blocker + ".");
            return;
        }

        if (ShortcutInput.IsDown(Plugin.EditorKey.Value))
        {
            Plugin.LogInfo("Editor shortcut detected (" + ShortcutInput.Backend(Plugin.EditorKey.Value) + ").");
            if (LookAtContainer(out ContainerHandle handle))
            {
                // Draft is a fresh Style decoded from the ZDO, and the panels edit it. Setting
                // Editing makes IsWindowOpen true. The section and the emoji picker state are
                // reset on every open.
                if (handle.CanEdit()) { OpenCursor(); Editing = handle; Draft = handle.Read(); EditorSection = 1; EmojiGroup = "all"; ShowEmojiFilters = false; EmojiQuery = ""; ShowFavorites = false; ShowRecent = false; EmojiScroll = Vector2.zero; Status = ""; }
                else ShowStatus(Strings.Get("no_permission"));
            }
            else ShowStatus(Strings.Get("no_target"));
        }
        else if (ShortcutInput.IsDown(Plugin.SearchKey.Value))
        {
            Plugin.LogInfo("Search shortcut detected (" + ShortcutInput.Backend(Plugin.SearchKey.Value) + ").");
            // Query survives Close, so matching runs immediately and the previous search is
            // highlighted again.
            OpenCursor(); SearchOpen = true; RefreshMatches();
        }
    }

    private bool ShortcutsBlocked() => GameUiFocus.BlocksShortcuts();

    private bool LookAtContainer(out ContainerHandle handle)
    {
        handle = null;
        // A recent hover wins over the raycast. If that container cannot be resolved, the method
        // logs whether a Piece and a ZNetView exist, then falls back to the raycast.
        if (_lastHovered != null && (Time.unscaledTime - _lastHoverTime) < 0.5f)
        {
            if (ContainerHandle.TryGet(_lastHovered, out handle)) return true;
            Plugin.Warn("Editor could not resolve hovered container '" + _lastHovered.gameObject.name + "': Piece=" + (_lastHovered.GetComponentInParent<Piece>() != null) + ", ZNetView=" + (_lastHovered.GetComponentInParent<ZNetView>() != null));
        }
        if (GameCamera.instance == null) return false;
        // All layers except Ignore Raycast.
        RaycastHit[] hits = Physics.RaycastAll(GameCamera.instance.transform.position, GameCamera.instance.transform.forward, 5f, ~(1 << 2));
        // RaycastAll returns hits in no particular order, so they are sorted nearest first.
        Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
        foreach (RaycastHit hit in hits)
        {
            if (hit.collider == null) continue;
            Container container = hit.collider.GetComponentInParent<Container>();
            Piece piece = hit.collider.GetComponentInParent<Piece>();
            // The container may sit on a child object of the piece that was hit.
            if (container == null && piece != null) container = piece.GetComponentInChildren<Container>();
            if (ContainerHandle.TryGet(container, out handle)) return true;
            // The search stops at the first hit that does not resolve, unless it is a piece whose
            // object name contains "sign"; the ray then continues to the hits behind it.
            if (piece == null || piece.gameObject.name.IndexOf("sign", StringComparison.OrdinalIgnoreCase) < 0) return false;
        }
        return false;
    }

    private void OpenCursor()
    {
        // Only the first call records the prior state. A later call while the UI already owns the
        // cursor cannot overwrite it with the UI's own state.
        if (!_uiOwnsCursor) { _previousCursorLock = Cursor.lockState; _previousCursorVisible = Cursor.visible; _uiOwnsCursor = true; }
        Cursor.lockState = CursorLockMode.None; Cursor.visible = true;
    }

    /// <summary>
    /// Keeps search open and highlights visible, saves the window position, drops keyboard focus
    /// from the query field and returns the cursor to the game.
    /// </summary>
    internal void BeginSearchNavigation()
    {
        if (!SearchOpen) return;
        SaveSearchPosition(); SearchNavigating = true;
        GUIUtility.keyboardControl = 0;
        RestoreCursor();
    }
    internal void SaveSearchPosition()
    {
        // The position is stored as a fraction of the screen, clamped to 0–1; for example x 192 on
        // a 1920-wide screen gives 0.1. It is skipped before the window has a size, and it is
        // written only when it moves by more than 0.001.
        if (SearchRect.width <= 0f || Screen.width <= 0 || Screen.height <= 0) return;
        float x = Mathf.Clamp01(SearchRect.x / Screen.width), y = Mathf.Clamp01(SearchRect.y / Screen.height);
        if (Mathf.Abs(Plugin.SearchWindowX.Value - x) > 0.001f) Plugin.SearchWindowX.Value = x;
        if (Mathf.Abs(Plugin.SearchWindowY.Value - y) > 0.001f) Plugin.SearchWindowY.Value = y;
    }
    private void RestoreCursor()
    {
        if (!_uiOwnsCursor) return;
        Cursor.lockState = _previousCursorLock; Cursor.visible = _previousCursorVisible; _uiOwnsCursor = false;
    }
    internal void SaveEditorHeight()
    {
        // The height is rounded to whole pixels and the config file is saved immediately.
        if (EditorRect.height > 0f) { Plugin.EditorHeight.Value = Mathf.Round(EditorRect.height); if (Plugin.Instance != null) Plugin.Instance.Config.Save(); }
    }
    internal void Close()
    {
        if (SearchOpen) SaveSearchPosition();
        // If closed mid-drag, the height is saved and hotControl is released so IMGUI stops
        // routing the drag.
        if (EditorResizing) { SaveEditorHeight(); EditorResizing = false; GUIUtility.hotControl = 0; }
        Editing = null; Draft = null; SearchOpen = false; SearchNavigating = false; _matches.Clear();
        foreach (Visual visual in _visuals.Values) if (visual != null) visual.SetHighlight(false);
        GUIUtility.keyboardControl = 0;
        RestoreCursor();
    }

    private void Refresh()
    {
        Player player = Player.m_localPlayer; if (player == null) return;
        Vector3 center = player.transform.position;
        float radius = Mathf.Clamp(Plugin.SearchRadius.Value, 5f, 50f);
        _nearby.Clear(); _cells.Clear(); _searchItems.Clear(); _itemNames.Clear();
        // Destroyed Unity objects compare equal to null, so this drops containers that no longer
        // exist.
        Registered.RemoveWhere(c => c == null);
        foreach (Container container in Registered)
        {
            if (!ContainerHandle.TryGet(container, out ContainerHandle handle)) continue;
            Vector2Int cell = Cell(container.transform.position);
            if (!_cells.TryGetValue(cell, out List<ContainerHandle> list)) _cells[cell] = list = new List<ContainerHandle>();
            list.Add(handle);
        }
        Vector2Int origin = Cell(center);
        // One ring beyond ceil(radius / 10) cells. With radius 50 that gives extent 6, a 13×13
        // block of cells; the exact squared-distance test then filters the handles.
        int extent = Mathf.CeilToInt(radius / 10f) + 1;
        for (int x = origin.x - extent; x <= origin.x + extent; x++)
            for (int y = origin.y - extent; y <= origin.y + extent; y++)
                if (_cells.TryGetValue(new Vector2Int(x, y), out List<ContainerHandle> list))
                    foreach (ContainerHandle handle in list) if ((handle.Container.transform.position - center).sqrMagnitude <= radius * radius) _nearby.Add(handle);
        // Above 256, handles are sorted by squared distance and only the nearest 256 are kept.
        if (_nearby.Count > 256) { _nearby.Sort((a, b) => { Vector3 ap = a.Container.transform.position - center, bp = b.Container.transform.position - center; return ap.sqrMagnitude.CompareTo(bp.sqrMagnitude); }); _nearby.RemoveRange(256, _nearby.Count - 256); }
        foreach (ContainerHandle handle in _nearby)
        {
            Container container = handle.Container;
            Index(handle);
            // A Visual is added to the container's GameObject once, reused on later refreshes and
            // rendered again each time.
            if (!_visuals.TryGetValue(container, out Visual visual) || visual == null)
            {
                visual = container.gameObject.AddComponent<Visual>(); _visuals[container] = visual;
            }
            visual.Render(handle);
        }
        // The keys are copied because entries are removed during the loop. A container that is no
        // longer nearby loses its visual and its match.
        foreach (Container old in _visuals.Keys.ToList())
            if (old == null || !_nearby.Any(h => h.Container == old))
            {
                if (_visuals[old] != null) Destroy(_visuals[old]); _visuals.Remove(old); _matches.Remove(old);
            }
        // Matches are recomputed against the fresh index so that highlights follow containers
        // entering or leaving range.
        if (SearchOpen) RefreshMatches();
    }

    private void Index(ContainerHandle handle)
    {
        List<string> searchable = new List<string>();
        // A failure is logged and the container still gets an entry, holding whatever names were
        // collected before the error.
        try
        {
            Inventory inventory = handle.Container.GetInventory();
            if (inventory != null)
                foreach (ItemDrop.ItemData item in inventory.GetAllItems())
                    if (item != null && item.m_shared != null)
                    {
                        // The raw name token is used when localization yields an empty string.
                        string raw = item.m_shared.m_name, name = GameLocalization.Localize(raw); if (string.IsNullOrEmpty(name)) name = raw;
                        searchable.Add(name);
                        // The 512 cap applies only to the shared name list; the list for each
                        // container is uncapped.
                        if (_itemNames.Count < 512) _itemNames.Add(name);
                    }
        }
        catch (Exception ex) { Plugin.Warn("Inventory indexing failed: " + ex.Message); }
        _searchItems[handle.Container] = searchable;
    }

    /// <summary>
    /// Cells use the XZ plane. FloorToInt keeps negative coordinates correct: x −0.5 falls in cell
    /// −1, not 0.
    /// </summary>
    private static Vector2Int Cell(Vector3 position) => new Vector2Int(Mathf.FloorToInt(position.x / 10f), Mathf.FloorToInt(position.z / 10f));

    internal void RefreshMatches()
    {
        _matches.Clear(); _matchNames.Clear();
        if (SearchOpen && !string.IsNullOrWhiteSpace(Query))
        {
            // A container matches only if a single item name contains every word, ignoring case.
            // For example, "iron sc" matches "Iron scrap" but not a chest that holds "Iron" and
            // "Scrap" separately.
            string[] words = Query.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (ContainerHandle handle in _nearby)
            {
                if (!_searchItems.TryGetValue(handle.Container, out List<string> items)) continue;
                string match = items.FirstOrDefault(item => words.All(word => item.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0));
                if (match != null) { _matches.Add(handle.Container); _matchNames[handle.Container] = match; }
            }
        }
        // Every visual is updated, so highlights clear when the query is blank or search is
        // closed.
        foreach (KeyValuePair<Container, Visual> pair in _visuals) if (pair.Value != null) pair.Value.SetHighlight(_matches.Contains(pair.Key));
    }

    internal string MatchName(Container container) => _matchNames.TryGetValue(container, out string name) ? name : "";
    /// <summary>
    /// Results are ordered by current distance to the local player at enumeration time, so they
    /// must only be enumerated while that player exists.
    /// </summary>
    internal IEnumerable<ContainerHandle> Results => _nearby.Where(h => h.Container != null && _matches.Contains(h.Container)).OrderBy(h => Vector3.Distance(Player.m_localPlayer.transform.position, h.Container.transform.position));

    private void OnGUI()
    {
        if (Player.m_localPlayer == null) return;
        Panels.Draw(this);
    }
}

// Lifecycle updates the central index without expensive ZDO scans.
[HarmonyLib.HarmonyPatch(typeof(Container), "Awake")]
internal static class ContainerAwakePatch { private static void Postfix(Container __instance) => Controller.Register(__instance); }

/// <summary>
/// Records the hover for LookAtContainer. It appends the saved style name and, when the player may
/// edit, the editor shortcut prompt to the hover text.
/// </summary>
[HarmonyLib.HarmonyPatch(typeof(Container), "GetHoverText")]
internal static class ContainerHoverPatch
{
    private static void Postfix(Container __instance, ref string __result)
    {
        Controller.RecordHover(__instance);
        if (!ContainerHandle.TryGet(__instance, out ContainerHandle handle))
            return;
        Style style = handle.Read();
        if (!string.IsNullOrEmpty(style.Name)) __result += "\n" + style.Name;
        if (handle.CanEdit())
            __result += "\n<color=yellow>[" + ShortcutInput.Describe(Plugin.EditorKey.Value) + "]</color> " + Strings.Get("edit");
    }
}
/// <summary>
/// Forcing the result to false makes the local player ignore input while a window is open; search
/// navigation does not count as open.
/// </summary>
[HarmonyLib.HarmonyPatch(typeof(Player), "TakeInput")]
internal static class PlayerTakeInputPatch
{
    private static void Postfix(Player __instance, ref bool __result)
    {
        if (Controller.Active != null && Controller.Active.IsWindowOpen && __instance == Player.m_localPlayer) __result = false;
    }
}
/// <summary>
/// The same suppression applied to PlayerController, so movement is also blocked.
/// </summary>
[HarmonyLib.HarmonyPatch(typeof(PlayerController), "TakeInput", new[] { typeof(bool) })]
internal static class PlayerControllerTakeInputPatch
{
    private static void Postfix(ref bool __result)
    {
        if (Controller.Active != null && Controller.Active.IsWindowOpen) __result = false;
    }
}
/// <summary>Keep the cursor free and visible while our UI is open.</summary>
[HarmonyLib.HarmonyPatch(typeof(GameCamera), "UpdateMouseCapture")]
internal static class CameraMouseCapturePatch
{
    /// <summary>
    /// Returning false skips the original capture; the cursor is forced free and visible on every
    /// call while a window is open.
    /// </summary>
    private static bool Prefix()
    {
        if (Controller.Active == null || !Controller.Active.IsWindowOpen) return true;
        Cursor.visible = true; Cursor.lockState = CursorLockMode.None;
        return false;
    }
}
