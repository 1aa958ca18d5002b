using Mirror;
using UnityEngine;

public class Rocket : NetworkBehaviour
{
    public Collider OwnerCollider;

    public const float rocketSpeed = 60f;

    public bool armed = true;

    public const int rocketDmg = 1;

    public const float explosionRange = 3f;
    public const float explosionPush = 50f;

    [ServerCallback]
    private void Update()
    {
        if (!NetworkServer.active)
        {
            return;
        }
            
        if(armed)
            transform.position += transform.forward * Time.deltaTime * rocketSpeed;
    }

    /// <summary>
    /// This makes The bullet actually hit it's target in an unquick way
    /// </summary>
    [ServerCallback]
    private async void OnTriggerEnter(Collider other)
    {
        if (!NetworkServer.active)
            return;

        if (!armed)
            return;

        // Other triggers and the firing player's own collider do not set it off.
        if (other.isTrigger || other.Equals(OwnerCollider))
            return;

        //BOOM!
        RPC_HitByExplosion(transform.position); // JUST FOR DAMAGE
        // Disarming stops movement and further hits during the delay before destruction.
        armed = false;

        //visual clean up, and it is a delayyy because ALL rockets are added simulatnesously, and therefore the frame will be singular
        await System.Threading.Tasks.Task.Delay(100);
        NetworkServer.Destroy(gameObject);

    }

    [ClientRpc]
    void RPC_HitByExplosion(Vector3 explosion_position)
    {
        // Runs on every client, and each one checks only its own local player. Damage and
        // knockback are therefore applied client-side.
        GameObject localPlayer = PlayerCamera.inst.gameObject;

        if (Vector3.Distance(localPlayer.transform.position, explosion_position) < explosionRange)
        {
            Debug.Log("HIT BY ROCKET");

            localPlayer.GetComponent<PlayerHealth>().DAMAGE(rocketDmg);

            Vector3 direction = localPlayer.transform.position - explosion_position;

            // Push falls off linearly. At 1.5 of 3 units it adds 50 * 0.5 = 25. At zero distance
            // the normalized direction is zero, so there is no push.
            PlayerMovement.inst.velocity += direction.normalized * explosionPush * (1 - direction.magnitude/explosionRange);

        }


    }
}
