/*
 * Models slipstreaming. Each car keeps a ring buffer of left and right points trailing behind it,
 * and it lowers its own air drag when its colliders cross the trail of a nearby car ahead. Update
 * records a point pair every points_delta_time. Every check_trail_period it scans
 * player_script.enemies and reads each enemy's enemy_trail_script arrays, closest_row and
 * updated_all, then keeps the strongest reduction. car_control.airDrag then becomes the drag
 * captured in Start minus that reduction.
 */
using UnityEngine;
using System.Collections.Generic;

public class AerodynamicTrailScript : MonoBehaviour 
{
	[HideInInspector]
	public PlayerScript player_script;
	
	private CarControl car_control;
	
	public int point_rows = 5;
	
	public float points_delta_time = 0.2f;
	
	public float dist_form_center_l_r = 0.6f;
	
	public float dist_from_center_back = 1f;
	
	public float check_trail_period = 0.5f;
	
	/// <summary>
	/// Compared with squared speed, so 9 means 3 units per second; below that the check is skipped
	/// and airDrag keeps its last value.
	/// </summary>
	public float min_speed_sqr = 9f;
	
	private List<Enemy> chosen_enemies = new List<Enemy>();
	
	public float is_front_angle = 60f;
	
	/// <summary>
	/// Squared distance, so 2500 limits candidates to enemies closer than 50 units.
	/// </summary>
	public float min_distance_sqr = 2500f;
	
	/// <summary>
	/// Indexed by how many samples old the crossed trail segment is; Start expects point_rows minus
	/// one entries.
	/// </summary>
	public float[] reduce_factors = new float[4];
	
	public float closest_reduce_factor = 2.2f;
	
	public float double_line_factor_multiply = 1.5f;
	
	public bool debug_draw_trail = false;
	
	/// <summary>
	/// 1024 is bit 10 alone, which matches the layer Update moves this car's colliders onto before
	/// each linecast.
	/// </summary>
	private int scan_layer_mask = 1024;
	
	private float points_time = 0f;
	
	private int current_row = 0;
	
	[HideInInspector]
	public int closest_row;
	
	private Vector3[] l_points;
	
	private Vector3[] r_points;
	
	/// <summary>
	/// Becomes true once every slot has been written; until then other cars skip this trail because
	/// unwritten slots are zero vectors.
	/// </summary>
	private bool updated_all = false;
	
	void Start()
	{
		l_points = new Vector3[point_rows];
		r_points = new Vector3[point_rows];

		for (int i = 0; i < l_points.Length; i++)
		{
			l_points[i] = new Vector3();
		}
		
		for (int i = 0; i < r_points.Length; i++)
		{
			r_points[i] = new Vector3();
		}
		
		player_script = gameObject.GetComponent<PlayerScript>();
		
		car_control = gameObject.GetComponent<CarControl>();
		
		// Baseline drag; each check subtracts from this value rather than from the current drag,
		// so reductions don't build up.
		aero_factor_backup = car_control.airDrag;
		
		if (reduce_factors.Length+1 != point_rows)
		{
			Debug.LogError("Ilość wsp redukcji aero powinna byc o jeden mniejsza od ilości punków trailu!!!!!!!!!!!!!!!!!!!!!! - popraw");
		}
	}
	
	private float check_trail_time = 0f;
	
	private float aero_factor_backup;
	
