/*
 * Tests drive the game through the Scenes helpers, the Input fields and Engine frames, with each
 * test starting from Fresh. Match builds a two-player game: Ada hosts, Bea joins, and both become
 * ready. It then waits until Ada's loadout is current, Bea's weapons on the host have removed
 * themselves, and Ada stands on the floor. Each test then sets axes or presses, runs frames, and
 * compares tuples or formatted strings of positions, health and flags.
 */
using System;
using System.Linq;
using Mirror;
using Steamworks;
using UnityEngine;
using Xunit;
using static Scenes;
using static UnityEngine.Engine;
using static UnityEngine.Input;

// One class: the tests run one at a time, each from a fresh run.
public class GameTests
{
    NetworkConnection friend;
    Transform me, bea;
    PlayerMovement move;
    Chaingun beaGun;
    Camera beaCam;

    /// <summary>
    /// The click at (400, 144) readies Ada and the command readies Bea. The two frames and the
    /// Until give the level load and the spawns time to happen.
    /// </summary>
    void Match()
    {
        Host();
        friend = Friend();
        Click(400, 144);
        friend.identity.GetComponent<PlayerInfoDisplay>().ChangeReadyState(true);
        Frame(2);
        (me, bea, beaGun, beaCam) = (NetworkClient.localPlayer.transform, friend.identity.transform, friend.identity.GetComponent<Chaingun>(), friend.identity.GetComponent<PlayerCamera>().cam);
        move = me.GetComponent<PlayerMovement>();
        // Until also covers the 100 ms Weapon delay, about six frames, after which Bea's copies
        // without authority have destroyed themselves.
        Until(() => Loadout.inst == me.GetComponent<Loadout>() && bea.GetComponent<Weapon>() == null && Grounded());
    }

    /// <summary>
    /// grounded is private, so it is read by reflection through Scenes.Field.
    /// </summary>
    bool Grounded() => (bool)Field(move, "grounded").GetValue(move);
    static int HP(Transform player) => player.GetComponent<PlayerHealth>().Player_HP;

    [Fact]
    public void HostingOpensAFriendsLobbyAndShowsTheHostsName()
    {
        Host();
        Steam.Lobby lobby = Steam.lobbies[SteamLobby.LobbyId];
        // HostAddress holds the host's own Steam id as a string, because OnLobbyCreated stores
        // SteamUser.GetSteamID there.
        Assert.Equal((ELobbyType.k_ELobbyTypeFriendsOnly, NetworkManagerDM.inst.maxConnections, true, HostId.ToString(), "Ada", "localhost"),
            (lobby.type, lobby.maxMembers, NetworkServer.active, lobby.data["HostAddress"], Plate(NetworkClient.localPlayer), NetworkManagerDM.inst.networkAddress));
    }

    [Fact]
    public void AFriendArrivesByNameAndAnInviteeStartsAClientAtTheHostUnlessAGameIsOn()
    {
        Host();
        Assert.Equal("Bea", Plate(Friend().identity));
        CSteamID lobby = SteamLobby.LobbyId;
        // Fresh does not clear Steam.lobbies, so Ada's lobby survives into Bea's run. The invite
        // then runs the join request, JoinLobby and LobbyEnter in turn, so Bea reads Ada's id as
        // the address.
        Fresh();
        Steam.SignIn(FriendId, "Bea");
        Menu();
        Steam.AcceptInvite(lobby);
        Assert.Equal((HostId.ToString(), true), (NetworkManagerDM.inst.networkAddress, NetworkClient.active));
        GameState.gameInProgress = true;
        Steam.AcceptInvite(lobby);
        Assert.False(NetworkClient.active);
    }

    [Fact]
    public void NameplatesStackUnderTheAnchor()
    {
        Host();
        Friend();
        Frame();
        // The first plate sits at the anchor (-4, 3, 10) and the second 2 units lower, at y 1.
        Assert.Equal("(-4.00, 3.00, 10.00) (-4.00, 1.00, 10.00)", string.Join(" ", NamePlateManager.nameplates.Select(p => p.transform.position)));
    }

    [Fact]
    public void TheStartButtonTogglesReadyAndTheGameStartsWhenAllAreReady()
    {
        Host();
        friend = Friend();
        // Each click toggles Ada's ready state. After the second click only Bea is ready, which
        // must not start the game. The third click makes both ready.
        Click(400, 144);
        Frame();
        Assert.Equal("Ada [ready]", Plate(NetworkClient.localPlayer));
        Click(400, 144);
        Frame();
        friend.identity.GetComponent<PlayerInfoDisplay>().ChangeReadyState(true);
        Assert.Equal(("Ada", false), (Plate(NetworkClient.localPlayer), GameState.gameInProgress));
        Click(400, 144);
        Frame();
        Assert.Equal((true, 2, true, 2), (GameState.gameInProgress, GameState.numPlayersConnected, spawns[0] != null, NetworkManagerDM.inst.numPlayers));
    }

