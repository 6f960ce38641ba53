/*
 * An AI steering task that drops a mine in the path of an enemy behind the car. CheckActivation
 * runs at most every half second. It checks ammo, cooldown, speed, grounding and heading, and
 * keeps enemies behind that drive the same way. It measures free track width to each side with
 * raycasts and picks the nearest enemy whose course crosses that width. HandleSteer then steers
 * onto a point ahead on that course and drops the mine on reaching it, while CheckDeactivation
 * rechecks the gates; choosen_enemy and target_point carry state between these calls.
 */
using UnityEngine;
using System.Collections.Generic;

public class DropMine : Task {

	/// <summary>
	/// Largest signed angle, in degrees, between an enemy's velocity and this car's forward for the
	/// enemy to count as driving the same way.
	/// </summary>
	public float relative_car_direction = 15.0f;
	private float check_activation_period = 0.5f;
	private float check_activation_time;
	/// <summary>
	/// Squared speed floors: 225 is 15 units per second, for this car and for candidate enemies.
	/// </summary>
	public float bottom_speed_limit_sqr = 225.0f;
	public float bottom_enemy_speed_limit_sqr = 225.0f;
	/// <summary>
	/// Squared horizontal distance (4 means 2 units) to the enemy's course at which HandleSteer
	/// drops the mine.
	/// </summary>
	public float drop_mine_check_dist_sqr = 4.0f;
	public float angle_to_wp = 20.0f;
	private List<Enemy> chosen_enemies = new List<Enemy>();
	public float steer_point_forward_dist = 15.0f;
	private Enemy choosen_enemy;
	private float check_deactivation_period = 0.2f;
	private float check_deactivation_time;
	private float target_point_calc_time;

	/// <summary>
	/// An enemy counts as behind when angle_to_enemy lies beyond plus or minus this value;
	/// min_dist_sqr and max_dist_sqr keep candidates between 2 and 70 units away.
	/// </summary>
	private float is_enemy_back_angle = 165.0f;
	private float space_required = 1.5f;
	private float min_dist_sqr = 4.0f;
	private float max_dist_sqr = 4900.0f;
	private Vector3 target_point;
	private float target_point_calc_period = 0.2f;
	private int raycast_layer_mask = 2048;
	public float agressiveness_factor = 0.5f;
	public float timer_mine_delta_dist_check = 10.0f;

	public DropMine(AIScript _ai):base(_ai){
		this.action_steer = true;
		this.handle_steer_priority = 4;
	}
	
