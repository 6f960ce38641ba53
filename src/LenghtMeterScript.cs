/*
 * Pressing L turns measuring on or off. While it is on, the object's position is sampled every
 * period seconds and each straight-line step is added to the total on the label. Turning it off
 * lets the pending sample add its step before the chain stops.
 */
using UnityEngine;
using System.Collections;

public class LenghtMeterScript : MonoBehaviour {
	public UILabel lenght_label;
	
	private bool measuring;
	private float lenght;
	public float period = 0.2f;
	
	void Update() {
		if (Input.GetKeyDown(KeyCode.L)) {
			if (!measuring) {
				lenght = 0;
				TurnOn();
			} else {
				measuring = false;
			}
		}
	}
	
	void TurnOn() {
		// A chain still waiting on its last sample is stopped, so only one chain measures.
		StopAllCoroutines();
		measuring = true;
		StartCoroutine(Measure());
	}
	
	IEnumerator Measure() {
		Vector3 pos1 = transform.position;
		yield return new WaitForSeconds(period);
		Vector3 pos2 = transform.position;
		float delta = (pos2-pos1).magnitude;
		lenght += delta;
		lenght_label.text = lenght.ToString();
		if (measuring) {
			StartCoroutine(Measure());
		}
	}
}
