/*
 * Drives a car's mine ejector. DropMine checks readiness and ammunition, spends one mine and
 * starts the ejector lowering. Update rotates it down, then WaitForThrow calls ThrowMine to spawn
 * the real mine on the ground, and WaitForRaise starts the rotation back up. The flags
 * droping_ejector, raising_ejector and ejector_droped are the state shared by DropMine, Update and
 * the coroutines. Start skins the ejector for the installed type, shows the dummy mine in it while
 * ammunition remains, and disables the component when no ejector is fitted.
 */
using UnityEngine;
using System.Collections;

public class MineDropScript : MonoBehaviour {
	////////////////////////////////////////////////////////////////////////////
	public GameObject mine_prefab;
	public GameObject timer_mine_prefab;
	public GameObject enhanced_mine_prefab;
	[HideInInspector]
	public float next_drop_time = 0.0f;
	public AudioSource mine_drop_audio_source;
	
	private WeaponsStoreScript store;
	private PlayerScript p_script;
	private Transform mine_ejector_rotated_part;
	private bool droping_ejector = false;
	private bool raising_ejector = false;
	/// <summary>
	/// True while the ejector sits lowered, from the end of the lowering until the raise completes.
	/// </summary>
	private bool ejector_droped = false;
	public GameObject fake_mine;
	public GameObject fake_timer_mine;
	public GameObject fake_enhanced_mine;
	public GameObject mine_ejector;
	public MeshRenderer Static_mine_ejector_mesh_renderer;
	public MeshRenderer Rotated_mine_ejector_mesh_renderer;

	public Texture Mine_ejector_texture;
	public Texture Enhanced_mine_ejector_texture;
	public Texture Timer_mine_ejector_texture;
	[HideInInspector]
	public int mines_dropped_count = 0;
	public float drop_delay = 2.0f;
	/// <summary>
	/// Captured in Start: the rest pose, and the same pose turned 92 degrees further about x.
	/// </summary>
	private Quaternion mine_ejector_begin_rotation = new Quaternion();	
	private Quaternion mine_ejector_end_rotation = new Quaternion();
	/// <summary>
	/// Degrees per second; at 95 the 92-degree swing takes about 0.97 seconds each way.
	/// </summary>
	public float rotation_speed = 95.0f;
	public float line_cast_dist = 1.0f;
	public float wait_for_throw_time = 0.2f;
	public float wait_for_raise_time = 0.2f;
	/// <summary>
	/// Selects only layer 11 for the ground test in ThrowMine.
	/// </summary>
	private int line_cast_layer_mask = 1 << 11;
	/// <summary>
	/// Point in the car's local space from which ThrowMine casts down to find ground.
	/// </summary>
	public Vector3 mine_start_pos = new Vector3(0.0f, 0.255094f, -1.876181f);
	////////////////////////////////////////////////////////////////////////////
	void Start ()
	{
		store = gameObject.GetComponent<WeaponsStoreScript>();
		p_script = gameObject.GetComponent<PlayerScript>();
	
		mine_ejector_rotated_part = transform.FindChild("sportCoupe/MineEjector/Rotated");
		if (mine_ejector_rotated_part == null)
		{
			Debug.LogError("Nieznaleziono obiektu obrotwego ejectora min");
		}
		// The lookup result is used right after the error log, so a missing child throws here.
		mine_ejector_begin_rotation = mine_ejector_rotated_part.localRotation;
		mine_ejector_end_rotation = mine_ejector_begin_rotation;
		Vector3 euler_angles = mine_ejector_end_rotation.eulerAngles;
		euler_angles.x += 92.0f;
		mine_ejector_end_rotation.eulerAngles = euler_angles;
		if (store.has_mine_ejector == true || store.has_enhanced_mine_ejector == true || store.has_timer_mine_ejector == true)
		{
			mine_ejector.SetActive(true);
			if (store.has_mine_ejector == true)
			{
				
				Static_mine_ejector_mesh_renderer.materials[0].SetTexture(0, Mine_ejector_texture);
				Rotated_mine_ejector_mesh_renderer.materials[0].SetTexture(0, Mine_ejector_texture);
				Rotated_mine_ejector_mesh_renderer.materials[1].SetTexture(0, Mine_ejector_texture);
				if(store.mines > 0)
				{
					fake_mine.SetActive(true);
				}
				
			}
			
			// These blocks run in sequence, so if several ejector flags are set the enhanced
			// texture wins, then timer, then standard.
			if (store.has_timer_mine_ejector == true)
			{
				Static_mine_ejector_mesh_renderer.materials[0].SetTexture(0, Timer_mine_ejector_texture);
				Rotated_mine_ejector_mesh_renderer.materials[0].SetTexture(0, Timer_mine_ejector_texture);
				Rotated_mine_ejector_mesh_renderer.materials[1].SetTexture(0, Timer_mine_ejector_texture);
				if(store.timer_mines > 0)
				{
					fake_timer_mine.SetActive(true);
				}
			}
			
			if (store.has_enhanced_mine_ejector == true)
			{
				Static_mine_ejector_mesh_renderer.materials[0].SetTexture(0, Enhanced_mine_ejector_texture);
				Rotated_mine_ejector_mesh_renderer.materials[0].SetTexture(0, Enhanced_mine_ejector_texture);
				Rotated_mine_ejector_mesh_renderer.materials[1].SetTexture(0, Enhanced_mine_ejector_texture);
				if(store.enhanced_mines > 0)
				{
					fake_enhanced_mine.SetActive(true);
				}
			}
			
		}
		else
		{
			// Stops Update for cars without an ejector; DropMine still returns false for them
			// through its ejector check.
			this.enabled = false;
		}
	}
	////////////////////////////////////////////////////////////////////////////
	void Update () 
	{
		if (droping_ejector == true && ejector_droped == false)
		{
			// RotateTowards stops exactly at the target, so the equality test below eventually
			// succeeds.
			mine_ejector_rotated_part.localRotation = Quaternion.RotateTowards(mine_ejector_rotated_part.localRotation, mine_ejector_end_rotation, Time.deltaTime * rotation_speed);
			
			if ( mine_ejector_end_rotation == mine_ejector_rotated_part.localRotation)
			{
				ejector_droped = true;
				droping_ejector = false;
				StartCoroutine(WaitForThrow());
			}
		}
		
		// Runs only after WaitForRaise has set raising_ejector while the ejector is still lowered.
		if (raising_ejector == true && ejector_droped == true)
		{
			mine_ejector_rotated_part.localRotation = Quaternion.RotateTowards(mine_ejector_rotated_part.localRotation, mine_ejector_begin_rotation, Time.deltaTime * rotation_speed);
			
			if ( mine_ejector_begin_rotation == mine_ejector_rotated_part.localRotation)
			{
				ejector_droped = false;
				raising_ejector = false;
				// Dummy mines reappear only for installed types with ammunition left.
				if (store.has_mine_ejector == true && store.mines > 0)
				{
					fake_mine.SetActive(true);
				}
				
				if (store.has_timer_mine_ejector == true && store.timer_mines > 0)
				{
					fake_timer_mine.SetActive(true);
				}
				
				if (store.has_enhanced_mine_ejector == true && store.enhanced_mines > 0)
				{
					fake_enhanced_mine.SetActive(true);
				}
			}
		}
	}
			
