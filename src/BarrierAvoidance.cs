/*
 * Detects the car nearly stopped with something just ahead, then backs it toward a temporary point
 * behind it at full reverse, taking both steer and throttle at priority 10. Detection runs at most
 * every 0.5 seconds. Release checks run at most every 0.2 seconds and never within 0.5 seconds of
 * activation. The manoeuvre ends after 4 seconds, near the point, when reversing past it, or when
 * the track segment ahead is in clear sight.
 */
using UnityEngine;
public class BarrierAvoidance : Task
{
	public float check_barrier_hit_period = 0.5f;

	/// <summary>
	/// Squared, so the car must be under 3 units per second for a hit to count.
	/// </summary>
	public float hit_speed_test_sqr = 9f;

	public float check_vector_hit_length = 3f;

	public float retract_v_length = 9f;

	public float retract_v_angle = 30f;

	/// <summary>
	/// Squared radius, about 3.46 units, within which the temporary point counts as reached.
	/// </summary>
	public float radius_temp_wp_sqr = 12f;

	private float deactivation_period = 0.2f;

	private float min_duration = 0.5f;

	private float max_active_time = 4f;

	private float deactivation_time;

	private float check_barrier_hit_time;

	private float activated_time;

	private float cross_check_delta_time = 0.2f;

	private int cross_check_layer_mask = 2048;

	private Vector3 temp_wp;

	private float cross_check_time;

	public BarrierAvoidance(AIScript _ai)
		: base(_ai)
	{
		action_steer = true;
		action_throttle = true;
		handle_steer_priority = 10;
		handle_throttle_priority = 10;
	}

	public override bool CheckActivation()
	{
		if (check_barrier_hit_time + check_barrier_hit_period < Time.time)
		{
			check_barrier_hit_time = Time.time;
			if (ai.m_car.GetComponent<Rigidbody>().velocity.sqrMagnitude < hit_speed_test_sqr && ai.CheckFrontCollision(check_vector_hit_length))
			{
				ai.player_script.Localize();
				// The point lies 9 units straight behind the car, turned 30 degrees about the
				// vertical, with a sign that follows the sign of the angle to the current
				// waypoint.
				Vector3 retract = -ai.m_car.transform.forward.normalized * retract_v_length;
				float angleToTarget = ai.player_script.GetAngleToTarget(ai.player_script.Current_wp.position);
				retract = ((angleToTarget >= 0f) ? (Quaternion.AngleAxis(retract_v_angle, Vector3.up) * retract) : (Quaternion.AngleAxis(0f - retract_v_angle, Vector3.up) * retract));
				retract = ai.m_car.transform.position + retract;
				temp_wp = retract;
				// Stores the expiry time; the start time is recovered later as activated_time
				// minus max_active_time.
				activated_time = Time.time + max_active_time;
				return true;
			}
		}
		return false;
	}

	public override bool CheckDeactivation()
	{
		if (Time.time < deactivation_time)
		{
			return false;
		}
		deactivation_time = Time.time + deactivation_period;
		if (Time.time - (activated_time - max_active_time) < min_duration)
		{
			return false;
		}
		if (Time.time > activated_time)
		{
			return true;
		}
		Vector3 toTempWp = ai.m_car.transform.position - temp_wp;
		toTempWp.y = 0f;
		// Ends near the point, or when the car is reversing yet moving away from the point.
		if (toTempWp.sqrMagnitude < radius_temp_wp_sqr || (ai.CheckSpeedToPoint(temp_wp) < 0f && ai.GetForwardSpeed() < 0f))
		{
			ai.player_script.Localize();
			return true;
		}
		if (Time.time > cross_check_time)
		{
			cross_check_time = Time.time + cross_check_delta_time;
			Vector3 intersection;
			// Casts 50 units along the car's forward and intersects that line with the current
			// waypoint segment. The hit counts only if it is closer to each endpoint than the
			// segment's length, and the manoeuvre ends if nothing on the scan layer blocks the
			// line to it.
			if (ai.LineIntersection(ai.transform.position, ai.transform.position + ai.player_script.transform.forward * 50f, ai.player_script.Current_wp.position, ai.player_script.Current_wp.next_waypoint.position, out intersection))
			{
				TrackWaypoint currentWp = ai.player_script.Current_wp;
				TrackWaypoint nextWp = ai.player_script.Current_wp.next_waypoint;
				float segmentLengthSqr = (currentWp.position - nextWp.position).sqrMagnitude;
				if ((currentWp.position - intersection).sqrMagnitude < segmentLengthSqr && (nextWp.position - intersection).sqrMagnitude < segmentLengthSqr)
				{
					RaycastHit hitInfo;
					if (!Physics.Linecast(ai.transform.position, intersection, out hitInfo, cross_check_layer_mask))
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	public override float HandleSteer()
	{
		return ai.SteerBackwardToPosition(temp_wp);
	}

	public override float HandleThrottle()
	{
		// Full negative demand, which SendInput turns into reverse drive once the car is slow.
		return -1f;
	}
}
