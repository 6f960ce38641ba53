using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// One node of the closed waypoint ring that computer-driven cars follow. Speeds are in m/s.
/// </summary>
public class TrackWaypoint
{
    public TrackWaypoint next_waypoint;
    public TrackWaypoint prev_waypoint;
    public float dist_to_next_wp;
    public float dist_to_finish_line;

    public string name;
    // The position of the waypoint in the world
    public Vector3 position;
    // Tangential direction to the track
    public Vector3 tangential_v;
    // Perpendicular direction to the track
    public Vector3 perpendicular_v;
    // Point on the left barrier in perpendicular_v line
    public Vector3 left_barrier_p;
    // Point on the right barrier in perpendicular_v line
    public Vector3 right_barrier_p;
    // save - punkt wyprostowany aby ai trasa bardziej przewidywalna
    public Vector3 left_barrier_p_save;
    // save - punkt wyprostowany aby ai trasa bardziej przewidywalna
    public Vector3 right_barrier_p_save;
    /// <summary>
    /// Distances from the waypoint to the inset barrier points.
    /// </summary>
    public float dist_to_l_barrier_p_save;
    public float dist_to_r_barrier_p_save;

    public float dist_between_barrier_p;

    // zwalniaj aby dolecieć do tej prędkości
    public float slow_to_speed;
    public float slow_to_speed_when_bypass;
    public float start_slow_down_dist_sqr;
    public float start_slow_down_high_speed_dist_sqr;
    public float high_speed_val_for_slow_down_sqr;
    public int order;
    // after after overshooting this wp, wait some seconds
    public float wait_to_reset;

    // ai behaviour
    public bool allow_bypass;
    public bool allow_shoot_rocket;
    public bool allow_drop_mine;
    public bool allow_use_nos;
    public bool allow_use_jump_pneumatics;
    public bool reset_on_next_wp;
    public bool steer_to_next_wp;
    public bool equal_ai_chances;
    

}   

public class TrackDataScript : MonoBehaviour {
	public List<TrackWaypoint> waypoints = new List<TrackWaypoint>();
	public float min_wp_dist_from_barrier = 3f;

	public bool debug_mode;
	public float debug_update_period = 1f;
	private float debug_update_last_time;

	public float default_lap_time;

	static public float track_lenght_from_wp = 0;

