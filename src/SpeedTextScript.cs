using UnityEngine;

/// <summary>
/// Shows the forward speed of the human car, or of car_override when set, in km/h.
/// </summary>
public class SpeedTextScript : MonoBehaviour {
	private UILabel tx;
	private AIScript ai;
	public Rigidbody car_override;
	public float fake_factor = 1.1f;
	// Use this for initialization
	void Start () {
		tx = gameObject.GetComponent<UILabel>();		
	}
	
	// Update is called once per frame
	void Update () {
		Rigidbody r;
		if(MainObjectScript.m_script.human_player != null)
			r = MainObjectScript.m_script.human_player.rigidbody;
		else
			return;
		if(car_override != null)
		{
			r = car_override;
			// This sticks: once an override is seen, the factor stays 1 even after it is cleared.
			fake_factor = 1f; // mam nadzieję, że tak będzie najlepiej ;)
		}
		float v = Vector3.Dot(r.rigidbody.velocity, r.transform.forward);
		// m/s times 3.6 gives km/h; 20 m/s with the default factor 1.1 shows 79 km/h.
		tx.text = Mathf.RoundToInt( v * 3.6f * fake_factor ).ToString() + " km/h"; 
	}
}
