/*
 * Fires rockets from a car's launcher and runs the dummy rocket displayed on it. Start reads the
 * car's WeaponsStoreScript once to show the launcher and choose the dummy's look. FireRocket
 * checks ammo and cooldown, spends one rocket, spawns it with the car's velocity plus a launch
 * kick, and hands it the shooting PlayerScript. MoveFakeRocket reloads the dummy so it finishes
 * rising as the cooldown ends.
 */
using UnityEngine;
using System.Collections;

public class RocketShootScript : MonoBehaviour {
	public GameObject rocket_prefab;
	public GameObject guidance_rocket_prefab;
	[HideInInspector]
	public float next_shoot_time;

	public float up_start_v = 5.5f;
	public float forward_start_v = 3f;
	public float shoot_delay = 2f;
	public float fake_rocket_eject_time = 1f;

	public AudioSource rocket_throw;
	
	private WeaponsStoreScript store;
	private PlayerScript p_script;

	public GameObject rocket_luncher;
	public GameObject fake_rocket;
	public Material fake_rocket_material;
	public Material fake_guidance_rocket_material;
	public Texture rocket_luncher_texture;
	public Texture guidance_rocket_luncher_texture;
	public MeshRenderer rocket_luncher_renderer;

	public Transform fake_rocket_position;

	[HideInInspector]
	public int rockets_fired_count;
	// Use this for initialization
	void Start () {
		store = gameObject.GetComponent<WeaponsStoreScript>();
		p_script = gameObject.GetComponent<PlayerScript>();
		if(store.has_rocket_luncher || store.has_guidance_rocket_luncher)
		{
			rocket_luncher.SetActive(true);

			if(store.rockets > 0 || store.guidance_rockets > 0)
			{
				if(store.has_rocket_luncher)
				{
					// materials returns a copy of the array, so the edited array is assigned back
					// for the change to take effect.
					MeshRenderer mesh_renderer = fake_rocket.GetComponent<MeshRenderer>();
					Material[] materials = mesh_renderer.materials;
					materials[0] = fake_rocket_material;
					mesh_renderer.materials = materials;

					rocket_luncher_renderer.materials[0].SetTexture(0, rocket_luncher_texture);
				}

				// Runs after the plain launcher block, so with both launchers owned the guided
				// look wins.
				if(store.has_guidance_rocket_luncher)
				{
					MeshRenderer mesh_renderer = fake_rocket.GetComponent<MeshRenderer>();
					Material[] materials = mesh_renderer.materials;
					materials[0] = fake_guidance_rocket_material;
					mesh_renderer.materials = materials;

					rocket_luncher_renderer.materials[0].SetTexture(0, guidance_rocket_luncher_texture);
				}
				fake_rocket.SetActive(true);
			}
		}
		else
		{
			// The component is disabled without a launcher, and FireRocket refuses on its own
			// check as well.
			enabled = false;
		}
	}

	public bool FireRocket()
	{
		if(!p_script.weapons_free) return false;
		if(!store.has_guidance_rocket_luncher && !store.has_rocket_luncher)
			return false;
		// With both launchers owned, guided rockets go first, then plain ones; a shot spends one
		// rocket of the kind launched.
		bool guided = store.has_guidance_rocket_luncher && store.guidance_rockets > 0;
		if(!guided && (!store.has_rocket_luncher || store.rockets == 0))
			return false;
		if(Time.time < next_shoot_time)
			return false;
		if(guided)
			store.guidance_rockets --;
		else
			store.rockets --;

		fake_rocket.SetActive(false);
		// The reload animation plays only while ammo of either kind remains; otherwise the dummy
		// stays hidden.
		if(store.rockets > 0 || store.guidance_rockets > 0)
			StartCoroutine( MoveFakeRocket() );

		next_shoot_time = Time.time + shoot_delay;
		rocket_throw.Play();
		
		Vector3 shoot_from = fake_rocket_position.position;

		GameObject rocket;
		if(guided)
		{
			rocket = (GameObject)Instantiate(guidance_rocket_prefab, shoot_from + transform.forward * 0.3f, transform.rotation);
		}
		else
		{
			rocket = (GameObject)Instantiate(rocket_prefab, shoot_from + transform.forward * 0.3f, transform.rotation);
		}
		RocketScript rocket_script = rocket.GetComponent<RocketScript>();
		rocket_script.parent_player_script = p_script;

		Vector3 starting_velocity = transform.up * up_start_v + transform.forward * forward_start_v;
		// Adds the car's velocity, so the rocket leaves at the car's speed plus 5.5 up and 3
		// forward by default.
		rocket.rigidbody.velocity = rigidbody.velocity + starting_velocity;

		rockets_fired_count ++;

		return true;
	}

	IEnumerator MoveFakeRocket()
	{
		// Waits 2 - 1 = 1 s, then slides the dummy from local y 0.54 to 0.8 over the remaining
		// second, finishing as next_shoot_time arrives.
		yield return new WaitForSeconds(shoot_delay - fake_rocket_eject_time);
		
		Vector3 pos = fake_rocket.transform.localPosition;
		pos.y = 0.54f;
		fake_rocket.transform.localPosition = pos;
		fake_rocket.SetActive(true);
		LeanTween.moveLocalY(fake_rocket, 0.8f,  fake_rocket_eject_time);
	}	
}
