/*
 * Picks a random clip if any are assigned, then plays the source on start either way.
 */
using UnityEngine;

public class ExplosionSoundScript : MonoBehaviour {

	public AudioClip[] clips;

	public AudioSource audio_explosion;
	// Use this for initialization
	void Start () {
		
		if(clips.Length > 0)
		{
			int i = Random.Range(0,clips.Length);
		
			audio_explosion.clip = clips[i];
			
		}

		audio_explosion.Play();

	}
}
