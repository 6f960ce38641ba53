// Small working replacement for the NGUI HUD Text add-on: HUDText, UIFollowTarget and the example's ChatManager.
using UnityEngine;

public class HUDText : MonoBehaviour { }

// Keeps the object over its target: the target's viewport point in the game camera, placed through the UI camera.
public class UIFollowTarget : MonoBehaviour
{
	public Transform target;
	Camera gameCamera, uiCamera;

	void Start()
	{
		gameCamera = NGUITools.FindCameraForLayer(target.gameObject.layer);
		uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
	}

	void Update()
	{
		if (gameCamera != null && uiCamera != null) transform.position = uiCamera.ViewportToWorldPoint(gameCamera.WorldToViewportPoint(target.position));
	}
}

// The chat example's manager: the last one to wake is the instance; participants register with it (nothing reads them).
public class ChatManager : MonoBehaviour
{
	public static ChatManager instance;

	void Awake() { instance = this; }
	public void AddParticipant(MonoBehaviour participant) { }
}
