// The engine's part: the two scenes' objects and the prefabs, as Unity would load them from the scene files.
using System;
using System.Reflection;
using Mirror;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Scenes
{
    /// <summary>
    /// Steam IDs of the two users; the Steam stub keeps each one's display name, which the
    /// nameplates show.
    /// </summary>
    public const ulong HostId = 76561198000000001, FriendId = 76561198000000002;
    static GameObject rocket;
    public static Transform[] spawns;

    // A fresh run, as when play mode starts.
    public static void Fresh()
    {
        Engine.Reset();
        (NetworkServer.active, NetworkServer.connections) = (false, new());
        NetworkClient.Shutdown();
        (GameState.gameInProgress, GameState.numPlayersConnected, PlayerDeath.dead, Weapon.equipped) = (false, 0, false, 0);
        // Builds "testing area" whenever a scene change loads it, so every load gets fresh spawns
        // and prefabs.
        SceneManager.scenes["testing area"] = Arena;
    }

    // Ada signs in and clicks FunnyButton, at (400, 300); StartGameButton is at (400, 144).
    public static void Host()
    {
        Fresh();
        Steam.SignIn(HostId, "Ada");
        Menu();
        // The camera sits at the origin and looks along +z, so (400, 300) is the screen centre and
        // meets FunnyButton at z 5. For (400, 144): (144/300 - 1) * tan 30° ≈ -0.30, which is -1.5
        // at z 5, where StartGameButton sits.
        Input.Click(400, 300);
        Engine.Frame();
    }

    // Bea joins Ada's lobby and her client arrives.
    public static NetworkConnection Friend()
    {
        Steam.Join(SteamLobby.LobbyId, FriendId, "Bea");
        NetworkConnection friend = NetworkServer.Connect();
        Engine.Frame();
        return friend;
    }

    public static void Menu()
    {
        // Set before any click, because clicks are cast from the main camera.
        Camera.main = Make().AddComponent<Camera>();
        GameObject plate = Prefab(new(1, 1, 1));
        plate.AddComponent<PlayerInfoDisplay>();
        plate.AddComponent<TextMesh>();
        Make().AddComponent<NetworkManagerDM>().playerPrefab = plate;
        Make(null, new(0, 0, 5), new(2, 1, 0.2f), true).AddComponent<FunnyButton>().steamLobby = Make().AddComponent<SteamLobby>();
        Make(null, new(0, -1.5f, 5), new(2, 1, 0.2f), true).AddComponent<StartGameButton>();
        Make().AddComponent<NamePlateManager>().anchor = new(-4, 3, 10);
    }

    // "testing area": two spawns facing each other, the level's scripts; the rocket prefab.
    static void Arena()
    {
        // Standing on this floor, a player 2 high has its centre at y 1.
        Make(null, new(0, -0.5f, 0), new(40, 1, 40), true); // the floor, its top at 0
        Make(null, new(5, 2, -10), new(1, 4, 10), true); // a wall beside the first spawn
        spawns = new[] { Make(null, new(0, 2, -10)).transform, Make(null, new(0, 2, 10)).transform };
        // Turned 180° so the two spawns face each other along z.
        spawns[1].localEulerAngles = new(0, 180, 0);
        Make().AddComponent<LevelManager>();
        PlayerSpawn spawn = Make().AddComponent<PlayerSpawn>();
        (spawn.spawns, spawn.playerPrefab) = (spawns, Player());
        rocket = Prefab(new(0.2f, 0.2f, 0.2f));
        rocket.AddComponent<Collider>().isTrigger = true;
        rocket.AddComponent<Rocket>();
    }

    static GameObject Player()
    {
        GameObject p = Prefab(new(1, 2, 1));
        p.AddComponent<Collider>();
        Camera cam = Make(p.transform, new(0, 0.25f, 0)).AddComponent<Camera>();
        PlayerCamera look = p.AddComponent<PlayerCamera>();
        (look.cam, look.uiCam, look.modelCam, look.sensitivity) = (cam, Make(cam.transform).AddComponent<Camera>(), Make(cam.transform).AddComponent<Camera>(), 2);
        PlayerMovement move = p.AddComponent<PlayerMovement>();
        // These fields are private, so they are set the way the inspector would set them.
        Field(move, "cam").SetValue(move, cam);
        Field(move, "speed").SetValue(move, 10f);
        (move.decel, move.fallRate, move.maxFall, move.jumpPower, move.LoonTime, move.JumpTime) = (10, 20, 30, 8, 0.2f, 0.2f);
        (move.radius, move.numPoints, move.height, move.yHeightShift, move.numDivisions) = (0.6f, 8, 2, 0.9f, 3);
        p.AddComponent<PlayerHealth>();
        PlayerServerLooky looky = p.AddComponent<PlayerServerLooky>();
        Transform body = (looky.model = Make(p.transform)).transform;
        (looky.weapon1, looky.weapon2, looky.weapon3) = (Make(body), Make(body), Make(body));
        p.AddComponent<PlayerDeath>().psl = looky;
        Loadout loadout = p.AddComponent<Loadout>();
        loadout.psl = looky;
        // Fills loadout slots 0 to 2, each with its own Chaingun and a model that starts hidden.
        for (int i = 0; i < 3; i++)
        {
            Chaingun gun = p.AddComponent<Chaingun>();
            (gun.planeDist, gun.dmg, loadout.loadout[i]) = (20, 5, gun);
            (gun.chaingunModelReference = Make(p.transform)).SetActive(false);
        }
        return p;
    }

    static GameObject Prefab(Vector3 scale)
    {
        GameObject p = Make(null, default, scale);
        // A prefab's components never wake; only copies made from it run.
        p.prefab = true;
        p.AddComponent<NetworkIdentity>();
        return p;
    }

    static GameObject Make(Transform parent = null, Vector3 position = default, Vector3? scale = null, bool solid = false)
    {
        var o = new GameObject();
        (o.transform.parent, o.transform.localPosition, o.transform.localScale) = (parent, position, scale ?? new(1, 1, 1));
        if (solid)
            o.AddComponent<Collider>();
        return o;
    }

    // The engine spawns a rocket as it spawns any prefab.
    public static Rocket Launch(Vector3 at, float pitch)
    {
        GameObject r = UnityEngine.Object.Instantiate(rocket, at, Quaternion.Euler(new Vector3(pitch, 0, 0)));
        NetworkServer.Spawn(r);
        return r.GetComponent<Rocket>();
    }

    public static string Plate(NetworkIdentity player) => player.GetComponent<TextMesh>().text;

    // A field that a script keeps private, as the inspector reaches it.
    public static FieldInfo Field(object o, string name) => o.GetType().GetField(name, Engine.Declared);

    public static void Until(Func<bool> done, int frames = 300)
    {
        // Stops as soon as done is true, or after the given number of frames. It does not say
        // which, so callers assert afterwards.
        for (; frames > 0 && !done(); frames--)
            Engine.Frame();
    }
}