	public override bool CheckActivation(){
		if(Time.time < this.check_activation_time){
			return false;
		}
		
		// The next check time is set before the other gates, so a failed check still waits a full
		// period.
		this.check_activation_time = Time.time + this.check_activation_period;
		
		if(!this.ai.player_script.weapons_free){
			return false;
		}
		
		// Any owned ejector with an empty stock blocks activation, even if another ejector still
		// has mines.
		if(this.ai.player_script.weapons_store_script.has_mine_ejector &&
		   this.ai.player_script.weapons_store_script.mines == 0){
			return false;
		}
		
		if(this.ai.player_script.weapons_store_script.has_enhanced_mine_ejector &&
		   this.ai.player_script.weapons_store_script.enhanced_mines == 0){
			return false;
		}
		
		if(this.ai.player_script.weapons_store_script.has_timer_mine_ejector &&
		   this.ai.player_script.weapons_store_script.timer_mines == 0){
			return false;
		}
		
		if(this.ai.active_steer_priority > this.handle_steer_priority){
			return false;
		}
		
		if(this.ai.rigidbody.velocity.sqrMagnitude < this.bottom_speed_limit_sqr){
			return false;
		}
		
		if(this.ai.player_script.mine_drop_script.next_drop_time > Time.time){
			return false;
		}
		
		if(!this.ai.m_grounded){
			return false;
		}
		
		if(!this.ai.player_script.Current_wp.allow_drop_mine){
			return false;
		}
		
		// The car's velocity must point within 20 degrees of the direction to the current
		// waypoint.
		float a = this.GetAngleToVector(this.ai.rigidbody.velocity, this.ai.player_script.Current_wp.position - this.ai.transform.position);
		
		if(a > this.angle_to_wp || a < -this.angle_to_wp){
			return false;
		}
		
		this.chosen_enemies.Clear();
		this.choosen_enemy = null;
		
		foreach(Enemy enemy in this.ai.player_script.enemies){
			float d = (enemy.enemy_player_script.transform.position - this.ai.transform.position).sqrMagnitude;
			// Stored on the enemy so CompareEnemiesDistance can sort by it.
			enemy.distance = d;
			
			if(d > this.min_dist_sqr && d < this.max_dist_sqr && enemy.visible){
				if(enemy.angle_to_enemy > this.is_enemy_back_angle || enemy.angle_to_enemy < -this.is_enemy_back_angle){
					// From here a holds the enemy's heading relative to this car's forward, no
					// longer the waypoint angle.
					a = GetAngleToVector(enemy.enemy_player_script.rigidbody.velocity);
					
					if(a > -this.relative_car_direction && a < this.relative_car_direction){
						if(enemy.enemy_player_script.rigidbody.velocity.sqrMagnitude < this.bottom_enemy_speed_limit_sqr){
							continue;
						}
						
						if(enemy.enemy_player_script.CheckIsOneWheelInAir()){
							continue;
						}
						
						// With a timer mine, the separation must roughly match how far the enemy
						// travels during throw wait plus fuse: at 20 units per second and 1.5
						// seconds that is 30, so 35 passes and 45 fails the 10 unit tolerance.
						if(this.ai.player_script.weapons_store_script.has_timer_mine_ejector){
							float spd = enemy.enemy_player_script.rigidbody.velocity.magnitude;
							float min_time = enemy.enemy_player_script.mine_drop_script.wait_for_throw_time + MineScript.timer_duration;
							float distance = spd * min_time;
							
							if(Mathf.Abs((this.ai.player_script.transform.position - enemy.enemy_player_script.transform.position).magnitude - distance) > this.timer_mine_delta_dist_check){
								continue;
							}
						}
						
						this.chosen_enemies.Add(enemy);
					}
				}
			}
		}
		
		if(this.chosen_enemies.Count == 0){
			return false;
		}
		
		// With agressiveness 1 and factor 0.5, half of the otherwise valid checks go ahead.
		float p = UnityEngine.Random.Range(0.0f, 1.0f);
		
		if(p > this.ai.agressiveness * this.agressiveness_factor){
			return false;
		}
		
		// The car is projected onto the previous-to-current waypoint segment, and the two waypoint
		// tangents are weighted by squared closeness to each end: at the midpoint both weights are
		// 1 - 0.25 = 0.75, at the previous waypoint 1 and 0; normalizing absorbs weights that
		// don't sum to one.
		Vector3 v1 = this.ai.player_script.Current_wp.position - this.ai.player_script.Current_wp.prev_waypoint.position;
		float v1_sqr = v1.sqrMagnitude;
		v1.Normalize();
		
		Vector3 projected_point = this.ai.player_script.Current_wp.prev_waypoint.position + Vector3.Project( (this.ai.transform.position - this.ai.player_script.Current_wp.prev_waypoint.position), v1);
		
		float coef1 = 1.0f - (projected_point - this.ai.player_script.Current_wp.prev_waypoint.position).sqrMagnitude / v1_sqr;
		float coef2 = 1.0f - (this.ai.player_script.Current_wp.position - projected_point).sqrMagnitude / v1_sqr;
		
		Vector3 current_tangential_v_normalized = (this.ai.player_script.Current_wp.prev_waypoint.tangential_v * coef1 + this.ai.player_script.Current_wp.tangential_v * coef2).normalized;
		
		// Horizontal perpendiculars to the blended tangent, pointing to opposite sides of the
		// track.
		Vector3 r_to_car = Vector3.Cross(current_tangential_v_normalized, Vector3.up).normalized;
		Vector3 l_to_car = Vector3.Cross(current_tangential_v_normalized, Vector3.down).normalized;
		
		Vector3 car_origin = this.ai.transform.position + Vector3.up;
		RaycastHit hit_info;
		
		float segment_r_sqr = -1.0f;
		Vector3 segment_r_end = car_origin + r_to_car * 50.0f;
		
		float segment_l_sqr = -1.0f;
		Vector3 segment_l_end = car_origin + l_to_car * 50.0f;
		
		// A segment length of -1 marks a side with no wall hit or with less than space_required
		// room, and that side is then never selected. Its end stays at the ray's reach, so the
		// line between the ends still runs across the track.
		if(Physics.Raycast(car_origin, r_to_car, out hit_info, 50.0f, this.raycast_layer_mask)){
			// A wall 10 units away gives an end at 8.5 units and a squared length of 72.25.
			segment_r_end = hit_info.point + l_to_car * space_required;
			
			if((car_origin - hit_info.point).sqrMagnitude < (l_to_car * space_required).sqrMagnitude){
				segment_r_sqr = -1.0f;
			}else{
				segment_r_sqr = (car_origin - segment_r_end).sqrMagnitude;
			}
		}
		
		if(Physics.Raycast(car_origin, l_to_car, out hit_info, 50.0f, this.raycast_layer_mask)){
			segment_l_end = hit_info.point + r_to_car * space_required;
			
			if((car_origin - hit_info.point).sqrMagnitude < (r_to_car * space_required).sqrMagnitude){
				segment_l_sqr = -1.0f;
			}else{
				segment_l_sqr = (car_origin - segment_l_end).sqrMagnitude;
			}
		}
		
		
		// Nearest first, so the closest enemy whose course crosses a usable side wins.
		this.chosen_enemies.Sort(CompareEnemiesDistance);
		
		Vector3 intersection = Vector3.zero;
		
		for(int i = 0; i < this.chosen_enemies.Count; i++){
			Enemy enemy = this.chosen_enemies[i];
			
			// The enemy's course, through its position along its velocity, is crossed with the
			// line joining both side ends.
			if(this.ai.LineIntersection(enemy.enemy_player_script.transform.position, enemy.enemy_player_script.transform.position + enemy.enemy_player_script.rigidbody.velocity, segment_r_end, segment_l_end, out intersection)){
				bool is_selected = false;
				
				// The point lies within a side when it is closer than that side's length to both
				// the car and the side's end.
				if(segment_r_sqr > 0.0f){
					if((intersection - car_origin).sqrMagnitude < segment_r_sqr){
						if((intersection - segment_r_end).sqrMagnitude < segment_r_sqr){
							is_selected = true;
						}
					}
				}
				
				if(!is_selected && segment_l_sqr > 0.0f){
					if((intersection - car_origin).sqrMagnitude < segment_l_sqr){
						if((intersection - segment_l_end).sqrMagnitude < segment_l_sqr){
							is_selected = true;
						}
					}
				}
				
				if(is_selected){
					this.choosen_enemy = enemy;
					break;
				}
			}
		}
		
		if(this.choosen_enemy == null){
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Ascending by stored squared distance: 1 when e1 is farther, otherwise -1.
	/// </summary>
	private static int CompareEnemiesDistance(Enemy e1, Enemy e2){
		if(e1.distance > e2.distance){
			return 1;
		}

		return -1;
	}

	public override bool CheckDeactivation() {
		if(this.ai.active_steer_priority > this.handle_steer_priority){
			return true;
		}
		
		if(!this.ai.m_grounded){
			return true;
		}
		
		if(!this.ai.player_script.Current_wp.allow_drop_mine){
			return true;
		}
		
		if(this.ai.player_script.mine_drop_script.next_drop_time > Time.time){
			return true;
		}
		
		// Only visibility and heading of the chosen enemy are rechecked, not its distance or
		// bearing.
		if(!this.choosen_enemy.visible){
			return true;
		}
		
		float a = this.GetAngleToVector(this.choosen_enemy.enemy_player_script.rigidbody.velocity);
		
		if(a < -this.relative_car_direction || a > this.relative_car_direction){
			return true;
		}
		
		a = this.GetAngleToVector(this.ai.rigidbody.velocity, this.ai.player_script.Current_wp.position - this.ai.transform.position);
		
		if(a > this.angle_to_wp || a < -this.angle_to_wp){
			return true;
		}
		
		// At most every 0.2 seconds, anything on the mask between the car and the steering point,
		// both raised one unit, ends the task.
		if(Time.time > this.check_deactivation_time){
			this.check_deactivation_time = Time.time + this.check_deactivation_period;
			
			RaycastHit hit_info;
			
			Vector3 car_origin = this.ai.transform.position;
			car_origin.y += 1.0f;
			
			Vector3 target_origin = this.target_point;
			target_origin.y += 1.0f;
			
			if(Physics.Linecast(car_origin, target_origin, out hit_info, this.raycast_layer_mask)){
				return true;
			}
		}
		
		return false;
	}
	
	public override float HandleSteer() {
		float out_steer = 0.0f;
		
		if(Time.time > this.target_point_calc_time){
			this.target_point_calc_time = Time.time + this.target_point_calc_period;
			
			// Closest point on the enemy's course to this car, found by projecting the car's
			// offset onto the enemy's velocity.
			Vector3 projected_point = this.choosen_enemy.enemy_player_script.transform.position + Vector3.Project( (this.ai.transform.position - this.choosen_enemy.enemy_player_script.transform.position), this.choosen_enemy.enemy_player_script.rigidbody.velocity);
			
			// Aim 15 units further along the course, at the car's own height.
			this.target_point = projected_point + this.steer_point_forward_dist * this.choosen_enemy.enemy_player_script.rigidbody.velocity.normalized;
			this.target_point.y = this.ai.transform.position.y;
			
			Vector3 v1 = projected_point - this.ai.transform.position;
			v1.y = 0.0f;
			
			// The drop happens only on recalculation ticks, once the car is within 2 units of the
			// course horizontally.
			if(v1.sqrMagnitude < this.drop_mine_check_dist_sqr){
				this.ai.player_script.mine_drop_script.DropMine();
			}
		}
		
		out_steer = this.ai.SteerToPosition(this.target_point);
		
		return out_steer;
	}
	
	/// <summary>
	/// Signed horizontal angle in degrees from the car's forward to v1, positive to the right:
	/// forward (0,0,1) and v1 (1,0,0) cross to +y and give 90. A cross product with zero y, as for
	/// parallel or opposite vectors, gives 0.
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
	
	/// <summary>
	/// Same signed angle, measured from v2 instead of the car's forward.
	/// </summary>
	private float GetAngleToVector(Vector3 v1, Vector3 v2){
		Vector3 from_vector = v2;
		v1.y = 0.0f;
		from_vector.y = 0.0f;
		
		float angleTo = Vector3.Angle(v1, from_vector);
		
		Vector3 angleToVect = Vector3.Cross(from_vector, v1);
		float directionReturn = Vector3.Dot(angleToVect, Vector3.up);
		
		if (directionReturn < 0.0f) {
			angleTo = -angleTo;
		} else if (directionReturn == 0.0f) {
			angleTo = 0.0f;
		}
		
		return angleTo;
	}
}
