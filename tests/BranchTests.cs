/*
 * Checks the rules behind the jobs. Each test drives its own Session through Run commands and
 * reads the outcome from Controller.Active, the style stored on a container, the Plugin settings
 * and the config file. The helpers come from JobTests, and Editing opens the editor on the chest
 * first.
 */
using System.IO;
using System.Linq;
using ContainerCustomizer.Example;
using UnityEngine;
using Xunit;
using static ContainerCustomizer.Tests.JobTests;

namespace ContainerCustomizer.Tests;

/// <summary>The rules and error paths the jobs rest on.</summary>
public class BranchTests
{
    /// <summary>
    /// A property, so every read fetches the controller of the session that is running now.
    /// </summary>
    private static Controller C => Controller.Active;

    /// <summary>
    /// The height is set before the shortcut, so the editor opens at that size; 580 is the default
    /// that a new config file holds.
    /// </summary>
    private static Session Editing(float height = 580f)
    {
        Session s = Start();
        Plugin.EditorHeight.Value = height;
        s.Run("aim chest");
        s.Run("press LeftAlt+L");
        Assert.NotNull(C.Editing);
        return s;
    }

    [Fact]
    public void AFailedSaveKeepsTheEditorOpenAndXCloses()
    {
        using var s = Editing();
        s.Run("click " + Number(s.Run("screen"), "textfield"));
        s.Run("type Lost");
        // The network view can no longer be owned, so the write is refused.
        ZDO.LocalSessionId = 0;
        // The refused save keeps the typed name in the draft and leaves the chest's stored style
        // empty.
        Assert.Contains("status: \"Save failed\"", s.Run("click \"Save\""));
        Assert.Equal("Lost", C.Draft.Name);
        Assert.True(Handle(s.World.Chest).Read().IsEmpty);
        Assert.StartsWith("windows: none", s.Run("click \"X  Close\"").Split('\n')[1]);
    }

    [Fact]
    public void PermissionFollowsTheAccessOwnerThenTheCreator()
    {
        using var s = Start();
        // Writing sac_owner swaps who may edit the two chests, so the access owner outranks the
        // builder, and Save without permission returns false.
        ContainerHandle own = Handle(s.World.Chest), other = Handle(s.World.Other);
        Assert.True(own.CanEdit());
        Assert.False(other.CanEdit());
        other.Zdo.Set("sac_owner", World.LocalPlayerId);
        own.Zdo.Set("sac_owner", World.OtherPlayerId);
        Assert.True(other.CanEdit());
        Assert.False(own.CanEdit());
        Assert.False(own.Save(new Style { Name = "x" }));
        // A piece nobody built can be claimed.
        ContainerHandle barrel = Handle(s.World.Barrel);
        barrel.Piece.SetCreator(0);
        Assert.True(barrel.CanEdit());
        // A fresh handle on the chest reports Barrel once its GameObject is named Wine Cask, so
        // the name decides the flag.
        Assert.True(barrel.Barrel);
        Assert.False(own.Barrel);
        s.World.Chest.gameObject.name = "Wine Cask";
        Assert.True(Handle(s.World.Chest).Barrel);
        s.World.Chest.GetComponent<ZNetView>().ResetZDO();
        Assert.False(ContainerHandle.TryGet(s.World.Chest, out _));
    }

    [Fact]
    public void EverySearchWordMustBeInOneItemName()
    {
        using var s = Start();
        s.World.Other.GetInventory().AddItem("$item_copperore", 3);
        s.Run("frames 100");
        s.Run("press LeftAlt+F");
        s.Run("click " + Number(s.Run("screen"), "textfield"));
        // The words are typed in lowercase and in reverse order, yet they still match the barrel's
        // Iron ore.
        s.Run("type ore iron");
        // The other chest holds Iron and Copper ore, not one item with both words.
        Assert.Equal(new[] { s.World.Barrel }, C.Results.Select(h => h.Container));
        Assert.Equal("Iron ore", C.MatchName(s.World.Barrel));
    }

    [Fact]
    public void DraggingTheHandleResizesTheEditorAndSavesItsHeight()
    {
        using var s = Editing();
        Rect window = C.EditorRect;
        // The press lands 18 units above the editor's bottom edge, at its centre; dragging 100
        // down takes the height from 580 to 680.
        float x = Mathf.Round(window.center.x), y = Mathf.Round(window.yMax - 18f);
        s.Run($"down {x} {y}"); s.Run($"drag {x} {y + 100f}"); s.Run($"up {x} {y + 100f}");
        Assert.Equal(680f, C.EditorRect.height);
        Assert.Equal(680f, Plugin.EditorHeight.Value);
        Assert.Contains("EditorHeight = 680", File.ReadAllText(s.World.ConfigFile));
    }

