using UnityEngine;

/// <summary>
/// Holds only values set in the inspector for one waypoint: speed targets, slow-down distances, an
/// order number, a reset wait and flags for the actions allowed there. It has no methods, so other
/// code reads these fields.
/// </summary>
public class WaypointScript : MonoBehaviour
{
    public float slow_to_speed_kmh;

    public float slow_to_speed_when_bypass_kmh;

    public float start_slow_down_dist = 20f;

    public float start_slow_down_high_speed_dist;

    public float high_speed_val_for_slow_down_kmh;

    public int order;

    public float wait_to_reset = 2f;

    public bool allow_use_nos;

    public bool allow_use_jump_pneumatics;

    public bool allow_bypass = true;

    public bool allow_shoot_rocket = true;

    public bool allow_drop_mine = true;

    public bool reset_on_next_wp;

    public bool steer_to_next_wp;

    public bool equal_ai_chances;
}
