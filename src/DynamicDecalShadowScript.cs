/*
 * Each frame, casts straight down from center and draws a blob shadow decal through
 * FastDecalsRenderer where it lands. The shadow grows and fades with height, and it can narrow as
 * the object rolls or pitches.
 */
using UnityEngine;

public class DynamicDecalShadowScript : MonoBehaviour {

	[HideInInspector]
	public FastDecalsRenderer f_d_renderer;
	public Transform center;
	public LayerMask track_mask;

	public Vector2 shadow_size_on_ground;

	public Vector3 pos_correction = new Vector3 (0.0f, 0.0f, 0.0f);

	public float cast_lenght = 10f;

	public float shadowMaxAlpha = 0.6f;
	public float shadow_scaling_factor = 2f;

	public bool fake_roll = true;
	public bool fake_pitch= true;



	// Update is called once per frame
	void Update () {
		if (f_d_renderer == null)
			return;

		Vector3 end = center.position;
		end.y -= cast_lenght;

		RaycastHit hit;
		if (Physics.Linecast (center.position, end, out hit, track_mask)) 
		{
			Color32 col = Color.white;

			Vector3 pos = hit.point + pos_correction;

			Vector2 size = shadow_size_on_ground;

			// Height as a fraction of cast length. For example, 5 units up with a cast length of
			// 10 gives 0.5: the size doubles with a factor of 2, and alpha is 0.5 × 0.6 = 0.3,
			// stored as byte 76.
			float scaling = Mathf.Clamp01((center.position.y - pos.y) / cast_lenght) ;

			size += size * shadow_scaling_factor* scaling;

			float aplha = (1f-scaling)* shadowMaxAlpha;

			col.a = (byte)(aplha * 255);

			Vector3 fwdprojected = Vector3.ProjectOnPlane(transform.forward, hit.normal);

			// Using the negative normal as up, then the −90° X adjustment below, lays the decal
			// flat along the projected forward.
			Quaternion rot = Quaternion.LookRotation(fwdprojected, -hit.normal);

			//csak forgatni kell x tengely korul 90 fokkal
			Vector3 euler = rot.eulerAngles;
			euler.x -= 90f;
			rot.eulerAngles = euler;

			if(fake_roll == true)
			{
				// Folds the roll to 0–90°. The factor is 1 when level and 0 at 90°, which shrinks
				// the width down to a fifth.
				float m = Mathf.Abs(Mathf.DeltaAngle(transform.localEulerAngles.z, 0f));


				if(m>90f)
					m = 180f-m;


				float factor = 1f-(m/90.0f);
				
				float shadowxmin = size.x / 5;
				
				size.x = shadowxmin + (size.x - shadowxmin) * factor;
			}

			if(fake_pitch == true)
			{
				float m = Mathf.Abs(Mathf.DeltaAngle(transform.localEulerAngles.x, 0f));
				
				
				if(m>90f)
					m = 180f-m;
				
				
				float factor = 1f-(m/90.0f);
				
				// Pitch narrows the length the same way, but only down to a quarter.
				float shadowymin = size.y / 4;
				
				size.y = shadowymin + (size.y - shadowymin) * factor;
			}


			f_d_renderer.DrawDecal(pos, size, 0, col, rot);
		}
	}



}
