// Stand-in for the game's Player and PlayerController: the local player finds what the crosshair
// hovers and selects hotbar slots; the controller moves it. Both take input only while no chat,
// console, menu, inventory or text input has it.
using System.Runtime.CompilerServices;
using UnityEngine;

public class Player : MonoBehaviour
{
    public static Player m_localPlayer;
    private static bool s_spawningLocal;

    private long m_playerID;
    public string m_hoverText = "";
    public int m_selectedSlot; // hotbar slot 1..8 last chosen, 0 = none

    // Host-only: builds the local player's GameObject at a position, with a PlayerController.
    public static Player CreateLocal(long playerId, Vector3 position)
    {
        var go = new GameObject("Player");
        go.transform.position = position;
        s_spawningLocal = true;
        Player player;
        try { player = go.AddComponent<Player>(); }
        finally { s_spawningLocal = false; }
        player.m_playerID = playerId;
        go.AddComponent<PlayerController>();
        return player;
    }

    private void Awake()
    {
        if (s_spawningLocal) m_localPlayer = this;
    }

    private void OnDestroy()
    {
        if (ReferenceEquals(m_localPlayer, this)) m_localPlayer = null;
    }

    public long GetPlayerID() => m_playerID;

    // The game's own input checks, shared by Player and PlayerController.
    internal static bool UiHasInput() =>
        (Chat.instance != null && Chat.instance.HasFocus()) || Console.IsVisible() || TextInput.IsVisible() || Menu.IsVisible() || InventoryGui.IsVisible();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool TakeInput()
    {
        return !UiHasInput();
    }

    private void Update()
    {
        if (!ReferenceEquals(m_localPlayer, this)) return;
        FindHoverObject();
        if (!TakeInput()) return;
        for (int slot = 1; slot <= 8; slot++)
            if (Input.GetKeyDown(KeyCode.Alpha1 + (slot - 1))) m_selectedSlot = slot;
    }

    // The first collider hit within 5 m of the camera (Ignore Raycast layer excluded) decides the hover.
    private void FindHoverObject()
    {
        m_hoverText = "";
        if (GameCamera.instance == null) return;
        Transform eye = GameCamera.instance.transform;
        if (!Physics.Raycast(eye.position, eye.forward, out RaycastHit hit, 5f, ~(1 << 2)) || hit.collider == null) return;
        Container container = hit.collider.GetComponentInParent<Container>();
        if (container == null) return;
        m_hoverText = container.GetHoverText();
    }
}

public class PlayerController : MonoBehaviour
{
    public Player m_character;
    public float m_speed = 4f; // metres per second

    private void Awake()
    {
        m_character = GetComponent<Player>();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool TakeInput(bool look)
    {
        return !Player.UiHasInput();
    }

    private void Update()
    {
        if (m_character == null || !ReferenceEquals(Player.m_localPlayer, m_character) || !TakeInput(true)) return;
        Vector3 forward = Vector3.forward, right = Vector3.right;
        if (GameCamera.instance != null)
        {
            Transform eye = GameCamera.instance.transform;
            Vector3 flat = new Vector3(eye.forward.x, 0f, eye.forward.z);
            if (flat.sqrMagnitude > 1e-6f) { forward = flat.normalized; right = new Vector3(forward.z, 0f, -forward.x); }
        }
        Vector3 move = (right * Input.GetAxis("Horizontal") + forward * Input.GetAxis("Vertical")) * (m_speed * Time.deltaTime);
        m_character.transform.position += move;
    }
}
