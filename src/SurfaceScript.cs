/*
 * When a player's car touches this surface, starts that player's reset coroutine unless a reset is
 * already pending; other colliders are only logged.
 */
using UnityEngine;

public class SurfaceScript : MonoBehaviour {

	void OnCollisionEnter(Collision collision)
	{
		PlayerScript p_script = collision.gameObject.GetComponent<PlayerScript>();
		if(p_script != null)
		{
			if(!p_script.is_waiting_to_reset)
			    StartCoroutine(p_script.WaitToReset());
		}
		else
		{
			Debug.Log("Niezanaleziono componentu player script w gameboject collidera - surface script");
		}
	}
}
