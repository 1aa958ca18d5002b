/*
 * Holds a server-synced HP; setting Player_HP or calling DAMAGE sends a command, so HP changes on
 * the server.
 */
using Mirror;
using UnityEngine;

public class PlayerHealth : NetworkBehaviour
{
    [SyncVar, SerializeField] int HP = 200;

    public int Player_HP
    {
        get
        {
            return HP;
        }

        set
        {
            SET(value);
        }
    }

    [Command]
    public void SET(int newHP)
    {
        HP = newHP;
    }

    /// <summary>
    /// Any client may call this, not only the owner.
    /// </summary>
    [Command(requiresAuthority=false)]
    public void DAMAGE(int dmg)
    {
        HP = HP - dmg;
    }

}
