using UnityEngine;

/// <summary>
/// Each frame draws a flat shadow decal under the object, shifted by an offset that turns with the
/// car.
/// </summary>
public class DecalShadowScript : MonoBehaviour {

	public FastDecalsRenderer	f_d_renderer;
    public Vector3	pos_correction = new Vector3(0.0f, 0.0f, 0.0f);
	public float y_pos = 0.02f;
	public float decal_scale = 3.0f;

	// Update is called once per frame
	void Update () {
		Vector3 pos = transform.position;
        // dostosowanie cienia od wyśrodkowania sezerów samochodu
        pos = ((transform.rotation * pos_correction) + pos);
        // The fixed 0.02 height keeps the decal just above the ground; y_pos is not used here.
        pos.y = 0.02f;
		// A 270 degree pitch lays the decal flat, and the yaw follows the car turned 180 degrees.
		Quaternion q = Quaternion.Euler(270.0f, transform.rotation.eulerAngles.y + 180.0f, 0.0f);
		f_d_renderer.DrawDecal(pos, decal_scale, 0, q);
	}
}
