/*
 * Serves as the base for weapons on a player. Copies without authority remove themselves shortly
 * after Start. The owning copy counts its cooldown down every frame. It fires only when its slot
 * is the equipped one, Fire1 is held, the cooldown is zero, and neither Loadout, the pause flag
 * nor death blocks it.
 */
using Mirror;
using System.Threading.Tasks;
using UnityEngine;

public abstract class Weapon : NetworkBehaviour
{
    public static int equipped;

    public int weaponSlot;
    public float cooldown;

    public abstract float WeaponCooldown { get; }

    async void Start()
    {
        // The authority check waits 100 ms. In the engine loop that wait resumes at the start of a
        // later frame, about six frames of 1/60 s on.
        await Task.Delay(100);
        if (!hasAuthority)
        {
            WeaponNotAuthorized();
        }
    }

    void Update()
    {
        if (!hasAuthority)
            return;

        // The cooldown floors at 0. At 1/60 s per frame, a cooldown of 0.3 takes 18 frames to
        // clear.
        cooldown = Mathf.Max(cooldown - Time.deltaTime, 0f);

        if (weaponSlot != equipped || !Loadout.canFire || GameState.GamePaused || PlayerDeath.dead)
            return;

        if (Input.GetButton("Fire1") && cooldown <= 0f)
        {
            FIRE1();
        }
    }

    public virtual void WeaponNotAuthorized()
    {
        Destroy(this);
    }

    public virtual void EQUIP()
    {

    }

    public virtual void UNEQUIP()
    {

    }

    public virtual void FIRE1()
    {
        cooldown = WeaponCooldown;
    }

    public void DamageCast(Ray ray, int dmg)
    {
        // Only the nearest collider counts, so a wall in front of a player takes the hit and no
        // damage is done.
        if (Physics.Raycast(ray, out RaycastHit hit))
        {
            PlayerHealth health = hit.transform.GetComponent<PlayerHealth>();
            if (health != null)
            {
                health.DAMAGE(dmg);
            }
        }
    }
}
