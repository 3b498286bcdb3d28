// Stand-in for the game's GameCamera: follows the local player from behind at a zoom distance that the
// mouse wheel changes (unless the game's own UI has input), and locks the cursor while no menu, inventory,
// chat, console or text input is open.
using System.Runtime.CompilerServices;
using UnityEngine;

public class GameCamera : MonoBehaviour
{
    public static GameCamera instance;

    public float m_distance = 4f;
    public float m_minDistance = 1f;
    public float m_maxDistance = 8f;
    public float m_zoomSens = 10f;  // metres per wheel unit
    public float m_height = 1.5f;   // eye height above the player's feet

    // Host-only: builds the main camera: a GameObject tagged "MainCamera" with a Camera and a GameCamera.
    public static GameCamera Create()
    {
        var go = new GameObject("Main Camera");
        go.tag = "MainCamera";
        go.AddComponent<Camera>();
        return go.AddComponent<GameCamera>();
    }

    private void Awake() { instance = this; }

    private void OnDestroy()
    {
        if (ReferenceEquals(instance, this)) instance = null;
    }

    private void LateUpdate()
    {
        UpdateCamera(Time.deltaTime);
        UpdateMouseCapture();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateCamera(float dt)
    {
        float scroll = Input.GetAxis("Mouse ScrollWheel");
        // The game's own UI keeps the wheel for itself (e.g. the inventory scrolls its list).
        if (!Player.UiHasInput()) m_distance = Mathf.Clamp(m_distance - scroll * m_zoomSens, m_minDistance, m_maxDistance);
        Player player = Player.m_localPlayer;
        if (player == null) return;
        Vector3 eye = player.transform.position + Vector3.up * m_height;
        transform.position = eye - transform.forward * m_distance;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateMouseCapture()
    {
        bool free = Player.UiHasInput();
        Cursor.lockState = free ? CursorLockMode.None : CursorLockMode.Locked;
        Cursor.visible = free;
    }
}