	void Update()
	{
		if (Time.time > points_time)
		{
			points_time = Time.time + points_delta_time;
			
			// Taken before the increment, so it names the slot written just below, which holds the
			// newest sample.
			closest_row = current_row;
			
			// Horizontal unit vector across the direction of travel; at zero velocity it is zero
			// and both points sit at the car's position raised by 0.5.
			Vector3 cross = Vector3.Cross(rigidbody.velocity, Vector3.up);
			
			cross.Normalize();
			
			Vector3 center_point = transform.position + rigidbody.velocity.normalized*-dist_from_center_back;
			
			Vector3 r_pos = center_point - cross*dist_form_center_l_r;
			
			Vector3 l_pos = center_point + cross*dist_form_center_l_r;
			
			r_pos.y = r_pos.y + 0.5f;
			
			l_pos.y = l_pos.y + 0.5f;
			
			l_points[current_row] = l_pos;
			
			r_points[current_row] = r_pos;
			
			current_row++;
			
			if (current_row > l_points.Length-1)
			{
				current_row = 0;
				
				if (updated_all == false)
				{
					updated_all = true;
				}
			}
		}
		
		if (Time.time > check_trail_time)
		{
			check_trail_time = Time.time + check_trail_period;
			
			chosen_enemies.Clear();
			
			if (rigidbody.velocity.sqrMagnitude > min_speed_sqr)
			{
				foreach(Enemy enemy in player_script.enemies)
				{
                    if (enemy.visible == true && enemy.angle_to_enemy > -is_front_angle && enemy.angle_to_enemy < is_front_angle)
					{
						if ((transform.position-enemy.enemy_gameobject.transform.position).sqrMagnitude < min_distance_sqr)
						{
							chosen_enemies.Add(enemy);
						}
					}
				}
				
				float curr_aero_reduce = 0f;
				
				if (chosen_enemies.Count > 0)
				{
					foreach(Enemy enemy in chosen_enemies)
					{
						if (enemy.enemy_trail_script.updated_all == false)
						{
							continue;
						}
						
						float closest_factor = 0f;
						
						Vector3[] enemy_l_points = enemy.enemy_trail_script.l_points;
						
						float closest_my_l_dist = 1000000f;
						
						int closest_my_l_idx = 0; //na mojej rzedzie
						
						// Finds the stored enemy left point nearest this car. Its neighbours on
						// either side, wrapping at the ends, are tested next, and the nearer one
						// becomes the other end of the segment.
						for (int i = 0; i < enemy_l_points.Length; i++)
						{
							float curr_dist = (enemy_l_points[i]-transform.position).sqrMagnitude;
							
							if (curr_dist < closest_my_l_dist)
							{
								closest_my_l_dist = curr_dist;
								
								closest_my_l_idx = i;
							}
						}
						
						float test_dist1;
						
						int test_idx1;
						
						if (closest_my_l_idx+1 > enemy_l_points.Length-1)
						{
							test_idx1 = 0;
							
							test_dist1 = (enemy_l_points[test_idx1]-transform.position).sqrMagnitude;
						}
						else
						{
							test_idx1 = closest_my_l_idx+1;
							
							test_dist1 = (enemy_l_points[test_idx1]-transform.position).sqrMagnitude;
						}
						
						float test_dist2;
						
						int test_idx2;
						
						if (closest_my_l_idx == 0)
						{
							test_idx2 = enemy_l_points.Length-1;
							
							test_dist2 = (enemy_l_points[test_idx2]-transform.position).sqrMagnitude;
						}
						else
						{
							test_idx2 = closest_my_l_idx-1;
							
							test_dist2 = (enemy_l_points[test_idx2]-transform.position).sqrMagnitude;
						}
						
						int pair_idx;
						
						float pair_dist;
						
						if (test_dist1 < test_dist2)
						{
							pair_idx = test_idx1;
							pair_dist = test_dist1;
						}
						else
						{
							pair_idx = test_idx2;
							pair_dist = test_dist2;
						}
						
						bool i_am_closest = false;
						
						//------------------------I'm closest calculate
						
						Vector3 enemy_center_point = enemy.enemy_gameobject.transform.position + enemy.enemy_gameobject.rigidbody.velocity.normalized*-dist_from_center_back;
						
						Vector3 enemy_cross = Vector3.Cross(enemy.enemy_gameobject.rigidbody.velocity, Vector3.up).normalized;
						
						Vector3 enemy_l_pos = enemy_center_point + enemy_cross*dist_form_center_l_r;
						
						enemy_l_pos.y = enemy_l_pos.y + 0.5f;
						
						Vector3 enemy_r_pos = enemy_center_point - enemy_cross*dist_form_center_l_r;
						
						enemy_r_pos.y = enemy_r_pos.y + 0.5f;

						float enemy_l_point_dist = (enemy_l_pos-transform.position).sqrMagnitude;
						
						// If that live point is nearer than the stored ones, the segment runs from
						// the nearest stored point to the live point and uses
						// closest_reduce_factor.
						if (enemy_l_point_dist < closest_my_l_dist || enemy_l_point_dist < pair_dist)//enemy is the closest
						{
							i_am_closest = true;
						}

						//-------------------------------------------

						Vector3[] enemy_r_points = enemy.enemy_trail_script.r_points;
						
						Vector3 penultimate_point_l = enemy_l_points[closest_my_l_idx];
						Vector3 penultimate_point_r = enemy_r_points[closest_my_l_idx];
						
						Vector3 ultimate_point_l;
						Vector3 ultimate_point_r;
						
						if (i_am_closest == true)
						{
							ultimate_point_l = enemy_l_pos;
							ultimate_point_r = enemy_r_pos;
						}
						else
						{
							ultimate_point_l = enemy_l_points[pair_idx];
							ultimate_point_r = enemy_r_points[pair_idx];
						}
						
						// Moves this car's colliders to layer 10 so the masked linecasts can only
						// report them, then restores the old layer; a hit means the car straddles
						// that trail line.
						int old_layer = player_script.GetFirstColliderLayer();
						
						player_script.SetCollidersLayer(10);
						
						int hit_count = 0;
						
						RaycastHit tmp_rch;
						
						if (Physics.Linecast(penultimate_point_l, ultimate_point_l, out tmp_rch, scan_layer_mask))
						{
							hit_count++;
						}
						
						if (Physics.Linecast(penultimate_point_r, ultimate_point_r, out tmp_rch, scan_layer_mask))
						{
							hit_count++;
						}
						
						player_script.SetCollidersLayer(old_layer);
						
						// One hit uses the factor as it is; hits on both the left and right lines
						// multiply it by double_line_factor_multiply.
						if (hit_count > 0)
						{
							if (i_am_closest == true)
							{
								if (hit_count > 1)
								{
									closest_factor = closest_reduce_factor*double_line_factor_multiply;
								}
								else
								{
									closest_factor = closest_reduce_factor;
								}
							}
							else
							{
								int max_idx;
								
								if (closest_my_l_idx > pair_idx)
								{
									max_idx = closest_my_l_idx;
								}
								else
								{
									max_idx = pair_idx;
								}
								
								// The first and last slots are neighbours across the wrap. In that
								// case slot 0 counts as the later one.
								int last_idx = enemy_l_points.Length-1;
								if ((closest_my_l_idx == 0 && pair_idx == last_idx) || (closest_my_l_idx == last_idx && pair_idx == 0))
								{
									max_idx = 0;
								}

								// Age in samples from the segment's later end to the enemy's
								// newest point. Example with 5 rows, closest_row 1 and max_idx 4:
								// 1-4 = -3, plus 5 gives 2, so reduce_factors[2] is used. Older
								// ages use the last entry.
								int delta_drag = enemy.enemy_trail_script.closest_row-max_idx;
								
								if (delta_drag < 0)
								{
									delta_drag += enemy.enemy_trail_script.l_points.Length;
								}
								
								if (delta_drag > reduce_factors.Length-1)
								{
									delta_drag = reduce_factors.Length-1;
								}
								
								if (hit_count > 1)
								{
									closest_factor = reduce_factors[delta_drag]*double_line_factor_multiply;
								}
								else
								{
									closest_factor = reduce_factors[delta_drag];
								}
							}
						}
						
						// Only the largest reduction across enemies counts; with no crossing it
						// stays 0 and airDrag goes back to the baseline.
						if (curr_aero_reduce < closest_factor)
						{
							curr_aero_reduce = closest_factor;
						}
					}
				}
				
				car_control.airDrag = aero_factor_backup-curr_aero_reduce;
			}
		}
	}
}
