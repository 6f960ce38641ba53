// Small working replacement for the NGUI library: buttons and press triggers, reached by SendMessage("OnClick"/"OnPress").
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public Color defaultColor, hover, pressed;
	public string normalSprite;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	// A disabled button ignores clicks.
	public bool isEnabled { get { return enabled; } set { enabled = value; } }

	void OnClick() { if (isEnabled) EventDelegate.Execute(onClick); }
}

// Runs onPress when a finger goes down on the object and onRelease when it lifts.
public class UIEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();

	void OnPress(bool isPressed) { EventDelegate.Execute(isPressed ? onPress : onRelease); }
}
