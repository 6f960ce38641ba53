/*
 * Task that steers the car toward its current waypoint and asks for slowing before sharp ones, at
 * priority 3 for both steering and throttle. Activation and each waypoint change pick a steer
 * point shifted sideways toward the waypoint's barriers. HandleSteer may replace it with a
 * smoothed point where the car's velocity line crosses the segment to the next waypoint, kept
 * until the waypoint changes. HandleThrottle configures the maintain-speed task for braking.
 */
using UnityEngine;

public class DriveToMainWP : Task 
{    // class that makes car drive to the current waypoint
   public float smooth_start_distance_sqr = 2500.0f; // 50 M
   public float smooth_wp_period = 0.2f;
   private int wp_smooth_layer_mask = 1 << 11;
   public float randomize_wp_position = 0.3f;
   TrackWaypoint current_waypoint;
   /// <summary>
   /// Waypoint the last slow-down was requested for, so one waypoint cannot re-trigger it until
   /// another waypoint does.
   /// </summary>
   TrackWaypoint slowed_down_to_wp;
   public bool smooth_wp_flag;
   private Vector3 smooth_wp;
   private float smooth_wp_time;

   private Vector3 steer_point;
   public float steer_value;
   
   public DriveToMainWP(AIScript _ai) : base(_ai) 
   {
	  action_steer = true;
      action_throttle = true;
	  handle_steer_priority = 3;
	  handle_throttle_priority = 3;
   }
   
   public override bool CheckActivation()
   {
	  current_waypoint = ai.player_script.Current_wp;
      if (! current_waypoint.steer_to_next_wp)
	     steer_point = RandomizeWaypointPosition(current_waypoint);
      else
	     steer_point = RandomizeWaypointPosition(current_waypoint.next_waypoint);
      // Always activates, and CheckDeactivation never returns true, so this task stays active.
      return true;
   }
   
   public override bool CheckDeactivation()
   {
	 if (current_waypoint != ai.player_script.Current_wp)
	 {
        current_waypoint = ai.player_script.Current_wp;
        smooth_wp_flag = false;
        if (! current_waypoint.steer_to_next_wp)
	      steer_point = RandomizeWaypointPosition(current_waypoint);
        else
	      steer_point = RandomizeWaypointPosition(current_waypoint.next_waypoint);
	 }
	 return false; 
   }

   private Vector3 RandomizeWaypointPosition(TrackWaypoint wp)	
   {
	  Vector3 ret_pos = new Vector3(0,0,0);
      // Float Random.Range can return either bound. For example, -0.2 moves the point toward the
      // left barrier by 20% of the saved left-barrier distance, 0.2 moves it the same share toward
      // the right, and exactly 0 leaves it on the waypoint.
      float dist_coef = Random.Range(-randomize_wp_position, randomize_wp_position);
	  if (dist_coef < 0)
	  {
         dist_coef = - dist_coef;
		 ret_pos = wp.position + wp.dist_to_l_barrier_p_save * dist_coef * (wp.left_barrier_p_save - wp.position).normalized;
	  }
	  else
         ret_pos = wp.position + wp.dist_to_r_barrier_p_save * dist_coef * (wp.right_barrier_p_save - wp.position).normalized;

	  return ret_pos;
   }

   public override float HandleSteer()
   {
          // smooth wp if car goes near next wp - but only if it is NOT navigated to next_wp
      float steer = 0.0f;
	  // The search runs at most every smooth_wp_period seconds and stops once a point is found;
	  // CheckDeactivation clears the flag on a new waypoint.
	  if (Time.time > smooth_wp_time && ! smooth_wp_flag && ! current_waypoint.steer_to_next_wp)
	  {
         smooth_wp_time = Time.time + smooth_wp_period;
	     if (ai.rigidbody.velocity.sqrMagnitude > 0) // if not spinning 
		 if ((ai.transform.position - current_waypoint.position).sqrMagnitude  < smooth_start_distance_sqr)
		 {
	        Vector3 ptOfIntersection;
			// Crosses the line from the car to its position after 10 seconds at current velocity
			// with the line from the current to the next waypoint.
			if (ai.LineIntersection(ai.transform.position, ai.transform.position + ai.rigidbody.velocity * 10.0f, current_waypoint.position, current_waypoint.next_waypoint.position, out ptOfIntersection)) 
			{
               TrackWaypoint wp_a = current_waypoint;
               TrackWaypoint wp_b = current_waypoint.next_waypoint; // wp_a - --> - WP_B
               
               float wp_len = (wp_a.position - wp_b.position).sqrMagnitude;
			   // Keeps the crossing within one segment length of both waypoints; the linecast then
			   // rejects it if layer 11 geometry lies between car and point.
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
	  if (smooth_wp_flag)
	      steer = ai.SteerToPosition(smooth_wp);
      else
          steer = ai.SteerToPosition(steer_point);
	  steer_value = steer;
      return steer;
   }
   
   public override float HandleThrottle()
   {
      // slow down for sharp waypoint
      if (current_waypoint.slow_to_speed != 0.0f && current_waypoint != slowed_down_to_wp)
	  {
         Vector2 dist_v;
         dist_v.x = current_waypoint.position.x - ai.m_car.transform.position.x;
         dist_v.y = current_waypoint.position.z - ai.m_car.transform.position.z;
         // Distances are measured in the horizontal plane. The second case starts braking from
         // farther away when squared speed exceeds the waypoint's high-speed threshold, and is off
         // when that threshold is 0.
         if (dist_v.sqrMagnitude < current_waypoint.start_slow_down_dist_sqr || (current_waypoint.high_speed_val_for_slow_down_sqr != 0.0f && dist_v.sqrMagnitude < current_waypoint.start_slow_down_high_speed_dist_sqr && ai.rigidbody.velocity.sqrMagnitude > current_waypoint.high_speed_val_for_slow_down_sqr))
		 {
			 // A separate nonzero target speed applies while BypassCar holds steering.
			 if (current_waypoint.slow_to_speed_when_bypass != 0.0f && ai.GetCurrentSteerTask().GetType() == typeof(BypassCar))// bypass
				 ai.maintain_speed_task.speed = current_waypoint.slow_to_speed_when_bypass;
			 else
                ai.maintain_speed_task.speed = current_waypoint.slow_to_speed;
            ai.maintain_speed_task.deactivate_on_speed_achieved = true;
		    ai.maintain_speed_task.only_slow_down = true;
			ai.maintain_speed_task.activate_from_outside = true;
			slowed_down_to_wp = current_waypoint;
         }
      }
      // Returns full throttle regardless; any slowing comes from the maintain-speed task
      // configured above.
      return 1.0f; 
   }
}
