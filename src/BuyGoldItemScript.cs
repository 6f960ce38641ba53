/*
 * Shows one store entry's title, mirrors its Price setter into the price label, and asks
 * GameBillingManager to purchase its item on press.
 */
using UnityEngine;

public class BuyGoldItemScript : MonoBehaviour
{

	public string item;
	public string title;
	public bool is_noad;
	string price;
	public UILabel title_label;
	public UILabel price_label;

	public string Price {
		get{
			return price;
		}
		set{
			price = value;
			price_label.text = price;
		}
	}

	void Start(){
		title_label.text = title;
	}

	public void ButtonPressed(){
		GameBillingManager.purchase(item);
	}
}
