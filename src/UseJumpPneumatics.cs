/*
 * An AI task that triggers a pneumatic jump as a side effect of its activation check and never
 * activates itself, since CheckActivation always returns false. Every half second it requires the
 * waypoint to allow jumps, jumps in stock, the cooldown passed, DriveToMainWP as current steer
 * task with near-zero steer, and nothing on the mask within 70 units along the velocity; then a
 * random draw decides.
 */
using UnityEngine;

public class UseJumpPneumatics : Task {

	public float probability = 0.1f;
	private float check_activation_period = 0.5f;
	private float check_activation_time;
	public float steer_value_straight = 0.01f;
	private DriveToMainWP drive_to_main_wp;
	public float linecast_vector_lenght = 70.0f;
	private int track_test_mask = 2048;
	
	public UseJumpPneumatics(AIScript _ai, DriveToMainWP dr_sc):base(_ai){
		this.drive_to_main_wp = dr_sc;
	}
	
	public override bool CheckActivation(){
		if(Time.time < this.check_activation_time){
			return false;
		}
		
		this.check_activation_time = Time.time + this.check_activation_period;
		
		if(!this.ai.player_script.Current_wp.allow_use_jump_pneumatics){
			return false;
		}
		
		if(!this.ai.player_script.weapons_store_script.has_jump_pneumatics ||
		   	(this.ai.player_script.weapons_store_script.has_jump_pneumatics &&
		 		this.ai.player_script.weapons_store_script.pneumatic_jumps == 0)){
			return false;
		}
		
		if(Time.time < this.ai.player_script.pneumatic_jump_script.next_jump_time){
			return false;
		}
		
		if(this.ai.GetCurrentSteerTask() == null ||
		   		this.ai.GetCurrentSteerTask().GetType() != typeof(DriveToMainWP)){
			return false;
		}
		
		if(Mathf.Abs(this.drive_to_main_wp.steer_value) > this.steer_value_straight){
			return false;
		}

		
		if(Physics.Linecast(this.ai.player_script.center_of_mass.position, this.ai.player_script.center_of_mass.position + this.ai.rigidbody.velocity.normalized * this.linecast_vector_lenght, this.track_test_mask)){
			return false;
		}
		
		// Chance is probability times density squared, density being jumps per lap_delta: 3 over 3
		// gives 0.1, 6 over 3 gives 0.4; lap_delta of 0 or less gives density 0.
		int lap_delta = ArbiterScript.arbiter_script.lap_count - this.ai.player_script.arbiter_lap_count;
		float density_pneumatics = 0.0f;
		
		if(lap_delta > 0){
			density_pneumatics = (float)this.ai.player_script.weapons_store_script.pneumatic_jumps / (float)lap_delta;
		}
		
		float p = UnityEngine.Random.Range(0.0f, 1.0f);
		
		if(p > this.probability * density_pneumatics * density_pneumatics){
			return false;
		}
		
		this.ai.player_script.pneumatic_jump_script.DoJump();
		
		return false;
	}

	public override bool CheckDeactivation() {
		return true;
	}
}
