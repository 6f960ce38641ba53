/*
 * Keeps one car's weapon and equipment inventory: ammunition counts, has_ flags for installed
 * devices and upgrade levels. The counts start from the field defaults, and ResetWeaponStore
 * empties everything.
 */
using UnityEngine;

public class WeaponsStoreScript : MonoBehaviour
{
    /// <summary>
    /// Sets every count and upgrade level to zero and clears every has_ flag, so after a reset none
    /// of the default counts, such as 5 rockets or 10 mines, remain.
    /// </summary>
    public void ResetWeaponStore()
    {
        this.rockets = 0;
        this.guidance_rockets = 0;
        this.mines = 0;
        this.enhanced_mines = 0;
        this.timer_mines = 0;
        this.nitros = 0;
        this.pneumatic_jumps = 0;
        this.has_rocket_luncher = false;
        this.has_guidance_rocket_luncher = false;
        this.has_mine_ejector = false;
        this.has_enhanced_mine_ejector = false;
        this.has_timer_mine_ejector = false;
        this.has_jump_pneumatics = false;
        this.engine_upgrades = 0;
        this.tires_upgrades = 0;
        this.nitro_upgrades = 0;
        this.active_armor_upgrades = 0;
    }

    public bool has_rocket_luncher;

    public bool has_guidance_rocket_luncher;

    public bool has_mine_ejector;

    public bool has_enhanced_mine_ejector;

    public bool has_timer_mine_ejector;

    public bool has_jump_pneumatics;

    public int rockets = 5;

    public int guidance_rockets = 10;

    public int mines = 10;

    public int enhanced_mines = 10;

    public int timer_mines = 10;

    public int nitros = 10;

    public int pneumatic_jumps = 10;

    public int engine_upgrades;

    public int tires_upgrades;

    public int nitro_upgrades;

    public int active_armor_upgrades;
}
