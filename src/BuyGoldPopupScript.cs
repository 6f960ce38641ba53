/*
 * Runs the popup for buying gold and exchanging gold for cash. On enable, it picks one of two
 * grids by ads-free status, clears the pending exchange, and copies each store product's price
 * onto the item button whose item equals that product's SKU. Exchange presses build up a pending
 * amount, UpdateExchangeVisuals shows it, and Ok applies it.
 */
using UnityEngine;

public class BuyGoldPopupScript : MonoBehaviour
{
	public UIGrid gold_noads_grid;
	public UIGrid gold_grid;
	public UILabel gold_label;
	public UILabel plus_cash_label;
	public UIButton exchange_button;
	public GameObject cancel_button;
	public UIButton ok_button;

	public BuyGoldItemScript[] buy_items;

	public static BuyGoldPopupScript this_script;

	public UIButton button_for_escape;

	int gold_exchanged;
	int will_add_cash;


	void Awake(){
		this_script = this;
	}

	void OnEnable(){
		EscapeHandler.AddEscapeButtonPopoup(button_for_escape);

		if(GameBillingManager.isAdsFree()){
			gold_noads_grid.gameObject.SetActive(false);
			gold_grid.gameObject.SetActive(true);
		}else{
			gold_noads_grid.gameObject.SetActive(true);
			gold_grid.gameObject.SetActive(false);
		}

		gold_exchanged = 0;
		will_add_cash = 0;

		// For each product, the inner loop stops at the first button with a matching SKU; buttons
		// with no match keep their old price text.
		foreach(GoogleProductTemplate t in SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.products){
			for(int i=0; i<buy_items.Length; i++){
				BuyGoldItemScript bt = buy_items[i];
				if(bt.item == t.SKU){
					bt.Price = t.price;
					break;
				}
			}
		}

		UpdateExchangeVisuals();
	}

	void OnDisable(){
		EscapeHandler.RemoveEscapeButtonPopoup(button_for_escape);
	}

	public void PurchaseSuccess(){
		if(GameBillingManager.isAdsFree()){
			gold_noads_grid.gameObject.SetActive(false);
			gold_grid.gameObject.SetActive(true);
			ConsumeSuccess();
		}
	}

	public void ConsumeSuccess(){
		UpdateExchangeVisuals();
	}

	public void ExchangeButtonPressed(){
		// The pending gold wraps back to 0 once it would exceed the balance; with 2 gold, presses
		// give 1, 2, 0, and cash is that amount times cash_per_gold.
		gold_exchanged++;
		if(gold_exchanged > GameSettings.GetGold()){
			gold_exchanged = 0;
		}
		will_add_cash = gold_exchanged * GameSettings.cash_per_gold;
		UpdateExchangeVisuals();
	}

	void UpdateExchangeVisuals(){
		// The label shows the balance minus the pending amount, and Ok stays disabled until at
		// least one gold is pending.
		int still_gold = GameSettings.GetGold() - gold_exchanged;

		gold_label.text = still_gold.ToString();
		plus_cash_label.text = "+" + will_add_cash.ToString();
		if(GameSettings.GetGold() > 0){
			exchange_button.isEnabled = true;
		}else{
			exchange_button.isEnabled = false;
		}

		if(gold_exchanged > 0){
			ok_button.isEnabled = true;
		}else{
			ok_button.isEnabled = false;
		}
	}

	public void OkButtonClicked(){
		// Ok removes the pending gold, adds the matching cash through the main menu and saves the
		// championship data.
		if(will_add_cash > 0 && gold_exchanged > 0){
			SA_Singleton<AndroidGoogleAnalytics>.instance.SendEvent("Gold", "Gold exchanged", "Ok clicked", (long)gold_exchanged);

			GameSettings.AddGold(-gold_exchanged);
			MainMenuControllerScript.this_script.AddCash(will_add_cash);
			MainMenuControllerScript.championship_data.Save();
		}
	}
}
