/*
 * A hitscan weapon with no cooldown that fires one randomly spread ray per shot from the player
 * camera into the base DamageCast with dmg damage. EQUIP and UNEQUIP toggle the model, and
 * WeaponNotAuthorized destroys it.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class Chaingun : Weapon
{
    public GameObject chaingunModelReference;

    public override float WeaponCooldown => 0f;

    [Header("Settings")]
    public float planeDist;
    public int dmg;

    List<Vector3> debugRayOrigin = new List<Vector3>();
    List<Vector3> debugRayEnd = new List<Vector3>();

    public override void WeaponNotAuthorized()
    {
        base.WeaponNotAuthorized();
        Destroy(chaingunModelReference);
    }

    public override void EQUIP()
    {
        base.EQUIP();
        chaingunModelReference.SetActive(true);
    }

    public override void UNEQUIP()
    {
        base.UNEQUIP();
        chaingunModelReference.SetActive(false);
    }

    public override void FIRE1()
    {
        base.FIRE1();
        Vector3 forward = PlayerCamera.inst.cam.transform.forward;
        Vector3 up = PlayerCamera.inst.cam.transform.up;
        Vector3 right = PlayerCamera.inst.cam.transform.right;


        // The ray aims at a point up to 1 unit off centre on a plane planeDist ahead, so with
        // planeDist 10 the widest shot tilts about 5.7 degrees; since randomPush is uniform along
        // the radius, shots bunch toward the centre.
        Vector3 planePosition = PlayerCamera.inst.cam.transform.position + forward * planeDist;
        float randomRotation = Random.Range(0, 359.9f);
        float randomPush = Random.Range(0, 1f);
        Vector3 dir = (planePosition + Mathf.Sin(randomRotation * Mathf.Deg2Rad) * up * randomPush
            + Mathf.Cos(randomRotation * Mathf.Deg2Rad) * right * randomPush - PlayerCamera.inst.cam.transform.position).normalized;

        // Only the latest shot is kept, and both lists change together so index i pairs origin and
        // end for OnDrawGizmos.
        debugRayOrigin.Clear();
        debugRayEnd.Clear();
        debugRayOrigin.Add(PlayerCamera.inst.cam.transform.position);
        debugRayEnd.Add(PlayerCamera.inst.cam.transform.position + dir * planeDist);

        DamageCast(new Ray(PlayerCamera.inst.cam.transform.position, dir), dmg);


    }



    private void OnDrawGizmos()
    {

        if (debugRayOrigin != null && debugRayOrigin.Count > 0)
        {
            for (int i = 0; i < debugRayOrigin.Count; i++)
            {
                Gizmos.DrawLine(debugRayOrigin[i], debugRayEnd[i]);
            }
        }

    }
}
