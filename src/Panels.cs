/*
 * Draws the mod's on-screen interface with Unity's immediate-mode GUI, once per GUI event, from
 * the state held on a Controller. Draw is the single entry point and picks one view by priority:
 * the container style editor, then the search navigation summary, then the search window, then a
 * timed status toast. The editor's tabs edit a Style draft in place, and the controller keeps the
 * state that must last across frames: window rects, scroll positions, the selected tab, the colour
 * target and the resize drag. A static clipboard holds one copied Style for every editor this
 * class opens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using UnityEngine;

namespace ContainerCustomizer
{
    internal static class Panels
    {
        /// <summary>
        /// Holds a clone of the last copied style, so pasting works across different containers;
        /// while it is null the paste button stays disabled.
        /// </summary>
        private static Style _clipboard;

        /// <summary>
        /// Runs on every GUI event, so all layout calls here repeat for Layout, Repaint and input
        /// events. Occluded-match markers are drawn first, under any window, and only one of the
        /// four branches below runs per call.
        /// </summary>
        internal static void Draw(Controller controller)
        {
            using var skinScope = new VikingSkin.DrawingScope(GUI.skin);
            MenuFonts.Apply(GUI.skin);
            if (controller.SearchOpen) DrawOccludedMatches(controller);
            if (controller.Editing != null && controller.Draft != null)
            {
                // Width is capped at 660 px but shrinks to keep a 16 px margin on each side, e.g.
                // on a 600 px wide screen it becomes 568.
                float width = Mathf.Min(660f, Screen.width - 32f);
                // A rect with a positive width means the editor has been placed before, so its
                // current height is kept; otherwise the configured height is used, and
                // EditorSizing.DisplayHeight fits either to the screen height.
                float height = EditorSizing.DisplayHeight(controller.EditorRect.width > 0f ? controller.EditorRect.height
                    : Plugin.EditorHeight.Value, Screen.height);
                Rect defaultRect = new Rect((Screen.width - width) / 2f, (Screen.height - height) / 2f, width, height);
                // Zero width marks a rect that was never placed, which gets centred, e.g. 1920 x
                // 1080 with width 660 gives x = (1920 - 660) / 2 = 630.
                if (controller.EditorRect.width <= 0f) controller.EditorRect = defaultRect;
                // KeepOnScreen also overwrites the rect's size, so the editor's width always
                // follows the screen-derived width computed above.
                controller.EditorRect = KeepOnScreen(controller.EditorRect, width, height);
                // Resize input is handled before GUI.Window, in screen coordinates, so a press on
                // the resize bar is consumed here instead of starting a window drag.
                HandleEditorResize(controller);
                controller.EditorRect = GUI.Window(833010, controller.EditorRect,
                    _ => DrawEditor(controller), "");
            }
            else if (controller.SearchOpen && controller.SearchNavigating)
            {
                // Navigation mode shows a fixed-size read-only box at the search window's last
                // position, listing the first four results with their distance from the local
                // player in whole metres.
                float height = Mathf.Min(195f, Screen.height - 32f);
                float width = Mathf.Min(370f, Screen.width - 32f);
                GUI.Box(KeepOnScreen(controller.SearchRect, width, height),
                    Strings.Get("search") + "\n" + Strings.Get("query") + ": " + controller.Query +
                    "\n" + Strings.Get("nearby") + ": " + controller.Results.Count() + "\n" +
                    string.Join("\n", controller.Results.Take(4).Select(h => controller.MatchName(h.Container) + " (" +
                        Vector3.Distance(Player.m_localPlayer.transform.position, h.Container.transform.position).ToString("0") + " m)")) +
                    "\n" + string.Format(Strings.Get("return_search"), ShortcutInput.Describe(Plugin.SearchKey.Value)));
            }
            else if (controller.SearchOpen)
            {
                float width = Mathf.Min(460f, Screen.width - 32f);
                float height = Mathf.Min(420f, Screen.height - 56f);
                // The first placement uses the configured fractions of the screen, clamped to
                // 0..1, e.g. X 0.9 on 1920 px gives 1728, which KeepOnScreen then pulls back to
                // 1920 - 460 - 8 = 1452.
                if (controller.SearchRect.width <= 0f)
                    controller.SearchRect = new Rect(Screen.width * Mathf.Clamp01(Plugin.SearchWindowX.Value),
                        Screen.height * Mathf.Clamp01(Plugin.SearchWindowY.Value), width, height);
                controller.SearchRect = KeepOnScreen(controller.SearchRect, width, height);
                // A press outside the search window switches to navigation mode, and the window is
                // not drawn for that event.
                if (Event.current.type == EventType.MouseDown && !controller.SearchRect.Contains(Event.current.mousePosition))
                    controller.BeginSearchNavigation();
                else
                {
                    controller.SearchRect = GUI.Window(833011, controller.SearchRect,
                        _ => DrawSearch(controller), "");
                    // Checked after the window so that a release ending a drag stores the window's
                    // new position.
                    if (Event.current.type == EventType.MouseUp) controller.SaveSearchPosition();
                }
            }
            else if (!string.IsNullOrEmpty(controller.Status) && Time.unscaledTime < controller.StatusUntil)
            {
                // A fresh style is built on each call so the toast's size and look stay
                // independent of the shared skin.
                GUIStyle statusStyle = new GUIStyle(GUI.skin.box)
                {
                    fontSize = 17,
                    wordWrap = false,
                    alignment = TextAnchor.MiddleCenter,
                    padding = new RectOffset(13, 13, 7, 7)
                };
                Vector2 size = statusStyle.CalcSize(new GUIContent(controller.Status));
                // The toast is at least 165 px wide and 10 px wider than its text, but never wider
                // than the screen less 24 px, e.g. text measuring 300 px gives a 310 px box. It
                // sits 110 px above the bottom edge.
                float width = Mathf.Min(Screen.width - 24f, Mathf.Max(165f, size.x + 10f));
                float height = Mathf.Max(38f, size.y + 8f);
                GUI.Box(new Rect((Screen.width - width) * 0.5f, Screen.height - 110f, width, height),
                    controller.Status, statusStyle);
            }
        }

        /// <summary>
        /// Screen-space rect of the resize bar: 20 px high, 28 px above the editor's bottom edge
        /// and inset 10 px on each side. It has to match the window-local bar drawn by
        /// DrawEditorResizeHandle.
        /// </summary>
        private static Rect EditorResizeHandle(Controller c)
        {
            return new Rect(c.EditorRect.x + 10f, c.EditorRect.yMax - 28f,
                c.EditorRect.width - 20f, 20f);
        }

        private static void HandleEditorResize(Controller c)
        {
            // The control id is used as GUIUtility.hotControl so the drag keeps receiving mouse
            // events after the pointer leaves the bar.
            int id = GUIUtility.GetControlID(833012, FocusType.Passive);
            Event e = Event.current;
            Rect handle = EditorResizeHandle(c);
            // Ends a resize that lost its capture, either through lost application focus or
            // because another control took the hot control, and still saves the height reached so
            // far.
            if (c.EditorResizing && (!Application.isFocused || GUIUtility.hotControl != id))
            {
                if (GUIUtility.hotControl == id) GUIUtility.hotControl = 0;
                c.EditorResizing = false;
                c.SaveEditorHeight();
            }
            // Only a left press inside the bar starts a resize. It clears keyboard focus, records
            // the start pointer y and start height, and consumes the event.
            if (e.type == EventType.MouseDown && e.button == 0 && handle.Contains(e.mousePosition))
            {
                GUIUtility.hotControl = id; GUIUtility.keyboardControl = 0;
                c.EditorResizing = true; c.EditorResizeStartY = e.mousePosition.y;
                c.EditorResizeStartHeight = c.EditorRect.height; e.Use();
            }
            else if (c.EditorResizing && GUIUtility.hotControl == id)
            {
                if (e.type == EventType.MouseDrag)
                {
                    // The new height comes from the start height plus the pointer's vertical
                    // travel since the press, e.g. start 500 and dragging 40 px down passes a
                    // delta of 40. EditorSizing.DragHeight also receives the window top and the
                    // screen height.
                    c.EditorRect.height = EditorSizing.DragHeight(c.EditorResizeStartHeight,
                        e.mousePosition.y - c.EditorResizeStartY, c.EditorRect.y, Screen.height); e.Use();
                }
                else if (e.type == EventType.MouseUp && e.button == 0)
                {
                    // Releasing the left button frees the hot control and saves the height once,
                    // at the end of the drag.
                    GUIUtility.hotControl = 0; c.EditorResizing = false; c.SaveEditorHeight(); e.Use();
                }
            }
        }

        /// <summary>
        /// Draws the bar in window-local coordinates, at the same offsets EditorResizeHandle uses
        /// in screen space, with an arrow near each end.
        /// </summary>
        private static void DrawEditorResizeHandle(Controller c)
        {
            GUIStyle style = new GUIStyle(GUI.skin.label)
            {
                alignment = TextAnchor.MiddleCenter, fontSize = 11,
                padding = new RectOffset(2, 2, 0, 0)
            };
            Rect bar = new Rect(10f, c.EditorRect.height - 28f, c.EditorRect.width - 20f, 20f);
            Fill(bar, new Color(0.25f, 0.13f, 0.055f));
            style.normal.textColor = new Color(1f, 0.87f, 0.57f);
            GUI.Label(bar, Strings.Get("resize_height"), style);
            DrawResizeArrow(bar.x + 10f, bar.y + 1f);
            DrawResizeArrow(bar.xMax - 10f, bar.y + 1f);
        }

        /// <summary>
        /// Draws a downward arrow centred on x: a 3 px wide, 11 px tall stem, then five rows 11, 9,
        /// 7, 5 and 3 px wide starting at y + 9, each shifted right by one pixel.
        /// </summary>
        private static void DrawResizeArrow(float x, float y)
        {
            Fill(new Rect(x - 1f, y, 3f, 11f), new Color(1f, 0.8f, 0.3f));
            for (int i = 0; i < 5; i++)
                Fill(new Rect(x - 5f + i, y + 9f + i, 11f - (i * 2f), 1f), new Color(1f, 0.8f, 0.3f));
        }

        /// <summary>
        /// Tints the white texture through GUI.color and then restores the previous colour, so
        /// later drawing is not affected.
        /// </summary>
        private static void Fill(Rect rect, Color color)
        {
            Color old = GUI.color;
            GUI.color = color;
            GUI.DrawTexture(rect, Texture2D.whiteTexture);
            GUI.color = old;
        }

        /// <summary>
        /// Draws a mock container face with planks, background, icon and name, so the draft can be
        /// judged before it is saved.
        /// </summary>
        private static void DrawPreview(Style style)
        {
            GUILayout.Label(Strings.Get("preview"));
            // The rect is reserved on every event type, so the layout matches between Layout and
            // Repaint. Drawing happens only on Repaint.
            Rect outer = GUILayoutUtility.GetRect(1f, 88f, GUILayout.ExpandWidth(true));
            if (Event.current.type != EventType.Repaint) return;
            // With wood tinting turned off the tint is white, leaving the base plank colours
            // unchanged.
            Color tint = Plugin.EnableWoodTint.Value ? (Color)style.Wood : Color.white;
            Fill(outer, new Color(0.43f * tint.r, 0.29f * tint.g, 0.17f * tint.b));
            // Three 1 px seams at 22, 44 and 66 px split the 88 px area into four planks.
            for (int i = 1; i < 4; i++)
                Fill(new Rect(outer.x, outer.y + (i * 22f), outer.width, 1f), new Color(0.24f * tint.r, 0.15f * tint.g, 0.09f * tint.b));
            Rect panel = new Rect(outer.x + 9f, outer.y + 7f, outer.width - 18f, outer.height - 14f);
            if (style.Background != BackgroundMode.Transparent)
                Fill(panel, style.Background == BackgroundMode.White ? Color.white : new Color(0.06f, 0.045f, 0.035f));
            Texture2D icon = IconAtlas.Get(style.Icon, style.IconMode);
            // The icon takes no space when no texture is found. Otherwise its size is 24 px times
            // the scale clamped to 0.5..3, so 12 to 72 px.
            float iconSize = icon == null ? 0f : 24f * Mathf.Clamp(style.IconScale, 0.5f, 3f);
            GUIStyle labelStyle = new GUIStyle(GUI.skin.label)
            {
                fontSize = Mathf.RoundToInt(18f * style.TextScale), alignment = TextAnchor.MiddleCenter,
                wordWrap = false, richText = false, padding = new RectOffset(0, 0, 0, 0)
            };
            labelStyle.normal.textColor = style.Text;
            GUIContent label = new GUIContent(style.Name);
            // The 10 px gap is used only when both an icon and a name are shown.
            float gap = iconSize > 0f && !string.IsNullOrEmpty(style.Name) ? 10f : 0f;
            // Text width is what remains after the icon, the gap and 12 px of padding, at least 1
            // px. The font size is then lowered one point at a time until the text fits or the
            // size reaches 8.
            float available = Mathf.Max(1f, panel.width - iconSize - gap - 12f);
            while (labelStyle.fontSize > 8 && labelStyle.CalcSize(label).x > available) labelStyle.fontSize--;
            float textWidth = Mathf.Min(available, labelStyle.CalcSize(label).x);
            // Centres the icon-plus-text group in the panel, e.g. panel 600, icon 24, gap 10 and
            // text 200 give an offset of (600 - 234) / 2 = 183.
            float x = panel.x + ((panel.width - iconSize - gap - textWidth) * 0.5f);
            if (icon != null)
            {
                Color old = GUI.color;
                // Original emoji are drawn untinted; the other icon modes are tinted with the icon
                // colour.
                GUI.color = style.IconMode == IconMode.EmojiOriginal ? Color.white : style.IconColor;
                GUI.DrawTexture(new Rect(x, panel.center.y - (iconSize * 0.5f), iconSize, iconSize), icon, ScaleMode.ScaleToFit, true);
                GUI.color = old;
            }
            GUI.Label(new Rect(x + iconSize + gap, panel.y, textWidth, panel.height), label, labelStyle);
        }

        /// <summary>
        /// Marks up to 32 search results whose point just above the piece is hidden from the camera
        /// by other geometry. It draws only on Repaint and only when the option is on.
        /// </summary>
        private static void DrawOccludedMatches(Controller controller)
        {
            if (!Plugin.ShowOccludedMarkers.Value) return;
            if (Event.current.type != EventType.Repaint) return;
            Camera camera = Camera.main;
            if (camera == null) return;
            Texture2D marker = IconAtlas.Get("✨", IconMode.EmojiOriginal);
            if (marker == null) return;
            foreach (ContainerHandle handle in controller.Results.Take(32))
            {
                if (handle.Piece == null) continue;
                // The target is 0.48 units up in the piece's local space, so the piece's rotation
                // and scale apply.
                Vector3 target = handle.Piece.transform.TransformPoint(new Vector3(0f, 0.48f, 0f));
                Vector3 delta = target - camera.transform.position;
                float distance = delta.magnitude;
                if (distance < 0.1f) continue;
                RaycastHit hit;
                // The ray stops 0.05 short of the target and skips triggers. Mask -5 has every
                // layer bit set except bit 2, Unity's Ignore Raycast layer. With no hit the path
                // is clear and no marker is needed.
                if (!Physics.Raycast(camera.transform.position, delta / distance, out hit,
                        distance - 0.05f, -5, QueryTriggerInteraction.Ignore))
                    continue;
                // A hit on the piece itself or on one of its children means the piece is not
                // hidden.
                if (hit.transform.IsChildOf(handle.Piece.transform)) continue;
                Vector3 screen = camera.WorldToScreenPoint(target);
                // Skips points behind the camera (z <= 0) and points within 10 px of any screen
                // edge.
                if (screen.z <= 0f || screen.x < 10f || screen.x > Screen.width - 10f ||
                    screen.y < 10f || screen.y > Screen.height - 10f) continue;
                // Screen points have their origin at the bottom-left while GUI uses the top-left,
                // so y is flipped. The 24 px marker is centred on the point.
                GUI.DrawTexture(new Rect(screen.x - 12f, Screen.height - screen.y - 12f, 24f, 24f),
                    marker, ScaleMode.ScaleToFit, true);
            }
        }

        /// <summary>
        /// Forces the given size, then clamps the position to keep an 8 px margin. Max keeps the
        /// upper bound at 8 or more, so a window larger than the screen is pinned at 8 instead of
        /// producing an inverted clamp range.
        /// </summary>
        private static Rect KeepOnScreen(Rect rect, float width, float height)
        {
            rect.width = width; rect.height = height;
            rect.x = Mathf.Clamp(rect.x, 8f, Mathf.Max(8f, Screen.width - width - 8f));
            rect.y = Mathf.Clamp(rect.y, 8f, Mathf.Max(8f, Screen.height - height - 8f));
            return rect;
        }

        /// <summary>
        /// Window body for the editor. It edits c.Draft in place, and the edits stay in the draft
        /// until Save succeeds.
        /// </summary>
        private static void DrawEditor(Controller c)
        {
            Style s = c.Draft;
            GUILayout.Space(8f);
            GUILayout.BeginHorizontal();
            GUILayout.Label(Strings.Get("edit") + " · " + GameLocalization.Localize(c.Editing.Piece.m_name));
            GUILayout.FlexibleSpace();
            // The horizontal group is closed before returning, so layout groups stay balanced when
            // the window closes during this event.
            if (GUILayout.Button("X  " + Strings.Get("close"), GUILayout.Width(110f), GUILayout.Height(26f))) { GUILayout.EndHorizontal(); c.Close(); return; }
            GUILayout.EndHorizontal();
            // Reads an owner name from the container's ZDO; the owner row is shown only when the
            // value is non-empty.
            string owner = c.Editing.Zdo.GetString("sac_owner_name", "");
            if (!string.IsNullOrEmpty(owner)) GUILayout.Label(Strings.Get("owner") + " : " + owner);
            GUILayout.Space(8f);
            c.EditorScroll = GUILayout.BeginScrollView(c.EditorScroll);
            GUILayout.Label(Strings.Get("edit"));
            GUILayout.Label(Strings.Get("name") + " (" + StyleCodec.MaxName + ")");
            { string updated = GUILayout.TextField(s.Name, StyleCodec.MaxName);
              // The text field already limits input length, and the Substring also trims an
              // existing longer name to StyleCodec.MaxName.
              s.Name = updated.Length > StyleCodec.MaxName ? updated.Substring(0, StyleCodec.MaxName) : updated; }
            GUILayout.BeginHorizontal(); s.Faces = GUILayout.Toggle(s.Faces, Strings.Get("face"));
            s.Lid = GUILayout.Toggle(s.Lid, Strings.Get("lid")); GUILayout.EndHorizontal();
            GUILayout.Space(10f);
            GUILayout.BeginHorizontal();
            // Toggles drawn as buttons act as tabs. Each press sets its own index, so exactly one
            // section is active.
            if (GUILayout.Toggle(c.EditorSection == 0, Strings.Get("colors"), GUI.skin.button)) c.EditorSection = 0;
            if (GUILayout.Toggle(c.EditorSection == 1, Strings.Get("emoji"), GUI.skin.button)) c.EditorSection = 1;
            if (GUILayout.Toggle(c.EditorSection == 2, Strings.Get("display"), GUI.skin.button)) c.EditorSection = 2;
            GUILayout.EndHorizontal();
            if (c.EditorSection == 0) DrawColors(c, s);
            else if (c.EditorSection == 1) DrawEmojis(c, s);
            else DrawDisplay(s);
            GUILayout.EndScrollView();
            DrawPreview(s);
            GUILayout.BeginHorizontal();
            // Copy stores a clone, so later edits to the draft do not change the clipboard.
            if (GUILayout.Button(Strings.Get("copy"))) { _clipboard = s.Clone(); c.ShowStatus(Strings.Get("copy_done")); }
            GUI.enabled = _clipboard != null;
            // Paste also clones, so one clipboard can be pasted into several drafts without them
            // sharing a Style.
            if (GUILayout.Button(Strings.Get("paste"))) c.Draft = _clipboard.Clone();
            GUI.enabled = true;
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            // The status message is shown either way, but the editor closes only when Save returns
            // true, so a failed save keeps the draft open.
            if (GUILayout.Button(Strings.Get("save"))) { bool ok = c.Editing.Save(c.Draft); c.ShowStatus(Strings.Get(ok ? "saved" : "save_failed")); if (ok) c.Close(); }
            GUILayout.EndHorizontal();
            // Leaves room at the bottom for the resize bar, which is drawn with absolute
            // coordinates rather than through layout.
            GUILayout.Space(28f);
            DrawEditorResizeHandle(c);
            // Comes after the other controls, so their clicks are handled first; only the top 23
            // px strip drags the window.
            GUI.DragWindow(new Rect(0f, 0f, 10000f, 23f));
        }

        private static void DrawDisplay(Style style)
        {
            GUILayout.Space(12f);
            // Both scale sliders snap to 0.05 steps via Round(v * 20) / 20, e.g. 1.23 becomes
            // 24.6, rounds to 25 and gives 1.25, shown as 125 %.
            GUILayout.Label(Strings.Get("text_size") + " : " + Mathf.RoundToInt(style.TextScale * 100f) + " %");
            style.TextScale = Mathf.Round(GUILayout.HorizontalSlider(style.TextScale, 0.5f, 3f) * 20f) / 20f;
            GUILayout.Space(14f);
            DrawIconSize(style);
            GUILayout.Space(14f);
            GUILayout.Label(Strings.Get("label_distance") + " : " + Mathf.RoundToInt(Plugin.LabelDistance.Value) + " m");
            // The label distance is a global config value, not part of the style. It snaps to
            // whole metres from 1 to 15 and is written only when it moves by at least 0.5, so the
            // config is not rewritten on every event.
            float labelDistance = Mathf.Round(GUILayout.HorizontalSlider(Plugin.LabelDistance.Value, 1f, 15f));
            if (Mathf.Abs(labelDistance - Plugin.LabelDistance.Value) >= 0.5f)
                Plugin.LabelDistance.Value = labelDistance;
        }

        private static void DrawIconSize(Style style)
        {
            GUILayout.Label(Strings.Get("icon_size") + " : " + Mathf.RoundToInt(style.IconScale * 100f) + " %");
            style.IconScale = Mathf.Round(GUILayout.HorizontalSlider(style.IconScale, 0.5f, 3f) * 20f) / 20f;
        }

        /// <summary>
        /// Parallel to Palette: index i names the colour at Palette[i], and each name is also a
        /// Strings key.
        /// </summary>
        private static readonly string[] PaletteNames = { "white", "black", "red", "orange", "yellow", "green", "cyan", "blue", "purple", "pink", "brown", "gold" };
        private static readonly Color32[] Palette = { new Color32(255, 255, 255, 255), new Color32(35, 31, 29, 255), new Color32(210, 64, 49, 255), new Color32(227, 130, 53, 255), new Color32(245, 216, 97, 255), new Color32(92, 173, 89, 255), new Color32(73, 191, 190, 255), new Color32(76, 127, 210, 255), new Color32(142, 96, 188, 255), new Color32(226, 139, 166, 255), new Color32(126, 84, 52, 255), new Color32(227, 183, 88, 255) };

        /// <summary>
        /// Colours tab: it picks a background mode, one of three colour targets and either a preset
        /// swatch or RGB sliders.
        /// </summary>
        private static void DrawColors(Controller c, Style style)
        {
            GUILayout.Space(10f); GUILayout.Label(Strings.Get("background"));
            GUILayout.BeginHorizontal();
            // One toggle per enum value; any value other than White or Transparent gets the
            // "black" label.
            foreach (BackgroundMode mode in Enum.GetValues(typeof(BackgroundMode)))
            {
                string labelKey = mode == BackgroundMode.White ? "white" : mode == BackgroundMode.Transparent ? "transparent" : "black";
                if (GUILayout.Toggle(style.Background == mode, Strings.Get(labelKey), GUI.skin.button)) style.Background = mode;
            }
            GUILayout.EndHorizontal();
            // Original emoji are never tinted, so the icon-colour target is hidden and falls back
            // to wood.
            if (style.IconMode == IconMode.EmojiOriginal && c.ColorTarget == 2) c.ColorTarget = 0;
            GUILayout.Space(10f); GUILayout.Label(Strings.Get("color_target"));
            GUILayout.BeginHorizontal();
            if (GUILayout.Toggle(c.ColorTarget == 0, Strings.Get("wood"), GUI.skin.button)) c.ColorTarget = 0;
            if (GUILayout.Toggle(c.ColorTarget == 1, Strings.Get("text"), GUI.skin.button)) c.ColorTarget = 1;
            if (style.IconMode != IconMode.EmojiOriginal && GUILayout.Toggle(c.ColorTarget == 2, Strings.Get("icon_color"), GUI.skin.button)) c.ColorTarget = 2;
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal(); if (GUILayout.Toggle(c.ColorEditMode == 0, Strings.Get("preset"), GUI.skin.button)) c.ColorEditMode = 0; if (GUILayout.Toggle(c.ColorEditMode == 1, Strings.Get("rgb"), GUI.skin.button)) c.ColorEditMode = 1; GUILayout.EndHorizontal();
            // Reads the selected target's colour into a local copy; the swatches or the picker
            // change the copy, and it is written back after them.
            Color32 color = c.ColorTarget == 0 ? style.Wood : c.ColorTarget == 1 ? style.Text : style.IconColor;
            if (c.ColorEditMode == 0)
            {
            for (int i = 0; i < Palette.Length; i++)
            {
                // Swatches are laid out four per row. The 12 colours give three full rows, so each
                // row is closed inside the loop.
                if (i % 4 == 0) GUILayout.BeginHorizontal();
                GUIStyle swatchStyle = new GUIStyle(GUI.skin.button) { fixedHeight = 42f };
                Color oldColor = GUI.color;
                GUI.color = Palette[i];
                // The check mark compares RGB only and ignores alpha. A click takes the palette
                // colour, including its alpha of 255.
                if (GUILayout.Button((color.r == Palette[i].r && color.g == Palette[i].g && color.b == Palette[i].b ? "✓ " : "") + Strings.Get(PaletteNames[i]), swatchStyle, GUILayout.MinWidth(110f))) color = Palette[i];
                GUI.color = oldColor;
                if (i % 4 == 3) GUILayout.EndHorizontal();
            }
            }
            else
            {
                string channel = c.ColorTarget == 0 ? Strings.Get("wood") : c.ColorTarget == 1 ? Strings.Get("text") : Strings.Get("icon_color");
                color = ColorPicker(channel, color);
            }
            // The picked colour is written back to the same target it was read from.
            if (c.ColorTarget == 0) style.Wood = color; else if (c.ColorTarget == 1) style.Text = color; else style.IconColor = color;
        }

        /// <summary>
        /// Emoji tab: it sets the icon mode and tint, filters the icon list by group, text query,
        /// favourites or recent use, and shows the matches as a grid.
        /// </summary>
        private static void DrawEmojis(Controller c, Style style)
        {
            GUILayout.Space(10f);
            GUILayout.BeginHorizontal();
            if (GUILayout.Toggle(style.IconMode == IconMode.EmojiOriginal, Strings.Get("original"), GUI.skin.button)) style.IconMode = IconMode.EmojiOriginal;
            if (GUILayout.Toggle(style.IconMode == IconMode.EmojiMonochrome, Strings.Get("mono"), GUI.skin.button)) style.IconMode = IconMode.EmojiMonochrome;
            GUILayout.EndHorizontal();
            if (style.IconMode == IconMode.EmojiMonochrome)
            {
                GUILayout.Label(Strings.Get("icon_color") + " : " + string.Format("#{0:X2}{1:X2}{2:X2}", style.IconColor.r, style.IconColor.g, style.IconColor.b));
                GUILayout.BeginHorizontal();
                // Quick tints from Palette indices, each labelled with its PaletteNames entry.
                foreach (int i in new[] { 2, 5, 7, 11, 0 })
                if (GUILayout.Button(Strings.Get(PaletteNames[i]))) style.IconColor = Palette[i];
                // Sends the user to the Colours tab with the icon colour already chosen as the
                // target.
                if (GUILayout.Button(Strings.Get("choose_tint"))) { c.ColorTarget = 2; c.EditorSection = 0; }
                GUILayout.EndHorizontal();
            }
            if (GUILayout.Button((c.ShowEmojiFilters ? "− " : "+ ") + Strings.Get("filters") + " : " + Strings.Get(c.EmojiGroup))) c.ShowEmojiFilters = !c.ShowEmojiFilters;
            if (c.ShowEmojiFilters)
            {
                string[] groups = { "all", "materials", "nature", "craft", "equipment", "food", "creatures", "mystic" };
                for (int i = 0; i < groups.Length; i++)
                {
                    if (i % 4 == 0) GUILayout.BeginHorizontal();
                    string group = groups[i];
                    // A group is applied only when it differs from the current one, so the scroll
                    // position is reset only on a real change.
                    if (GUILayout.Toggle(c.EmojiGroup == group, Strings.Get(group), GUI.skin.button) && c.EmojiGroup != group)
                    {
                        c.EmojiGroup = group;
                        c.EmojiScroll = Vector2.zero;
                    }
                    if (i % 4 == 3) GUILayout.EndHorizontal();
                }
            }
            GUILayout.Label(Strings.Get("icon_query"));
            GUILayout.BeginHorizontal();
            string query = GUILayout.TextField(c.EmojiQuery, 64);
            // A changed query moves the grid back to the top, because the match list has changed.
            if (query != c.EmojiQuery) { c.EmojiQuery = query; c.EmojiScroll = Vector2.zero; }
            if (GUILayout.Button(Strings.Get("reset_filters"), GUILayout.Width(110f)))
            {
                c.EmojiGroup = "all"; c.EmojiQuery = ""; c.ShowFavorites = c.ShowRecent = false;
                c.EmojiScroll = Vector2.zero; GUI.FocusControl(null);
            }
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            // These three toggles are exclusive: All clears both flags, and each of the others
            // sets its own flag and clears the other.
            if (GUILayout.Toggle(!c.ShowFavorites && !c.ShowRecent, Strings.Get("all"), GUI.skin.button)) c.ShowFavorites = c.ShowRecent = false;
            if (GUILayout.Toggle(c.ShowFavorites, Strings.Get("favorites_view"), GUI.skin.button)) { c.ShowFavorites = true; c.ShowRecent = false; }
            if (GUILayout.Toggle(c.ShowRecent, Strings.Get("recent"), GUI.skin.button)) { c.ShowRecent = true; c.ShowFavorites = false; }
            GUILayout.EndHorizontal();
            string[] icons = IconAtlas.Emoji;
            // Favourites are stored as a comma-separated config string. It is parsed on each call
            // and empty entries are dropped, so a null or empty value gives an empty set.
            HashSet<string> favorites = new HashSet<string>((Plugin.Favorites.Value ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            // Columns per row come from the editor width, clamped to 1..6, e.g. width 660 gives
            // floor(606 / 96) = 6.
            const int cell = 96; int perRow = Mathf.Clamp(Mathf.FloorToInt((c.EditorRect.width - 54f) / cell), 1, 6);
            GUIStyle gridButtonStyle = new GUIStyle(GUI.skin.button) { fixedWidth = 0f, fixedHeight = 0f };
            GUIStyle iconName = new GUIStyle(GUI.skin.label) { wordWrap = true, alignment = TextAnchor.MiddleCenter, fontSize = 13 };
            // The results are indices into IconAtlas.Emoji, used below to look up each icon
            // string.
            int[] matches = IconSearch.Select(c.EmojiGroup, "all", c.EmojiQuery, c.ShowFavorites, favorites, c.ShowRecent, Plugin.RecentIcons.Value).ToArray();
            GUILayout.Label(matches.Length + " / " + icons.Length + " " + Strings.Get("icons_found"));
            c.EmojiScroll = GUILayout.BeginScrollView(c.EmojiScroll, GUILayout.Height(EditorSizing.GridHeight(c.EditorRect.height)));
            int count = 0;
            foreach (int matchIndex in matches)
            {
                string icon = icons[matchIndex];
                // Rows are opened when count is a multiple of perRow before the increment and
                // closed after it, and the check after the loop closes a last partial row.
                if (count++ % perRow == 0) GUILayout.BeginHorizontal();
                GUILayout.BeginVertical(GUILayout.Width(cell - 12f));
                // Grid icons are previewed in the draft's mode, which is Monochrome when it is set
                // and Original otherwise.
                IconMode iconMode = style.IconMode == IconMode.EmojiMonochrome ? IconMode.EmojiMonochrome : IconMode.EmojiOriginal;
                Texture2D texture = IconAtlas.Get(icon, iconMode);
                if (GUILayout.Button(style.Icon == icon ? "✓" : "", gridButtonStyle, GUILayout.Width(cell - 12f), GUILayout.Height(56f)))
                {
                    // Picking an icon also sets the draft's mode to the one previewed and records
                    // the icon in the recent list.
                    style.Icon = icon; style.IconMode = iconMode;
                    Plugin.RecentIcons.Value = IconSearch.Remember(Plugin.RecentIcons.Value, icon);
                }
                Rect buttonRect = GUILayoutUtility.GetLastRect();
                if (texture != null)
                {
                    Color old = GUI.color;
                    if (iconMode != IconMode.EmojiOriginal) GUI.color = style.IconColor;
                    GUI.DrawTexture(new Rect(buttonRect.x + ((buttonRect.width - 46f) * 0.5f), buttonRect.y + ((buttonRect.height - 46f) * 0.5f), 46f, 46f), texture, ScaleMode.ScaleToFit, true);
                    GUI.color = old;
                }
                else GUILayout.Label(icon);
                GUILayout.Label(Translations.Get("icon." + icon), iconName, GUILayout.Width(cell - 12f), GUILayout.Height(42f));
                if (GUILayout.Button(favorites.Contains(icon) ? "★" : "☆", GUILayout.Width(cell - 12f), GUILayout.Height(24f)))
                {
                    // Add returns false when the icon is already a favourite, so a second press
                    // removes it.
                    if (!favorites.Add(icon)) favorites.Remove(icon);
                    // The favourites set is saved back as a comma-joined string after each toggle.
                    Plugin.Favorites.Value = string.Join(",", favorites.ToArray());
                }
                GUILayout.EndVertical();
                if (count % perRow == 0) GUILayout.EndHorizontal();
            }
            // Closes a last row that has fewer than perRow icons; without this, the layout groups
            // would not balance.
            if (count % perRow != 0) GUILayout.EndHorizontal();
            if (matches.Length == 0) GUILayout.Label(Strings.Get("no_icons"));
            GUILayout.EndScrollView();
            // An empty icon string clears the icon; the preview then reserves no space for it.
            if (GUILayout.Button(Strings.Get("clear_icon"))) style.Icon = "";
        }

        /// <summary>
        /// Color32 is a struct, so the sliders change a local copy that is returned for the caller
        /// to store. Each float slider value is rounded into a byte from 0 to 255.
        /// </summary>
        private static Color32 ColorPicker(string label, Color32 color)
        {
            GUILayout.Label(label + string.Format("  #{0:X2}{1:X2}{2:X2}", color.r, color.g, color.b));
            GUILayout.BeginHorizontal();
            GUILayout.Label("R", GUILayout.Width(20f));
            color.r = (byte)Mathf.RoundToInt(GUILayout.HorizontalSlider(color.r, 0f, 255f));
            GUILayout.Label("G", GUILayout.Width(20f));
            color.g = (byte)Mathf.RoundToInt(GUILayout.HorizontalSlider(color.g, 0f, 255f));
            GUILayout.Label("B", GUILayout.Width(20f));
            color.b = (byte)Mathf.RoundToInt(GUILayout.HorizontalSlider(color.b, 0f, 255f));
            GUILayout.EndHorizontal();
            return color;
        }

        /// <summary>
        /// Search window body: it edits the query and radius, lists nearby matching containers and
        /// can switch to navigation mode.
        /// </summary>
        private static void DrawSearch(Controller c)
        {
            GUILayout.Space(8f);
            GUILayout.BeginHorizontal();
            GUILayout.Label(Strings.Get("search"));
            GUILayout.FlexibleSpace();
            if (GUILayout.Button("X  " + Strings.Get("close"), GUILayout.Width(110f), GUILayout.Height(26f))) { GUILayout.EndHorizontal(); c.Close(); return; }
            GUILayout.EndHorizontal();
            GUILayout.Space(8f);
            GUILayout.Label(Strings.Get("query"));
            string query = GUILayout.TextField(c.Query, 64);
            // Matches are refreshed only when the text actually changed, not on every event.
            if (query != c.Query) { c.Query = query; c.RefreshMatches(); }
            Plugin.ShowOccludedMarkers.Value = GUILayout.Toggle(Plugin.ShowOccludedMarkers.Value, Strings.Get("occluded_markers"));
            c.ShowItemPicker = GUILayout.Toggle(c.ShowItemPicker, Strings.Get("select_item"));
            if (c.ShowItemPicker)
            {
                c.ItemScroll = GUILayout.BeginScrollView(c.ItemScroll, GUILayout.Height(140f));
                // Shows at most 40 item names containing the query, ignoring case. An empty query
                // lists the first 40.
                foreach (string item in c.ItemNames.Where(i => string.IsNullOrEmpty(c.Query) || i.IndexOf(c.Query, StringComparison.OrdinalIgnoreCase) >= 0).Take(40))
                {
                    // Choosing an item replaces the query, closes the picker and refreshes the
                    // matches straight away.
                    if (GUILayout.Button(item)) { c.Query = item; c.ShowItemPicker = false; c.RefreshMatches(); }
                }
                GUILayout.EndScrollView();
            }
            GUILayout.Label(Strings.Get("radius") + ": " + Plugin.SearchRadius.Value.ToString("0") + " m");
            // The radius slider ranges from 5 to 50 and writes the config value on every event.
            Plugin.SearchRadius.Value = GUILayout.HorizontalSlider(Plugin.SearchRadius.Value, 5f, 50f);
            // The results are copied to a list once, so the count and the rows below read the same
            // snapshot.
            List<ContainerHandle> matches = c.Results.ToList();
            GUILayout.Label(Strings.Get("nearby") + ": " + matches.Count);
            c.SearchScroll = GUILayout.BeginScrollView(c.SearchScroll);
            foreach (ContainerHandle h in matches)
            {
                // Distance is measured from the local player to each container and shown in whole
                // metres.
                float distance = Vector3.Distance(Player.m_localPlayer.transform.position, h.Container.transform.position);
                GUILayout.BeginHorizontal(GUI.skin.box);
                string item = GameLocalization.Localize(h.Piece.m_name);
                GUILayout.Label(c.MatchName(h.Container) + "  —  " + item + "  (" + distance.ToString("0") + " m)", GUILayout.Height(32f));
                GUILayout.EndHorizontal();
            }
            if (matches.Count == 0) GUILayout.Label(Strings.Get("empty"));
            GUILayout.EndScrollView();
            if (GUILayout.Button(Strings.Get("explore"), GUILayout.Height(32f))) c.BeginSearchNavigation();
            GUI.DragWindow(new Rect(0f, 0f, 10000f, 23f));
        }

    }
}
