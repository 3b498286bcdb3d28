/*
 * Runs each job end to end. A Session is started in a new temporary directory, optionally as a
 * dedicated server, and driven by text commands through Run. It is judged by the printed output,
 * the log, Controller.Active, Harmony's patch registry, the config file and the style stored in a
 * container's ZDO. The helpers are shared with BranchTests; Store and Handle reach a container's
 * data directly, beside the input path.
 */
using System.IO;
using System.Linq;
using ContainerCustomizer.Example;
using HarmonyLib;
using UnityEngine;
using Xunit;

namespace ContainerCustomizer.Tests;

/// <summary>The jobs, each through the plug-in loaded by the example and driven by its input.</summary>
public class JobTests
{
    /// <summary>
    /// Each call makes a fresh temporary directory, so no two sessions share a folder.
    /// </summary>
    internal static Session Start(bool server = false) => new Session(Directory.CreateTempSubdirectory().FullName, server);

    /// <summary>
    /// Asserts that the lookup succeeds, so a container with no valid handle fails the calling test
    /// here rather than giving null later.
    /// </summary>
    internal static ContainerHandle Handle(Container container) { Assert.True(ContainerHandle.TryGet(container, out ContainerHandle handle)); return handle; }
    /// <summary>
    /// Writes the encoded style straight under the codec's ZDO key, with no editor, Save call or
    /// permission check in between.
    /// </summary>
    internal static void Store(Container container, Style style) => Handle(container).Zdo.Set(StyleCodec.ZdoKey, StyleCodec.Encode(style));

    /// <summary>The number of the n-th control of a kind in a screen print.</summary>
    internal static string Number(string screen, string kind, int n = 0) =>
        screen.Split('\n').Where(line => line.StartsWith("#") && line.Contains(" " + kind + " ")).ElementAt(n).Split(' ')[0].Substring(1);

    /// <summary>
    /// Prints the screen anew before clicking, so the field number matches the current layout.
    /// </summary>
    private static void TypeInto(Session s, string text, int field = 0)
    {
        s.Run("click " + Number(s.Run("screen"), "textfield", field));
        s.Run("type " + text);
    }

    [Fact]
    public void LoadBindsEveryEntryAndUnloadRemovesThePatches()
    {
        using var s = Start();
        Assert.Contains("[Info   :Container Customizer] Container Customizer 1.0.10 loaded", s.World.Log);
        string config = File.ReadAllText(s.World.ConfigFile);
        // These are the defaults a first load writes, among them the two Alt shortcuts, the 50 m
        // radius and the editor height of 580.
        foreach (string entry in new[] { "Editor = L + LeftAlt", "Search = F + LeftAlt", "RadiusMetres = 50", "ShowOccludedMarkers = true",
            "WindowX = 0.08", "WindowY = 0.2", "EditorHeight = 580", "Favorites = ", "Recent = ", "TintWood = true", "LabelDistanceMetres = 5" })
            Assert.Contains(entry, config);
        Assert.NotNull(Controller.Active);
        Assert.True(Harmony.HasAnyPatches(Plugin.Guid));
        // The quit output reports the cleanup, and afterwards Harmony holds no patch under the
        // plug-in's id.
        Assert.Contains("instance cleared, controller gone, patches left: none", s.Run("quit"));
        Assert.False(Harmony.HasAnyPatches(Plugin.Guid));
    }

    [Fact]
    public void DedicatedServerLoadsWithoutPatchesOrController()
    {
        using var s = Start(server: true);
        Assert.Contains("[Info   :Container Customizer] Container Customizer 1.0.10 loaded (dedicated server: no UI)", s.World.Log);
        Assert.Null(Controller.Active);
        Assert.False(Harmony.HasAnyPatches(Plugin.Guid));
    }

    [Fact]
    public void HoverShowsTheStoredNameAndTheEditHintOnlyWhereAllowed()
    {
        using var s = Start();
        Store(s.World.Chest, new Style { Name = "Tools" });
        // Only the container this player may edit gains the stored name and the edit hint after
        // the game's Open; the other chest's text still ends at Open.
        Assert.EndsWith("Open | Tools | <color=yellow>[Left Alt + L]</color> Edit", s.Run("aim chest"));
        Assert.EndsWith("Open", s.Run("aim other"));
    }

