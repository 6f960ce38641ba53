/*
 * Registers itself as the static instance, shows the current tip and passes tap-button clicks to
 * MainObjectScript.m_script.
 */
using UnityEngine;

public class LoadingPanelScript : MonoBehaviour { 
	public static LoadingPanelScript this_script;
	
	public GameObject tap_label;
	public GameObject loading_label;
	public UILabel tip_label;
	
	void Awake() {
		this_script = this;
		tip_label.text = "Tip: " + GameSettings.current_tip;
	}
	
	public void TapButtonClicked() {
		MainObjectScript.m_script.TapStartRaceButtonClicked();
	}
}
