/*
 * Drives a purchase popup for championship items. Callers set price, title, owned and the upgrade,
 * equipment or ammo flags, then activate the object, and OnEnable builds the labels and buttons
 * from them. Ok fires HandleItemBought. Upgrades and ammo then reverse the tween and deactivate,
 * while equipment switches to an install step that fires HandleItemInstalled. For ammo, the plus
 * and minus buttons scale the shown total by the count, and OnDisable resets the settings for the
 * next opening.
 */
using UnityEngine;

public class PopUpChampionshipScript : MonoBehaviour {
	public UISprite icon_sprite;
	public UILabel title_label;
	public UILabel price_label;
	public UITweener tween;
	public GameObject ok_button;
	public GameObject buy_gold_button;
	public UIButton install_button;
	public GameObject item_count_container;
	public UILabel item_count_label;
	public UIButton cancel_button;


	public delegate void ItemBought ();



	public ItemBought HandleItemBought;

	public delegate void ItemInstalled ();



	public ItemBought HandleItemInstalled;

	[HideInInspector]
	public int price=0;
	[HideInInspector]
	public bool owned=false;
	[HideInInspector]
	public bool installed=false;

	private EventDelegate OnTweenFinish;
	[HideInInspector]
	public bool is_upgrade = false;
	[HideInInspector]
	public bool is_equipment = false;
	[HideInInspector]
	public bool is_ammo = false;
	[HideInInspector]
	public string title = string.Empty;
	[HideInInspector]
	public int item_count = 1;

	void Start () {

		// Built once and reused, so FinishedHidingAfterOk removes the same delegate that
		// OkButtonClicked registered.
		OnTweenFinish = new EventDelegate (FinishedHidingAfterOk);

	}

	void OnEnable(){


		EscapeHandler.AddEscapeButtonPopoup (cancel_button);


		// Zero is the value OnDisable resets to, so it means no price was set before activation.
		if (price == 0) {
			Debug.LogError ("Cena nie ustawiona");
		} 

		price_label.text = "$" + price.ToString ();
		title_label.text = title;

		if (is_equipment) {
			if (owned) {
				title_label.text = "INSTALL " + title;
				install_button.gameObject.SetActive (true);
				ok_button.gameObject.SetActive (false);
			} else {
				title_label.text = "BUY " + title;
				install_button.gameObject.SetActive (false);
				ok_button.gameObject.SetActive (true);
			}
		
		} else {
			install_button.gameObject.SetActive (false);
		}

		// Checked after the equipment branch, so an item flagged as both an upgrade and equipment
		// ends with Ok shown and Install hidden.
		if (is_upgrade) {
			if (install_button != null) {
				install_button.gameObject.SetActive (false);
			}

			ok_button.gameObject.SetActive (true);
		}

		if (is_ammo) {
			item_count = 1;
			item_count_label.text = "1";
			item_count_container.SetActive (true);

			ok_button.gameObject.SetActive (true);
		}else {
			item_count_container.SetActive (false);
		}
		// Runs last, so a cash shortfall overrides whichever Ok state the branches above chose.
		// Owned items skip this check.
		if (!owned && MainMenuControllerScript.championship_data.cash < price) {
			ok_button.SetActive (false);
			buy_gold_button.SetActive (true);

		}
		tween.PlayForward ();
	}
	void OnDisable(){
		EscapeHandler.RemoveEscapeButtonPopoup (cancel_button);

		is_ammo = false;
		is_equipment = false;
		is_upgrade = false;
		owned = false;
		installed = false;
		title = string.Empty;
		price = 0;
		item_count = 1;
		item_count_container.SetActive (false);
		install_button.gameObject.SetActive (false);
		buy_gold_button.SetActive (false);
	}
	public void HidePopup(){
		gameObject.SetActive (false);

	}
	public void OkButtonClicked(){
   

		if (HandleItemBought != null) {
			HandleItemBought ();
		}
		// Upgrades and ammo close after buying: the tween plays in reverse, then
		// FinishedHidingAfterOk deactivates the object.
		if (is_upgrade || is_ammo) {
			tween.enabled = true;
			tween.PlayReverse ();

			tween.SetOnFinished(OnTweenFinish);
		} else if (is_equipment) {
			install_button.gameObject.SetActive (true);
			ok_button.gameObject.SetActive (false);
			title_label.text = "INSTALL " + title;
		}
	}
	public void InstallButtonClicked(){
		if (HandleItemInstalled != null) {
			HandleItemInstalled ();
		}
	
	}

	public void FinishedHidingAfterOk(){
		
		// Unregisters the callback so later tween runs do not hide the popup again.
		tween.RemoveOnFinished (OnTweenFinish);;		
		gameObject.SetActive (false);

	}

	public void PlusCountButtonClick(){

		item_count++;
		item_count_label.text = item_count.ToString ();
		price_label.text = "$" + (item_count*price).ToString ();

	
		// For example, price 50 and count 3 show $150. With cash of 120, Ok hides and the buy-gold
		// button shows.
		if (MainMenuControllerScript.championship_data.cash < item_count*price) {
			ok_button.SetActive (false);
			buy_gold_button.SetActive (true);

		} else {
			ok_button.SetActive (true);
			buy_gold_button.SetActive (false);
		}
	}
	public void MinusCountButtonClick(){

		// Keeps the count at 1 or more.
		if (item_count > 1) {
			item_count--;
			item_count_label.text = item_count.ToString ();
			price_label.text = "$" + (item_count*price).ToString ();
			if (MainMenuControllerScript.championship_data.cash < item_count*price) {
				ok_button.SetActive (false);
				buy_gold_button.SetActive (true);

			} else {
				ok_button.SetActive (true);
				buy_gold_button.SetActive (false);
			}
		}
	}
}
