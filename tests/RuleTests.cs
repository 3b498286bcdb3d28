/*
 * Checks the plugin's pure rules without a running world: the compact Base64 style codec and the
 * bounds its decoder enforces, translation lookup with file overrides and English fallback, icon
 * search and the recent-icons list, and shortcut edge detection, modifier matching and editor
 * height limits. Each test calls the static or standalone helpers directly and compares their
 * outputs with worked values. Parallel runs are turned off because the suite shares static state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using BepInEx.Configuration;
using ContainerCustomizer;
using UnityEngine;
using Xunit;

// The tests share static state (Harmony patches, Plugin.Instance, Controller.Active).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ContainerCustomizer.Tests;

/// <summary>
/// Unit tests for the codec, translation, search and input helpers, each built from plain values.
/// </summary>
public class RuleTests
{
    [Fact]
    public void StyleIsWrittenAndReadBack()
    {
        // Every field is set to a value other than its default, so a field that fails the round
        // trip shows up as a mismatch.
        var style = new Style { Name = "Ore <b>", Icon = "🪨", IconMode = IconMode.EmojiMonochrome, Background = BackgroundMode.Black,
            Wood = new Color32(10, 20, 30, 255), Text = new Color32(1, 2, 3, 4), IconColor = new Color32(200, 100, 50, 255),
            TextScale = 1.234f, IconScale = 2.5f, Faces = false, Lid = true };
        Assert.True(StyleCodec.TryDecode(StyleCodec.Encode(style), out Style read));
        // Angle brackets are dropped and scales are kept in whole percents.
        Assert.Equal("Ore b", read.Name);
        Assert.Equal(("🪨", IconMode.EmojiMonochrome, BackgroundMode.Black, false, true), (read.Icon, read.IconMode, read.Background, read.Faces, read.Lid));
        Assert.Equal(new Color32(10, 20, 30, 255), read.Wood);
        Assert.Equal(new Color32(1, 2, 3, 4), read.Text);
        // 1.234 is stored as 123 percent and reads back as 1.23.
        Assert.Equal(1.23f, read.TextScale, 3);
        Assert.Equal(2.5f, read.IconScale, 3);
        // The smallest layout: a text scale up to 160 with icon scale 100 is version 2, larger is 3.
        Assert.Equal(2, Convert.FromBase64String(StyleCodec.Encode(new Style { TextScale = 1.6f }))[0]);
        // 165 percent is past the 160 that version 2 can hold, so the encoder moves up to layout
        // 3.
        Assert.Equal(3, Convert.FromBase64String(StyleCodec.Encode(new Style { TextScale = 1.65f }))[0]);
        Assert.True(StyleCodec.TryDecode(StyleCodec.Encode(new Style { TextScale = 3f }), out read));
        Assert.Equal(3f, read.TextScale, 3);
        // A decoded name longer than 64 is rejected below, so the encoder must cut the 80
        // characters to 64 itself.
        Assert.True(StyleCodec.TryDecode(StyleCodec.Encode(new Style { Name = new string('a', 80) }), out read));
        Assert.Equal(64, read.Name.Length);
    }

    /// <summary>
    /// Hand-builds a payload in the order the decoder reads it: version byte, length-prefixed name,
    /// an empty second string, mode and background bytes, twelve zero bytes, two true flags, then
    /// any version-specific tail bytes.
    /// </summary>
    private static string Layout(byte version, string name, byte mode, byte background, params byte[] tail)
    {
        using var ms = new MemoryStream();
        using var w = new BinaryWriter(ms, Encoding.UTF8);
        w.Write(version); w.Write(name); w.Write(""); w.Write(mode); w.Write(background);
        w.Write(new byte[12]); w.Write(true); w.Write(true); w.Write(tail);
        return Convert.ToBase64String(ms.ToArray());
    }

    [Fact]
    public void DecoderRejectsWhatItsLayoutDoesNotHold()
    {
        // Version 1 has no scale bytes, so the text scale falls back to 1.
        Assert.True(StyleCodec.TryDecode(Layout(1, "a", 0, 0), out Style old));
        Assert.Equal(1f, old.TextScale);
        // Mode and background 2 and a text scale of 160 are the highest values accepted; 3 and 161
        // appear in the rejected list.
        Assert.True(StyleCodec.TryDecode(Layout(2, "a", 2, 2, 160), out _));
        // 1028 'A' characters are valid Base64, so that input is rejected for its length alone. In
        // the version 4 tail, bytes 45 and 1 read little-endian give 45 + 1×256 = 301.
        foreach (string bad in new[]
        {
            null, "", "not base64!", new string('A', 1028),
            Layout(0, "a", 0, 0), Layout(5, "a", 0, 0),           // unknown versions
            Layout(1, new string('n', 65), 0, 0),                   // name past 64
            Layout(1, "a", 3, 0), Layout(1, "a", 0, 3),             // undefined modes
            Layout(2, "a", 0, 0, 161), Layout(2, "a", 0, 0, 49),    // text scale out of range
            Layout(4, "a", 0, 0, 100, 0, 45, 1),                    // icon scale 301
            Layout(1, "a", 0, 0, 7),                                // trailing byte
            Layout(2, "a", 0, 0),                                   // cut short
        })
            Assert.False(StyleCodec.TryDecode(bad, out Style style), bad);
        // A container with nothing stored reads as the default, empty style.
        Assert.True(new Style().IsEmpty);
        // A wood colour one step off white already counts as a stored style.
        Assert.False(new Style { Wood = new Color32(250, 255, 255, 255) }.IsEmpty);
    }

    [Fact]
    public void TranslationsFallBackToEnglishAndOverrideFiles()
    {
        // A fresh temporary folder stands in for the override directory, so no earlier run's files
        // take part.
        string folder = Directory.CreateTempSubdirectory().FullName;
        Func<string, Stream> embedded = language => typeof(Plugin).Assembly.GetManifestResourceStream("ContainerCustomizer.Translations." + language + ".json");
        // The blank "ui.close" value checks that whitespace-only entries count as missing.
        File.WriteAllText(Path.Combine(folder, "French.json"), "{\"ui.save\": \"Enregistrer\", \"ui.close\": \" \", \"icon.🪵\": \"Bois\"}");
        // A partial English override keeps the embedded entries it does not name.
        File.WriteAllText(Path.Combine(folder, "English.json"), "{\"cc_ui_save\": \"Store\", \"ui.edit\": \"\"}");
        var store = new TranslationStore(folder, embedded);
        // The culture code "fr" and the name "French" resolve to the same table.
        Assert.Equal("Enregistrer", store.Get("fr", "ui.save"));
        Assert.Equal("Bois", store.Get("French", "icon.🪵"));
        Assert.Equal("Close", store.Get("French", "ui.close"));    // blank: English
        // The override file used the token form "cc_ui_save", yet it answers the dotted key
        // "ui.save".
        Assert.Equal("Store", store.Get("English", "ui.save"));
        Assert.Equal("Edit", store.Get("English", "ui.edit"));     // blank override: embedded English
        // A key missing from every table is returned unchanged.
        Assert.Equal("ui.nothing", store.Get("Russian", "ui.nothing"));
        // Asked for German, which has no table, the search still finds the French override name.
        Assert.Contains("Bois", store.SearchNames("German", "🪵"));
        Assert.Equal("cc_icon_axe", TranslationStore.Token("icon.axe"));
        // Dots and colons become underscores, and a non-ASCII character becomes its u-prefixed hex
        // code.
        Assert.Equal("cc_icon_v_copper_u00e9", TranslationStore.Token("icon.v:copperé"));
        Assert.Equal("Chinese", TranslationStore.LanguageName("zh-CN"));
        // A path-like language value does not name a table, so it resolves to English.
        Assert.Equal("English", TranslationStore.LanguageName("../evil"));
        // Every key the code reads is in the embedded English, icon names included.
        var english = new TranslationStore(Path.Combine(folder, "none"), embedded);
        foreach (string icon in IconAtlas.Emoji)
            Assert.Equal(IconAtlas.EmojiNamesEn[Array.IndexOf(IconAtlas.Emoji, icon)], english.Get("English", "icon." + icon));
        Assert.Equal("Left Alt", english.Get("English", "ui.key_leftalt"));
        // The built-in French, Russian and Chinese tables give every English key a value of their own.
        var keys = JsonSerializer.Deserialize<Dictionary<string, string>>(embedded("English")).Keys;
        foreach (string language in new[] { "French", "Russian", "Chinese" })
        {
            var table = JsonSerializer.Deserialize<Dictionary<string, string>>(embedded(language));
            Assert.All(keys, key => Assert.False(string.IsNullOrWhiteSpace(table.GetValueOrDefault(key)), language + " lacks " + key));
        }
    }

    [Fact]
    public void IconSearchMatchesEveryTermAndKeepsRecentOrder()
    {
        // Every term in "arr fer" must match, so the iron arrow is found and the wooden one is
        // excluded.
        int arrow = Array.IndexOf(IconAtlas.Emoji, "v:arriron");
        Assert.Contains(arrow, IconSearch.Select("all", "all", "arr fer", false, new HashSet<string>(), false, ""));
        Assert.DoesNotContain(Array.IndexOf(IconAtlas.Emoji, "v:arrwood"), IconSearch.Select("all", "all", "arr fer", false, new HashSet<string>(), false, ""));
        // Lowercased, with the curly apostrophe turned into a space.
        Assert.Equal("peau d ours", IconSearch.Normalize("Peau d’ours"));
        // The Russian and Chinese names are searched whatever the game's language.
        Assert.Contains(Array.IndexOf(IconAtlas.Emoji, "v:iron"), IconSearch.Select("all", "all", "железо 铁", false, new HashSet<string>(), false, ""));
        // A query of only spaces filters nothing.
        Assert.Equal(IconAtlas.Emoji.Length, IconSearch.Select("all", "all", "  ", false, new HashSet<string>(), false, "").Count());
        Assert.All(IconSearch.Select("food", "all", "", false, new HashSet<string>(), false, ""), i => Assert.Equal("food", IconAtlas.EmojiGroups[i]));
        // The fourth argument keeps only ids in the given set, and "🪨" sits at index 1.
        Assert.Equal(new[] { 1 }, IconSearch.Select("all", "all", "", true, new HashSet<string> { "🪨" }, false, ""));
        // Recent: newest first, known ids only, no repeats, at most 12.
        string recent = IconSearch.Remember("🪨,nope,🪵,🪨", "🪵");
        Assert.Equal("🪵,🪨", recent);
        Assert.Equal(new[] { 0, 1 }, IconSearch.Select("all", "all", "", false, null, true, recent));
        Assert.Equal("🪵,🪨", IconSearch.Remember(recent, "unknown"));
        string full = string.Join(",", IconAtlas.Emoji.Take(12));
        // A full list of 12 takes the new id at the front and loses its last entry.
        Assert.Equal(string.Join(",", new[] { "🔥" }.Concat(IconAtlas.Emoji.Take(11))), IconSearch.Remember(full, "🔥"));
    }

    [Fact]
    public void ShortcutsNeedAnEdgeFocusAndExactModifiers()
    {
        // Each sample is (focused, key down). It is true only for a down that follows an up seen
        // while focused, so the key still held when focus returns at the sixth sample gives false.
        var edge = new ShortcutEdge();
        // Pressed, held, released, pressed while unfocused and still held when focus returns, pressed again.
        bool[] seen = { edge.Sample(true, false), edge.Sample(true, true), edge.Sample(true, true), edge.Sample(true, false),
            edge.Sample(false, true), edge.Sample(true, true), edge.Sample(true, false), edge.Sample(true, true) };
        Assert.Equal(new[] { false, true, false, false, false, false, false, true }, seen);
        var shortcut = new KeyboardShortcut(KeyCode.L, KeyCode.LeftAlt);
        Func<KeyCode[], Func<KeyCode, bool>> keys = held => key => held.Contains(key);
        Assert.True(ShortcutInput.Matches(shortcut, keys(new[] { KeyCode.L }), keys(new[] { KeyCode.LeftAlt })));
        // The modifier must be held, and an extra held modifier such as LeftShift makes the match
        // fail.
        Assert.False(ShortcutInput.Matches(shortcut, keys(new[] { KeyCode.L }), keys(new KeyCode[0])));
        Assert.False(ShortcutInput.Matches(shortcut, keys(new[] { KeyCode.L }), keys(new[] { KeyCode.LeftAlt, KeyCode.LeftShift })));
        // Holding LeftWindows along with LeftApple is not counted as an extra modifier.
        Assert.True(ShortcutInput.Matches(new KeyboardShortcut(KeyCode.L, KeyCode.LeftApple), keys(new[] { KeyCode.L }), keys(new[] { KeyCode.LeftApple, KeyCode.LeftWindows })));
        // A NaN stored height gives 580 on a 1080 screen, and 900 on a 600 screen is held to 544.
        Assert.Equal(580f, EditorSizing.DisplayHeight(float.NaN, 1080f));
        Assert.Equal(544f, EditorSizing.DisplayHeight(900f, 600f));
        Assert.Equal(580f, EditorSizing.DragHeight(700f, -300f, 10f, 1080f));
    }
}
