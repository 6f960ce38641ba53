/*
 * A launched rocket that flies under its own forces, can home on the nearest car ahead, and
 * explodes on impact, near a rival car, or harmlessly when its lifetime ends. Update runs the
 * timed switches: it enables the collider after activation_time, retries a target lock, checks
 * proximity, and adds or removes itself from the human player's alert list depending on its aim.
 * FixedUpdate applies thrust, damps sideways motion, keeps a constant roll and, once a car is
 * locked, turns toward it at a capped rate. ExplodeRocket deals falloff damage and push to each
 * car in range, crediting the shooter held in parent_player_script.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class RocketScript : MonoBehaviour {
	//---------------------------------------------------
	public float rocket_live_time = 5f;
	/// <summary>
	/// Set in Start; activation, seeking, proximity arming and ignition all count from this moment.
	/// </summary>
	private float launch_time;
	public Vector3 rocket_torque = new Vector3(-0f, 0f, 0.2f);
	public Vector3 rocket_force_perp = new Vector3(0f, 1f, -0f);
	/// <summary>
	/// Static, so one value is shared by every rocket instance rather than set per rocket.
	/// </summary>
	public static float rocket_acceleration = 5f;
	public float torque_scale = 0.01f;
	public static float rocket_start = 0.86f; // po biegunach odpalenia w animacji
	private bool start_launch = true;
	public float flash_duration = 0.5f;

	public GameObject rocket_collider;
	public GameObject engine_light;
	public LensFlare engine_flare;
	public GameObject smoke;

	AudioSource engine_sound;

	private float flash_time;

	/// <summary>
	/// Squared so it compares directly with sqrMagnitude: a 30 unit reach becomes 900.
	/// </summary>
	public float damage_range_sqr = 30f * 30f;
	/// <summary>
	/// Start multiplies this by 100, so the default 1000 acts as 100000.
	/// </summary>
	public float exp_force = 1000f;
	public float reduce_on_cover = 5f;

	private int raycast_layer_mask = ~ (1 << 11 | 1 << 8 | 1 << 10);
	/// <summary>
	/// Only colliders on layer 11 block the line of sight in the aim alert check.
	/// </summary>
	private int only_track_mask = 1 << 11;
	//-----------------------------------
	//samolot heat seeking
	private MainObjectScript m_script;

	/// <summary>
	/// Scratch list reused by TryCarLock and cleared at the start of each call.
	/// </summary>
	private List<PlayerScript> chosen_players = new List<PlayerScript>();

	public float car_lock_dist_sqr = 75f*75f;
	public float car_lock_angle = 30f; // połowa kąta - max wyszukiwania kolejnych samochodów podczas szukania przeciwnika
	/// <summary>
	/// Update searches only while this is null, so a found car stays the homing target.
	/// </summary>
	private PlayerScript car_locked;
	private float car_lock_time;
	public float car_lock_period = 0.2f; // w ilu sekund się powtarza będzie seek samochodu
	public float time_to_car_seek = 1.5f; // czas do ktorego szuka na oslep
	public float guidance_control_period = 0.1f; // w ilu sekund się powtarza będzie seek samochodu
	public float guidance_rotation_speed = 5.0f;
	public bool is_guidance;
	private float guidance_control_time;
	//-----------------------------------
	public GameObject explosion_prefab;
	public float ignition_light_intensity = 3f;
	public float normal_light_intensity = 1f;
	public float rotation_speed = 300f;
	public float activation_time = 0.5f;  // czas odczekania na aktywację
	bool activated;

	[HideInInspector]
	public PlayerScript parent_player_script;

	// strzelaj samoczynnie
	public bool is_distance_explode;
	private bool distance_explode_activated;
	public float distance_explode_sqr = 3f * 3f;
	public float distance_explode_activation_time = 2f;

	// alert 
	public LayerMask layer_mask_for_explode;
	private float check_alert_time;
	private float check_alert_period = 0.1f;
	public float min_alert_angle = 10f;

	private void Awake() {
		m_script = GameObject.FindWithTag("main_object").GetComponent<MainObjectScript>();
	}
	// Use this for initialization
	void Start () {
		// Runs once per spawned rocket, scaling that instance's own copy of the Inspector value.
		exp_force *= 100;
		launch_time = Time.time;
		engine_sound = gameObject.GetComponent<AudioSource>();
        StartCoroutine(WaitToDestroy());
	}

    private void OnDestroy()
    {
		// Removes this rocket from the human player's alert list, whichever way it dies.
		MainObjectScript.m_script.human_player.RemoveAlertRocket(this);
    }
    IEnumerator WaitToDestroy()
	{
		// Lifetime expiry spawns only the explosion effect; ExplodeRocket is not called, so no car
		// is damaged or pushed.
		yield return new WaitForSeconds(rocket_live_time);
		Instantiate(explosion_prefab, transform.position, Quaternion.Euler(0f,0f,0f));
		Destroy(gameObject);
	}

	private void Update()
	{
		// Destroy takes effect at the end of the frame, so the rest of Update still runs this
		// frame.
		if(transform.position.x > 5000 || transform.position.x < -5000 || transform.position.y >5000 || transform.position.y < -5000 || transform.position.z > 5000 || transform.position.z < -5000 )
		{
			Destroy(gameObject);
		}

		// Until this point rocket_collider stays inactive and OnCollisionEnter returns early, so
		// contacts right after launch do nothing.
		if(!activated && Time.time > launch_time + activation_time)
		{
			activated = true;
			rocket_collider.SetActive(true);
		}

		// locking player machine - heat seeking
		if(is_guidance && car_locked == null 
			&& Time.time > launch_time + time_to_car_seek 
			&& Time.time > car_lock_time)
		{
			// One lock attempt per car_lock_period: with the defaults the first try comes 1.5 s
			// after launch, then every 0.2 s until a car is found.
			car_lock_time = Time.time + car_lock_period;
			TryCarLock();		
		}

		// strzelaj jeśli w pobliżu ma car
		if(!distance_explode_activated && Time.time > launch_time + distance_explode_activation_time)
		{
			distance_explode_activated = true;
		}
		if(is_distance_explode && distance_explode_activated)
		{
			// Skips the shooter; any other car whose center of mass is within 3 units (9 squared)
			// triggers a blast with no collision, so ExplodeRocket uses the rocket position and
			// its line cast branch.
			for(int i=0; i<MainObjectScript.m_script.players.Count; i++)
			{
				if(MainObjectScript.m_script.players[i] == parent_player_script)
					continue;
				
				float dist_sqr = (transform.position - MainObjectScript.m_script.players[i].center_of_mass.position).sqrMagnitude;
				if(dist_sqr < distance_explode_sqr)
				{
					ExplodeRocket(null);
					// The smoke is unparented so it outlives the rocket, with emission stopped.
					smoke.transform.parent = null;
					smoke.GetComponent<ParticleSystem>().enableEmission = false;
					smoke.GetComponent<WFX_AutoDestructShuriken>().enabled = true;
					Destroy(gameObject);
					// The rocket is already marked for destruction, so no further car is checked.
					break;
				}
			}
		}

		// strzelaj alert jezeli celuje w playera
		if(Time.time > check_alert_time)
		{
			check_alert_time = Time.time + check_alert_period;
			bool aiming_to_player = false;
			// The angle ignores height, so only the horizontal heading must lie within ±10° by
			// default, and the line cast must then hit nothing on layer 11.
			float angle = GetAngleToTarget(MainObjectScript.m_script.human_player.transform.position);
			if(angle > -min_alert_angle && angle < min_alert_angle)
			{
				// sprawdź linie wzroku
				if(!Physics.Linecast(transform.position, MainObjectScript.m_script.human_player.transform.position, only_track_mask))
				{
					aiming_to_player = true;
				}
			}

			// Re-evaluated every 0.1 s, so the alert follows the rocket's aim as it turns.
			if(aiming_to_player)
			{
				MainObjectScript.m_script.human_player.AddAlertRocket(this);
			}
			else	
			{
				MainObjectScript.m_script.human_player.RemoveAlertRocket(this);
			}
		}
	}

	/// <summary>
	/// Collects cars within 75 units (5625 squared) whose horizontal bearing is inside ±30°, then
	/// locks the nearest; if none qualify, car_locked stays null and Update tries again.
	/// </summary>
	private void TryCarLock()
	{
		chosen_players.Clear();
		foreach(PlayerScript e in m_script.players)
		{
			float angle;

			if((e.transform.position - transform.position).sqrMagnitude < car_lock_dist_sqr)
			{
				angle = GetAngleToTarget(e.transform.position );
				if(angle > -car_lock_angle && angle < car_lock_angle)
				{
					chosen_players.Add(e);
				}
			}
		}

		float smallest_dist = Mathf.Infinity;
		PlayerScript found = null;
		foreach( PlayerScript e in chosen_players )
		{
			float d = (e.transform.position - transform.position).sqrMagnitude;
			if(d < smallest_dist)
			{
				smallest_dist = d;
				found = e;
			}
		}
		if(found != null)
		{
			car_locked = found;

		}
	}
	/// <summary>
	/// Returns the signed horizontal angle from the rocket's forward to pos, from -180 to 180
	/// degrees, positive when pos lies to the right. Example: offset (1,0,1) with forward (0,0,1)
	/// gives Angle 45, Cross (0,1,0), Dot 1, so +45.
	/// </summary>
	public float GetAngleToTarget(Vector3 pos)
    {
        Vector3 to_target = pos - transform.position;
        Vector3 rocket_forward = transform.forward;

        // Zeroing y measures only the heading in the horizontal plane.
        to_target.y = 0f;
        rocket_forward.y = 0f;
        float angle = Vector3.Angle( to_target, rocket_forward );
        Vector3 cross = Vector3.Cross( rocket_forward, to_target );

        float dir = Vector3.Dot( cross, Vector3.up );
        if(dir < 0f) 
            angle = - angle; 
        else if(dir > 0f) 
            ;
        else angle = 0f; // only aligned fully at 0 or 180 !

        return angle;
    }

	private void FixedUpdate()
	{
		if(Time.time > launch_time + rocket_start)
		{
			// Runs once: start_launch flips to false, so lights, smoke and sound start a single
			// time.
			if(start_launch)
			{
				engine_light.SetActive(true);
				engine_flare.gameObject.SetActive(true);
				smoke.SetActive(true);

				start_launch = false;
				flash_time = Time.time + flash_duration;
				engine_sound.Play();
			}
			if(Time.time < flash_time)
			{
				// Fades the flare linearly from 1 to 0: with a 0.5 s duration and 0.25 s left,
				// brightness is 0.5.
				float new_intensity = (flash_time - Time.time) / flash_duration;
				engine_flare.brightness = new_intensity;
			}
			rigidbody.AddRelativeForce(rocket_force_perp);
			// accelerate
			Vector3 rocket_forward = transform.forward;
			rigidbody.AddForce(rocket_forward * rocket_acceleration);
			// Gravity is turned off only after ignition, so before rocket_start the rocket falls
			// from its launch velocity.
			rigidbody.useGravity = false;

			// Projects velocity onto local right and up and pushes back with 30% of it, damping
			// sideslip and climb while leaving forward speed alone.
			float up_vel = Vector3.Dot(rigidbody.velocity, transform.up);
			float right_vel = Vector3.Dot(rigidbody.velocity, transform.right);
			Vector3 local_v;
			local_v.x = right_vel;
			local_v.y = up_vel;
			local_v.z = 0f;
			rigidbody.AddRelativeForce(-local_v * 0.3f);
		}

		Quaternion old_rot = transform.localRotation;
		Vector3 euler = old_rot.eulerAngles;
		// Rolls about local z at rotation_speed degrees per second: 300 over a 0.02 s step gives
		// 6° a step.
		euler.z += rotation_speed * Time.fixedDeltaTime;
		
		old_rot.eulerAngles = euler;
		transform.localRotation = old_rot;

		if(car_locked)
		{
			// Aims 0.4 units above the locked car's center of mass, keeps the current up vector
			// for roll, and turns at most guidance_rotation_speed degrees per second, so 5 gives
			// 0.1° per 0.02 s step.
			Vector3 target_dir = car_locked.center_of_mass.position - transform.position;
			target_dir.y += 0.4f;
			target_dir.Normalize();
			Quaternion to_old_rot = transform.rotation;
			Quaternion to_new_rot = Quaternion.LookRotation(target_dir, transform.up);
			float max_delta = guidance_rotation_speed * Time.fixedDeltaTime;
			Quaternion interpolation = Quaternion.RotateTowards(to_old_rot, to_new_rot, max_delta);
			transform.rotation = interpolation;
		}
	}
	private void OnCollisionEnter(Collision collision)
	{
		// Both the decal and ExplodeRocket read contacts[0], hence the empty contact guard below.
		if(!activated)
			return;
		if(collision.contacts.Length == 0)
			return;

		ExplodeRocket(collision);

		// The decal sits 0.5 units out from the surface along the contact normal and is projected
		// back into it.
		m_script.GetComponent<DecalSystemScript>().DrawDecal(collision.contacts[0].point + collision.contacts[0].normal * 0.5f, -collision.contacts[0].normal);

		smoke.transform.parent = null;
		smoke.GetComponent<ParticleSystem>().enableEmission = false;
		smoke.GetComponent<WFX_AutoDestructShuriken>().enabled = true;
		Destroy(gameObject);
	}

	/// <summary>
	/// With a collision the blast is centred on the first contact point; with null it uses the
	/// rocket position and no car counts as directly hit.
	/// </summary>
	private void ExplodeRocket(Collision collision)
	{
		Vector3 explosion_pos;
		explosion_pos.x = 0f;
		explosion_pos.y = 0f;
		explosion_pos.z = 0f;
		if(collision != null)
			explosion_pos = collision.contacts[0].point;
		else
			explosion_pos = transform.position;

		// przesuwamy w prędkości pocisku
		Vector3 shoot_from= explosion_pos;
		// The line cast origin is moved 1.5 units along the collision's relative velocity, then
		// raised 0.2.
		if(collision != null)
			shoot_from += collision.relativeVelocity.normalized * 1.5f;
		shoot_from.y += 0.2f;				

		// Push vectors start 1.5 units below shoot_from, so cars above that point are pushed
		// upward.
		Vector3 shoot_from_down = shoot_from;
		shoot_from_down.y -= 1.5f;		

		for(int i=0; i < m_script.players.Count; i ++)
		{
			// Range is measured between transforms, while falloff is linear in squared distance
			// from shoot_from_down: at 15 units with range 30, 1 - 225/900 = 0.75 of exp_force.
			if((m_script.players[i].transform.position - transform.position).sqrMagnitude < damage_range_sqr)
			{
				RaycastHit hit;
				
				if(collision != null && m_script.players[i].IsMyCollider(collision.collider))
				{
					Vector3 exp_v = m_script.players[i].center_of_mass.position - shoot_from_down;
					float force = (1f - exp_v.sqrMagnitude / damage_range_sqr) * exp_force;

					// The shooter is credited only if it exists, the target is another car and
					// that car's race isn't finished; the credit is the force before DamageTaken
					// adjusts it.
					if(parent_player_script != null && m_script.players[i] != parent_player_script && !m_script.players[i].arbiter_race_finished)
					{
						// add damage dealt
						parent_player_script.damage_dealt += force;
					}
					// DamageTaken returns the force used for the push, which may differ from the
					// credited amount.
					force = m_script.players[i].DamageTaken(force);

					exp_v = exp_v.normalized * force;
					// bezpośrednie trafienie
					m_script.players[i].rigidbody.AddForceAtPosition( exp_v, explosion_pos );
				}	
				else if( Physics.Linecast(shoot_from, m_script.players[i].center_of_mass.position, out hit, layer_mask_for_explode) )
				{
					// Reached when the car wasn't hit directly and a line cast toward its center
					// of mass hit something; if the cast hits nothing, that car gets no damage or
					// push.
					Vector3 exp_v = hit.point - shoot_from_down;
					float force = (1f - exp_v.sqrMagnitude / damage_range_sqr) * exp_force;
					// The first hit is this car, so it takes full force at the hit point.
					if(m_script.players[i].IsMyCollider(hit.collider))
					{
						if(parent_player_script != null && m_script.players[i] != parent_player_script && !m_script.players[i].arbiter_race_finished) // parent to może być null jak wystrzelony z up arrow strong
						{
							// add damage dealt
							parent_player_script.damage_dealt += force;
						}
						force = m_script.players[i].DamageTaken(force);

						exp_v = exp_v.normalized * force;
						m_script.players[i].rigidbody.AddForceAtPosition( exp_v, hit.point );
					}
					else
					{
						// reduce
						force /= reduce_on_cover;

						// Covered car: force was divided by reduce_on_cover (5 leaves a fifth) and
						// is applied at the center of mass, without torque.
						if(parent_player_script != null && m_script.players[i] != parent_player_script && !m_script.players[i].arbiter_race_finished) // parent to może być null jak wystrzelony z up arrow strong
						{
							// add damage dealt
							parent_player_script.damage_dealt += force;
						}
						force = m_script.players[i].DamageTaken(force);

						exp_v = exp_v.normalized * force;
						m_script.players[i].rigidbody.AddForce( exp_v );	
					}				
				}
			}
		}

		// The effect spawns at the contact point, or at the rocket when there was no collision.
		Instantiate(explosion_prefab, explosion_pos, Quaternion.Euler(0f,0f,0f));
	}
}
