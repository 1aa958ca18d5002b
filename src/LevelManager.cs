/*
 * Stores the most recently awakened instance in a static field, and a client RPC turns off
 * automatic player creation.
 */
using Mirror;
using UnityEngine;

public class LevelManager : NetworkBehaviour
{

    public static LevelManager inst;


    private void Awake()
    {
        
        inst = this;
    }


    [ClientRpc]
    public void ChangeLevel(string scene)
    {
        NetworkManagerDM.inst.autoCreatePlayer = false;
    }
}