	////////////////////////////////////////////////////////////////////////////
	IEnumerator WaitForThrow()
	{
		yield return new WaitForSeconds(wait_for_throw_time);
		ThrowMine();
	}
	////////////////////////////////////////////////////////////////////////////
	IEnumerator WaitForRaise()
	{
		yield return new WaitForSeconds(wait_for_raise_time);
		raising_ejector = true;
	}

	////////////////////////////////////////////////////////////////////////////	
	public bool DropMine()
	{

		// Every guard returns false without changing state: weapons must be free, all wheels
		// grounded, an ejector fitted, each fitted type stocked and the cooldown over.
		if (p_script.weapons_free == false)
		{
			return false;
		}
		
		if (p_script.CheckIsOneWheelInAir() == true)
		{
			return false;
		}

		if (store.has_mine_ejector == false && store.has_timer_mine_ejector == false && store.has_enhanced_mine_ejector == false)
		{
			return false;
		}
		if (store.has_mine_ejector == true && store.mines == 0)
		{
			return false;
		}
		if (store.has_timer_mine_ejector == true && store.timer_mines == 0)
		{
			return false;
		}
		if (store.has_enhanced_mine_ejector == true && store.enhanced_mines == 0)
		{
			return false;
		}
		// Example: a drop at time 10 with drop_delay 2 rejects further calls until time 12.
		if (Time.time < next_drop_time)
		{
			return false;
		}
		// Ammunition is taken here, before ThrowMine's ground test, so it is spent even if that
		// test later finds nothing.
		if (store.has_mine_ejector == true)
		{
			store.mines--;
		}
		if (store.has_timer_mine_ejector == true)
		{
			store.timer_mines--;			
		}
	
		if (store.has_enhanced_mine_ejector == true)
		{
			store.enhanced_mines--;
		}
		next_drop_time = Time.time + drop_delay;
		mine_drop_audio_source.Play();
		// Only starts the lowering; the mine itself is spawned later by ThrowMine.
		droping_ejector = true;
		
		return true;
	}
	////////////////////////////////////////////////////////////////////////////
	private void ThrowMine()
	{
		fake_mine.SetActive(false);
		fake_enhanced_mine.SetActive(false);
		fake_timer_mine.SetActive(false);
		// Casts along the car's down direction for line_cast_dist against layer 11; with no hit no
		// mine spawns and mines_dropped_count is unchanged, but the ejector still raises.
		Vector3 start_line_position = transform.TransformPoint(mine_start_pos); 
		Vector3 end_line_position = start_line_position - transform.up * line_cast_dist;
		RaycastHit test_hit;
		if(Physics.Linecast(start_line_position, end_line_position, out test_hit, line_cast_layer_mask))
		{
		if (store.has_mine_ejector == true)
		{
		// Spawned at the hit point with the car's rotation; the mine receives the car's current
		// waypoint and its owner so damage can be credited back.
		GameObject mine_obj = (GameObject)Instantiate (mine_prefab, test_hit.point, transform.rotation);
		MineScript mine_script = mine_obj.GetComponent<MineScript>();
		mine_script.current_wp = p_script.Current_wp;
		mine_script.parent_player_script = p_script;
		}	
		if (store.has_timer_mine_ejector == true)
		{
		GameObject timer_mine_obj = (GameObject)Instantiate (timer_mine_prefab, test_hit.point, transform.rotation);
		MineScript mine_timer_script = timer_mine_obj.GetComponent<MineScript>();
		mine_timer_script.current_wp = p_script.Current_wp;
		mine_timer_script.parent_player_script = p_script;
		}	
		if (store.has_enhanced_mine_ejector == true)
		{
		GameObject enhanced_mine_obj = (GameObject)Instantiate (enhanced_mine_prefab, test_hit.point, transform.rotation);
		MineScript mine_enhanced_script = enhanced_mine_obj.GetComponent<MineScript>();
		mine_enhanced_script.current_wp = p_script.Current_wp;
		mine_enhanced_script.parent_player_script = p_script;
		}	
		
		mines_dropped_count++;
		}
		StartCoroutine(WaitForRaise());
	}
}
