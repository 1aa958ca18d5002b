/*
 * Stacks the shared nameplate list downward from an anchor each frame, and starts the game once
 * every listed nameplate is ready.
 */
using System.Collections.Generic;
using UnityEngine;

public class NamePlateManager : MonoBehaviour
{
    public static List<PlayerInfoDisplay> nameplates = new List<PlayerInfoDisplay>();
    public Vector3 anchor;
    public float space = 2;
    void Awake()
    {
        
    }

    void Update()
    {
        if (nameplates.Count == 0)
        {
            return;
        }

        for(int i = 0; i < nameplates.Count; i++)
        {
            // Plate i sits space*i below the anchor: with space 2, the third plate (i=2) is 4
            // units down.
            nameplates[i].transform.position = anchor - new Vector3(0, space * i);
        }
    }

    public static void CheckReady()
    {
        // An empty list passes this check and still starts the game.
        foreach(PlayerInfoDisplay display in nameplates)
        {
            if (!display.ready)
            {
                return;
            }
        }

        GameState.gameInProgress = true;
        GameState.numPlayersConnected = NetworkManagerDM.inst.players.Count;
        // The player count is read before the connection list is replaced with an empty one.
        NetworkManagerDM.inst.players = new List<Mirror.NetworkConnection>();
        NetworkManagerDM.inst.ServerChangeScene("testing area");
        Debug.Log("Changing Level from NamePlateManager");
    }
}
