using UnityEngine;

/// <summary>
/// After player gets active armor upgrade activate this component
/// </summary>

public class ActiveArmorScript : MonoBehaviour
{
    #region Fields

    /// <summary>
    /// Reference to WeaponsStoreScript
    /// </summary>
    WeaponsStoreScript store;

	private PlayerScript p_script;

    /// <summary>
    /// Reference to shield gameobject
    /// </summary>
    public GameObject shield;

    /// <summary>
    /// Renderer of shield gameobject
    /// </summary>
    MeshRenderer shield_renderer;
    /// <summary>
    /// Material of renderer of shield gameobject
    /// </summary>
    Material shield_material;

    /// <summary>
    /// Shield power
    /// </summary>
    public float shield_power = 0f;

    /// <summary>
    /// Shield power at the start
    /// </summary>
    [HideInInspector]
    public float shield_init_power;

    /// <summary>
    /// Flag of shield showing
    /// </summary>
    bool shield_showed = false;
    /// <summary>
    /// The time when shield became visible
    /// </summary>
    float shield_show_start_time;
    /// <summary>
    /// Maximum time of shield visibility after taying damage 
    /// </summary>
    public float shield_show_time = 2f;
    /// <summary>
    /// Power of shield when it became visible
    /// </summary>
    float shield_start_show_power;
    /// <summary>
    /// Intensity of rim shader
    /// </summary>
    public float rim_intensity = 4f;
	/// <summary>
	/// Shield efficiency.
	/// </summary>
	public float shield_efficiency = 0.99f;

    #endregion Fields

    #region Delegate

    /// <summary>
    /// Method which is used when shield take damage and hide/show shield
    /// </summary>
    public delegate void ShieldPowerChanged(float power);

    /// <summary>
    /// Event which appears when shield take damage to show/hide shield 
    /// </summary>
    public event ShieldPowerChanged HandleShieldPowerChanged;

    #endregion Delegate

    #region Start

    /// <summary>
    /// Initializes rederer and material of shield gameobject, initial power
    /// disable this component if player doesn't have active armor
    /// </summary>
    void Start()
    {
		store = this.gameObject.GetComponent<WeaponsStoreScript>();
		p_script = this.gameObject.GetComponent<PlayerScript>();
        shield_renderer = shield.GetComponent<MeshRenderer>();
        // materials returns this renderer's own copies, so rim and colour changes don't alter the
        // shared material asset.
        shield_material = shield_renderer.materials[0];
        shield_init_power = shield_power;
		// Disabling only stops FixedUpdate; DamageTaken stays callable.
		if (store.active_armor_upgrades == 0)
			this.enabled = false;

    }

    #endregion Start

    #region DamageTaken

    /// <summary>
    /// If shield has power, player takes only reduced damage and the shield spends power
    /// </summary>
    public float DamageTaken(float damage)
    {
        // An overflowing hit sets power to exactly 0, so this check lets all damage through once
        // charge runs out.
        if (shield_power == 0f)
            return damage;
        ShowShield();
		// Charge spent is damage/1000, and only (1 - efficiency) of the hit passes through.
		// Example: power 0.3, hit 500, efficiency 0.99: spend 0.5, pass 5, the 0.2 overdraw adds
		// back 200, so 205 passes and power ends at 0.
		float power_spent = damage / 1000f;
		damage *= 1f - shield_efficiency;
        // Power before this hit sets the glow strength in FixedUpdate.
        shield_start_show_power = shield_power;
        shield_power = shield_power - power_spent;
        if (shield_power < 0)
        {
            damage += -shield_power * 1000;
            shield_power = 0;
        }
        if (HandleShieldPowerChanged != null)
        {
            HandleShieldPowerChanged(shield_power);
        }
        return damage;
    }

    #endregion DamageTaken

    #region Show/Hide Shield

    /// <summary>
    /// Activate shield gameobject
    /// </summary>
    void ShowShield()
    {
        shield.SetActive(true);
        shield_showed = true;
        shield_show_start_time = Time.time;
    }

    /// <summary>
    /// Hide shield after its show time and calculate color fade and rim intensity
    /// </summary>
    void FixedUpdate()
    {
        if (!shield_showed)
            return;

        // The material is still written on the hiding frame, with normalized time near zero.
        if (Time.time >= shield_show_start_time + shield_show_time)
        {
            shield.SetActive(false);
            shield_showed = false;
        }
        // Runs from 1 at show time to 0 at hide time; a fuller shield before the hit gives a
        // brighter glow and rim.
        float normolized_time = (shield_show_start_time + shield_show_time - Time.time) / shield_show_time;
        float normolized_diff_power = 1 - (shield_init_power - shield_start_show_power) / shield_init_power;
        float rim = rim_intensity * (1 - (shield_init_power - shield_start_show_power) / shield_init_power);
        float finaRim = rim * normolized_time;

        shield_material.SetFloat("_RimIntensity", finaRim);
        float alpha = normolized_time * normolized_diff_power;
        Color col;
        col.a = alpha;
		col.r = alpha;
		col.g = alpha;
		col.b = alpha;

        shield_material.SetColor("_MainColor", col);
    }

    #endregion Show/Hide Shield

    #region OnDestroy

    /// <summary>
    /// Clear event
    /// </summary>
    void OnDestroy()
    {
        // Drops subscribers so none are invoked or kept alive after destruction.
        HandleShieldPowerChanged = null;        
    }

    #endregion OnDestroy
}
