/*
 * An AI task that steers and throttles to line up a rocket shot at an enemy ahead. CheckActivation
 * runs at most every 0.3 seconds. It checks ammo, cooldowns, speed, grounding and straight
 * driving, and keeps enemies ahead that drive the same way with an unblocked ray. Of those it
 * picks the one with the highest index in the arbiter's players_ordered list. HandleSteer predicts
 * where that target will be when a rocket arrives, steers there and fires within tolerance;
 * HandleThrottle reads the angle HandleSteer leaves in angle_to_target_point.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShootRocket : Task {

	/// <summary>
	/// Firing tolerances in degrees: 0.5 for ordinary rockets, 3 with a guided launcher.
	/// </summary>
	public float targeting_angle_tolerance = 0.5f;
	public float guidance_targeting_angle_tolerance = 3.0f;
	public float relative_car_direction = 15.0f;
	private float check_activation_period = 0.3f;
	private float check_activation_time;
	public float bottom_speed_limit_sqr = 225.0f;
	/// <summary>
	/// Enemies more than 3 units above or below this car are skipped.
	/// </summary>
	public float vertical_pos_limit = 3.0f;
	private float is_enemy_front_angle = 15.0f;
	private float is_velocity_front_angle = 5.0f;

	private List<Enemy> chosen_enemies = new List<Enemy>();
	/// <summary>
	/// Only enemies farther than 40 units count.
	/// </summary>
	private float min_dist_sqr = 1600.0f;
	
	private Enemy choosen_enemy;
	
	private Vector3 target_point;
	private float target_point_calc_period = 0.2f;
	private float target_point_calc_time;
	private int raycast_layer_mask = 2048;
	private float angle_to_target_point;
	private float last_shoot_time;
	/// <summary>
	/// Minimum gap between shots fired by this task, on top of the launcher's own next_shoot_time.
	/// </summary>
	private float shoot_period = 4.0f;
	public float agressiveness_factor = 0.9f;

	public ShootRocket(AIScript _ai):base(_ai){
		this.action_steer = true;
		this.handle_steer_priority = 5;
		
		this.action_throttle = true;
		this.handle_throttle_priority = 5;
	}
	
	public override bool CheckActivation(){
		if(Time.time < this.check_activation_time){
			return false;
		}
		
		// Set before the gates, so any failure waits the full period.
		this.check_activation_time = Time.time + this.check_activation_period;
		
		if(!this.ai.player_script.weapons_free){
			return false;
		}
		
		if(this.ai.player_script.weapons_store_script.has_rocket_luncher &&
		   this.ai.player_script.weapons_store_script.rockets == 0){
			return false;
		}
		
		if(this.ai.player_script.weapons_store_script.has_guidance_rocket_luncher &&
		   this.ai.player_script.weapons_store_script.guidance_rockets == 0){
			return false;
		}
		
		if(this.ai.active_steer_priority > this.handle_steer_priority){
			return false;
		}
		
		if(this.ai.rigidbody.velocity.sqrMagnitude < this.bottom_speed_limit_sqr){
			return false;
		}
		
		if(this.ai.player_script.rocket_shoot_script.next_shoot_time > Time.time){
			return false;
		}
		
		if(Time.time < this.last_shoot_time + this.shoot_period){
			return false;
		}
		
		if(!this.ai.m_grounded){
			return false;
		}
		
		if(!this.ai.player_script.Current_wp.allow_shoot_rocket){
			return false;
		}
		
		// The car's velocity must lie within 5 degrees of its forward.
		float a = GetAngleToVector(this.ai.rigidbody.velocity);
		
		if(a < -this.is_velocity_front_angle || a > this.is_velocity_front_angle){
			return false;
		}
		
		this.chosen_enemies.Clear();
		this.choosen_enemy = null;
		
		foreach(Enemy enemy in this.ai.player_script.enemies){
			if (enemy.enemy_player_script.arbiter_race_finished) {
                continue;
			}
			
			if (enemy.enemy_player_script.CheckIsOneWheelInAir()) {
				continue;
			}
			
			if((enemy.enemy_player_script.transform.position - this.ai.transform.position).sqrMagnitude > this.min_dist_sqr){
				if(this.ai.transform.position.y - this.vertical_pos_limit > enemy.enemy_player_script.transform.position.y ||
				   this.ai.transform.position.y + this.vertical_pos_limit < enemy.enemy_player_script.transform.position.y){
					continue;
				}
				
				if(enemy.visible){
					if(enemy.angle_to_enemy > -this.is_enemy_front_angle && enemy.angle_to_enemy < this.is_enemy_front_angle){
						a = this.GetAngleToVector(enemy.enemy_player_script.rigidbody.velocity);
						
						if(a > -this.relative_car_direction && a < this.relative_car_direction){
							
							RaycastHit hit_info;
							
							// The ray starts 4 units ahead and 0.3 up and is exactly as long as
							// the distance to the enemy's center of mass, so anything else on
							// only_car_layer_mask hit first rejects the enemy.
							Vector3 start_ray = this.ai.transform.position;
							start_ray.y += 0.3f;
							start_ray += this.ai.transform.forward * 4.0f;
							
							if(Physics.Raycast(start_ray,
							   enemy.enemy_player_script.center_of_mass.position - start_ray,
							   out hit_info,
							   (enemy.enemy_player_script.center_of_mass.position - start_ray).magnitude,
							   this.ai.player_script.only_car_layer_mask)){
								if(enemy.enemy_player_script.IsMyCollider(hit_info.collider)){
									this.chosen_enemies.Add(enemy);
								}
							}
						}
					}
				}
			}
		}
		
		if(this.chosen_enemies.Count == 0){
			return false;
		}
		
		float p = UnityEngine.Random.Range(0.0f, 1.0f);
		
		// With agressiveness 1 and factor 0.9, 90 percent of otherwise valid checks go ahead.
		if(p > this.ai.agressiveness * this.agressiveness_factor){
			return false;
		}
		
		for(int i = 0; i < this.chosen_enemies.Count; i++){
			if(this.choosen_enemy == null){
				this.choosen_enemy = this.chosen_enemies[i];
			}else{
				// IndexOf gives -1 for a player absent from the list.
				if(ArbiterScript.arbiter_script.players_ordered.IndexOf(this.chosen_enemies[i].enemy_player_script) >
				   ArbiterScript.arbiter_script.players_ordered.IndexOf(this.choosen_enemy.enemy_player_script)){
					this.choosen_enemy = this.chosen_enemies[i];
				}
			}
		}
		
		return true;
	}

	/// <summary>
	/// Distance, height and line of sight aren't rechecked; the task also ends while
	/// next_shoot_time lies in the future.
	/// </summary>
	public override bool CheckDeactivation() {
		if(this.ai.active_steer_priority > this.handle_steer_priority){
			return true;
		}
		
		if(!this.ai.m_grounded){
			return true;
		}
		
		if(!this.ai.player_script.Current_wp.allow_shoot_rocket){
			return true;
		}
		
		if(this.ai.player_script.rocket_shoot_script.next_shoot_time > Time.time){
			return true;
		}
		
		if(!this.choosen_enemy.visible){
			return true;
		}
		
		float a = this.GetAngleToVector(this.choosen_enemy.enemy_player_script.rigidbody.velocity);
		
		if(a < -this.relative_car_direction || a > this.relative_car_direction){
			return true;
		}
		
		return false;
	}
	
	public override float HandleSteer() {
		float out_steer = 0.0f;
		
		if(Time.time > this.target_point_calc_time){
			this.target_point_calc_time = Time.time + this.target_point_calc_period;
			
			// Launch velocity: the car's velocity plus the launcher's start speed along the car's
			// forward.
			Vector3 my_velocity = this.ai.rigidbody.velocity + this.ai.player_script.rocket_shoot_script.forward_start_v * this.ai.transform.forward;
			
			Vector3 target_velocity = this.choosen_enemy.enemy_player_script.rigidbody.velocity;
			
			float distance = (this.ai.transform.position - this.choosen_enemy.enemy_player_script.transform.position).magnitude;
			
			float rocket_accel = RocketScript.rocket_acceleration * 10.0f;
			
			float rocket_init_duration = RocketScript.rocket_start;
			
			// Flight time t solves b1 t² + c1 t + a1 = 0, preferring the larger positive root: b1
			// = 10, c1 = 0, a1 = -40 gives discriminant 1600 and roots -2 and 2, so t = 2.
			float a1 = -distance - rocket_accel * rocket_init_duration * rocket_init_duration / 2.0f;
			float b1 = rocket_accel;
			float c1 = my_velocity.magnitude - target_velocity.magnitude - rocket_accel * rocket_init_duration;
			
			float discriminant = c1 * c1 - 4.0f * b1 * a1;
			
			float flight_time = -1.0f;
			
			if(discriminant > 0.0f){
				float x1 = (-c1 - Mathf.Sqrt(discriminant))/(2.0f * b1);
				float x2 = (-c1 + Mathf.Sqrt(discriminant))/(2.0f * b1);
				
				if(x2 > 0){
					flight_time = x2;
				}else if(x1 > 0.0f){
					flight_time = x1;
				}
			}
			
			// With no positive root the previous target point is kept.
			if(flight_time >= 0.0f){
				// Lead point: where the target will be after flight_time at its current velocity.
				this.target_point = target_velocity * flight_time + this.choosen_enemy.enemy_player_script.transform.position;
			}
		}
		
		this.angle_to_target_point = GetAngleToVector(this.target_point - this.ai.transform.position);
		
		if(this.ai.player_script.weapons_store_script.has_guidance_rocket_luncher){
			if(this.angle_to_target_point > -this.guidance_targeting_angle_tolerance && this.angle_to_target_point < this.guidance_targeting_angle_tolerance){
				// Each firing restarts the shoot_period wait checked in CheckActivation.
				this.last_shoot_time = Time.time;
				this.ai.player_script.rocket_shoot_script.FireRocket();
			}
		}else{
			if(this.angle_to_target_point > -this.targeting_angle_tolerance && this.angle_to_target_point < this.targeting_angle_tolerance){
				this.last_shoot_time = Time.time;
				this.ai.player_script.rocket_shoot_script.FireRocket();
			}
		}
		
		out_steer = this.ai.SteerToPosition(this.target_point);
		
		return out_steer;
	}
	
	/// <summary>
	/// Signed horizontal angle in degrees from the car's forward to v1, positive to the right; a
	/// zero y in the cross product, as for parallel or opposite vectors, gives 0.
	/// </summary>
	private float GetAngleToVector(Vector3 v1){
		Vector3 car_forward = this.ai.transform.forward;
		v1.y = 0.0f;
		car_forward.y = 0.0f;
		
		float angleTo = Vector3.Angle(v1, car_forward);
		
		Vector3 angleToVect = Vector3.Cross(car_forward, v1);
		float directionReturn = Vector3.Dot(angleToVect, Vector3.up);
		
		if (directionReturn < 0.0f) {
			angleTo = -angleTo;
		} else if (directionReturn == 0.0f) {
			angleTo = 0.0f;
		}
		
		return angleTo;
	}

	public override float HandleThrottle() {
		// Coasts while aim is within 2.5 degrees, otherwise full throttle; the guided tolerance is
		// not used here.
		if(this.angle_to_target_point > -this.targeting_angle_tolerance - 2.0f && this.angle_to_target_point < this.targeting_angle_tolerance + 2.0f){
			return 0.0f;
		}else{
			return 1.0f;
		}
	}
}
