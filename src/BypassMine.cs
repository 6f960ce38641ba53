using UnityEngine;

/// <summary>
/// Steering task that passes the nearest armed mine ahead on the side with room. Priority 8 is the
/// highest of these three tasks.
/// </summary>
public class BypassMine : Task 
{    // class that enables car to bypass mines
   public float smooth_start_distance_sqr = 2500.0f; // 50 M
   public float smooth_wp_period = 0.2f;
   private int wp_smooth_layer_mask = 1 << 11;
   public float dist_to_mine_check_sqr = 2500.0f;
   TrackWaypoint current_waypoint;
   public bool smooth_wp_flag;
   private Vector3 smooth_wp;
   private float smooth_wp_time;
   private float check_activation_time;
   private float check_calculation_time;
   private float check_activation_period = 0.3f;
   private float check_calculation_period = 0.3f;
   private float check_deactivation_period = 0.05f;
   private float check_deactivation_time;
   private float required_speed_activation = 5.0f;
   private float space_required = 3.0f;
   private float bypass_distance = 2.0f;

   private MineScript choosen_mine;
   private Vector3 steer_point = new Vector3(0,0,0);
   private MineScript mine_bypassing; // car avoiding this mine
   private float is_front_angle = 15;
   private float bypass_forward_shift;
   private float deactivation_distance_to_steer_point_sqr = 4.0f;
   private int raycast_layer_mask = 1 << 11;
   private float delta_time_speed = 0.1f; // is used to determine where is steer_point in near time
   private int chosen_side = 0;
   private float space_l;
   private float space_r;
   
   public BypassMine(AIScript _ai) : base(_ai) 
   {
	  action_steer = true;
	  handle_steer_priority = 8;
   }
   
   public override bool CheckActivation()
   {
      if (Time.time < check_activation_time)
	     return false;
      check_activation_time = Time.time + check_activation_period;
      if (!ai.m_grounded) // turn off when car jumps
	     return false;
	  if (ai.GetForwardSpeed() < required_speed_activation) // turn off when low speed
	     return false;
	  // find the nearest mine in front of the car - we only need to know to which side we should incline
	  float min_dist_first = float.PositiveInfinity;
	  choosen_mine = null;
	  foreach (MineScript mine in AIScript.activated_mines)
	  {
	     float dist_sqr = (ai.transform.position - mine.transform.position).sqrMagnitude;
		 if (dist_sqr < dist_to_mine_check_sqr && dist_sqr < min_dist_first)
		 {
	        Vector3 vel_xz = ai.rigidbody.velocity;
	        vel_xz.y = 0;
	        float angle_to_mine = GetAngleToVector(vel_xz, mine.transform.position - ai.transform.position);
            if (angle_to_mine > - is_front_angle && angle_to_mine < is_front_angle)
			{
			    min_dist_first = dist_sqr;
			    choosen_mine = mine;
			}   
		 }		 
	  }	 
      if (choosen_mine == null)
         return false;  
      RaycastHit hit;
      // A mine hidden behind layer-11 geometry is ignored.
      if (Physics.Linecast(ai.player_script.center_of_mass.position, choosen_mine.transform.position, out hit, raycast_layer_mask))
      {
         return false;
      }
	  current_waypoint = ai.player_script.Current_wp;
	  CalculateSmoothWp(); // this is not neccessary but maybe it can help us - bacause when smoothing the car should have enough place to go to wp and not hurt other cars

      // then we can choose direction
	  choosen_mine.CalculateDistDoTrackSidesFromCarDirection(ai.rigidbody.velocity.normalized);
	  float space_left = choosen_mine.space_left;
	  float space_right = choosen_mine.space_right;
	  // These values are cached and reused by HandleSteer.
	  space_l = space_left;
      space_r = space_right	;
      if (space_left < 0 && space_right < 0) // no place for bypass - interpret it like not activated
         return false; 
      return CalculateSteerPoint(space_left, space_right);
   }
   
