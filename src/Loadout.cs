/*
 * Manages the local player's three weapon slots and switches the equipped one on the One/Two/Three
 * buttons. A switch waits out the current weapon's cooldown, swaps EQUIP/UNEQUIP, updates the
 * shared Weapon.equipped index and tells PlayerServerLooky so other clients show the same held
 * model.
 */
using Mirror;
using System.Threading.Tasks;
using UnityEngine;

public class Loadout : NetworkBehaviour
{
    public Weapon[] loadout = new Weapon[3];

    public static Loadout inst;

    public PlayerServerLooky psl;

    public static bool canFire = true;

    int bufferNum;

    // Start is called before the first frame update
    async void Start()
    {

        await Task.Delay(100);
        //if they don't have authority, then mirror kills it off because we already have a character
        if (!hasAuthority)
        {
            Destroy(this);
            return;
        }

        inst = this;



        for (int i = 0; i < loadout.Length; i++)
        {
            loadout[i].weaponSlot = i;
        }

        // Going through slot 1 first keeps the slot 0 call from hitting the early return when
        // Weapon.equipped already starts at 0, provided no cooldown makes the first call wait.
        SwitchWeapon(1);
        SwitchWeapon(0);
    }

    // Update is called once per frame
    void Update()
    {

        if (GameState.GamePaused || PlayerDeath.dead)
            return;

        if (Input.GetButtonDown("One"))
        {
            SwitchWeapon(0);
        }
        else if (Input.GetButtonDown("Two"))
        {
            SwitchWeapon(1);
        }
        else if (Input.GetButtonDown("Three"))
        {
            SwitchWeapon(2);
        }
    }

    public async void SwitchWeapon(int nextWeapon)
    {
        if (nextWeapon == Weapon.equipped)
            return;

        // Each call takes a new id, and a call still waiting on cooldown quits once a later call
        // raises bufferNum, so pressing Two then Three mid-cooldown ends with only Three applied.
        bufferNum++;
        int funcId = bufferNum;

        if (loadout[Weapon.equipped].cooldown > 0f)
        {
            while (loadout[Weapon.equipped].cooldown > 0f)
            {
                await Task.Delay(100);
                    
                if (funcId != bufferNum)
                    return;
            }            
        }

        loadout[Weapon.equipped].UNEQUIP();
        loadout[nextWeapon].EQUIP();
        Weapon.equipped = nextWeapon;

        psl.WeaponHeld(Weapon.equipped);


    }


}
