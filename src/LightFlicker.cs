using UnityEngine;

/// <summary>
/// Causes the light to vary in intensity over time to create a flicker effect.
/// </summary>

public class LightFlicker : MonoBehaviour
{
	void Update ()
	{
		// The two sines give -2 to 2, and the position offset keeps lights in different places out
		// of step.
		var flicker = Mathf.Sin(transform.position.x + 15.58213f*Time.time) + Mathf.Sin(transform.position.y + 6.4624f*Time.time);
		flicker *= 0.25f;
		flicker += 0.5f;

		// After scaling, flicker is 0 to 1, so intensity stays between 1.5 and 1.85.
		light.intensity = 1.5f + 0.35f*flicker;
	}
}
