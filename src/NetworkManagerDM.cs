/*
 * Extends Mirror's network manager to keep a static instance and a list of connections, give each
 * added player a Steam lobby member id, and turn away clients while a game runs.
 */
using System.Collections.Generic;
using Mirror;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;

public class NetworkManagerDM : NetworkManager
{
    public List<NetworkConnection> players = new List<NetworkConnection>();
    public static NetworkManagerDM inst;
    public static List<NetworkConnection> Players => inst.players;
    public override void Awake()
    {
        base.Awake();
        inst = this;
    }

    public override void OnServerAddPlayer(NetworkConnection conn)
    {
        base.OnServerAddPlayer(conn);
        players.Add(conn);

        // Join order is paired with lobby order: after the second add, numPlayers is 2, so lobby
        // member index 1 is used.
        CSteamID id = SteamMatchmaking.GetLobbyMemberByIndex(SteamLobby.LobbyId, numPlayers - 1);
        conn.identity.GetComponent<PlayerInfoDisplay>().SetSteamId(id.m_SteamID);
    }

    public override void OnServerDisconnect(NetworkConnection conn)
    {
        base.OnServerDisconnect(conn);

        GameState.numPlayersConnected--;
        players.Remove(conn);
    }

    public override void OnClientConnect(NetworkConnection conn)
    {
        // The connection is dropped before the base handling runs, so no normal client connect
        // setup takes place.
        if (GameState.gameInProgress)
        {
            conn.Disconnect();
            return;
        }
        base.OnClientConnect(conn);
    }
}
