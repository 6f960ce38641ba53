using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Steering task that picks a side around a car predicted to collide with this one and aims at a
/// point offset from that car. Priority 7 is above the main waypoint task's 3 and below mine
/// avoidance's 8.
/// </summary>
public class BypassCar : Task 
{
   public float smooth_start_distance_sqr = 2500.0f; // 50 M
   public float smooth_wp_period = 0.2f;
   private int wp_smooth_layer_mask = 1 << 11;
   TrackWaypoint current_waypoint;
   public bool smooth_wp_flag;
   private Vector3 smooth_wp;
   private float smooth_wp_time;
   private float check_activation_time;
   private float check_deactivation_time;
   private float check_activation_period = 0.2f;
   private float check_deactivation_period = 0.2f;
   private float required_speed_activation = 5.0f;
   private float steer_update_time;
   private float steer_update_period = 0.2f;
	
   private float space_required = 3.0f;
   private float bypass_distance = 3.0f;
   private float bypass_forward_shift = 2.0f;
   private Vector3 steer_point = new Vector3(0,0,0);
   private List<Enemy> chosen_enemies = new List<Enemy>(); // all enemies in car view
   private Enemy enemy_bypassing; // car avoiding this enemy
   private float time_before_bypass_sqr = 9;
   private float front_angle = 30;
   private int collider_test_mask = 1 << 10;
   private Vector3 collider_check_st_p = new Vector3(0,0,-2);
   private Vector3 collider_check_end_p = new Vector3(0,0,2);
   private float hit_time;
   private float deactivation_distance_to_steer_point_sqr = 4.0f;
   private int raycast_layer_mask = 1 << 11;
   private bool touch_steer = false;
   private Vector3 delta_distance_bypassing = new Vector3(0,0,0); // distance vector from steer_point to enemy
   private float delta_time_speed = 0.1f; // is used to determine where is steer_point in near time
   private float speed_correction; // correction of speed of enemies while check
   private float min_distance_to_switch_side_sqr = 40.0f; // if distance to enemy between less or equal - then we can switch side (otherwise side keeps forever on one)
   private int chosen_side = 0;
   public float prevent_side_change_dist = 5.0f;
   
   public BypassCar(AIScript _ai) : base(_ai) 
   {
	  action_steer = true;
	  handle_steer_priority = 7;
   }
   
