using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A shop button that works in one of three modes (upgrade, equipment or ammo), chosen by the is_*
/// flags. item_name names a ChampionshipData property that is read and written by reflection.
/// </summary>
public class BuyItemButtonScript : MonoBehaviour
{

	public string title = "tytul"; //wyswietlany na buttonie wierzcholku sklepu
	public string popup_title = "kup tytul"; //wyswietlany na PopupChampionship
	public int cost;
	public string item_name; //item musi sie znajdowac w championship data jako property
	public bool is_ammo;
	public bool is_equipment;
	public bool is_upgrade;

	/// <summary>
	/// Indexed by current_upgrade_stage, so it needs at least max_upgrade_stages entries.
	/// </summary>
	public int[] upgrades_cost = new int[4];
	public int max_upgrade_stages = 4;
	[HideInInspector]
	public int current_upgrade_stage;

	//local to button variables
	private bool installed; //muszê to trzymaæ bo co kupnie trzeba zaktualizowaæ wszystkie buttony
	private bool owned; //ma tylko jeden raz
	private int count; //obecna ilosc ammo, update co kazda kupna

	public UILabel price_label;
	public UILabel title_label;
	public UISprite icon;

	public UILabel owned_label;
	public UILabel installed_label;

	public UILabel item_count_label;

	private MainMenuControllerScript main_menu_script;
	//statyczna lista wszystkich buttonow aby mogla im wyslac informacje o ulepszeniu itd
	public static List<BuyItemButtonScript> buy_buttons = new List<BuyItemButtonScript>();

	void Awake () {
		buy_buttons.Add(this);
	}

	// Use this for initialization
	void Start () {
		main_menu_script = MainMenuControllerScript.this_script;
	}

	void OnEnable(){
		if(main_menu_script == null){
			main_menu_script = MainMenuControllerScript.this_script;
		}
		//event of informacji czy equipment zostal zainstalowany
		if(is_equipment){
			MainMenuControllerScript.championship_data.HandleInstalledItemChanged += InstalledItemChanged;
		}

		//SPRAWDZAM CZY W ChampionshipData jest field o takiej nazwie
		if(item_name != null && MainMenuControllerScript.championship_data.GetType().GetProperty(item_name) == null){
			Debug.LogError("Ustaw odpowiednia nazwe item w guziku kupna - " + item_name);
		}

		//UPGRADES
		//status is stored so it can be choosed after app close and loaded again
		if(is_upgrade){
			// The property must be an int for upgrades and ammo and a bool for equipment, or the
			// casts fail.
			current_upgrade_stage = (int)MainMenuControllerScript.championship_data.GetType().GetProperty(
				item_name).GetValue(MainMenuControllerScript.championship_data, null);
		}

		//EQUIPMENT
		//zaladuj odpowiednie value z championship data
		if(is_equipment){
			owned = (bool)MainMenuControllerScript.championship_data.GetType().GetProperty(
				item_name).GetValue(MainMenuControllerScript.championship_data, null);
			if(item_name == MainMenuControllerScript.championship_data.Front_equipment_slot
			   || item_name == MainMenuControllerScript.championship_data.Back_equipment_slot){
				installed = true;
			}else{
				installed = false;
			}
		}

		//AMMO
		//setup count
		if(is_ammo){
			count = (int)MainMenuControllerScript.championship_data.GetType().GetProperty(
				item_name).GetValue(MainMenuControllerScript.championship_data, null);
			item_count_label.text = count.ToString();

			price_label.text = '$' + cost.ToString();
		}

		//wywolanie wszystkich updates danej klasy
		if(is_upgrade){
			UpdateUpgradeButton();
		}

		if(is_equipment){
			UpdateEquipmentButton();
		}

	}

	public void ButtonClicked(){
		//ustaw wszystko aby wyswietlic okienko

		//UPGRADE
		if(is_upgrade){
			main_menu_script.popup_championship_script.is_upgrade = true;
			//tytul i price ustawiane tak aby mozna je brac z upgrades array w tej klasie
			main_menu_script.popup_championship_script.title = popup_title + " MK" + (current_upgrade_stage + 1).ToString();
			// Only reachable while the stage is below max, because UpdateUpgradeButton disables
			// the icon button at max.
			main_menu_script.popup_championship_script.price = upgrades_cost[current_upgrade_stage];
			UpdateUpgradeButton();
		}

		//EQUIPMENT
		if(is_equipment){
			main_menu_script.popup_championship_script.is_equipment = true;
			//inne initial w - > BuyEquipment
			main_menu_script.popup_championship_script.title = popup_title;
			main_menu_script.popup_championship_script.owned = owned;
			main_menu_script.popup_championship_script.installed = installed;
			main_menu_script.popup_championship_script.price = cost;
			// The popup holds a single handler, so opening it from another button replaces these
			// callbacks.
			main_menu_script.popup_championship_script.HandleItemInstalled = ItemEquipmentInstalled;
		}

		//AMMO
		if(is_ammo){
			main_menu_script.popup_championship_script.price = cost;
			main_menu_script.popup_championship_script.is_ammo = true;
			main_menu_script.popup_championship_script.title = popup_title;
		}

		main_menu_script.popup_championship_script.icon_sprite.spriteName = this.icon.spriteName;

		//listener na zakup w popupie ktory zinterpretuje to w odpowiedni sposob
		main_menu_script.popup_championship_script.HandleItemBought = ItemBought;
		//display popup
		main_menu_script.popup_championship_script.gameObject.SetActive(true);
	}

