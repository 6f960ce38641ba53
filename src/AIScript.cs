/*
 * Controls one car with no player input: each frame it ticks a list of Task objects, and whenever
 * any Tick reports a change it binds the steer and throttle handlers of the activated tasks with
 * the highest priorities. Those handlers feed delta_control, whose x is steer and whose y runs
 * from full reverse or brake at -1 to full throttle at 1. SendInput turns that pair into steer,
 * motor, brake and gear values on CarControl. Tasks call back into the public helpers here for
 * probes, speeds, steering toward points and line intersection. Start must run before Update,
 * since it caches the components and builds the task list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class AIScript : MonoBehaviour
{
	public delegate float HandleSteer();

	public delegate float HandleThrottle();

	private MainObjectScript m_script;

	[HideInInspector]
	public CarControl m_car;

	[HideInInspector]
	public CarSettings m_car_settings;

	private Vector3 temp_wp;

	private bool is_temp_wp;

	private TrackDataScript track_data;

	[HideInInspector]
	public float throttle;

	[HideInInspector]
	public float steer;

	private Vector2 delta_control;

	[HideInInspector]
	public int active_throttle_priority;

	[HideInInspector]
	public int active_steer_priority;

	private float speed_to_wp;

	/// <summary>
	/// 2048 is 1 &lt;&lt; 11, so the front probes only hit colliders on layer 11.
	/// </summary>
	private int scan_layer_mask = 2048;

	private bool doing_barrier_avoidance;

	/// <summary>
	/// Probe origins in the car's local space, 1.5 units to each side and 1 unit up;
	/// TransformDirection rotates them into world space before the casts.
	/// </summary>
	public Vector3 fl_straight_start_point = new Vector3(-1.5f, 1f, 0f);

	public Vector3 fr_straight_start_point = new Vector3(1.5f, 1f, 0f);

	/// <summary>
	/// Angle in degrees at which steering reaches full lock; smaller angles scale linearly, so 45
	/// gives 0.5 with the default of 90.
	/// </summary>
	public float full_steer_strength_angle = 90f;

	public float agressiveness = 0.5f;

	private List<Task> tasks = new List<Task>();

	public HandleSteer HandleSteerDelegate;

	public HandleThrottle HandleThrottleDelegate;

	private DriveToMainWP drive_to_wp_task;

	private BarrierAvoidance barrier_avoidance_task;

	public MaintainSpeed maintain_speed_task;

	private BypassCar bypass_car_task;

	private ShootRocket shoot_rocket_task;

	private DropMine drop_mine_task;

	private BypassMine bypass_mine_task;

	private UseNOS use_nos_task;

	private UseJumpPneumatics use_jump_pneumatics;

	[HideInInspector]
	public PlayerScript player_script;

	private Task current_steer_task;

	private Task current_throttle_task;

	private Material rear_light_material;

	private Color rear_light_off_color = new Color(0.235f, 0f, 0f);

	private Color rear_light_on_color = new Color(1f, 0f, 0f);

	private NitroScript nitro_script;

	/// <summary>
	/// Static, so the list is shared by every AI car in the scene.
	/// </summary>
	public static List<MineScript> activated_mines = new List<MineScript>();

	/// <summary>
	/// Used as a threshold for speeds and input sizes, and in the reverse-requires-stop path of
	/// SendInput against squared speed, where 0.2 means about 0.45 units per second.
	/// </summary>
	private static float GEARSPEEDMIN = 0.2f;

	[HideInInspector]
	public bool m_grounded = true;

	private void Awake()
	{
		nitro_script = base.gameObject.GetComponent<NitroScript>();
	}

	private void Start()
	{
		m_script = GameObject.FindWithTag("main_object").GetComponent<MainObjectScript>();
		player_script = base.gameObject.GetComponent<PlayerScript>();
		m_car = base.gameObject.GetComponent<CarControl>();
		m_car_settings = base.gameObject.GetComponent<CarSettings>();
		track_data = GameObject.FindWithTag("track_data").GetComponent<TrackDataScript>();
		Transform bodyTransform = base.transform.Find("sportCoupe/Body");
		Renderer bodyRenderer = bodyTransform.gameObject.GetComponent<Renderer>();
		// Renderer.materials returns this renderer's own material instances, so recoloring the
		// rear light at index 2 affects only this car.
		rear_light_material = bodyRenderer.materials[2];
		drive_to_wp_task = new DriveToMainWP(this);
		barrier_avoidance_task = new BarrierAvoidance(this);
		maintain_speed_task = new MaintainSpeed(this);
		bypass_car_task = new BypassCar(this);
		bypass_mine_task = new BypassMine(this);
		// Weapon tasks are built only when the store holds matching equipment; the same conditions
		// guard the Add calls below, so no null task enters the list.
		if (player_script.weapons_store_script.has_guidance_rocket_luncher || player_script.weapons_store_script.has_rocket_luncher)
		{
			shoot_rocket_task = new ShootRocket(this);
		}
		if (player_script.weapons_store_script.has_mine_ejector || player_script.weapons_store_script.has_enhanced_mine_ejector || player_script.weapons_store_script.has_timer_mine_ejector)
		{
			drop_mine_task = new DropMine(this);
		}
		if (player_script.weapons_store_script.nitro_upgrades > 0)
		{
			use_nos_task = new UseNOS(this);
		}
		if (player_script.weapons_store_script.has_jump_pneumatics)
		{
			use_jump_pneumatics = new UseJumpPneumatics(this, drive_to_wp_task);
		}
		// List order is tick order, and because UpdateActionsPriority keeps the first task on a
		// priority tie, earlier entries win ties.
		tasks.Add(drive_to_wp_task);
		tasks.Add(barrier_avoidance_task);
		tasks.Add(maintain_speed_task);
		tasks.Add(bypass_car_task);
		tasks.Add(bypass_mine_task);
		if (player_script.weapons_store_script.has_guidance_rocket_luncher || player_script.weapons_store_script.has_rocket_luncher)
		{
			tasks.Add(shoot_rocket_task);
		}
		if (player_script.weapons_store_script.has_mine_ejector || player_script.weapons_store_script.has_enhanced_mine_ejector || player_script.weapons_store_script.has_timer_mine_ejector)
		{
			tasks.Add(drop_mine_task);
		}
		if (player_script.weapons_store_script.nitro_upgrades > 0)
		{
			tasks.Add(use_nos_task);
		}
		if (player_script.weapons_store_script.has_jump_pneumatics)
		{
			tasks.Add(use_jump_pneumatics);
		}
	}

	private void Update()
	{
		if (MainObjectScript.m_script.debug_disable_ai)
		{
			return;
		}
		// brakeInput here still holds the value SendInput wrote on the previous frame, so the
		// light lags by one frame.
		if (m_car.brakeInput > 0f)
		{
			rear_light_material.SetColor("_Color", rear_light_on_color);
		}
		else
		{
			rear_light_material.SetColor("_Color", rear_light_off_color);
		}
		// Before driving is allowed, control is zeroed and sent, which leaves the gear in neutral
		// with no motor or brake; brakeInput is then forced to 1 after SendInput so that call
		// cannot overwrite it this frame.
		if (!player_script.arbiter_allow_drive)
		{
			delta_control.x = 0f;
			delta_control.y = 0f;
			SendInput(false, false);
			if (player_script.break_before_start)
			{
				m_car.brakeInput = 1f;
			}
			return;
		}
		bool anyChanged = false;
		// Every task is ticked each frame, without stopping at the first change, so each one keeps
		// its own timers current.
		foreach (Task task in tasks)
		{
			if (task.Tick())
			{
				anyChanged = true;
			}
		}
		// Priorities are chosen again only on a change; otherwise the handlers bound earlier keep
		// driving.
		if (anyChanged)
		{
			UpdateActionsPriority();
		}
		// Until a task has been bound, delta_control keeps its last value, which is zero after the
		// start gate.
		if (HandleSteerDelegate != null)
		{
			steer = HandleSteerDelegate();
			delta_control.x = steer;
		}
		if (HandleThrottleDelegate != null)
		{
			throttle = HandleThrottleDelegate();
			delta_control.y = throttle;
		}
		SendInput(false, false);
		CheckIsGrounded();
	}

	/// <summary>
	/// Chooses, separately for steer and throttle, the activated task with the highest priority
	/// above zero; the comparison is strict, so the earliest of equal tasks wins, and if no task
	/// qualifies the previously bound handler and priority stay in place.
	/// </summary>
	private void UpdateActionsPriority()
	{
		int bestSteerPriority = 0;
		Task steerTask = null;
		Task throttleTask = null;
		int bestThrottlePriority = 0;
		foreach (Task task in tasks)
		{
			if (!task.activated)
			{
				continue;
			}
			if (task.action_steer && task.handle_steer_priority > bestSteerPriority)
			{
				bestSteerPriority = task.handle_steer_priority;
				steerTask = task;
			}
			if (task.action_throttle && task.handle_throttle_priority > bestThrottlePriority)
			{
				bestThrottlePriority = task.handle_throttle_priority;
				throttleTask = task;
			}
		}
		if (steerTask != null)
		{
			active_steer_priority = steerTask.handle_steer_priority;
			current_steer_task = steerTask;
			HandleSteerDelegate = steerTask.HandleSteer;
		}
		if (throttleTask != null)
		{
			active_throttle_priority = throttleTask.handle_throttle_priority;
			current_throttle_task = throttleTask;
			HandleThrottleDelegate = throttleTask.HandleThrottle;
		}
	}

	/// <summary>
	/// Casts two parallel lines of length vector_length along the car's forward from the front-left
	/// and front-right probe points, and reports true if either one hits on the scan layer.
	/// </summary>
	public bool CheckFrontCollision(float vector_length)
	{
		RaycastHit hitInfo;
		bool hitRight = false;
		Vector3 start = m_car.transform.position + m_car.transform.TransformDirection(fr_straight_start_point);
		Vector3 end = m_car.transform.forward * vector_length + start;
		if (Physics.Linecast(start, end, out hitInfo, scan_layer_mask))
		{
			hitRight = true;
		}
		bool hitLeft = false;
		start = m_car.transform.position + m_car.transform.TransformDirection(fl_straight_start_point);
		end = m_car.transform.forward * vector_length + start;
		if (Physics.Linecast(start, end, out hitInfo, scan_layer_mask))
		{
			hitLeft = true;
		}
		if (hitLeft || hitRight)
		{
			return true;
		}
		return false;
	}

	public Task GetCurrentSteerTask()
	{
		return current_steer_task;
	}

	public Task GetCurrentThrottleTask()
	{
		return current_throttle_task;
	}

	public Vector3 CheckSpeedToRival(Enemy e)
	{
		return base.gameObject.GetComponent<Rigidbody>().velocity - e.enemy_gameobject.GetComponent<Rigidbody>().velocity;
	}

	private void CheckIsGrounded()
	{
		// The car counts as airborne only when all four wheels report no ground contact; any one
		// wheel down keeps m_grounded true.
		if (!m_car.WheelFL.m_grounded && !m_car.WheelFR.m_grounded && !m_car.WheelRL.m_grounded && !m_car.WheelRR.m_grounded)
		{
			m_grounded = false;
		}
		else
		{
			m_grounded = true;
		}
	}

	/// <summary>
	/// Projects the velocity onto the horizontal direction to pos, so the result is positive while
	/// closing on the point and negative while moving away; if pos is directly above or below the
	/// car, Normalize leaves a zero vector and the result is 0.
	/// </summary>
	public float CheckSpeedToPoint(Vector3 pos)
	{
		Vector3 direction = pos - m_car.transform.position;
		direction.y = 0f;
		direction.Normalize();
		return Vector3.Dot(direction, m_car.GetComponent<Rigidbody>().velocity);
	}

	public float GetForwardSpeed()
	{
		return Vector3.Dot(m_car.GetComponent<Rigidbody>().velocity, m_car.transform.forward);
	}

	/// <summary>
	/// Mathf.Lerp clamps its t to 0..1, so with the default of 90 an angle of 30 gives 0.333, and
	/// any angle past 90 gives full lock of 1 or -1.
	/// </summary>
	public float SteerToPosition(Vector3 pos)
	{
		float result = 0f;
		float angleToTarget = player_script.GetAngleToTarget(pos);
		delta_control.y = throttle;
		if (angleToTarget > 0f)
		{
			result = Mathf.Lerp(0f, 1f, angleToTarget / full_steer_strength_angle);
		}
		else
		{
			result = Mathf.Lerp(0f, -1f, -angleToTarget / full_steer_strength_angle);
		}
		return result;
	}

	/// <summary>
	/// Same linear mapping as SteerToPosition, applied to the angle from GetAngleToTarget with its
	/// second argument true but negated, so an angle of 30 gives -0.333.
	/// </summary>
	public float SteerBackwardToPosition(Vector3 pos)
	{
		float result = 0f;
		float angleToTarget = player_script.GetAngleToTarget(pos, true);
		delta_control.y = throttle;
		if (angleToTarget > 0f)
		{
			result = 0f - Mathf.Lerp(0f, 1f, angleToTarget / full_steer_strength_angle);
		}
		else
		{
			result = 0f - Mathf.Lerp(0f, -1f, -angleToTarget / full_steer_strength_angle);
		}
		return result;
	}

	/// <summary>
	/// Converts delta_control into CarControl inputs. With reverseRequiresStop, the gear changes
	/// only near standstill or while moving straight without spin, and brakeRelease is returned for
	/// the caller to pass back on the next call; otherwise the gear follows forward speed and the
	/// inputs directly, and the return is always false.
	/// </summary>
	public bool SendInput(bool reverseRequiresStop, bool brakeRelease)
	{
		// The nitro flame shows while the throttle demand is above 0.9.
		if (delta_control.y > 0.9f)
		{
			nitro_script.ShowFire();
		}
		else
		{
			nitro_script.HideFire();
		}
		// Positive y becomes motor and negative y becomes brake, so y = -0.6 gives motor 0 and
		// brake 0.6.
		float steerInput = Mathf.Clamp(delta_control.x, -1f, 1f);
		float motorInput = Mathf.Clamp(delta_control.y, 0f, 1f);
		float brakeInput = -1f * Mathf.Clamp(delta_control.y, -1f, 0f);
		float handbrakeInput = 0f;
		float forwardSpeed = Vector3.Dot(GetComponent<Rigidbody>().velocity, transform.forward);
		float sidewaysSpeed = Vector3.Dot(GetComponent<Rigidbody>().velocity, transform.right);
		float angularSpeed = GetComponent<Rigidbody>().angularVelocity.magnitude;
		float forwardSpeedSqr = forwardSpeed * forwardSpeed;
		float sidewaysSpeedSqr = sidewaysSpeed * sidewaysSpeed;
		float motorOutput = 0f;
		float brakeOutput = 0f;
		if (reverseRequiresStop)
		{
			// Coasting to a near stop with no input drops to neutral and arms brakeRelease; after
			// that the next brake request selects reverse and the next throttle request selects
			// forward.
			if (forwardSpeedSqr < GEARSPEEDMIN && motorInput == 0f && brakeInput == 0f)
			{
				brakeRelease = true;
				m_car.gearInput = 0;
			}
			if (brakeRelease)
			{
				if (forwardSpeedSqr < GEARSPEEDMIN)
				{
					if (brakeInput > 0f)
					{
						m_car.gearInput = -1;
					}
					if (motorInput > 0f)
					{
						m_car.gearInput = 1;
					}
				}
				else if (sidewaysSpeedSqr < GEARSPEEDMIN && angularSpeed < GEARSPEEDMIN && forwardSpeed > 0f && m_car.gearInput <= 0)
				{
					if (motorInput > 0f || brakeInput > 0f)
					{
						m_car.gearInput = 1;
					}
				}
				else if (sidewaysSpeedSqr < GEARSPEEDMIN && angularSpeed < GEARSPEEDMIN && forwardSpeed < 0f && m_car.gearInput >= 0 && (motorInput > 0f || brakeInput > 0f))
				{
					m_car.gearInput = -1;
				}
			}
			// In reverse the pedals swap, so pressing brake drives backward and throttle brakes.
			if (m_car.gearInput < 0)
			{
				motorOutput = brakeInput;
				brakeOutput = motorInput;
			}
			else
			{
				motorOutput = motorInput;
				brakeOutput = brakeInput;
			}
			if (brakeOutput > 0f)
			{
				brakeRelease = false;
			}
		}
		else
		{
			// Rolling forward faster than 0.2 keeps the forward gear and passes the inputs
			// straight through, so braking slows the car before it can reverse.
			if (forwardSpeed > GEARSPEEDMIN)
			{
				m_car.gearInput = 1;
				motorOutput = motorInput;
				brakeOutput = brakeInput;
			}
			else if (forwardSpeed <= GEARSPEEDMIN && brakeInput > GEARSPEEDMIN)
			{
				// Once slow, a brake demand above 0.2 becomes reverse drive: stopped with y = -1
				// gives gear -1, motor 1 and brake 0.
				m_car.gearInput = -1;
				motorOutput = brakeInput;
				brakeOutput = 0f;
			}
			else if (motorInput > GEARSPEEDMIN && brakeInput <= 0f)
			{
				m_car.gearInput = 1;
				motorOutput = motorInput;
				brakeOutput = 0f;
			}
			else if (motorInput > GEARSPEEDMIN)
			{
				m_car.gearInput = 1;
			}
			else if (brakeInput > GEARSPEEDMIN)
			{
				m_car.gearInput = -1;
			}
			else
			{
				// Small demands at low speed fall through to neutral with no motor or brake, so y
				// = 0.15 from rest leaves the car still.
				m_car.gearInput = 0;
			}
			brakeRelease = false;
		}
		m_car.steerInput = steerInput;
		m_car.motorInput = motorOutput;
		m_car.brakeInput = brakeOutput;
		m_car.handbrakeInput = handbrakeInput;
		return brakeRelease;
	}

	/// <summary>
	/// Intersects the lines through the two point pairs as infinite lines in the XZ plane, with z
	/// as slope times x plus offset, and the result's y always taken from p2_2.y. It returns false
	/// when both lines have constant x or equal slopes. Example: (0,0)-(2,2) has slope 1 and offset
	/// 0, and (0,2)-(2,0) has slope -1 and offset 2, so x = 2 / 2 = 1 and z = 1.
	/// </summary>
	public bool LineIntersection(Vector3 p1_1, Vector3 p1_2, Vector3 p2_1, Vector3 p2_2, out Vector3 intersection)
	{
		intersection.x = 0f;
		intersection.y = p2_2.y;
		intersection.z = 0f;
		float slope1 = 0f;
		float offset1 = 0f;
		float slope2 = 0f;
		float offset2 = 0f;
		bool vertical1 = false;
		bool vertical2 = false;
		if (p1_2.x - p1_1.x != 0f)
		{
			slope1 = (p1_2.z - p1_1.z) / (p1_2.x - p1_1.x);
			offset1 = p1_1.z - slope1 * p1_1.x;
		}
		else
		{
			vertical1 = true;
		}
		if (p2_2.x - p2_1.x != 0f)
		{
			slope2 = (p2_2.z - p2_1.z) / (p2_2.x - p2_1.x);
			offset2 = p2_1.z - slope2 * p2_1.x;
		}
		else
		{
			vertical2 = true;
		}
		if (vertical1 && vertical2)
		{
			return false;
		}
		// A line with constant x supplies that x directly, and z comes from the other line's
		// equation.
		if (vertical1)
		{
			intersection.x = p1_1.x;
			intersection.y = p2_2.y;
			intersection.z = intersection.x * slope2 + offset2;
			return true;
		}
		if (vertical2)
		{
			intersection.x = p2_1.x;
			intersection.y = p2_2.y;
			intersection.z = intersection.x * slope1 + offset1;
			return true;
		}
		if (slope1 - slope2 == 0f)
		{
			return false;
		}
		intersection.x = (offset2 - offset1) / (slope1 - slope2);
		intersection.z = intersection.x * slope1 + offset1;
		return true;
	}
}
