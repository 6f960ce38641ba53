/*
 * Holds weighting data for one item, flagged as an upgrade, equipment or ammo, with costs, limits
 * and method-name strings. Every new instance adds itself to the shared static factors list.
 */
using UnityEngine;
using System.Collections.Generic;

public class Weight_factor
{
	public static List<Weight_factor> factors = new List<Weight_factor>();

	public bool is_upgrade = false;
	public bool is_equipment = false;
	public bool is_ammo = false;

	public float f = 0.0f;
	public float[] f_mk = new float[4];
	public int cost;
	public float temp_low_v;
	public float temp_high_v;

	public int max_ammo_count = 0;
	public float f_no_ammo;

	public float f_not_installed_ratio;
	public string[] blocked_by_equipment = new string[4];

	public int one_time_buy_count = 0;

	public int current_upgrade_index = 0;
	public string equipment_for_ammo_installed_method = string.Empty;
	public string equipment_for_ammo_method = string.Empty;

	public string target_method = string.Empty;

	public int max_upgrade_index = 0;

	
	public Weight_factor ()
	{
		// Each construction appends to the list, and this class never removes entries.
		factors.Add (this);
	}

}
