/*
 * Each time the menu is enabled, shows the current championship cash in the shared cash label.
 * After a 0.3 second wait it plays forward the UITweener on each of five menu objects.
 * MainMenuControllerScript.championship_data must already be set.
 */
using UnityEngine;
using System.Collections;

public class ChampionshipMenuScript : MonoBehaviour {

	public GameObject back_button;
	public GameObject next_button;
	public GameObject cash_menu;
	public GameObject bottom_menu;
	public GameObject table_button;

	void OnEnable () {
        MainMenuControllerScript.this_script.cash_panel_label.text = MainMenuControllerScript.championship_data.cash.ToString();
		
		StartCoroutine(WaitToShow());
	}

	IEnumerator WaitToShow ()
	{
		yield return new WaitForSeconds(0.3f);
        
		back_button.GetComponent<UITweener>().PlayForward();
		next_button.GetComponent<UITweener>().PlayForward();
		cash_menu.GetComponent<UITweener>().PlayForward();
		bottom_menu.GetComponent<UITweener>().PlayForward();
		table_button.GetComponent<UITweener>().PlayForward();
	}

	void OnDisable () {
	}
}
