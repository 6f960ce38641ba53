using UnityEngine;

/// <summary>
/// Example script that continuously rotates the attached object by the specified amount on the specified axis.
/// </summary>

public class Rotate : MonoBehaviour
{
	public Vector3 axis;
	public float rate;

	void Update ()
	{
		// Turns by axis times rate degrees per second, independent of frame rate. The length of
		// axis scales the speed.
		transform.Rotate (axis * Time.deltaTime * rate);
	}
}