    [Fact]
    public void EachPlayerGetsAFighterAtTheirSpawnAndOnlyTheHostsKeepsItsScripts()
    {
        Match();
        // Ada spawns at x 0, z -10. Bea stands at the second spawn, turned 180 degrees, and on the
        // host her camera and control scripts are gone.
        Assert.Equal((2, 0f, -10f, spawns[1].position, 180f, true), (PlayerDeath.spawnlocations.Count, me.position.x, me.position.z, bea.position, MathF.Round(bea.localEulerAngles.y), move.hasAuthority && beaCam == null));
        Assert.All(new Component[] { bea.GetComponent<PlayerCamera>(), bea.GetComponent<PlayerMovement>(), bea.GetComponent<Loadout>(), bea.GetComponent<PlayerDeath>() }, Assert.Null);
    }

    [Fact]
    public void ADisconnectDropsThePlayerFromTheListAndTheCount()
    {
        Match();
        friend.Disconnect();
        // After the disconnect only the host's connection stays in Players, and the player count
        // drops to 1.
        Assert.Equal((NetworkServer.connections[0], 1, 1, true), (NetworkManagerDM.Players[0], NetworkManagerDM.Players.Count, GameState.numPlayersConnected, bea == null));
    }

    [Fact]
    public void MovingWalksWhereTheViewLooksStandsOnTheFloorStopsAtWallsAndJumps()
    {
        Match();
        // Mouse X 45 times sensitivity 2 turns Ada 90 degrees toward +x. One second at speed 10
        // would reach x 10, but the wall's near face is at 4.5, and 4.5 less the 0.6 radius gives
        // 3.90. A y of 1 is half of the height 2, standing on the floor's top at 0.
        axes["Mouse X"] = 45;
        Frame();
        axes["Mouse X"] = 0;
        axes["Vertical"] = 1;
        Frame(60);
        Assert.Equal("(3.90, 1.00, -10.00)", me.position.ToString());
        axes["Vertical"] = 0;
        Frame(30);
        Assert.True(move.speedMagnitude < 0.5f);
        Press("Jump");
        Frame();
        Assert.Equal(move.jumpPower, move.velocity.y);
        Until(() => move.velocity.y < 0 && me.position.y < 1.3f);
        // The jump is pressed just before landing, below y 1.3, and must still take effect within
        // 20 frames.
        Press("Jump");
        Until(() => move.velocity.y > 0, 20);
        Assert.Equal(move.jumpPower, move.velocity.y);
        axes["Horizontal"] = 1;
        (me.position, move.velocity) = (new(0, 1, -19.6f), default);
        Frame();
        Until(() => !Grounded());
        Press("Jump");
        Frame();
        Assert.Equal(move.jumpPower, move.velocity.y);
    }

    [Fact]
    public void TheMouseTurnsTheBodyAndPitchesTheCameraWithinLimits()
    {
        Match();
        Transform cam = PlayerCamera.inst.cam.transform;
        axes["Mouse X"] = 10;
        axes["Mouse Y"] = 100;
        Frame();
        // Mouse X 10 times 2 gives yaw 20. Mouse Y 100 times 2 is clamped to a pitch of -60, which
        // Deg wraps to 300.
        Assert.Equal(("(0.00, 20.00, 0.00)", "(300.00, 0.00, 0.00)", CursorLockMode.Locked, false), (me.localEulerAngles.ToString(), cam.localEulerAngles.ToString(), Cursor.lockState, Cursor.visible));
    }

    [Fact]
    public void SwitchingWaitsForTheCooldownTheNewestRequestWinsAndOthersSeeTheSlot()
    {
        Match();
        Weapon[] guns = me.GetComponent<Loadout>().loadout;
        // The slots string is the equipped index followed by + or - for each gun's model, so
        // "1-+-" means slot 1 is equipped and only its model is shown.
        Func<string> slots = () => Weapon.equipped + string.Concat(guns.Select(g => ((Chaingun)g).chaingunModelReference.activeSelf ? "+" : "-"));
        Press("Two");
        Frame();
        Assert.Equal("1-+-", slots());
        // A cooldown of 0.3 s, about 18 frames, holds the switch. One and then Three are requested
        // meanwhile, and only the newest, Three, is applied.
        guns[1].cooldown = 0.3f;
        Press("One");
        Frame();
        Press("Three");
        Until(() => Weapon.equipped != 1);
        Assert.Equal("2--+", slots());
        PlayerServerLooky seen = bea.GetComponent<PlayerServerLooky>();
        seen.WeaponHeld(0);
        seen.WeaponHeld(1);
        Assert.Equal((false, true, false), (seen.weapon1.activeSelf, seen.weapon2.activeSelf, seen.weapon3.activeSelf));
    }

