/*
 * Holds per-track settings set in the inspector: id, length, scene, laps and unlock rules.
 */
using UnityEngine;
public class MenuTrackScript : MonoBehaviour
{
	public int track_id;
	public float track_lenght;
	public string scene_name;
	public int lap_count;
	public bool is_locked = false;
	public int unlock_place;
	public int unlock_difficulty;

}
