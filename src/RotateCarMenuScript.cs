/*
 * Spins the object about the world Y axis at rotation_speed degrees per second by stepping its
 * Euler yaw each physics step.
 */
using UnityEngine;

public class RotateCarMenuScript : MonoBehaviour {
	public float rotation_speed = 3f;
	// Use this for initialization
	void Start () {
		Vector3 rotate_axis = new Vector3(0f,1f,0f);
		
	}
	
	void FixedUpdate () {
		Quaternion rot = transform.rotation;
		Vector3 euler = rot.eulerAngles;
		euler.y += rotation_speed * Time.fixedDeltaTime;
		rot.eulerAngles = euler;
		transform.rotation = rot;
	}
}
