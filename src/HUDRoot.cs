using UnityEngine;


/// <summary>
/// It has no visible purpose other than to hold the local static reference to itself.
/// </summary>

[AddComponentMenu("NGUI/Examples/HUD Root")]
public class HUDRoot : MonoBehaviour
{
	public static GameObject go;

	/// <summary>
	/// The last HUDRoot to wake wins. ChatParticipant reads this in Start, which runs after scene
	/// Awakes.
	/// </summary>
	void Awake () { go = gameObject; }
}