   /// <summary>
   /// Runs at most every 0.2 s. Returns true only when at least one visible car within 30 degrees
   /// of straight ahead survives both collision passes. Activating resets the side choice and the
   /// smoothed waypoint.
   /// </summary>
   public override bool CheckActivation() // only check car/car collision
   {
      if (Time.time < check_activation_time)
	     return false;
      if (!ai.m_grounded) // turn off when car jumps
	     return false;
      if (! ai.player_script.Current_wp.allow_bypass) // jump over bypass
	     return false;
	  if (ai.GetForwardSpeed() < required_speed_activation) // turn off when low speed
	     return false;
      check_activation_time = Time.time + check_activation_period;
      chosen_enemies.Clear();
	  bool exist_enemies_in_view = false;
	  foreach (Enemy enemy in ai.player_script.enemies) 
	  {
         if (enemy.visible && enemy.angle_to_enemy > - front_angle && enemy.angle_to_enemy < front_angle)
		 {
            chosen_enemies.Add(enemy);
			exist_enemies_in_view = true;
		 }
	  }
      if (! exist_enemies_in_view)
	     return false;

      // FIRST PASS : WE COMPUTE SO-CALLED TIME STEP BEFORE COLLIDE AND 
	  // IF IT IS TOO BIG, WE DO NOT CONSIDER THAT ENEMY
	  for (int i = chosen_enemies.Count - 1; i >= 0; i--)
	  {
	     Vector3 car_pos = ai.gameObject.transform.position;
	     Vector3 enemy_pos = chosen_enemies[i].enemy_gameobject.transform.position;
		 Vector3 car_vel = ai.gameObject.rigidbody.velocity;
		 Vector3 enemy_vel = chosen_enemies[i].enemy_gameobject.rigidbody.velocity;
		 // correct velocities of enemy to have advance - because they slow down near thier waypoints 
 		 Vector3 enemy_vel_correct = enemy_vel - enemy_vel.normalized * speed_correction;
		 // This only holds when the cars get closer over the next 0.1 s. A pair that is separating
		 // is dropped.
		 if ((car_pos - enemy_pos).sqrMagnitude > (car_pos + car_vel*delta_time_speed - enemy_pos - enemy_vel_correct*delta_time_speed).sqrMagnitude) // they face each other
		 { 
		    Vector3 dist = car_pos - enemy_pos;
		    Vector3 relative_velocity = car_vel - enemy_vel_correct;
		    float time = 100.0f;
		    if (relative_velocity.sqrMagnitude != 0) // otherwise they cannot collide
		       time = dist.sqrMagnitude / relative_velocity.sqrMagnitude;
		    if (time < time_before_bypass_sqr) // then chosen_enemies[i].enemy_gameobject can collide
			   continue;
		 }
         chosen_enemies.RemoveAt(i);
	  }
	  // END OF FIRST PASS
	  
	  // SECOND PASS : WE CALCULATE POSITIONS OF CAR AND ENEMIES AT THE MOMENT OF CLOSEST APPROACH AND CONSIDER IF THAT CARS CAN COLLIDE
	  for (int i = chosen_enemies.Count - 1; i >= 0; i--)
	  {
	     Vector3 car_pos = ai.gameObject.transform.position;
	     Vector3 enemy_pos = chosen_enemies[i].enemy_gameobject.transform.position;
		 Vector3 car_vel = ai.gameObject.rigidbody.velocity;
		 Vector3 enemy_vel = chosen_enemies[i].enemy_gameobject.rigidbody.velocity;
		 Vector3 dist = car_pos - enemy_pos;
		 Vector3 relative_velocity = car_vel - enemy_vel;
		 float time = 0;
	     // A zero relative velocity gives a division by zero here. The first pass already dropped
	     // such pairs, but the velocities are read again at this point.
	     time = Mathf.Sqrt(dist.sqrMagnitude / relative_velocity.sqrMagnitude);
		 // possible position of enemy after time
		 Vector3 possible_enemy_pos = enemy_pos + enemy_vel*time;
		 
		 // The enemy's test collider is moved to the enemy's predicted pose so that the capsule
		 // check below can hit it. It is switched off again on both branches, so it stays active
		 // only for this one check.
		 chosen_enemies[i].enemy_test_collider.SetActive(true);
		 chosen_enemies[i].enemy_test_collider.transform.rotation = chosen_enemies[i].enemy_gameobject.transform.rotation;
	     chosen_enemies[i].enemy_test_collider.transform.position = possible_enemy_pos;
		 // The capsule runs 2 m back and 2 m forward along the car's own axis with radius 1.18,
		 // placed where the car will be after the same time.
		 Vector3 st_p = ai.gameObject.transform.rotation * collider_check_st_p;
		 Vector3 end_p = ai.gameObject.transform.rotation * collider_check_end_p;
		 st_p = st_p + car_pos + car_vel*time;
		 end_p = end_p + car_pos + car_vel*time;
		 float cap_radius = 1.18f;
		 if (Physics.CheckCapsule(st_p, end_p, cap_radius, collider_test_mask))
		 {
		    chosen_enemies[i].enemy_test_collider.SetActive(false);
		 }
         else
         {
		    chosen_enemies[i].enemy_test_collider.SetActive(false);
            chosen_enemies.RemoveAt(i);
		 }
      }
	  
	  // END OF SECOND PASS
	  
	  if (chosen_enemies.Count > 0)
	  {
	     current_waypoint = ai.player_script.Current_wp;
         smooth_wp_flag = false;
		 chosen_side = 0;
	     return true;
	  }
	  else
	     return false;

   }
   
