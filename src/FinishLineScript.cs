/*
 * Times laps by casting ahead along the car's velocity for layer 8 colliders. It keeps the best
 * lap and shows the running time.
 */
using UnityEngine;

public class FinishLineScript : MonoBehaviour {

	public Rigidbody car;

	public float line_cast_lenght= 2f;

	public float immune_time_delta = 15f; 
	private float immune_time = 0f; 
	private float lap_start_time = 0f;

	private float last_time = Mathf.Infinity;
	public GUIText g_text_actual_time;
	public GUIText g_text_last_time;

	// hiteket figyeljek csak
	private int layer_mask = 1<<8;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

		Vector3 s = car.velocity;
		s.Normalize ();
		s*= line_cast_lenght;

		// After a crossing, further crossings are ignored for immune_time_delta seconds. Before
		// the first crossing, immune_time is 0.
		if (Time.time > lap_start_time + immune_time
		    &&  Physics.Linecast (car.transform.position, car.transform.position + s, layer_mask))
		{
			// The first crossing only starts timing, because lap_start_time is still 0.
			if (lap_start_time != 0f) 
			{
				float lap_time = Time.time - lap_start_time;

				// Starts at infinity, so the first finished lap always becomes the best time.
				if(last_time > lap_time)
				{
					last_time = lap_time;
					drawTime(last_time,g_text_last_time);
				}
			}

			lap_start_time = Time.time;
			immune_time = immune_time_delta;
		}

		if (lap_start_time != 0f) 
		{
			drawTime(Time.time-lap_start_time,g_text_actual_time);
		}	

	}

	void drawTime(float t, GUIText tx)
	{
		
		int min = Mathf.FloorToInt(t / 60);
		int sec =0;
		if (min >= 1) {
			sec = Mathf.FloorToInt (t - (min * 60));
		} else {
						sec = Mathf.FloorToInt (t);
				}
	
		// Converts to minutes:seconds:hundredths without zero padding. For example, t = 75.5 gives
		// min 1, sec 15 and cent 50, shown as "1:15:50".
		int cent = Mathf.FloorToInt ((t-sec-(min*60)) * 100);
		
	
		tx.text = min.ToString() + ":" + sec.ToString() + ":" + cent.ToString();
	}
}
