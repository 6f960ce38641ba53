/*
 * Gives the vehicle a limited-use boost. DoJump spends one pneumatic jump from WeaponsStoreScript
 * and adds a fixed velocity to the rigidbody, turned from local to world space, with a cooldown
 * between jumps.
 */
using UnityEngine;

public class PneumaticJumpScript : MonoBehaviour 
{
	[HideInInspector] public float next_jump_time;
	public AudioSource jump_audio_source;
	public float jump_delay = 3.0f;
	public Vector3 velocity_direction = new Vector3(0,0.8f,1.0f).normalized;
	public float velocity_magnitude = 10;

	private WeaponsStoreScript store;
	private PlayerScript p_script;

	void Start ()
	{
		store = gameObject.GetComponent<WeaponsStoreScript>();
		p_script = gameObject.GetComponent<PlayerScript>();
		if(!store.has_jump_pneumatics)
		{
			// Disabling only stops Unity callbacks. DoJump can still be called, which is why it
			// repeats the store check.
			this.enabled = false;
		}
	}

	public bool DoJump()
	{
		if(p_script.CheckIsOneWheelInAir()){
			return false;
		}
		
		if(!store.has_jump_pneumatics)
		{
			return false;
		}
		if(store.has_jump_pneumatics && store.pneumatic_jumps == 0)
		{
			return false;
		}
		if(Time.time < next_jump_time)
		{
			return false;
		}
		
		
		store.pneumatic_jumps--;
		
		next_jump_time = Time.time + jump_delay;

		jump_audio_source.Play();
		// The default direction (0,0.8,1) normalized is about (0,0.625,0.781). Times 10, that
		// gives roughly 6.25 up and 7.81 forward in local space.
		Vector3 new_vel = velocity_direction * velocity_magnitude;
		new_vel = transform.TransformDirection(new_vel);
		
		Vector3 old_vel = rigidbody.velocity;
		old_vel += new_vel;
		rigidbody.velocity = old_vel;
		return true;
	}

}