   public override bool CheckDeactivation()
   {
	 // When the waypoint advances, any smoothed point refers to the old segment and is discarded.
	 if (current_waypoint != ai.player_script.Current_wp)
	 {
        current_waypoint = ai.player_script.Current_wp;
        smooth_wp_flag = false;
	 }
     if (chosen_enemies.Count == 0) // collision doesn't exist
        return true; 
   	 if (! ai.player_script.Current_wp.allow_bypass) // jump over bypass
	    return true;
    // This shares check_activation_time with CheckActivation, so the distance tests below run at
    // most every 0.2 s.
    if (Time.time < check_activation_time)
	    return false;
    check_activation_time = Time.time + check_activation_period;
	// check if car already near steer point of active task - wait to car rerequest task
	if ((steer_point - ai.transform.position).sqrMagnitude < deactivation_distance_to_steer_point_sqr)
	    return true;
	// check if we should come closer to steer point - wait for car rerequest task
	if ((ai.transform.position - steer_point).sqrMagnitude < (ai.transform.position + ai.rigidbody.velocity*delta_time_speed - steer_point).sqrMagnitude)
	    return true;
	// check if car moves away wp - wait for car rerquest task
	if ((ai.transform.position - ai.player_script.Current_wp.position).sqrMagnitude < (ai.transform.position + ai.rigidbody.velocity*delta_time_speed - ai.player_script.Current_wp.position).sqrMagnitude)
	    return true;
	return false; 
   }


