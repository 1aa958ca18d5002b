/*
 * Acts as the nameplate for one player. Start and OnDestroy add it to and remove it from
 * NamePlateManager's static list. UpdateDisplay writes the Steam persona name for the stored id
 * into the TextMesh, with " [ready]" appended when ready. ChangeReadyState is a Mirror command, so
 * it runs on the server and then asks NamePlateManager to check readiness.
 */
using Mirror;
using Steamworks;
using UnityEngine;

public class PlayerInfoDisplay : NetworkBehaviour
{
    [SyncVar] ulong steamId;
    [SyncVar] public bool ready;

    void Start()
    {
        NamePlateManager.nameplates.Add(this);
    }

    void OnDestroy()
    {
        NamePlateManager.nameplates.Remove(this);
    }

    public void SetSteamId(ulong id)
    {
        steamId = id;
        UpdateDisplay();
    }

    [Command]
    public void ChangeReadyState(bool newReady)
    {
        ready = newReady;
        UpdateDisplay();
        NamePlateManager.CheckReady();
    }

    void UpdateDisplay()
    {
        GetComponent<TextMesh>().text = SteamFriends.GetFriendPersonaName(new CSteamID(steamId)) + (ready ? " [ready]" : "");
    }
}
