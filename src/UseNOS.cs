/*
 * An AI task that turns on nitro from its activation check and never activates itself, as
 * CheckActivation always returns false. Every half second it needs the waypoint to allow nitro,
 * nitro in stock and the cooldown passed; then a random draw decides.
 */
using UnityEngine;

public class UseNOS : Task {

	public float probability = 0.2f;
	private float check_activation_period = 0.5f;
	private float check_activation_time;

	public UseNOS(AIScript _ai):base(_ai){
	}
	
	public override bool CheckActivation(){
		if(Time.time < this.check_activation_time){
			return false;
		}
		
		this.check_activation_time = Time.time + this.check_activation_period;
		
		if(!this.ai.player_script.Current_wp.allow_use_nos){
			return false;
		}
		
		if(this.ai.player_script.weapons_store_script.nitro_upgrades == 0 ||
		   	(this.ai.player_script.weapons_store_script.nitro_upgrades > 0 &&
		 		this.ai.player_script.weapons_store_script.nitros == 0)){
			return false;
		}
		
		if(Time.time < this.ai.player_script.nitro_script.next_nitro_use_time){
			return false;
		}

		// Chance is 0.2 times nitros per lap_delta squared: 2 nitros over 4 gives 0.2 × 0.25 =
		// 0.05.
		int lap_delta = ArbiterScript.arbiter_script.lap_count - this.ai.player_script.arbiter_lap_count;
		float density_nitro = 0.0f;
		
		if(lap_delta > 0){
			density_nitro = (float)this.ai.player_script.weapons_store_script.nitros / (float)lap_delta;
		}
		
		float p = UnityEngine.Random.Range(0.0f, 1.0f);
		
		if(p > this.probability * density_nitro * density_nitro){
			return false;
		}
		
		this.ai.player_script.nitro_script.TurnOnNitro();
		
		return false;
	}

	public override bool CheckDeactivation() {
		return true;
	}
}