   /// <summary>
   /// Every 0.2 s this re-picks the enemy that will be met soonest and recomputes the offset to
   /// steer at. Between updates it steers at that stored offset from the enemy's current position,
   /// so the target follows the moving enemy.
   /// </summary>
   public override float HandleSteer()
   {
          // smooth wp if car goes near next wp
	  if (Time.time > smooth_wp_time && ! smooth_wp_flag)
	  {
         smooth_wp_time = Time.time + smooth_wp_period;
	     if (ai.rigidbody.velocity.sqrMagnitude > 0) // if not spinning 
		 if ((ai.transform.position - current_waypoint.position).sqrMagnitude  < smooth_start_distance_sqr)
		 {
	        Vector3 ptOfIntersection;
			// The velocity ray is 10 s of travel. The point counts only if it lies strictly inside
			// the waypoint segment (both endpoint distances are below its length) and nothing on
			// layer 11 blocks the view to it.
			if (ai.LineIntersection(ai.transform.position, ai.transform.position + ai.rigidbody.velocity * 10.0f, current_waypoint.position, current_waypoint.next_waypoint.position, out ptOfIntersection)) 
			{
               TrackWaypoint wp_a = current_waypoint;
               TrackWaypoint wp_b = current_waypoint.next_waypoint; // wp_a - --> - WP_B
               
               float wp_len = (wp_a.position - wp_b.position).sqrMagnitude;
			   if ((wp_a.position - ptOfIntersection).sqrMagnitude < wp_len)
               if ((wp_b.position - ptOfIntersection).sqrMagnitude < wp_len)
			   {		
                    RaycastHit hit;
                    if (!Physics.Linecast(ai.transform.position, ptOfIntersection, out hit, wp_smooth_layer_mask))
                    {
				       smooth_wp = ptOfIntersection;
				       smooth_wp_flag = true;
                    }
			   }
			}
		 }
      }
	  
	  // update steer position
	  if (Time.time > steer_update_time)
	  {
		  steer_update_time = Time.time + steer_update_period;
	       // determine which enemy used to bypass
	  	  hit_time = 100.0f;
	      Enemy curr_enemy = null;
		  for (int i = chosen_enemies.Count - 1; i >= 0; i--)
	      {
	          Vector3 car_pos = ai.gameObject.transform.position;
	          Vector3 enemy_pos = chosen_enemies[i].enemy_gameobject.transform.position;
 		      Vector3 car_vel = ai.gameObject.rigidbody.velocity;
		      Vector3 enemy_vel = chosen_enemies[i].enemy_gameobject.rigidbody.velocity;
		      // Enemies that are no longer closing are removed for good during this activation.
		      // Once the list is empty, CheckDeactivation ends the task.
		      if ((car_pos - enemy_pos).sqrMagnitude > (car_pos + car_vel*delta_time_speed - enemy_pos - enemy_vel*delta_time_speed).sqrMagnitude) // they face each other - because they should separate now
		      { 
		         Vector3 dist = car_pos - enemy_pos;
		         Vector3 relative_velocity = car_vel - enemy_vel;
		         if (relative_velocity.sqrMagnitude == 0) // then they impossible to collide
		         {
				   continue;
		         }
		         float time = dist.sqrMagnitude / relative_velocity.sqrMagnitude;
			     if (hit_time > time) 
				 {
			        hit_time = time;
					curr_enemy = chosen_enemies[i]; // determine which enemy will cause collision soonest
				 }
		       }
           else
              chosen_enemies.RemoveAt(i); // we don't want test this enemy anymore
		 }
	
	     if (curr_enemy == null)
		    {
		       touch_steer = false;
		    }
	     else
	     {
	        // hit_time is still a squared time here, so it is converted to seconds.
	        hit_time = Mathf.Sqrt(hit_time);
            enemy_bypassing = curr_enemy;

            // Divides by the squared length of the enemy's current segment. This assumes the
            // segment's two waypoints do not coincide.
            Vector3 enemy_waypoint_dir = enemy_bypassing.enemy_player_script.Current_wp.position - enemy_bypassing.enemy_player_script.Current_wp.prev_waypoint.position;
			float mag_enemy_waypoint_dir_sqr = enemy_waypoint_dir.sqrMagnitude;
			enemy_waypoint_dir.Normalize();
			Vector3 enemy_projection_point = enemy_bypassing.enemy_player_script.Current_wp.prev_waypoint.position + Vector3.Project(enemy_bypassing.enemy_gameobject.transform.position - enemy_bypassing.enemy_player_script.Current_wp.prev_waypoint.position, enemy_waypoint_dir);
			// The coefficients blend the tangents of the two waypoints by how far along the
			// segment the enemy is. At the midpoint each is 1 - 0.25 = 0.75.
			float prev_wp_coef = 1.0f - (enemy_projection_point - enemy_bypassing.enemy_player_script.Current_wp.prev_waypoint.position).sqrMagnitude / mag_enemy_waypoint_dir_sqr;
			float next_wp_coef = 1.0f - (enemy_bypassing.enemy_player_script.Current_wp.position - enemy_projection_point ).sqrMagnitude / mag_enemy_waypoint_dir_sqr;
			Vector3 local_v = enemy_bypassing.enemy_player_script.Current_wp.prev_waypoint.tangential_v * prev_wp_coef + enemy_bypassing.enemy_player_script.Current_wp.tangential_v * next_wp_coef;
			local_v.Normalize();
  		    Vector3 local_v_right = Vector3.Cross(local_v, Vector3.up).normalized;
		    Vector3 local_v_left = Vector3.Cross(local_v, Vector3.down).normalized;
	  
            // The rays start 1 m above the enemy and bypass_distance to either side of it.
            Vector3 enemy_pos_delta_y = enemy_bypassing.enemy_gameobject.transform.position + Vector3.up;
	        RaycastHit hit_raycast;
			// A side with no barrier hit within 50 m also stays at -1, so it counts as unusable.
			float distance_right = -1; // -1 means in forward direction there is another car that prevent us to go there 
			Vector3 hit_barier_right = new Vector3(0,0,0);
			float distance_left = -1; // -1 means in forward direction there is another car that prevent us to go there 
			Vector3 hit_barier_left = new Vector3(0,0,0);
			Vector3 enemy_pos_right = enemy_pos_delta_y + local_v_right * bypass_distance;
			Vector3 enemy_pos_left = enemy_pos_delta_y + local_v_left * bypass_distance;
            if (Physics.Raycast(enemy_pos_right, local_v_right, out hit_raycast, 50, raycast_layer_mask))
            {
				// Barrier point pulled back toward the enemy by space_required. The side is usable
				// only if the ray hit at least 3 m from its start.
				hit_barier_right = hit_raycast.point + local_v_left * space_required;
				if ((enemy_pos_right - hit_raycast.point).sqrMagnitude < (local_v_left * space_required).sqrMagnitude) // not enought space
				   distance_right = -1;
				else
			       distance_right = (enemy_pos_right - hit_barier_right).sqrMagnitude; // because car can be not on one same vertical coordinate as enemy
            }
            if (Physics.Raycast(enemy_pos_left, local_v_left, out hit_raycast, 50, raycast_layer_mask))
            {
				hit_barier_left = hit_raycast.point + local_v_right * space_required;
			    if ((enemy_pos_left - hit_raycast.point).sqrMagnitude < (local_v_right * space_required).sqrMagnitude) // not enought space
				   distance_left = -1;
				else
			       distance_left = (enemy_pos_left - hit_barier_left).sqrMagnitude; // because car can be not on one same vertical coordinate as enemy
            }
			// possible variants for steer
			if (distance_right < 0 && distance_left < 0) // no place for bypass car - remain steer to main wp - on right or left side of track as possible
			{
				touch_steer = false;
			}
			else
			{
			   Vector3 ptOfIntersection_enemy_car;
			   Vector3 target_wp_pos;

			   target_wp_pos = Vector3.zero;
			   if (smooth_wp_flag)
			   {
                  target_wp_pos = smooth_wp;
			   }
	           else
			      target_wp_pos = ai.player_script.Current_wp.position;
			
			   Vector3 possible_steer_point = Vector3.zero;
			   int possible_chosen_side = 0; // -1 - left, 1 - right
			   // determine steer point to enemy car
			   if (ai.LineIntersection(ai.transform.position, target_wp_pos, enemy_pos_delta_y, enemy_pos_delta_y + local_v_right, out ptOfIntersection_enemy_car))
		       {
				  bool side_found = false;
  			      if (distance_right > 0) // possible steer
				  {
				     if ((ptOfIntersection_enemy_car - enemy_pos_right).sqrMagnitude < distance_right)
					 {
					   if ((ptOfIntersection_enemy_car - hit_barier_right).sqrMagnitude < distance_right)
					   {
				          touch_steer = true;
			              side_found = true;
					      // The right-hand gap is labelled -1 and the left-hand gap 1, the
					      // opposite of the comment above. Side comparisons depend only on these
					      // labels staying consistent.
					      possible_chosen_side = -1;
					      possible_steer_point = ptOfIntersection_enemy_car - enemy_pos_delta_y + enemy_waypoint_dir * bypass_forward_shift;
						  if (chosen_side == 0)
					          chosen_side = -1;
					   }
				     }
				   }
				   if (!side_found && distance_left > 0) 
				   {
					  if ((ptOfIntersection_enemy_car - enemy_pos_left).sqrMagnitude < distance_left)
					  {
					    if ((ptOfIntersection_enemy_car - hit_barier_left).sqrMagnitude < distance_left)
					    {		
				           touch_steer = true;
			               side_found = true;
						   possible_chosen_side = 1;
					       possible_steer_point = ptOfIntersection_enemy_car - enemy_pos_delta_y + enemy_waypoint_dir * bypass_forward_shift;
						   if (chosen_side == 0)
					           chosen_side = 1;
					    }
				     }
				   }
				   if (!side_found) // car doesn't face enemy car - so go to main wp
				   {
					  // 10000 works as "no candidate". If nothing beats it, touch_steer and the
					  // steer point keep their values from the previous update.
					  float min_dist_sqr = 10000.0f;
					  float atemp_dist_sqr;
					  float temp_dist_sqr_left = 0;
					  float temp_dist_sqr_right = 0;
					  Vector3 possible_steer_point_local = new Vector3(0,0,0);
					  Vector3 possible_steer_point_local_backup = new Vector3(0,0,0);
  			          if (distance_right > 0) // possible steer
					  {
		                  atemp_dist_sqr = (enemy_pos_right - ptOfIntersection_enemy_car).sqrMagnitude;
						  temp_dist_sqr_right = atemp_dist_sqr;
                          if (atemp_dist_sqr < min_dist_sqr)
						  {
                           min_dist_sqr = atemp_dist_sqr;
						   possible_steer_point_local = enemy_pos_right;
						   if (chosen_side == 0)
					          chosen_side = - 1;
						   possible_chosen_side = -1;
						  }
						  atemp_dist_sqr = (hit_barier_right - ptOfIntersection_enemy_car).sqrMagnitude;
						  if (atemp_dist_sqr < temp_dist_sqr_right)
						    temp_dist_sqr_right = atemp_dist_sqr;
						  if (atemp_dist_sqr < min_dist_sqr)
						  {
						   min_dist_sqr = atemp_dist_sqr;
                           possible_steer_point_local = hit_barier_right;
						   if (chosen_side == 0)
					          chosen_side = - 1;
						   possible_chosen_side = -1;
						  }
						  if (chosen_side == -1)
						     possible_steer_point_local_backup = possible_steer_point_local;
					  }
  			          if (distance_left > 0) // possible steer
					  {
		                  atemp_dist_sqr = (enemy_pos_left - ptOfIntersection_enemy_car).sqrMagnitude;
						  temp_dist_sqr_left = atemp_dist_sqr;
                          if (atemp_dist_sqr < min_dist_sqr)
						  {
						   min_dist_sqr = atemp_dist_sqr;
						   possible_steer_point_local = enemy_pos_left;
						   if (chosen_side == 0)
					          chosen_side = 1;
						   possible_chosen_side = 1;
						  }
						  atemp_dist_sqr = (hit_barier_left - ptOfIntersection_enemy_car).sqrMagnitude;
						  if (atemp_dist_sqr < temp_dist_sqr_left)
						    temp_dist_sqr_left = atemp_dist_sqr;
						  if (atemp_dist_sqr < min_dist_sqr)
						  {
						   min_dist_sqr = atemp_dist_sqr;
                           possible_steer_point_local = hit_barier_left;
						   if (chosen_side == 0)
					          chosen_side = 1;
						   possible_chosen_side = 1;
						  }
						  if (chosen_side == 1)
						    possible_steer_point_local_backup = possible_steer_point_local;
					  }
					  if (distance_right > 0 && distance_left > 0)
					  {
					     float abs_left_right = Mathf.Abs(temp_dist_sqr_left - temp_dist_sqr_right);
						 // When both sides are usable and their squared distances differ by less
						 // than prevent_side_change_dist, the previously chosen side is kept to
						 // stop flip-flopping.
						 if (abs_left_right < prevent_side_change_dist && possible_chosen_side != chosen_side)
						 {
						    possible_chosen_side = chosen_side;
							possible_steer_point_local = possible_steer_point_local_backup;
						 }
					  }

					  if (min_dist_sqr < 10000.0f)
					  {
						 touch_steer = true;
					     possible_steer_point = possible_steer_point_local - enemy_pos_delta_y + enemy_waypoint_dir * bypass_forward_shift;
					  }
				  }
			   }
			   // With no usable side found this update, the old steer point is kept.
			   if (possible_chosen_side != 0)
			   if (possible_chosen_side == chosen_side)
			   {
			         delta_distance_bypassing = possible_steer_point;
			   }
		           else
				   if (possible_chosen_side != chosen_side)
				   {
				    // The side may only change while the car is more than sqrt(40), about 6.3 m,
				    // from the current steer point. Closer than that, the old offset is kept.
				    if ((ai.transform.position - (enemy_bypassing.enemy_gameobject.transform.position + Vector3.up + delta_distance_bypassing)).sqrMagnitude > min_distance_to_switch_side_sqr) // because if we're too close to enemy, we cannot swith side
					{
				      delta_distance_bypassing = possible_steer_point;
			          chosen_side = possible_chosen_side;
					}
					else
				    { // so we leave steer on previous chosen_side while we are close to enemy
					}
		           }
			}
		 }
	  }
      float steer = 0;
      if (touch_steer)
      {
	     steer_point = enemy_bypassing.enemy_gameobject.transform.position + Vector3.up + delta_distance_bypassing;
	     steer = ai.SteerToPosition(steer_point);
      }
      else
	       steer = ai.steer;
	  return steer;
   }
}
