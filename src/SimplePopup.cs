/*
 * Registers its escape button with EscapeHandler while enabled and unregisters it when disabled.
 */
using UnityEngine;

public class SimplePopup : MonoBehaviour {

	public UIButton button_for_escape;
	void OnEnable()
	{
		EscapeHandler.AddEscapeButtonPopoup(button_for_escape);
	}

	void OnDisable()
	{
		EscapeHandler.RemoveEscapeButtonPopoup(button_for_escape);
	}
}
