/*
 * Gives the car a timed motor boost. TurnOnNitro spends one stored nitro, saves CarControl's
 * motorPerformancePeak and swaps in nitro_motor_performance. It then starts a coroutine that puts
 * the saved value back after nitro_duration seconds. next_nitro_use_time blocks reuse for
 * nitro_use_delay seconds from each activation. ShowFire and HideFire start and stop the flame
 * effects, and showing_fire keeps them from repeating the same change.
 */
using UnityEngine;
using System.Collections;

public class NitroScript : MonoBehaviour
{
	[HideInInspector] public float backup_performance;
	public float nitro_duration = 5.0f;
	[HideInInspector] public float nitro_motor_performance = 15.0f;

	private float nitro_start_time;
	private WeaponsStoreScript store;
	PlayerScript p_script;
	CarControl car_control;

	[HideInInspector] public float next_nitro_use_time;
	float nitro_use_delay = 6.0f;
	[HideInInspector] public bool using_nitro;
	bool showing_fire;
	[HideInInspector] public int nitro_used_count = 0;

	void Awake ()
	{
		store = gameObject.GetComponent <WeaponsStoreScript>();
		p_script = gameObject.GetComponent <PlayerScript>();
		car_control = gameObject.GetComponent <CarControl>();
	}

	void Start()
	{
		// With no nitro upgrades the component is disabled. TurnOnNitro also rejects this case
		// with its own check.
		if(store.nitro_upgrades == 0)
		{
			enabled = false;
		}

	}

	public bool TurnOnNitro()
	{
		// Fails when no upgrade has been bought or the nitro stock is empty.
		if(store.nitro_upgrades == 0 || (store.nitro_upgrades > 0 && store.nitros == 0))
		{
			return false;
		}

		if(Time.time < next_nitro_use_time)
		{
			return false;
		}

		// The cooldown counts from activation, so with the defaults (6 s delay, 5 s boost) a new
		// boost can start 1 s after the last one ends.
		next_nitro_use_time = Time.time + nitro_use_delay;


		store.nitros--;
		// Saved so that WaitToEndNitro can restore the original peak.
		backup_performance = car_control.motorPerformancePeak;
		car_control.motorPerformancePeak = nitro_motor_performance;
		using_nitro = true;
		nitro_used_count++;
		StartCoroutine(WaitToEndNitro());

		return true;
	}

	public void ShowFire()	
	{
		if(using_nitro && !showing_fire)
		{
			p_script.nitro_flame_left.GetComponent <ParticleSystem>().Play();
			p_script.nitro_flame_right.GetComponent <ParticleSystem>().Play();
			// The first child of each flame object is turned on together with its particle system.
			p_script.nitro_flame_left.transform.GetChild(0).gameObject.SetActive(true);
			p_script.nitro_flame_right.transform.GetChild(0).gameObject.SetActive(true);
			showing_fire = true;
		}
	}

	public void HideFire()	
	{
		if(showing_fire)
		{
			showing_fire = false;

			p_script.nitro_flame_left.GetComponent <ParticleSystem>().Stop();
			p_script.nitro_flame_right.GetComponent <ParticleSystem>().Stop();
			p_script.nitro_flame_left.transform.GetChild(0).gameObject.SetActive(false);
			p_script.nitro_flame_right.transform.GetChild(0).gameObject.SetActive(false);
		}
	}


	IEnumerator WaitToEndNitro()
	{
		yield return new WaitForSeconds(nitro_duration);
		Debug.Log ("Nitro ended");
		// Restores the peak that TurnOnNitro saved.
		car_control.motorPerformancePeak = backup_performance;
		using_nitro = false;

		p_script.nitro_flame_left.GetComponent <ParticleSystem>().Stop();
		p_script.nitro_flame_right.GetComponent <ParticleSystem>().Stop();
		p_script.nitro_flame_left.transform.GetChild(0).gameObject.SetActive(false);
		p_script.nitro_flame_right.transform.GetChild(0).gameObject.SetActive(false);
	}
}