	/// <summary>
	/// Builds the ring: sorts child waypoints by order, drops each onto the road, links them in a
	/// loop, then works out directions, barrier points and distances.
	/// </summary>
	void Awake()
	{
		{
			TrackWaypoint last_wp = null;
			TrackWaypoint first_wp = null;

			// Each child must carry a WaypointScript; ordering depends on it.
			foreach(Transform child in transform.Cast<Transform>().OrderBy(t=>t.gameObject.GetComponent<WaypointScript>().order))
			{
				TrackWaypoint new_wp = new TrackWaypoint();
				WaypointScript wp_script = child.gameObject.GetComponent<WaypointScript>();

				// get position of waypoint (close to road)
				RaycastHit rh;
				Vector3 position = child.position;
				// Puts the waypoint 2 units above the surface below it; without a hit the child
				// position is kept.
				if(Physics.Raycast(child.position, Vector3.down, out rh, 1000f))
				{
					position = rh.point;
					position.y += 2f;
				}

				// set waypoint data
				new_wp.position = position;
				new_wp.name = child.name;
				new_wp.order = wp_script.order;
				new_wp.wait_to_reset = wp_script.wait_to_reset;
				// Values entered in km/h become m/s, e.g. 72 km/h gives 20 m/s.
				new_wp.slow_to_speed = wp_script.slow_to_speed_kmh / 3.6f;
				new_wp.slow_to_speed_when_bypass = wp_script.slow_to_speed_when_bypass_kmh / 3.6f;

				new_wp.start_slow_down_dist_sqr = wp_script.start_slow_down_dist * wp_script.start_slow_down_dist;
				new_wp.start_slow_down_high_speed_dist_sqr = wp_script.start_slow_down_high_speed_dist * wp_script.start_slow_down_high_speed_dist;
				// Squared and converted in one step, e.g. 36 km/h gives 100 (m/s squared).
				new_wp.high_speed_val_for_slow_down_sqr = wp_script.high_speed_val_for_slow_down_kmh * wp_script.high_speed_val_for_slow_down_kmh / 3.6f / 3.6f;

                // behaviour settings
                new_wp.allow_bypass = wp_script.allow_bypass;
                new_wp.allow_shoot_rocket = wp_script.allow_shoot_rocket;
                new_wp.allow_drop_mine = wp_script.allow_drop_mine;
                new_wp.allow_use_nos = wp_script.allow_use_nos;
                new_wp.allow_use_jump_pneumatics = wp_script.allow_use_jump_pneumatics;
                new_wp.reset_on_next_wp = wp_script.reset_on_next_wp;
                new_wp.steer_to_next_wp = wp_script.steer_to_next_wp;
                new_wp.equal_ai_chances = wp_script.equal_ai_chances;

				// save waypoint in list
				waypoints.Add(new_wp);

				// link with prev waypoint
				if(last_wp != null)
				{
					last_wp.next_waypoint = new_wp;
					new_wp.prev_waypoint = last_wp;
				}

				last_wp = new_wp;
			}
			// link first with last waypoint
			waypoints[waypoints.Count - 1].next_waypoint = waypoints[0];
			waypoints[0].prev_waypoint = waypoints[waypoints.Count-1];
		}

		// get tangential with prev and next waypoint data
		foreach(TrackWaypoint current_wp in waypoints)
		{
			Vector3 v1 = current_wp.position - current_wp.prev_waypoint.position;
			Vector3 v2 = current_wp.next_waypoint.position - current_wp.position;

			// average those two velocities
			Vector3 average_v = v1 + v2;
			average_v.Normalize();
			current_wp.tangential_v = average_v;
		}

		// calculate perpendicular_v current_wp and barrier points
		foreach(TrackWaypoint current_wp in waypoints)
		{
			// Cross of tangent and up points to the left of travel, which is why this ray finds
			// the left barrier.
			Vector3 perpendicular = Vector3.Cross(current_wp.tangential_v, Vector3.up);
			perpendicular.Normalize();
			current_wp.perpendicular_v = perpendicular;

			// left barrier
			RaycastHit rh;
			// left hw barrier
			if(Physics.Raycast(current_wp.position, current_wp.perpendicular_v, out rh, 1000f))
			{
				current_wp.left_barrier_p = rh.point;
				// check if too small distance
				if((current_wp.left_barrier_p - current_wp.position).magnitude < min_wp_dist_from_barrier)
					Debug.LogError("Za mało miejsca z lewej strony dla wp: " + current_wp.order.ToString() + " ,dist: " + (current_wp.left_barrier_p - current_wp.position).magnitude.ToString());
				
				Vector3 dir = current_wp.left_barrier_p - current_wp.position;
				dir.Normalize();
				// The save point lies min_wp_dist_from_barrier inside the barrier so the
				// computer-driven line stays off the wall.
				current_wp.left_barrier_p_save = current_wp.left_barrier_p - dir * min_wp_dist_from_barrier;
				current_wp.dist_to_l_barrier_p_save = (current_wp.left_barrier_p_save - current_wp.position).magnitude;
			}
			else
			{
				Debug.LogError("Błąd nie znaleziono lewego punktu na barierze z rzutowania waypointu - skoryguj waypoint: " + current_wp.name);
			}

			// right barrier
			if(Physics.Raycast(current_wp.position, -current_wp.perpendicular_v, out rh, 1000f))
			{
				current_wp.right_barrier_p = rh.point;
				// check if too small distance
				if((current_wp.right_barrier_p - current_wp.position).magnitude < min_wp_dist_from_barrier)
					Debug.LogError("Za mało miejsca z prawej strony dla wp: " + current_wp.order.ToString() + " ,dist: " + (current_wp.right_barrier_p - current_wp.position).magnitude.ToString());
				
				Vector3 dir = current_wp.right_barrier_p - current_wp.position;
				dir.Normalize();
				current_wp.right_barrier_p_save = current_wp.right_barrier_p - dir * min_wp_dist_from_barrier;
				current_wp.dist_to_r_barrier_p_save = (current_wp.right_barrier_p_save - current_wp.position).magnitude;
			}
			else
			{
				Debug.LogError("Błąd nie znaleziono prawego punktu na barierze z rzutowania waypointu - skoryguj waypoint: " + current_wp.name);
			}

			// distance between two confirmed barrier points
			current_wp.dist_between_barrier_p = (current_wp.left_barrier_p - current_wp.right_barrier_p).magnitude;
		}

		track_lenght_from_wp = 0f;
		// laczna ilosc punktow + kalkulacja odleglosci od liniie mety i od aktualnego waypointu
		foreach(TrackWaypoint current_wp in waypoints)
		{
			current_wp.dist_to_next_wp = (current_wp.position - current_wp.next_waypoint.position).magnitude;

			// trzeba pamiętać, że przy pierwszym punkcie odleglosc jest do linii mety i w innej odleglosci
			if(current_wp == waypoints[0])
			{
				current_wp.dist_to_finish_line = (GameObject.FindWithTag("finish_line").transform.position - current_wp.position).magnitude;
				track_lenght_from_wp += current_wp.dist_to_next_wp;
				track_lenght_from_wp += current_wp.dist_to_finish_line;
			}
			else 
			{
				current_wp.dist_to_finish_line = current_wp.prev_waypoint.dist_to_finish_line + current_wp.prev_waypoint.dist_to_next_wp;

				// This treats order values as running from 1 to Count; the last waypoint closes
				// the lap at the finish line instead of waypoint 0.
				if(current_wp.order == waypoints.Count)
				{
					track_lenght_from_wp += (GameObject.FindWithTag("finish_line").transform.position - current_wp.position).magnitude;
				}
				else
				{
					track_lenght_from_wp += current_wp.dist_to_next_wp;
				}
			}
		}
		
		if(default_lap_time == 0f)
			Debug.LogError("Ustaw czas w zm default_lap_time w TrackDataScript");
	}
}