   private void CalculateSmoothWp()
   {
	  current_waypoint = ai.player_script.Current_wp;

      if (ai.rigidbody.velocity.sqrMagnitude > 0) // if not spinning 
	  if ((ai.transform.position - current_waypoint.position).sqrMagnitude  < smooth_start_distance_sqr)
	  {
	        Debug.DrawLine(ai.transform.position, ai.transform.position + ai.rigidbody.velocity * 100.0f, Color.blue);
	        Debug.DrawLine(current_waypoint.position, current_waypoint.next_waypoint.position, Color.red);
	        Vector3 ptOfIntersection;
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
					   return;
                    }
			   }
			}
		}
		smooth_wp_flag = false;
   }
   
   /// <summary>
   /// False when the path line does not intersect the mine line or no side is usable; steer_point
   /// then keeps its value.
   /// </summary>
   private bool CalculateSteerPoint(float space_left, float space_right)
   {
      Vector3 ptOfIntersection;
	  Vector3 target_wp_pos = Vector3.zero;
	  if (smooth_wp_flag)
	  {
          target_wp_pos = smooth_wp;
	  }
	  else
	     target_wp_pos = ai.player_script.Current_wp.position;
	  Vector3 steer_point = Vector3.zero;
	  bool steer_point_found = false;
	  // The space values are compared against squared distances, so they act as squared lengths.
	  if (ai.LineIntersection(ai.transform.position, target_wp_pos, choosen_mine.transform.position, choosen_mine.left_hit, out ptOfIntersection))
      {
  		 if (space_left > 0) // possible steer
		 {
		    if ((ptOfIntersection - choosen_mine.vect_pos_l).sqrMagnitude < space_left)
			{
				if ((ptOfIntersection - choosen_mine.left_hit).sqrMagnitude < space_left)
				{
			      steer_point_found = true;
				  steer_point = ptOfIntersection;
				  if (chosen_side == 0)
					  chosen_side = -1;
				}
			}
		}
		if (!steer_point_found && space_right > 0) 
		{
		    if ((ptOfIntersection - choosen_mine.vect_pos_r).sqrMagnitude < space_right)
			{
				if ((ptOfIntersection - choosen_mine.right_hit).sqrMagnitude < space_right)
				{			  
			      steer_point_found = true;
				  steer_point = ptOfIntersection;
				  if (chosen_side == 0)
					  chosen_side = 1;
				}
			}
		}
		if (!steer_point_found) // car doesn't face the mine - so go to the nearest free point
		{
			float min_dist_sqr = 10000.0f;
			float atemp_dist_sqr;
			Vector3 possible_steer_point = new Vector3(0,0,0);
  			if (space_left > 0) // possible steer
			{
		         atemp_dist_sqr = (choosen_mine.vect_pos_l - ptOfIntersection).sqrMagnitude;
				 if (atemp_dist_sqr < min_dist_sqr)
				 {
				   min_dist_sqr = atemp_dist_sqr;
				   possible_steer_point = choosen_mine.vect_pos_l;
				   if (chosen_side == 0)
					  chosen_side = - 1;
				 }
				 atemp_dist_sqr = (choosen_mine.left_hit - ptOfIntersection).sqrMagnitude;
				 if (atemp_dist_sqr < min_dist_sqr)
				 {
				   min_dist_sqr = atemp_dist_sqr;
                   possible_steer_point = choosen_mine.left_hit;
				   if (chosen_side == 0)
					  chosen_side = - 1;
			     }
			 }
  			 if (space_right > 0) // possible steer
			 {
		     	 atemp_dist_sqr = (choosen_mine.vect_pos_r - ptOfIntersection).sqrMagnitude;
                 if (atemp_dist_sqr < min_dist_sqr)
				 {
				     min_dist_sqr = atemp_dist_sqr;
				     possible_steer_point = choosen_mine.vect_pos_r;
				     if (chosen_side == 0)
					   chosen_side = 1;
				 }
				 atemp_dist_sqr = (choosen_mine.right_hit - ptOfIntersection).sqrMagnitude;
				 if (atemp_dist_sqr < min_dist_sqr)
				 {
				     min_dist_sqr = atemp_dist_sqr;
                     possible_steer_point = choosen_mine.right_hit;
				     if (chosen_side == 0)
					   chosen_side = 1;
				 }
			 }
			 steer_point = possible_steer_point;
			 steer_point_found = min_dist_sqr < 10000.0f;
		}
	  }
	  if (steer_point_found)
	     this.steer_point = steer_point;
	  return steer_point_found;
   }
   
   public override bool CheckDeactivation()
   {
	  if (choosen_mine == null)
	    return true;
      if (current_waypoint != ai.player_script.Current_wp)
	  {
         current_waypoint = ai.player_script.Current_wp;
         smooth_wp_flag = false;
	  }
      if (Time.time < check_deactivation_time)
	     return false;
      check_deactivation_time = Time.time + check_deactivation_period;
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


   public override float HandleSteer()
   {
	 if (Time.time > check_calculation_time && choosen_mine != null)
	 {
		  // smooth wp if car goes near next wp
	     CalculateSmoothWp();	
         // then we can choose direction
	     choosen_mine.CalculateDistDoTrackSidesFromCarDirection(ai.rigidbody.velocity.normalized);
	     float space_left = choosen_mine.space_left;
	     float space_right = choosen_mine.space_right;
	     space_l = space_left;
	     space_r = space_right;
	     CalculateSteerPoint(space_l, space_r);
		 check_calculation_time = Time.time + check_calculation_period;
	 }
     return ai.SteerToPosition(steer_point); // but we think that our steer point is not so important
   }

   /// <summary>
   /// Returns an angle in degrees in [-180, 180]. The sign follows from the cross product's up
   /// component, and a parallel or zero vector gives 0.
   /// </summary>
   private float GetAngleToVector(Vector3 v1, Vector3 v2) // ret signed angle from v1 to v2 in the horizontal plane
   {
     Vector3 v3 = v2;
     v1.y = 0;
     v3.y = 0;
     float angle = Vector3.Angle(v1, v3);
	 Vector3 cross = Vector3.Cross(v3, v1);
	 float dot_up = Vector3.Dot(cross, Vector3.up);
     if (dot_up < 0)
	    angle = -angle;
     else if (dot_up > 0)
        angle = angle;
     else
        angle = 0;
     return angle;
   }
}
