using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Routes the Escape key. The most recently registered popup button is clicked first. The stage
/// button is clicked only when no popups remain, and after one use it is cleared until it is set
/// again.
/// </summary>
public static class EscapeHandler {


	private static UIButton escape_stage;
	private static List<UIButton> escape_popup =new List<UIButton>();

	
	public static void AddEscapeButtonPopoup(UIButton b)
	{
		escape_popup.Add (b);
	}
	public static void RemoveEscapeButtonPopoup(UIButton b)
	{
		escape_popup.Remove (b);
	}
	
	public static void SetStageEscapeButton(UIButton b)
	{
		escape_stage = b;
	}


	public static void EscapeButtonPopupPressed()
	{
		if (escape_popup.Count > 0) 
		{
			UIButton b = escape_popup[escape_popup.Count-1];
			b.SendMessage("OnClick");
			
			return;
		}
		
		if (escape_stage != null) 
		{
			escape_stage.SendMessage("OnClick");
			escape_stage = null;
			
		}
	}

}
