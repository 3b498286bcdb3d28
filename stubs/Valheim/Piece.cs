// Stand-in for the game's Piece: a built object with a name token and the id of the player who built it.
using UnityEngine;

public class Piece : MonoBehaviour
{
    public string m_name = "";
    private long m_creator;

    public long GetCreator() => m_creator;

    // Host/game: records the builder's player id (0 = nobody).
    public void SetCreator(long uid) => m_creator = uid;
}
