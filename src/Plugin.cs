/*
 * Binds the configuration entries, which other code reads through static fields. Outside batch
 * mode it applies every Harmony patch in the assembly and adds a Controller to the plugin's
 * GameObject. OnDestroy removes those patches and disposes shared resources. ContainerHandle
 * resolves a Container to its Piece, ZNetView and ZDO, flags barrels by object name, and reads,
 * authorizes and writes the encoded style stored on the ZDO.
 */
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using System.Linq;
using UnityEngine;

namespace ContainerCustomizer;

/// <summary>
/// The soft dependency only orders loading after that plugin when it is present; it is not
/// required.
/// </summary>
[BepInPlugin(Guid, Name, Version), BepInDependency("Azumatt.FirstPersonMode", BepInDependency.DependencyFlags.SoftDependency)]
public sealed class Plugin : BaseUnityPlugin
{
    public const string Guid = "ellavex.containercustomizer";
    public const string Name = "Container Customizer";
    public const string Version = "1.0.10";
    internal static Plugin Instance;
    internal static ConfigEntry<KeyboardShortcut> EditorKey, SearchKey;
    internal static ConfigEntry<float> SearchRadius, SearchWindowX, SearchWindowY, EditorHeight;
    internal static ConfigEntry<bool> ShowOccludedMarkers;
    internal static ConfigEntry<string> Favorites, RecentIcons;
    internal static ConfigEntry<bool> EnableWoodTint;
    internal static ConfigEntry<float> LabelDistance;
    private Harmony _harmony;

    private void Awake()
    {
        Instance = this;
        EditorKey = Config.Bind("Controls", "Editor", new KeyboardShortcut(KeyCode.L, KeyCode.LeftAlt), "Open the editor for the chest or barrel you are looking at. Avoids SimpleAccessControl's Shift+E.");
        SearchKey = Config.Bind("Controls", "Search", new KeyboardShortcut(KeyCode.F, KeyCode.LeftAlt), "Search nearby chests and barrels.");
        // The range clamps entries set through the config, and Refresh clamps the value again to
        // the same 5–50.
        SearchRadius = Config.Bind("Search", "RadiusMetres", 50f, new ConfigDescription("Search radius in metres.", new AcceptableValueRange<float>(5f, 50f)));
        ShowOccludedMarkers = Config.Bind("Search", "ShowOccludedMarkers", true, "Show gold star markers for matching chests and barrels hidden behind obstacles. Local preference.");
        // Both position values are fractions of the screen size, written back by
        // Controller.SaveSearchPosition.
        SearchWindowX = Config.Bind("Search", "WindowX", 0.08f, "Horizontal search window position as a fraction of screen width (0 to 1).");
        SearchWindowY = Config.Bind("Search", "WindowY", 0.2f, "Vertical search window position as a fraction of screen height (0 to 1).");
        EditorHeight = Config.Bind("Interface", "EditorHeight", 580f, new ConfigDescription("Customization window height in pixels. Drag its bottom handle to resize; saved locally on release.", new AcceptableValueRange<float>(100f, 8192f)));
        Favorites = Config.Bind("Icons", "Favorites", "", "Comma-separated favorite pictogram identifiers. Local preference.");
        RecentIcons = Config.Bind("Icons", "Recent", "", "Last 12 selected emoji identifiers, most recent first. Local preference.");
        EnableWoodTint = Config.Bind("Appearance", "TintWood", true, "Tint the original wood texture using per-renderer material properties; no shared material is modified.");
        LabelDistance = Config.Bind("Appearance", "LabelDistanceMetres", 5f, new ConfigDescription("Maximum distance from your character to world labels and emoji, in metres.", new AcceptableValueRange<float>(1f, 15f)));

        // Everything patched here is client-only presentation, so a dedicated
        // server gets no patches and no controller.
        if (!Application.isBatchMode)
        {
            // Harmony is keyed by the plugin Guid so UnpatchAll(Guid) in OnDestroy removes exactly
            // these patches.
            _harmony = new Harmony(Guid);
            _harmony.PatchAll(typeof(Plugin).Assembly);
            // The Controller shares the plugin's GameObject, so it is destroyed along with it.
            gameObject.AddComponent<Controller>();
        }
        Logger.LogInfo(Name + " " + Version + " loaded" + (Application.isBatchMode ? " (dedicated server: no UI)" : ""));
    }

