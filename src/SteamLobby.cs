/*
 * Runs the Steam lobby flow. Awake registers three callbacks. HostLobby asks for a friends-only
 * lobby sized to the network manager's maxConnections. When the lobby is created, the host starts
 * Mirror as host and stores its own Steam id under HostAddress. When a lobby is entered, a process
 * that is not already the server reads that address and starts a client toward it.
 */
using Mirror;
using Steamworks;
using UnityEngine;

public class SteamLobby : MonoBehaviour
{
    public static CSteamID LobbyId;

    const string HostAddressKey = "HostAddress";

    protected Callback<LobbyCreated_t> lobbyCreated;
    protected Callback<GameLobbyJoinRequested_t> gameLobbyJoinRequested;
    protected Callback<LobbyEnter_t> lobbyEntered;

    void Awake()
    {
        lobbyCreated = Callback<LobbyCreated_t>.Create(OnLobbyCreated);
        gameLobbyJoinRequested = Callback<GameLobbyJoinRequested_t>.Create(OnGameLobbyJoinRequested);
        lobbyEntered = Callback<LobbyEnter_t>.Create(OnLobbyEntered);
    }

    public void HostLobby()
    {
        SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypeFriendsOnly, NetworkManagerDM.inst.maxConnections);
    }

    void OnLobbyCreated(LobbyCreated_t callback)
    {
        // A failed creation returns here, so no host starts and LobbyId keeps its previous value.
        if (callback.m_eResult != EResult.k_EResultOK)
            return;

        LobbyId = new CSteamID(callback.m_ulSteamIDLobby);
        NetworkManagerDM.inst.StartHost();
        SteamMatchmaking.SetLobbyData(LobbyId, HostAddressKey, SteamUser.GetSteamID().ToString());
    }

    void OnGameLobbyJoinRequested(GameLobbyJoinRequested_t callback)
    {
        SteamMatchmaking.JoinLobby(callback.m_steamIDLobby);
    }

    void OnLobbyEntered(LobbyEnter_t callback)
    {
        LobbyId = new CSteamID(callback.m_ulSteamIDLobby);

        // The host also gets this callback for its own lobby, and NetworkServer.active stops it
        // from starting a second connection as a client.
        if (NetworkServer.active)
            return;

        NetworkManagerDM.inst.networkAddress = SteamMatchmaking.GetLobbyData(LobbyId, HostAddressKey);
        NetworkManagerDM.inst.StartClient();
    }
}
