/*
 * Runs the example world in a session and inspects the labels and tint that Visual builds on its
 * containers. Helpers find the label root by its object name, collect the named renderers under it
 * and read the container's colour from its property block. Each test stores styles through the
 * session, advances frames, changes one input such as distance, settings or the stored style, and
 * checks what appears, hides or is rebuilt.
 */
using System.Linq;
using ContainerCustomizer.Example;
using UnityEngine;
using Xunit;
using static ContainerCustomizer.Tests.JobTests;

namespace ContainerCustomizer.Tests;

/// <summary>World labels: what Visual builds on the containers of the example's world.</summary>
public class VisualTests
{
    /// <summary>
    /// Each colour differs from the defaults, so text, wood and icon colours can each be traced to
    /// their source; the green icon colour is what the icon material is checked against.
    /// </summary>
    private static readonly Style Ore = new Style { Name = "Ore", Icon = "🪨", IconMode = IconMode.EmojiMonochrome, Background = BackgroundMode.White,
        Wood = new Color32(200, 100, 50, 255), Text = new Color32(10, 20, 30, 255), IconColor = new Color32(0, 255, 0, 255) };

    /// <summary>
    /// Inactive children are included, so a hidden label root is still found; null means no labels
    /// were built.
    /// </summary>
    private static Transform Root(Container container) =>
        container.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == "ContainerCustomizer_Labels");

    private static Renderer[] Parts(Container container, string name) =>
        Root(container)?.GetComponentsInChildren<Renderer>(true).Where(r => r.name == name).ToArray() ?? new Renderer[0];

    /// <summary>
    /// A label counts as shown only if its object is active in the hierarchy and its renderer is
    /// enabled.
    /// </summary>
    private static bool Shows(Renderer renderer) => renderer.gameObject.activeInHierarchy && renderer.enabled;

    /// <summary>
    /// An empty property block means no tint was applied, which reads as white.
    /// </summary>
    private static Color Tint(Container container)
    {
        var block = new MaterialPropertyBlock();
        container.GetComponent<MeshRenderer>().GetPropertyBlock(block);
        return block.isEmpty ? Color.white : block.GetColor("_Color");
    }

    /// <summary>
    /// Styles are stored before the 100 frames run, so the labels are built by the time the session
    /// returns.
    /// </summary>
    private static Session Showing(Style chest, Style barrel = null)
    {
        Session s = Start();
        Store(s.World.Chest, chest);
        if (barrel != null) Store(s.World.Barrel, barrel);
        s.Run("frames 100");
        return s;
    }

    [Fact]
    public void ASavedStyleAppearsOnAChestAndABarrel()
    {
        using var s = Showing(Ore, Ore);
        // Chest: the name, icon and plate on four faces and the lid, pushed out onto the surface.
        Renderer[] names = Parts(s.World.Chest, "Name");
        // Four faces plus the lid give five of each part.
        Assert.Equal(5, names.Length);
        Assert.All(names, r => Assert.True(Shows(r)));
        Assert.All(names, r => Assert.Equal((Color)Ore.Text, r.GetComponent<TextMesh>().color));
        Assert.Equal(5, Parts(s.World.Chest, "Icon").Count(r => Shows(r) && r.sharedMaterial.color == Color.green && r.sharedMaterial.mainTexture != null));
        Assert.Equal(5, Parts(s.World.Chest, "Background").Count(r => Shows(r) && r.sharedMaterial.color == Color.white));
        Assert.Equal((Color)Ore.Wood, Tint(s.World.Chest));
        Bounds chest = s.World.Chest.GetComponent<MeshRenderer>().bounds;
        // No name's centre lies inside the chest's bounds, so the labels sit on the surface.
        Assert.All(names, r => Assert.False(chest.Contains(r.bounds.center)));
        // Barrel: one glyph a character on the ring, the bent icon, a plate band, and the lid.
        Assert.Equal("Ore", string.Concat(Enumerable.Range(0, 3).Select(i => Parts(s.World.Barrel, "Char " + i).Single().GetComponent<TextMesh>().text)));
        Assert.True(Parts(s.World.Barrel, "Char 1").All(Shows));
        Assert.Equal(2, Parts(s.World.Barrel, "Icon").Length);
        Assert.Equal(2, Parts(s.World.Barrel, "Background").Length);
        Assert.Single(Parts(s.World.Barrel, "Name"));
    }

    [Fact]
    public void NothingShowsForAnEmptyStyleAndPartsFollowFacesAndLid()
    {
        // "Ring" has four characters, so Char 3 exists; with Lid false no Name is built.
        using var s = Showing(new Style(), new Style { Name = "Ring", Lid = false });
        Assert.Null(Root(s.World.Chest));
        Assert.Equal(Color.white, Tint(s.World.Chest));
        Assert.Empty(Parts(s.World.Barrel, "Name"));
        Assert.Single(Parts(s.World.Barrel, "Char 3"));
        Store(s.World.Chest, new Style { Name = "Lid only", Faces = false });
        s.Run("frames 100");
        Assert.Single(Parts(s.World.Chest, "Name"));
        // With Faces off, the one remaining name sits under the Lid object.
        Assert.Equal("Lid", Parts(s.World.Chest, "Name")[0].transform.parent.name);
    }

    [Fact]
    public void LabelsHideBeyondTheLabelDistance()
    {
        using var s = Showing(Ore);
        Assert.All(Parts(s.World.Chest, "Name"), r => Assert.True(Shows(r)));
        s.Run("walk back 90");
        Assert.All(Parts(s.World.Chest, "Name"), r => Assert.False(Shows(r)));
        // A larger label distance brings the labels back within two frames, without moving the
        // player.
        Plugin.LabelDistance.Value = 15f;
        s.Run("frames 2");
        Assert.All(Parts(s.World.Chest, "Name"), r => Assert.True(Shows(r)));
    }

    [Fact]
    public void TintOffOrWhiteWoodLeavesTheContainerAsDrawn()
    {
        using var s = Showing(Ore);
        Plugin.EnableWoodTint.Value = false;
        s.Run("frames 100");
        Assert.Equal(Color.white, Tint(s.World.Chest));
        Assert.NotNull(Root(s.World.Chest));
        Plugin.EnableWoodTint.Value = true;
        // A style that leaves wood at its default draws the chest untinted even with tinting on.
        Store(s.World.Chest, new Style { Name = "Plain" });
        s.Run("frames 100");
        Assert.Equal(Color.white, Tint(s.World.Chest));
    }

    [Fact]
    public void OnlyAChangedStyleRebuildsTheLabels()
    {
        using var s = Showing(Ore);
        Transform first = Root(s.World.Chest);
        Vector3 laidOut = Parts(s.World.Chest, "Name")[0].transform.localScale;
        s.Run("frames 200");
        // After 200 more frames the same root and scale show the labels were not rebuilt.
        Assert.Same(first, Root(s.World.Chest));
        Assert.Equal(laidOut, Parts(s.World.Chest, "Name")[0].transform.localScale);
        Store(s.World.Chest, new Style { Name = "Coal" });
        s.Run("frames 100");
        // Unity's overloaded == reports a destroyed object as null, which Assert.Null would not
        // see.
        Assert.True(first == null);
        Assert.All(Parts(s.World.Chest, "Name"), r => Assert.Equal("Coal", r.GetComponent<TextMesh>().text));
        // The Coal style leaves the background at its default, so no plates are built.
        Assert.Empty(Parts(s.World.Chest, "Background"));
    }

    [Fact]
    public void DestroyingTheVisualRemovesItsLabelsAndTint()
    {
        using var s = Showing(Ore);
        Object.Destroy(s.World.Chest.GetComponent<Visual>());
        Assert.Null(Root(s.World.Chest));
        Assert.Equal(Color.white, Tint(s.World.Chest));
    }

    [Fact]
    public void SearchMatchesAreMarkedAndTheMarkClears()
    {
        using var s = Showing(Ore);
        s.Run("press LeftAlt+F");
        // The text field's number is read from the screen listing before it is clicked.
        s.Run("click " + Number(s.Run("screen"), "textfield"));
        s.Run("type wood");
        Transform mark = s.World.Chest.GetComponentsInChildren<Transform>(true).Single(t => t.name == "Highlight");
        Assert.True(mark.gameObject.activeInHierarchy);
        // Closing search with the same shortcut deactivates the mark.
        s.Run("press LeftAlt+F");
        Assert.False(mark.gameObject.activeInHierarchy);
    }
}
