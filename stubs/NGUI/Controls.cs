// Small working replacement for the NGUI library: toggles (check boxes and radio groups) and text inputs.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	static List<UIToggle> list = new List<UIToggle>();
	static UIToggle current;

	public int group;
	public bool startsActive, optionCanBeNone;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	bool mIsActive = true, mStarted;

	// Before Start this is the starting state; in a group without optionCanBeNone an "on" toggle cannot be set off.
	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set { if (!mStarted) startsActive = value; else if (group == 0 || value || optionCanBeNone) Set(value); }
	}

	public static UIToggle GetActiveToggle(int group)
	{
		foreach (UIToggle t in list) if (t.group == group && t.value) return t;
		return null;
	}

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }

	// As in NGUI, the starting state is applied at Start and fires onChange.
	void Start() { mIsActive = !startsActive; mStarted = true; Set(startsActive); }

	void OnClick() { if (enabled) value = !value; }

	// Switching one on switches the others of its group off; onChange runs unless another toggle's onChange is running.
	void Set(bool state)
	{
		if (!mStarted) { mIsActive = startsActive = state; return; }
		if (mIsActive == state) return;
		if (group != 0 && state) foreach (UIToggle t in list.ToArray()) if (t != this && t.group == group) t.Set(false);
		mIsActive = state;
		if (current != null) return;
		current = this;
		EventDelegate.Execute(onChange);
		current = null;
	}
}

public class UIInput : MonoBehaviour
{
	public UILabel label;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	string mValue = "";

	// Typing replaces the text, shows it on the label and runs onChange.
	public string text
	{
		get { return mValue; }
		set
		{
			if (mValue == value) return;
			mValue = value;
			if (label != null) label.text = value;
			EventDelegate.Execute(onChange);
		}
	}
}
