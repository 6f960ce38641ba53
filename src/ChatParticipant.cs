using UnityEngine;


/// <summary>
/// Chat participant attaches itself to the specified game object upon start,
/// and registers itself with the Chat Manager.
/// </summary>

[AddComponentMenu("NGUI/Examples/Chat Participant")]
public class ChatParticipant : MonoBehaviour
{
	public GameObject prefab;
	public Transform lookAt;

	HUDText mText;

	/// <summary>
	/// Null until Start has run with a HUD root present.
	/// </summary>
	public HUDText hudText { get { return mText; } }

	void Start ()
	{
		// Without a HUD root this component removes itself, so hudText stays null.
		if (HUDRoot.go == null)
		{
			Destroy(this);
			return;
		}

		// The label is spawned under the HUD root and set to follow this object.
		GameObject go = NGUITools.AddChild(HUDRoot.go, prefab);
		mText = go.GetComponentInChildren<HUDText>();
		go.AddComponent<UIFollowTarget>().target = transform;

		if (ChatManager.instance != null)
			ChatManager.instance.AddParticipant(this);
	}
}
