// Stand-in for the game's ZDO and ZNetView: a networked object's key/value store with an owning peer,
// and the component that links a GameObject to its ZDO.
using System.Collections.Generic;
using UnityEngine;

public class ZDO
{
    // Host-only: the local peer's session id; 0 means no session, so nothing is ever owned locally.
    public static long LocalSessionId;

    private readonly Dictionary<string, string> m_strings = new Dictionary<string, string>();
    private readonly Dictionary<string, long> m_longs = new Dictionary<string, long>();
    private long m_owner;

    public string GetString(string name, string defaultValue = "") => m_strings.TryGetValue(name, out string value) ? value : defaultValue;
    public void Set(string name, string value) => m_strings[name] = value;
    public long GetLong(string name, long defaultValue = 0L) => m_longs.TryGetValue(name, out long value) ? value : defaultValue;
    public void Set(string name, long value) => m_longs[name] = value;

    public void SetOwner(long uid) => m_owner = uid;
    public bool IsOwner() => m_owner != 0L && m_owner == LocalSessionId;
}

public class ZNetView : MonoBehaviour
{
    private ZDO m_zdo;

    public bool IsValid() => m_zdo != null;
    public ZDO GetZDO() => m_zdo;
    public bool IsOwner() => m_zdo != null && m_zdo.IsOwner();

    public void ClaimOwnership()
    {
        if (m_zdo != null) m_zdo.SetOwner(ZDO.LocalSessionId);
    }

    // Host/game: attaches a ZDO (the object is then valid) or detaches it (invalid, as after despawn).
    public void SetZDO(ZDO zdo) => m_zdo = zdo;
    public void ResetZDO() => m_zdo = null;
}
