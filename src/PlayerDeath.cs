/*
 * Pressing L triggers death: the shared dead flag is set, and the model and the UI and model
 * cameras are hidden for two seconds. They are then restored, health is reset to 200 and the
 * player moves to a random spawn point. Awake removes this component after 100 ms on copies
 * without authority.
 */
using Mirror;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class PlayerDeath : NetworkBehaviour
{
    public static bool dead = false;
    public PlayerServerLooky psl;
    public static List<Transform> spawnlocations;
    private async void Awake()
    {
        await Task.Delay(100);
        if (!hasAuthority)
        {
            Destroy(this);
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.L))
        {
            TriggerDeath();
        }
    }

    public async void TriggerDeath()
    {
        dead = true;
        PlayerCamera.inst.modelCam.gameObject.SetActive(false);
        PlayerCamera.inst.uiCam.gameObject.SetActive(false);
        psl.SetModelActive(false);
        await Task.Delay(2000);
        dead = false;
        PlayerCamera.inst.modelCam.gameObject.SetActive(true);
        PlayerCamera.inst.uiCam.gameObject.SetActive(true);
        psl.SetModelActive(true);
        this.GetComponent<PlayerHealth>().Player_HP = 200;
        // With an empty list, the player respawns where it died.
        if(spawnlocations.Count > 0)
        {
            int spawnIndex = Random.Range(0, spawnlocations.Count);
            transform.position = spawnlocations[spawnIndex].position;
            transform.localEulerAngles = new Vector3(0, spawnlocations[spawnIndex].localEulerAngles.y, 0);
            // Clearing the camera's local rotation lines up the view with the spawn point's yaw.
            PlayerCamera.inst.cam.transform.localEulerAngles = new Vector3();
        }
    }
}
