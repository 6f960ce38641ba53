/*
 * Exposes one HUDText reference for other components and has no behaviour.
 */
using UnityEngine;

public class HUDTextScript : MonoBehaviour {
	public HUDText hud_text;
}
