/*
 * Waits until the network manager has as many players as GameState expects, then copies the spawn
 * points into PlayerDeath.spawnlocations on every peer. Only the server then replaces each
 * connection's player object with a fresh prefab at a spawn point.
 */
using Mirror;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class PlayerSpawn : NetworkBehaviour
{
    public GameObject playerPrefab;

    public Transform[] spawns;

    // Start is called before the first frame update
    async void Start()
    {
        // This polls every 100 ms and keeps polling as long as fewer players arrive than expected.
        while (NetworkManagerDM.Players.Count < GameState.numPlayersConnected)
        {
            await Task.Delay(100);
        }

        PlayerDeath.spawnlocations = new List<Transform>();
        foreach (var item in spawns)
        {
            PlayerDeath.spawnlocations.Add(item);
        }

        if (isServer)
        {

            ResetPlayers();
        }
    }

    [Server]
    public void ResetPlayers()
    {
        for (int i = 0; i < NetworkManagerDM.Players.Count; i++)
        {
            // The old player object is detached before AddPlayerForConnection gives the connection
            // its new one.
            NetworkServer.RemovePlayerForConnection(NetworkManagerDM.Players[i], true); // true = destroy player object
            // Players alternate between the first two spawns (0, 2, 4 at spawn 0; 1, 3 at spawn
            // 1), so spawns needs at least two entries once a second player exists.
            GameObject playerInstance = Instantiate(playerPrefab, spawns[i%2].position, Quaternion.Euler(spawns[i % 2].localEulerAngles));
            NetworkServer.Spawn(playerInstance);
            NetworkServer.AddPlayerForConnection(NetworkManagerDM.Players[i], playerInstance);
        }

    }


    // Update is called once per frame
    void Update()
    {
        
    }


}
