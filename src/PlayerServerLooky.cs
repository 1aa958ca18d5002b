/*
 * Mirrors the owner's visible state to everyone else: the owning client calls a Command, the
 * server relays it as a ClientRpc, and every client except the owner updates the third-person
 * model or held weapon.
 */
using Mirror;
using UnityEngine;

public class PlayerServerLooky : NetworkBehaviour
{
    public GameObject model;

    public GameObject weapon1;
    public GameObject weapon2;
    public GameObject weapon3;

    [Command]
    public void SetModelActive(bool active)
    {
        RPC_SetModelActive(active);
    }
    [ClientRpc]
    public void RPC_SetModelActive(bool active)
    {
        // The owner has its own first-person view, so only other clients change this copy.
        if (hasAuthority)
            return;

        model.SetActive(active);            
    }



    [Command]
    public void WeaponHeld(int slot)
    {
        RPC_WeaponHeld(slot);
    }
    [ClientRpc]
    public void RPC_WeaponHeld(int slot)
    {
        if (hasAuthority)
            return;

        // Exactly one of the three held models stays visible; any slot outside 0 to 2 leaves them
        // unchanged.
        switch (slot)
        {
            case 0:
                weapon1.SetActive(true);
                weapon2.SetActive(false);
                weapon3.SetActive(false);

                break;
            case 1:
                weapon1.SetActive(false);
                weapon2.SetActive(true);
                weapon3.SetActive(false);

                break;
            case 2:
                weapon1.SetActive(false);
                weapon2.SetActive(false);
                weapon3.SetActive(true);

                break;
        }    

    }
}