    [Fact]
    public void EditorOpensOnTheTargetOnlyWithPermissionAndFocus()
    {
        using var s = Start();
        Store(s.World.Chest, new Style { Name = "Tools", Background = BackgroundMode.White });
        s.Run("aim chest");
        Assert.StartsWith("windows: editor on Chest (chest)", s.Run("press LeftAlt+L"));
        Assert.Equal(("Tools", BackgroundMode.White), (Controller.Active.Draft.Name, Controller.Active.Draft.Background));
        s.Run("press Escape");
        s.Run("aim other");
        // Each refusal leaves no editor open and explains itself on the status line: first no
        // permission, then nothing targeted.
        Assert.Contains("status: \"You may not edit this container\"", s.Run("press LeftAlt+L"));
        s.Run("aim sky"); s.Run("frames 40");
        Assert.Contains("status: \"Look at a chest or barrel first\"", s.Run("press LeftAlt+L"));
        s.Run("aim chest"); s.Run("chat open"); s.Run("log");
        // With chat focused the shortcut opens nothing, and the log records that it was seen and
        // blocked.
        Assert.StartsWith("windows: none", s.Run("press LeftAlt+L"));
        Assert.Contains("Shortcut detected but blocked by chat.", s.Run("log"));
        s.Run("chat close");
        // The sign in front is passed over; the chest behind it opens.
        s.Run("aim signed"); s.Run("frames 40");
        Assert.StartsWith("windows: editor on Chest (signed)", s.Run("press LeftAlt+L"));
    }

    [Fact]
    public void EditsAreSavedToTheContainerAndTheEditorCloses()
    {
        using var s = Start();
        s.Run("aim chest"); s.Run("press LeftAlt+L");
        TypeInto(s, "Ores");
        s.Run("click \"Colors\""); s.Run("click \"Black\""); s.Run("click \"Orange\"");
        Assert.Contains("windows: none; status: \"Saved\"", s.Run("click \"Save\""));
        Style saved = Handle(s.World.Chest).Read();
        // The Colors tab's Black and Orange set the background and the wood colour, Orange being
        // Color32(227, 130, 53, 255).
        Assert.Equal(("Ores", BackgroundMode.Black, new Color32(227, 130, 53, 255)), (saved.Name, saved.Background, saved.Wood));
        // After the save, the chest's network view reports the local peer as its owner.
        Assert.True(Handle(s.World.Chest).View.IsOwner());
    }

    [Fact]
    public void SearchFindsNearbyItemsAndExploreGivesInputBack()
    {
        using var s = Start();
        Assert.StartsWith("windows: search;", s.Run("press LeftAlt+F"));
        TypeInto(s, "iron");
        Assert.Contains("windows: search (explore box)", s.Run("click \"Explore\""));
        s.Run("walk right 10");
        // Nearest first; the far chest is outside the 50 m radius.
        Assert.Contains("within 50 m: 2 result(s)\n  Iron ore in Barrel (barrel) at 1.53 m\n  Iron in Chest (other) at 2.3 m", s.Run("status").Replace("\r", ""));
        // A matched container destroyed before the next refresh leaves the results at once.
        Object.Destroy(s.World.Barrel.gameObject);
        // The remaining result is the other chest, matched by its Iron.
        Assert.Equal("Iron", Controller.Active.MatchName(Assert.Single(Controller.Active.Results).Container));
        // With explore on, the first press brings the search window back and the second press
        // closes it.
        Assert.StartsWith("windows: search;", s.Run("press LeftAlt+F"));
        Assert.StartsWith("windows: none", s.Run("press LeftAlt+F"));
    }

    [Fact]
    public void GameInputIsHeldWhileAWindowIsOpen()
    {
        using var s = Start();
        s.Run("aim chest"); s.Run("press LeftAlt+L");
        // While the editor is open, walking, the hotbar keys and the wheel reach neither the
        // player nor the camera, and the cursor stays free.
        Assert.Contains("moved 0 m", s.Run("walk forward 10"));
        Assert.Contains("selected hotbar slot: 0", s.Run("hotbar 3"));
        Assert.Contains("camera distance 1.5 -> 1.5 m; menu wheel (ZInput) reads 0;", s.Run("wheel -0.1"));
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        s.Run("press Escape");
        Assert.Contains("moved 0.67 m", s.Run("walk forward 10"));
        Assert.Contains("selected hotbar slot: 3", s.Run("hotbar 3"));
        // Once the editor is closed the wheel works again: the camera's zoom gives 1.5 - (-0.1 ×
        // 10) = 2.5 m, and ZInput passes the -0.1 on to the game's menus.
        Assert.Contains("camera distance 1.5 -> 2.5 m; menu wheel (ZInput) reads -0.1;", s.Run("wheel -0.1"));
    }

    [Fact]
    public void TheUiFollowsTheGameLanguageFromTheBuiltInTables()
    {
        using var s = Start();
        // No override file beside the DLL: the embedded tables speak.
        Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(typeof(Plugin).Assembly.Location), "Translations", "ContainerCustomizer", "French.json")));
        s.Run("language French");
        Assert.Contains("<color=yellow>[Alt gauche + L]</color> Modifier", s.Run("aim chest"));
        s.Run("press LeftAlt+L");
        string screen = s.Run("screen");
        Assert.Contains("\"Modifier · Coffre\"", screen);
        Assert.Contains("\"Aperçu\"", screen);
        s.Run("press Escape");
        // Chinese switches both the strings and the UI font, which the language command reports.
        Assert.Contains("ui.edit = 编辑, ui.save = 保存; UI font Noto Sans CJK SC", s.Run("language Chinese"));
    }
}
