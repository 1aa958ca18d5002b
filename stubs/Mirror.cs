// Stand-in for Mirror networking, not Mirror's code: host mode in one process, whose objects are the server's and the
// host's view at once, so a [Command] or [ClientRpc] is a plain call.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Mirror;

public class CommandAttribute : Attribute { public bool requiresAuthority = true; }

public class ClientRpcAttribute : Attribute { }
public class SyncVarAttribute : Attribute { }
public class ServerCallbackAttribute : Attribute { }
public class ServerAttribute : Attribute { }

public class NetworkIdentity : MonoBehaviour
{
    public NetworkConnection connectionToClient; // the owner's
}

public class NetworkBehaviour : MonoBehaviour
{
    public bool isServer => NetworkServer.active;
    public bool hasAuthority => NetworkClient.connection != null && GetComponent<NetworkIdentity>()?.connectionToClient == NetworkClient.connection;
}

public class NetworkConnection
{
    public NetworkIdentity identity;

    public void Disconnect()
    {
        if (NetworkServer.connections.Remove(this))
            NetworkManager.singleton.OnServerDisconnect(this);
        else if (NetworkClient.connection == this)
            NetworkClient.Shutdown();
    }
}

public static class NetworkServer
{
    public static bool active;
    public static List<NetworkConnection> connections = new();
    public static void Spawn(GameObject obj) { } // already every view in this process
    public static void Destroy(GameObject obj) => UnityEngine.Object.Destroy(obj);
    public static void AddPlayerForConnection(NetworkConnection conn, GameObject player) => (conn.identity = player.GetComponent<NetworkIdentity>()).connectionToClient = conn;

    public static void RemovePlayerForConnection(NetworkConnection conn, bool destroyServerObject)
    {
        if (destroyServerObject && conn.identity != null)
            Destroy(conn.identity.gameObject);
        conn.identity = null;
    }

    // Stand-in only: a remote client arrives and asks for its player.
    public static NetworkConnection Connect()
    {
        var conn = new NetworkConnection();
        connections.Add(conn);
        NetworkManager.singleton.OnServerAddPlayer(conn);
        return conn;
    }
}

public static class NetworkClient
{
    public static bool active;
    public static NetworkConnection connection;
    public static NetworkIdentity localPlayer => connection?.identity;
    public static void Shutdown() => (active, connection) = (false, null);
}

public class NetworkManager : MonoBehaviour
{
    public static NetworkManager singleton;
    public GameObject playerPrefab;
    public bool autoCreatePlayer = true;
    /// <summary>
    /// maxConnections is never read in this stub, so Connect admits any number of clients; Mirror
    /// refuses new connections once it is reached.
    /// </summary>
    public int maxConnections = 4;
    public string networkAddress = "localhost";
    public int numPlayers => NetworkServer.connections.Count(c => c.identity != null);

    public virtual void Awake()
    {
        // A second manager simply takes over singleton here; Mirror's Awake, when the manager
        // persists across scenes, destroys the newcomer and keeps the first.
        singleton = this;
        DontDestroyOnLoad(gameObject);
    }

    public void StartHost()
    {
        NetworkServer.active = true;
        NetworkServer.connections.Add(new NetworkConnection());
        StartClient(NetworkServer.connections[0]);
    }

    public void StartClient() => StartClient(new NetworkConnection());

    void StartClient(NetworkConnection conn)
    {
        (NetworkClient.active, NetworkClient.connection) = (true, conn);
        OnClientConnect(conn);
    }

    // Once loaded, each client asks for its player again, when autoCreatePlayer.
    public void ServerChangeScene(string newSceneName) => SceneManager.LoadScene(newSceneName, () =>
    {
        if (autoCreatePlayer)
            NetworkServer.connections.ToList().ForEach(OnServerAddPlayer);
    });

    /// <summary>
    /// Every player spawns at the origin with no rotation; Mirror's default uses a registered start
    /// position, or else the prefab's own transform.
    /// </summary>
    public virtual void OnServerAddPlayer(NetworkConnection conn) => NetworkServer.AddPlayerForConnection(conn, Instantiate(playerPrefab, default, Quaternion.identity));
    public virtual void OnServerDisconnect(NetworkConnection conn) => NetworkServer.RemovePlayerForConnection(conn, true);

    // The client asks for its player; only the host's server is in this process.
    public virtual void OnClientConnect(NetworkConnection conn)
    {
        if (autoCreatePlayer && NetworkServer.active)
            OnServerAddPlayer(conn);
    }
}
