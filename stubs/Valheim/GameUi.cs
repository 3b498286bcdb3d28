// Stand-in for the game's UI that takes input away from the player (Chat, Console, Menu, TextInput,
// InventoryGui) and for ZInput's mouse wheel accessor, which the inventory reads to scroll.
using System.Runtime.CompilerServices;
using UnityEngine;

public class Chat : MonoBehaviour
{
    public static Chat instance;
    private bool m_focused;

    private void Awake() { instance = this; }
    private void OnDestroy() { if (ReferenceEquals(instance, this)) instance = null; }

    public bool HasFocus() => m_focused;

    // Host-only: opens (true) or closes (false) the chat input field.
    public void SetFocus(bool focused) => m_focused = focused;
}

public static class Console
{
    private static bool s_visible;
    public static bool IsVisible() => s_visible;
    // Host-only: opens or closes the console.
    public static void SetVisible(bool visible) => s_visible = visible;
}

public static class Menu
{
    private static bool s_visible;
    public static bool IsVisible() => s_visible;
    // Host-only: opens or closes the pause menu.
    public static void SetVisible(bool visible) => s_visible = visible;
}

public static class TextInput
{
    private static bool s_visible;
    public static bool IsVisible() => s_visible;
    // Host-only: opens or closes the text input dialog (e.g. a sign's text).
    public static void SetVisible(bool visible) => s_visible = visible;
}

public class InventoryGui : MonoBehaviour
{
    public static InventoryGui instance;
    private bool m_visible;
    public float m_scroll; // the item list's scroll position, moved by the mouse wheel while open

    private void Awake() { instance = this; }
    private void OnDestroy() { if (ReferenceEquals(instance, this)) instance = null; }

    public static bool IsVisible() => instance != null && instance.m_visible;

    // Host-only: opens (true) or closes (false) the inventory.
    public void Show(bool visible) => m_visible = visible;

    private void Update()
    {
        if (m_visible) m_scroll += ZInput.GetMouseScrollWheel();
    }
}

public class ZInput
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static float GetMouseScrollWheel()
    {
        return Input.GetAxis("Mouse ScrollWheel");
    }
}