    [Fact]
    public void TheChaingunHitsWhatTheViewMeetsFirstEachFrameButNotWhileDead()
    {
        Match();
        Assert.True(beaGun.chaingunModelReference == null);
        Transform cam = PlayerCamera.inst.cam.transform;
        bea.position = cam.position + cam.forward * 3;
        held.Add("Fire1");
        Frame(3);
        // Three frames of firing at 5 damage each take Bea from 200 to 185.
        Assert.Equal(200 - 3 * 5, HP(bea));
        axes["Mouse X"] = 45;
        Frame();
        axes["Mouse X"] = 0;
        // After the 90-degree turn, the wall spanning x 4.5 to 5.5 lies between Ada's view and Bea
        // 8 ahead, so the ray meets the wall first. Pressing L then puts Ada in the dead state, as
        // the death test also shows, so the health stays at 185.
        bea.position = cam.position + cam.forward * 8;
        Frame(2);
        bea.position = cam.position + cam.forward * 3;
        Press("L");
        Frame(3);
        Assert.Equal(185, HP(bea));
    }

    [Fact]
    public void ARocketExplodesOnceOnSolidsButNotOnItsOwnerOrTriggersAndGoesSoonAfter()
    {
        Match();
        // Two rockets rise straight up from inside Ada with her collider as their owner and must
        // stay armed. A third, 3 units up and 3 back and pitched 45 degrees downward, explodes,
        // costing Ada 1 HP and pushing her faster than 25 along +z.
        Rocket[] passing = { Launch(me.position, -90), Launch(me.position, -90) };
        passing[0].OwnerCollider = passing[1].OwnerCollider = me.GetComponent<Collider>();
        Rocket boom = Launch(me.position + new Vector3(0, 3, -3), 45);
        Until(() => !boom.armed, 10);
        Assert.Equal((199, true, true, true), (HP(me), move.velocity.z > 25, passing[0].armed, passing[1].armed));
        // A destroyed object compares equal to null through the overloaded ==, so the rocket is
        // gone within 15 frames.
        Until(() => boom.gameObject == null, 15);
        Assert.True(boom.gameObject == null);
    }

    [Fact]
    public void DeathHidesThePlayerOrbitsTheCameraAndTwoSecondsLaterItStandsAtASpawnWithFullHealth()
    {
        Match();
        PlayerCamera look = PlayerCamera.inst;
        Func<string> state = () => $"{PlayerDeath.dead} {HP(me)} {look.modelCam.gameObject.activeSelf} {look.uiCam.gameObject.activeSelf}";
        me.GetComponent<PlayerHealth>().DAMAGE(50);
        Press("L");
        axes["Mouse X"] = 10;
        // 90 frames are 1.5 s, still within the death period. The camera orbits 10 units from a
        // point 2 above the player and keeps moving while Mouse X is held.
        Frame(90);
        Vector3 seen = look.cam.transform.position;
        Frame();
        axes["Mouse X"] = 0;
        Assert.True(Math.Abs(Vector3.Distance(look.cam.transform.position, me.position + Vector3.up * 2) - 10) < 0.1f && Vector3.Distance(seen, look.cam.transform.position) > 0.05f);
        Assert.Equal("True 150 False False", state());
        // Until allows 300 frames, enough for the two seconds, 120 frames, before the respawn
        // restores 200 HP and both cameras.
        Until(() => !PlayerDeath.dead);
        Assert.Equal("False 200 True True", state());
        Assert.Contains(spawns, s => Vector3.Distance(s.position, me.position) < 0.1f);
        PlayerServerLooky other = bea.GetComponent<PlayerServerLooky>();
        other.SetModelActive(false);
        Assert.False(other.model.activeSelf);
    }

    [Fact]
    public void AfterChangeLevelASceneChangeMakesNoPlayers()
    {
        Match();
        // After ChangeLevel, a server scene change to the same level spawns no players.
        LevelManager.inst.ChangeLevel("testing area");
        NetworkManagerDM.inst.ServerChangeScene("testing area");
        Frame();
        Assert.Equal(0, NetworkManagerDM.inst.numPlayers);
    }
}
