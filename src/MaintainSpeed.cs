/*
 * An AI throttle task that pushes the car toward a target speed. It starts only when outside code
 * sets activate_from_outside, and can end once forward speed is within half a unit of the target.
 * HandleThrottle nudges the current throttle at most every 0.1 seconds by a step that grows with
 * the gap between squared speeds.
 */
using UnityEngine;

public class MaintainSpeed : Task {
	
	public float speed = 15.0f;
	private float reaction_f_sqr = 500.0f;
	private float reaction_period = 0.1f;
	private float last_reaction_time;
	private float last_throttle;
	private float speed_check_delta = 0.5f;
	public bool activate_from_outside;
	public bool deactivate_on_speed_achieved;
	public bool only_slow_down;

	public MaintainSpeed(AIScript _ai):base(_ai){
		this.action_throttle = true;
		this.handle_throttle_priority = 4;
	}
	
	public override bool CheckActivation(){
		// The flag is consumed, so each request activates the task once.
		if(this.activate_from_outside){
			this.activate_from_outside = false;
			return true;
		}

		return false;
	}

	public override bool CheckDeactivation() {
		if(this.deactivate_on_speed_achieved && this.ai.GetForwardSpeed() > this.speed - this.speed_check_delta && this.ai.GetForwardSpeed() < this.speed + this.speed_check_delta){
			return true;
		}
		
		// A task that only slows down ends whenever speed is below speed plus delta.
		if(this.deactivate_on_speed_achieved && this.only_slow_down && this.ai.GetForwardSpeed() < this.speed + this.speed_check_delta){
			return true;
		}
		
		return false;
	}
	
	public override float HandleThrottle() {
		if(this.last_reaction_time + this.reaction_period < Time.time){
			this.last_reaction_time = Time.time;
		}else{
			// Between reactions the throttle is passed through unchanged.
			return this.ai.throttle;
		}
		
		float throttle = this.ai.throttle;

		float out_throttle;

		// At target 15 (225) and 20 units per second (400) the gap is 175, so throttle drops by
		// 175 / 500 = 0.35; Lerp caps each step at 1.
		float speed_sqr_delta = this.ai.m_car.rigidbody.velocity.sqrMagnitude - this.speed * this.speed;
		
		if(speed_sqr_delta > 0.0f){
			speed_sqr_delta = Mathf.Abs(speed_sqr_delta);
			out_throttle = throttle - Mathf.Lerp(0.0f, 1.0f, speed_sqr_delta / this.reaction_f_sqr);
		}else{
			speed_sqr_delta = Mathf.Abs(speed_sqr_delta);
			out_throttle = throttle + Mathf.Lerp(0.0f, 1.0f, speed_sqr_delta / this.reaction_f_sqr);
		}
		
		return Mathf.Clamp(out_throttle, -1.0f, 1.0f);
	}
}
