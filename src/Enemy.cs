/*
 * Plain data holder for one enemy: its object, scripts, test collider, and cached visibility,
 * angle and distance.
 */
using UnityEngine;


public class Enemy {
	public GameObject enemy_gameobject = null;
	public PlayerScript enemy_player_script = null;

	public bool visible = false;

	public float angle_to_enemy = 0.0f;
	public float distance = 0.0f;

	public GameObject enemy_test_collider = null;

	public AerodynamicTrailScript enemy_trail_script = null;
}
