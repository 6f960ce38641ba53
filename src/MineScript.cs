/*
 * Controls a placed mine from arming to explosion. After activation_time it starts blinking and,
 * unless it is a dummy, fixes its trigger line endpoints and registers in AIScript.activated_mines
 * until destroyed. Non-timer mines poll player distance once per check period and cast their
 * trigger lines in FixedUpdate only while a player is close; timer mines skip that and explode
 * after timer_duration. ExplodeMine pushes and damages every player in range, crediting the owner.
 * The two CalculateDistDoTrackSides methods measure free space to either side of the mine for
 * callers steering around it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MineScript : MonoBehaviour {
	//////////////////////////////////////////////////////////
	public float exp_force = 1000.0f;
	/// <summary>
	/// Squared radius: 900 means players within 30 units are affected.
	/// </summary>
	public float damage_range_sqr = 900.0f;
	public float reduce_on_cover = 5.0f;
	public float live_time = 120.0f;
	/// <summary>
	/// Squared: 50 means a player within about 7.07 units turns on the trigger casts.
	/// </summary>
	public float to_player_check_dist_sqr = 50.0f;
	private MainObjectScript m_script;
	private DecalSystemScript decal_script;
	private float drop_time = 0.0f;
	/// <summary>
	/// Every layer except 8, 10 and 11.
	/// </summary>
	private int raycast_layer_mask = ~((1 << 8) | (1 << 10) | (1 << 11));
	public float check_distance_period_time = 1.0f;
	private float check_distance_time;
	private bool cast_line = false;
	public float cast_line_length = 1.5f;
	public float cast_side_length = 1.5f;
	public float activation_time = 0.5f;
	private bool activated = false;
	public GameObject explosion_prefab;
	public bool force_explode = false;
	private Vector3 v_up;
	private Vector3 v_l;
	private Vector3 v_r;
	private Vector3 v_f;
	private Vector3 v_b;
	[HideInInspector]
	public float space_left = 0.0f;
	[HideInInspector]
	public float space_right = 0.0f;
	private int track_test_mask = 1 << 11;
	private float space_required = 2.0f;
	public float bypass_distance = 2.0f;
	[HideInInspector]
	public Vector3 left_hit = new Vector3(0.0f, 0.0f, 0.0f);
	[HideInInspector]
	public Vector3 right_hit = new Vector3(0.0f, 0.0f, 0.0f);
	[HideInInspector]
	public Vector3 vect_pos_l = new Vector3(0.0f, 0.0f, 0.0f);
	[HideInInspector]
	public Vector3 vect_pos_r = new Vector3(0.0f, 0.0f, 0.0f);
	[HideInInspector]
	public TrackWaypoint current_wp;
	////////////////////////////////////////////////////////
	public bool is_mine_with_timer = false;
	/// <summary>
	/// Static, so one value is shared by every mine.
	/// </summary>
	public static float timer_duration = 0.7f;
	public float blink_period = 0.5f;
	public float last_seconds_blink_period = 0.1f;
	public float fast_blink_time = 5.0f;
	////////////////////////////////////////////////////////
	public bool is_enhanced_mine = false;
	public bool is_fake_mine = false;
	////////////////////////////////////////////////////////
	public GameObject halo_object;
	private Color light_off_color = new Color(0.235f, 0, 0);
	private Color light_on_color = new Color(1.0f, 0, 0);
	private bool light_active = false;
	private Material light_material;
	[HideInInspector]
	public PlayerScript parent_player_script;
	////////////////////////////////////////////////////////	
	void Awake ()
	{
		m_script = GameObject.FindWithTag("main_object").GetComponent<MainObjectScript>();
		decal_script = GameObject.FindWithTag("main_object").GetComponent<DecalSystemScript>();
	}
	////////////////////////////////////////////////////////
	void Start () 
	{
		// Scales the inspector value by 100 once per mine, so the default 1000 becomes 100000.
		exp_force *= 100.0f;
		drop_time = Time.time;
		Transform mesh_object = transform.Find("mesh");
		Renderer mesh_renderer = mesh_object.gameObject.GetComponent<Renderer>();
		// The third material is the blinking light, so the mesh child needs at least three
		// materials.
		light_material = mesh_renderer.materials[2];
	}
	////////////////////////////////////////////////////////
	
	void OnDestroy ()
	{
		// Removes the mine from the AI list when it is destroyed.
		AIScript.activated_mines.Remove(this);
	}
	////////////////////////////////////////////////////////
	void Update ()
	{
		// Timer mines never enter this block, so cast_line stays false and FixedUpdate never
		// triggers them.
		if (is_mine_with_timer == false && Time.time > check_distance_time)
		{
			check_distance_time = Time.time + check_distance_period_time;
			bool there_is_any_player_near = false;
			foreach (PlayerScript script in m_script.players)
			{
				if ((script.transform.position - transform.position).sqrMagnitude < to_player_check_dist_sqr)
				{
					there_is_any_player_near = true;
					break;
				}
			}
			if (there_is_any_player_near == true)
			{
				cast_line = true;
			}
			else
			{
				cast_line = false;
			}
		}
		// Arms once, activation_time after the drop; trigger endpoints are fixed in world space
		// now and do not follow the mine if it moves.
		if (activated == false && Time.time > drop_time + activation_time)
		{
			activated = true;
			StartCoroutine(BlinkLight());
			if (is_fake_mine == false)
			{
				v_up = transform.position + transform.up * cast_line_length;
				if (is_enhanced_mine == true)
				{
					// Enhanced mines add four tilted lines reaching half the upward length up and
					// cast_side_length out to the right, left, front and back.
					v_r = transform.position + transform.up * cast_line_length / 2.0f +  transform.right * cast_side_length;
					v_l = transform.position + transform.up * cast_line_length / 2.0f - transform.right * cast_side_length;
					v_f = transform.position + transform.up * cast_line_length / 2.0f + transform.forward * cast_side_length;
					v_b = transform.position + transform.up * cast_line_length / 2.0f - transform.forward * cast_side_length;
				}
				AIScript.activated_mines.Add(this);	
			}
		}
		// Ends the mine on a forced explode, on timer expiry for timer mines, or after live_time
		// for any mine.
		if (force_explode == true || (is_mine_with_timer == true && Time.time > drop_time + timer_duration)
		    || Time.time > drop_time + live_time
		   )
		{
			ExplodeMine();
			Destroy(gameObject);
		}	
	}
	////////////////////////////////////////////////////////	
	IEnumerator BlinkLight()
	{
		if (light_active == false)
		{
			halo_object.SetActive(true);
			light_active = true;
			light_material.SetColor("_Color", light_on_color);
		}
		else
		{
			light_active = false;
			halo_object.SetActive(false);
			light_material.SetColor("_Color", light_off_color);
		}
		// Normal mines blink every blink_period until fast_blink_time before live_time ends, then
		// every last_seconds_blink_period; timer mines always blink fast. With defaults: 0.5 s
		// until 115 s, then 0.1 s.
		if (is_mine_with_timer == false && Time.time <= drop_time + live_time - fast_blink_time)
		{
			yield return new WaitForSeconds(blink_period);
		}
		else
		{
			yield return new WaitForSeconds(last_seconds_blink_period);
		}
		
		// Restarts itself each cycle, so blinking lasts until the object is destroyed.
		StartCoroutine(BlinkLight());
	}
	////////////////////////////////////////////////////////	
	public void CalculateDistDoTrackSides(TrackWaypoint car_next_wp)
	{
		// Picks whichever of the car's next waypoint, its predecessor and its successor is nearest
		// the mine.
		float min_sqr_dist = (transform.position - car_next_wp.prev_waypoint.position).sqrMagnitude;
		float test_sqr_dist;
		TrackWaypoint nearest_wp = car_next_wp.prev_waypoint;
		test_sqr_dist = (transform.position - car_next_wp.position).sqrMagnitude;
		if (test_sqr_dist < min_sqr_dist)
		{
			min_sqr_dist = test_sqr_dist;
			nearest_wp = car_next_wp;
		}
		test_sqr_dist = (transform.position - car_next_wp.next_waypoint.position).sqrMagnitude;
		if (test_sqr_dist < min_sqr_dist)
		{
			min_sqr_dist = test_sqr_dist;
			nearest_wp = car_next_wp.next_waypoint;
		}
		Vector3 main_direction = nearest_wp.position - nearest_wp.prev_waypoint.position;
		float main_magn = main_direction.sqrMagnitude;
		main_direction.Normalize();
		// Projects the mine onto the segment ending at nearest_wp and blends the two end tangents
		// by squared position. Example: segment length 10, projection 3 from its start gives
		// front_factor 1 - 9/100 = 0.91 and back_factor 1 - 49/100 = 0.51.
		Vector3 projected = nearest_wp.prev_waypoint.position + Vector3.Project(transform.position - nearest_wp.prev_waypoint.position, main_direction); 
		float front_factor = 1.0f  - (projected - nearest_wp.prev_waypoint.position ).sqrMagnitude / main_magn;
		float back_factor = 1.0f - (nearest_wp.position - projected).sqrMagnitude / main_magn;
		Vector3 final_tangent = nearest_wp.prev_waypoint.tangential_v * front_factor + nearest_wp.tangential_v * back_factor;
		final_tangent.Normalize();
		// Crossing with up gives the left-hand horizontal vector, crossing with down the
		// right-hand one.
		Vector3 left_vector = Vector3.Cross(final_tangent, Vector3.up).normalized;
		Vector3 right_vector = Vector3.Cross(final_tangent, Vector3.down).normalized; 
		Vector3 cast_origin = transform.position + Vector3.up * 1.0f;
		space_left = 500.0f;
		space_right = 500.0f;
		// Side casts start bypass_distance out to each side, one unit above the mine.
		vect_pos_l = cast_origin + left_vector * bypass_distance;
		vect_pos_r = cast_origin + right_vector * bypass_distance;
		RaycastHit vector_hit;
		if (Physics.Raycast(vect_pos_l, left_vector, out vector_hit, 500.0f, track_test_mask))
		{	
			left_hit = vector_hit.point + right_vector * space_required;
			// A wall closer than space_required to the cast start marks the side -1; otherwise the
			// space is the squared distance to a point space_required short of the wall. Example:
			// wall 5 units out leaves 3 units, so space_left is 9.
			if ((vect_pos_l -  vector_hit.point).sqrMagnitude < (right_vector * space_required).sqrMagnitude)
			{
				space_left = -1.0f;
			}
			else
			{
				space_left = (vect_pos_l -  left_hit).sqrMagnitude;	
			}
		}
		if (Physics.Raycast(vect_pos_r, right_vector, out vector_hit, 500.0f, track_test_mask))
		{
			right_hit = vector_hit.point + left_vector * space_required;	
			if ((vect_pos_r -  vector_hit.point).sqrMagnitude < (left_vector * space_required).sqrMagnitude)
			{
				space_right = -1.0f;
			}
			else
			{
				space_right = (vect_pos_r -  right_hit).sqrMagnitude;
			}
		}		
	}
	////////////////////////////////////////////////////////	
	public void CalculateDistDoTrackSidesFromCarDirection(Vector3 direction)
	{
		// Same measurement as CalculateDistDoTrackSides, but the side vectors come from the given
		// direction instead of a waypoint tangent.
		Vector3 left_vector = Vector3.Cross(direction, Vector3.up).normalized;
		Vector3 right_vector = Vector3.Cross(direction, Vector3.down).normalized; 
		Vector3 cast_origin = transform.position + Vector3.up * 1.0f;
		space_left = 500.0f;
		space_right = 500.0f;
		vect_pos_l = cast_origin + left_vector * bypass_distance;
		vect_pos_r = cast_origin + right_vector * bypass_distance;
		RaycastHit vector_hit;
		if (Physics.Raycast(vect_pos_l, left_vector, out vector_hit, 500.0f, track_test_mask))
		{	
			left_hit = vector_hit.point + right_vector * space_required;
			if ((vect_pos_l -  vector_hit.point).sqrMagnitude < (right_vector * space_required).sqrMagnitude)
			{
				space_left = -1.0f;
			}
			else
			{
				space_left = (vect_pos_l -  left_hit).sqrMagnitude;	
			}
		}
		if (Physics.Raycast(vect_pos_r, right_vector, out vector_hit, 500.0f, track_test_mask))
		{
			right_hit = vector_hit.point + left_vector * space_required;	
			if ((vect_pos_r -  vector_hit.point).sqrMagnitude < (left_vector * space_required).sqrMagnitude)
			{
				space_right = -1.0f;
			}
			else
			{
				space_right = (vect_pos_r -  right_hit).sqrMagnitude;
			}
		}		
	}
	////////////////////////////////////////////////////////	
	void FixedUpdate () 
	{
		// Needs both a player nearby and an armed mine.
		if (cast_line == false || activated == false) return;
		RaycastHit hit;
		if (Physics.Linecast(transform.position, v_up, out hit, raycast_layer_mask))
		{
			ExplodeMine();
			Destroy(gameObject);
		}
		else
		{
			// Plain mines stop here; enhanced mines also test four side lines.
			if (is_enhanced_mine == false) return;
			bool hit_somthing = false;
			if (Physics.Linecast(transform.position, v_l, out hit, raycast_layer_mask))
			{
				hit_somthing = true;
			}
			if (Physics.Linecast(transform.position, v_r, out hit, raycast_layer_mask))
			{
				hit_somthing = true;
			}
			if (Physics.Linecast(transform.position, v_f, out hit, raycast_layer_mask))
			{
				hit_somthing = true;
			}
			if (Physics.Linecast(transform.position, v_b, out hit, raycast_layer_mask))
			{
				hit_somthing = true;
			}
			if (hit_somthing == true)
			{
				ExplodeMine();
				Destroy(gameObject);
			}
		}
	}
	////////////////////////////////////////////////////////	
	private void ExplodeMine()
	{
		Vector3 explosion_point = transform.position;
		explosion_point.y += 0.2f;
		Vector3 target_point = explosion_point;
		target_point.y -= 1.5f;
		for (int i = 0; i < m_script.players.Count; i++)
		{
			// Players at or beyond damage_range_sqr from the mine are skipped.
			if ((m_script.players[i].transform.position - transform.position).sqrMagnitude >= damage_range_sqr)
			{
				continue;
			}
			RaycastHit hit;
			// No mask: the first collider between the blast point and the player's center of mass
			// decides exposure; with no hit the player is untouched.
			if (Physics.Linecast(explosion_point, m_script.players[i].center_of_mass.position, out hit))
			{
				Vector3 epicenter_distance_vector = hit.point - target_point;
				// Falls off with squared distance from a point 1.3 below the mine. Example: 100
				// with defaults gives (1 - 100/900) × 100000 ≈ 88889.
				float force_magnit = (1.0f - epicenter_distance_vector.sqrMagnitude / damage_range_sqr) * exp_force;
				// A hit on the player's own collider pushes at the hit point; anything else in the
				// way divides force by reduce_on_cover and pushes at the center of mass.
				if (m_script.players[i].IsMyCollider(hit.collider) == true)
				{
					if (parent_player_script != null)
					{
						// Damage is credited to the owner only for other players still racing.
						if (m_script.players[i] != parent_player_script && m_script.players[i].arbiter_race_finished == false)
						{
							parent_player_script.damage_dealt += force_magnit;
						}
					}
					// The applied force is what DamageTaken returns, not the raw value.
					force_magnit = m_script.players[i].DamageTaken(force_magnit);
					epicenter_distance_vector = epicenter_distance_vector.normalized * force_magnit;
					m_script.players[i].rigidbody.AddForceAtPosition(epicenter_distance_vector, hit.point);
				}
				else
				{
					force_magnit /= reduce_on_cover;
					if (parent_player_script != null)
					{
						if (m_script.players[i] != parent_player_script && m_script.players[i].arbiter_race_finished == false)
						{
							parent_player_script.damage_dealt += force_magnit;
						}
					}
					force_magnit = m_script.players[i].DamageTaken(force_magnit);
					epicenter_distance_vector = epicenter_distance_vector.normalized * force_magnit;
					m_script.players[i].rigidbody.AddForce(epicenter_distance_vector);
				}
			}
		}
		Instantiate(explosion_prefab, transform.position, Quaternion.Euler(0.0f, 0.0f, 0.0f));
		decal_script.DrawDecal(explosion_point, Vector3.down);
	}
}