    private void OnDestroy()
    {
        // _harmony stays null in batch mode, so nothing is unpatched there.
        _harmony?.UnpatchAll(Guid);
        VikingSkin.Dispose();
        MenuFonts.Dispose();
        IconAtlas.Dispose();
        // The instance is only cleared if it still refers to this plugin.
        if (Instance == this) Instance = null;
    }

    /// <summary>
    /// Both helpers are silent before Awake and after OnDestroy has cleared Instance.
    /// </summary>
    internal static void Warn(string message) { if (Instance != null) Instance.Logger.LogWarning(message); }
    internal static void LogInfo(string message) { if (Instance != null) Instance.Logger.LogInfo(message); }
}

/// <summary>A container resolved together with its piece and persistent network identity.</summary>
internal sealed class ContainerHandle
{
    internal Container Container;
    internal Piece Piece;
    internal ZNetView View;
    internal ZDO Zdo;
    internal bool Barrel;

    internal static bool TryGet(Container container, out ContainerHandle result)
    {
        result = null;
        if (container == null) return false;
        Piece piece = container.GetComponentInParent<Piece>();
        if (piece == null) return false;
        // Barrels are detected by substrings in the lowercased piece and container object names
        // combined; any other container counts as a non-barrel.
        string name = (piece.gameObject.name + " " + container.gameObject.name).ToLowerInvariant();
        bool barrel = name.Contains("barrel") || name.Contains("cask") || name.Contains("keg") || name.Contains("tonneau");
        ZNetView view = piece.GetComponent<ZNetView>() ?? piece.GetComponentInParent<ZNetView>();
        // No handle is made without a valid view and a ZDO, so such containers are skipped by
        // Refresh, by hover and by the editor.
        if (view == null || !view.IsValid()) return false;
        ZDO zdo = view.GetZDO();
        if (zdo == null) return false;
        result = new ContainerHandle { Container = container, Piece = piece, View = view, Zdo = zdo, Barrel = barrel };
        return true;
    }

    /// <summary>
    /// A missing or undecodable stored value yields a default Style instead of failing.
    /// </summary>
    internal Style Read() => StyleCodec.TryDecode(Zdo.GetString(StyleCodec.ZdoKey, ""), out Style style) ? style : new Style();

    /// <summary>Authorize by the stored access-control owner, falling back to the piece creator.</summary>
    internal bool CanEdit()
    {
        Player player = Player.m_localPlayer;
        if (player == null) return false;
        long id = player.GetPlayerID();
        // A player ID of 0 is rejected, so an unset ID can never match an ownerless authority of
        // 0.
        if (id == 0) return false;
        long owner = Zdo.GetLong("sac_owner", 0L);
        long authority = owner != 0L ? owner : Piece.GetCreator();
        // A legitimate ownerless container can be claimed by the editing player.
        return authority == id || authority == 0L;
    }

    internal bool Save(Style style)
    {
        // Permission is checked again at save time, because ownership may change while the editor
        // is open.
        if (!CanEdit() || View == null || !View.IsValid()) return false;
        try
        {
            // Only the ZDO owner writes the value, so ownership is claimed first. If this client
            // still is not the owner, the save reports false.
            if (!View.IsOwner()) View.ClaimOwnership();
            if (!View.IsOwner()) return false;
            // Read decodes the value stored under this same key.
            Zdo.Set(StyleCodec.ZdoKey, StyleCodec.Encode(style));
            return true;
        }
        catch (System.Exception ex) { Plugin.Warn("Style save failed: " + ex); return false; }
    }
}