    [Fact]
    public void TheSearchWindowMovesSavesItsPlaceAndAClickOutsideExplores()
    {
        using var s = Start();
        s.Run("press LeftAlt+F");
        Rect window = C.SearchRect;
        // Whole pixels, so the typed coordinates read the same in any culture.
        float x = Mathf.Round(window.x + 200f), y = Mathf.Round(window.y + 10f);
        s.Run($"down {x} {y}"); s.Run($"drag {x + 192f} {y + 108f}"); s.Run($"up {x + 192f} {y + 108f}");
        Assert.Equal(window.x + 192f, C.SearchRect.x);
        // The place is kept as a fraction of a 1920 by 1080 screen, compared to three decimals: a
        // left edge at 345.6 stores 0.18.
        Assert.Equal(C.SearchRect.x / 1920f, Plugin.SearchWindowX.Value, 3);
        Assert.Equal(C.SearchRect.y / 1080f, Plugin.SearchWindowY.Value, 3);
        Assert.Contains("windows: search (explore box)", s.Run("down 5 5"));
        Assert.True(C.SearchNavigating);
    }

    [Fact]
    public void MatchesHiddenBehindSomethingGetAGoldMarker()
    {
        using var s = Start();
        s.Run("aim signed");
        s.Run("press LeftAlt+F");
        s.Run("click " + Number(s.Run("screen"), "textfield"));
        s.Run("type coal");
        // Marker textures are numbered after all the emoji: with 300 emoji and the sparkle at
        // index 12, the name ends in 312.
        string marker = "ContainerCustomizer_Icon_" + (IconAtlas.Emoji.Length + System.Array.IndexOf(IconAtlas.Emoji, "✨"));
        Assert.Contains("texture \"" + marker + "\"", s.Run("screen all"));
        Plugin.ShowOccludedMarkers.Value = false;
        Assert.DoesNotContain(marker, s.Run("screen all"));
    }

    [Fact]
    public void IconsArePickedRememberedAndStarred()
    {
        // Tall enough that the icon grid shows below the tabs.
        using var s = Editing(900f);
        // The first button with an empty label is an icon. The star's number comes from this same
        // print, taken before the icon click.
        string screen = s.Run("screen");
        s.Run("click " + Number(screen, "button \"\"", 0));
        Assert.Equal(("🪵", IconMode.EmojiOriginal), (C.Draft.Icon, C.Draft.IconMode));
        Assert.Equal("🪵", Plugin.RecentIcons.Value);
        s.Run("click " + Number(screen, "button \"☆\"", 0));
        Assert.Equal("🪵", Plugin.Favorites.Value);
        s.Run("click " + Number(s.Run("screen"), "button \"★\"", 0));
        Assert.Equal("", Plugin.Favorites.Value);
    }

    [Fact]
    public void ACopiedStylePastesOntoAnotherContainer()
    {
        Style style = new Style { Name = "Ore", Background = BackgroundMode.White, TextScale = 2f };
        using var s = Start();
        Store(s.World.Chest, style);
        s.Run("aim chest"); s.Run("press LeftAlt+L");
        s.Run("click \"Copy\""); s.Run("press Escape");
        s.Run("aim barrel"); s.Run("press LeftAlt+L");
        s.Run("click \"Paste\""); s.Run("click \"Save\"");
        Assert.Equal(StyleCodec.Encode(style), StyleCodec.Encode(Handle(s.World.Barrel).Read()));
    }

    [Fact]
    public void DisplaySlidersSnapAndTheLabelDistanceIsSaved()
    {
        using var s = Editing();
        s.Run("click \"Display\"");
        string screen = s.Run("screen");
        s.Run("slide " + Number(screen, "slider", 0) + " 1.23");
        // 1.23 snaps to 1.25 and 9.4 snaps to 9. Only the label distance is a setting, and it is
        // written to the config file at once.
        Assert.Equal(1.25f, C.Draft.TextScale);
        s.Run("slide " + Number(screen, "slider", 2) + " 9.4");
        Assert.Equal(9f, Plugin.LabelDistance.Value);
        Assert.Contains("LabelDistanceMetres = 9", File.ReadAllText(s.World.ConfigFile));
    }
}
