// Stand-in for Steam through Steamworks.NET's API, not Steam's code: users, lobbies and callbacks, in memory.
using System;
using System.Collections.Generic;

namespace Steamworks;

public record struct CSteamID(ulong m_SteamID)
{
    public override string ToString() => m_SteamID.ToString();
}

public enum ELobbyType { k_ELobbyTypeFriendsOnly = 1 }
public enum EResult { k_EResultOK = 1 }

public struct LobbyCreated_t { public EResult m_eResult; public ulong m_ulSteamIDLobby; }
public struct LobbyEnter_t { public ulong m_ulSteamIDLobby; }
public struct GameLobbyJoinRequested_t { public CSteamID m_steamIDLobby; }

public class Callback<T>
{
    public static Callback<T> Create(Action<T> func)
    {
        // Create only records the handler. The returned handle has no members, so it cannot be
        // unregistered or disposed as in Steamworks.NET.
        Steam.callbacks.Add(func);
        return new Callback<T>();
    }
}

public static class SteamUser { public static CSteamID GetSteamID() => new(Steam.user); }
public static class SteamFriends { public static string GetFriendPersonaName(CSteamID id) => Steam.names[id.m_SteamID]; }

public static class SteamMatchmaking
{
    public static void CreateLobby(ELobbyType type, int maxMembers)
    {
        var id = new CSteamID(Steam.nextLobby++);
        Steam.lobbies[id] = new(type, maxMembers);
        Steam.Join(id, Steam.user, Steam.names[Steam.user]);
        // Both results are delivered at once inside this call and always report OK. Steam delivers
        // them later, through SteamAPI.RunCallbacks.
        Steam.Run(new LobbyCreated_t { m_eResult = EResult.k_EResultOK, m_ulSteamIDLobby = id.m_SteamID });
        Steam.Run(new LobbyEnter_t { m_ulSteamIDLobby = id.m_SteamID });
    }

    public static void JoinLobby(CSteamID lobby)
    {
        Steam.Join(lobby, Steam.user, Steam.names[Steam.user]);
        Steam.Run(new LobbyEnter_t { m_ulSteamIDLobby = lobby.m_SteamID });
    }

    public static bool SetLobbyData(CSteamID lobby, string key, string value)
    {
        Steam.lobbies[lobby].data[key] = value;
        return true;
    }

    public static CSteamID GetLobbyMemberByIndex(CSteamID lobby, int member) => Steam.lobbies[lobby].members[member];
    public static string GetLobbyData(CSteamID lobby, string key) => Steam.lobbies[lobby].data[key];
}

// Stand-in only: Steam's side.
public static class Steam
{
    public record Lobby(ELobbyType type, int maxMembers)
    {
        public List<CSteamID> members = new();
        public Dictionary<string, string> data = new();
    }

    public static Dictionary<CSteamID, Lobby> lobbies = new();
    internal static ulong user, nextLobby = 109775240000000001;
    internal static Dictionary<ulong, string> names = new();
    internal static List<Delegate> callbacks = new();

    // A new process signs in, with no callbacks yet.
    public static void SignIn(ulong id, string name)
    {
        (user, names[id]) = (id, name);
        callbacks.Clear();
    }

    // A user joins a lobby.
    public static void Join(CSteamID lobby, ulong id, string name)
    {
        names[id] = name;
        List<CSteamID> members = lobbies[lobby].members;
        if (!members.Contains(new(id)))
            members.Add(new(id));
    }

    // The user accepts a friend's invite to a lobby.
    public static void AcceptInvite(CSteamID lobby) => Run(new GameLobbyJoinRequested_t { m_steamIDLobby = lobby });

    internal static void Run<T>(T value)
    {
        foreach (Delegate d in callbacks.ToArray())
            (d as Action<T>)?.Invoke(value);
    }
}