	public void ItemBought(){
		//UPGRADE
		if(is_upgrade){
			// Cash is taken at the cost of the current stage before the stage is advanced.
			// Swapping these two lines would charge the next stage's price.
			MainMenuControllerScript.this_script.SubCash(upgrades_cost[current_upgrade_stage]);
			current_upgrade_stage++;
			MainMenuControllerScript.championship_data.GetType().GetProperty(
				item_name).SetValue(MainMenuControllerScript.championship_data, current_upgrade_stage, null);
			UpdateUpgradeButton();
		}

		//EQUIPMENT
		if(is_equipment){
			MainMenuControllerScript.this_script.SubCash(cost);
			owned = true;
			MainMenuControllerScript.championship_data.GetType().GetProperty(
				item_name).SetValue(MainMenuControllerScript.championship_data, true, null);
			UpdateEquipmentButton();
		}

		//AMMO
		if(is_ammo){
			// The total is the unit cost times the quantity chosen in the popup. For example, a
			// cost of 50 and a quantity of 3 takes 150.
			MainMenuControllerScript.this_script.SubCash(cost * main_menu_script.popup_championship_script.item_count);
			count = count + main_menu_script.popup_championship_script.item_count;
			MainMenuControllerScript.championship_data.GetType().GetProperty(
				item_name).SetValue(MainMenuControllerScript.championship_data, count, null);
			UpdateAmmoButton();
			MainMenuControllerScript.championship_data.AmmoBought();
		}
	}

	//event w przypadku equipment
	//nie konczy logiki van wykonaniu (nie mam wlasciwego "slotu" aby wykonac w nim logike)
	//Przypisui w slot equipment (jesli takie istnieje w items)
	public void ItemEquipmentInstalled(){
		installed = true;
		MainMenuControllerScript.championship_data.InstallEquipmentInSlot(item_name);
	}

	void UpdateUpgradeButton(){
		// At or past the last stage, the price is hidden and the button disabled. The owned label
		// below still shows the highest stage bought.
		if(current_upgrade_stage > max_upgrade_stages-1){
			price_label.gameObject.SetActive(false);
			title_label.text = title;
			icon.GetComponent<UIButton>().isEnabled = false;
		}else{
			icon.GetComponent<UIButton>().isEnabled = true;
			price_label.text = '$' + upgrades_cost[current_upgrade_stage].ToString();
			title_label.text = title + " MK" + (current_upgrade_stage + 1).ToString();
		}

		if(current_upgrade_stage > 0){
			owned_label.text = "OWNED MK" + current_upgrade_stage.ToString();
			owned_label.gameObject.SetActive(true);
		}else{
			owned_label.gameObject.SetActive(false);
		}
	}

	void UpdateEquipmentButton(){

		price_label.text = '$' + cost.ToString();
		if(owned){
			price_label.gameObject.SetActive(false);
			owned_label.gameObject.SetActive(true);
		}else{
			price_label.gameObject.SetActive(true);
			owned_label.gameObject.SetActive(false);
		}

		if(installed){
			installed_label.gameObject.SetActive(true);
			icon.GetComponent<UIButton>().isEnabled = false;
		}else{
			installed_label.gameObject.SetActive(false);
			icon.GetComponent<UIButton>().isEnabled = true;
		}
	}

	void UpdateAmmoButton(){
		item_count_label.text = count.ToString();
	}

	public void InstalledItemChanged(){
		if(item_name == MainMenuControllerScript.championship_data.Front_equipment_slot
		   || item_name == MainMenuControllerScript.championship_data.Back_equipment_slot){
			installed = true;
		}else{
			installed = false;
		}
		UpdateEquipmentButton();
	}

	void OnDisable(){
		// Unsubscribes the handler added in OnEnable so disabled buttons stop receiving install
		// events.
		if(is_equipment){
			MainMenuControllerScript.championship_data.HandleInstalledItemChanged -= InstalledItemChanged;
		}
	}

	void OnDestroy(){
		buy_buttons.Remove(this);
	}
}
