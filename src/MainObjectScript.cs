/*
 * Sets up and tears down a race scene. It silences audio on wake, places cars on start slots
 * ordered by championship points, and initialises the listed players. After a three-second delay
 * it swaps the loading label for a tap prompt. A tap then calls TapStartRaceButtonClicked, which
 * opens the race, turns sound on if allowed and hands the pause button to the escape handler.
 * FinishRace writes each car's leftover ammunition back into the shared championship data when in
 * championship mode, then loads the menu scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MainObjectScript : MonoBehaviour {
	////////////////////////////////////////////////////////	
	[HideInInspector]
	public PlayerScript human_player;
	/// <summary>
	/// Set in Awake to this instance, so other scripts can reach it; reading it before any Awake
	/// has run gives null.
	/// </summary>
	public static MainObjectScript m_script;
	/// <summary>
	/// PlacePlayers indexes this by slot, one per participant, so it needs at least as many entries
	/// as the human plus all championship opponents.
	/// </summary>
	public Transform[] players_start_positions;
	public GameObject player_car_prefab;
	public GameObject bot_car_prefab;
	[HideInInspector]
	public List<PlayerScript> players = new List<PlayerScript>();
	[HideInInspector]
	public bool race_prepared = false;
	public GameObject instantiate_object;
	[HideInInspector]
	public LoadingPanelScript splash_panel;
	[HideInInspector]
	public bool debug_disable_ai = false;
	public int debug_difficulty = 2;
	////////////////////////////////////////////////////////
	void Awake ()
	{
		m_script = this;
		// Keeps the scene silent while loading; TapStartRaceButtonClicked restores volume to 1
		// only when sound is enabled in settings.
		AudioListener.volume = 0.0f;
		AudioListener.pause = false;
	}
	////////////////////////////////////////////////////////
	void Start () 
	{
		Time.timeScale = 1.0f;
        // Seeds Unity's random generator with the current millisecond, a value from 0 to 999.
        UnityEngine.Random.seed = DateTime.Now.Millisecond;

		// Touch control turns the accelerometer off; any other scheme turns it on.
		if (GameSettings.control_is_touch == true)
		{
			ButtonControlScript.this_script.UseAccelerometer(false);
		}
		else
		{
			ButtonControlScript.this_script.UseAccelerometer(true);
		}
		// Order matters: cars are placed and the arbiter's ordered list is built before players
		// are initialised and before the arbiter checks sequence and updates the HUD.
		SetUpRace();
		InitPlayers();
		
		gameObject.GetComponent<ArbiterScript>().CheckPlayerSequence();
		gameObject.GetComponent<ArbiterScript>().UpdatePlayerPositionLabelAndHUD();
		instantiate_object.SetActive(true);
		
		StartCoroutine(TurnOnRace());
	}
	////////////////////////////////////////////////////////
	public void TapStartRaceButtonClicked()
	{
		// Uses splash_panel, which is only assigned once TurnOnRace finishes its three-second
		// wait, so this handler must not run earlier.
		human_player.gameObject.transform.Find("DriverFrontPivot").gameObject.SetActive(true);
		human_player.gameObject.transform.Find("Mirror Camera").gameObject.SetActive(true);
		splash_panel.gameObject.SetActive(false);
		if (GameSettings.sound_on == true)
		{
			AudioListener.volume = 1.0f;
		}
		race_prepared = true;
		// Looks up the pause button under the object tagged main_ui_root; a missing tag or child
		// throws here.
		UIButton escape_button = GameObject.FindWithTag("main_ui_root").transform.Find("Pause button").GetComponent<UIButton>();

		EscapeHandler.SetStageEscapeButton(escape_button);
	}
	////////////////////////////////////////////////////////	
	IEnumerator TurnOnRace()
	{
		// Holds the loading state for three seconds before hiding instantiate_object and switching
		// the splash panel from its loading label to its tap label.
		yield return new WaitForSeconds (3.0f);
		instantiate_object.SetActive(false);
		splash_panel = LoadingPanelScript.this_script;
		splash_panel.loading_label.SetActive(false);
		splash_panel.tap_label.SetActive(true);

	}	

	////////////////////////////////////////////////////////	
	
	void SetUpRace ()
	{
		// Without championship data no cars are spawned here; only the arbiter's ordered list is
		// built.
		if (MainMenuControllerScript.championship_data == null)
		{
			ArbiterScript.arbiter_script.CreatePlayerOrderedList();	
			return;
		}
		// The error is only logged; PlacePlayers still runs.
		if (players_start_positions.Length < 8)
		{
			Debug.LogError("Nie ustawiono 8 pozycji startowych");
		}
		PlacePlayers();
	}
	////////////////////////////////////////////////////////		
	void PlacePlayers ()
	{
		// One entry for the human and one per opponent; each car is then spawned at the start slot
		// matching its index in the sorted list.
		List<PlayerOrder> races_ordered_players_list = new List<PlayerOrder>();

		PlayerOrder player_order = new PlayerOrder();
		player_order.is_human = true;
		player_order.points = MainMenuControllerScript.championship_data.points;
		player_order.flag = MainMenuControllerScript.championship_data.nationality;
		races_ordered_players_list.Add(player_order);
		for (int i = 0; i < MainMenuControllerScript.championship_data.opponents_list.Count; i++)
		{
			Opponent opponent = MainMenuControllerScript.championship_data.opponents_list[i];
			player_order = new PlayerOrder();
			player_order.points = opponent.Points;
			player_order.opponent= opponent;
			player_order.flag = opponent.Nationality;
			races_ordered_players_list.Add(player_order);
		}
		// ComparePlayerPoints sorts highest points first; Reverse then puts the lowest scorer on
		// slot 0. Example: bot B 20, human 10, bot A 10 sorts to B, human, A and reverses to A,
		// human, B, so A takes slot 0, the human slot 1 and B slot 2.
		races_ordered_players_list.Sort(ComparePlayerPoints);
		races_ordered_players_list.Reverse();
		for (int i = 0; i < races_ordered_players_list.Count; i++)
		{
			player_order = races_ordered_players_list[i];
			if (player_order.is_human == true)
			{
				Instantiate(player_car_prefab, players_start_positions[i].position, players_start_positions[i].rotation);
			}
			else
			{
				GameObject instance_obj = (GameObject)Instantiate(bot_car_prefab, players_start_positions[i].position, players_start_positions[i].rotation);
				// Only bot cars get their opponent record, which RewriteStoreToChampionshipData
				// later writes ammunition back into.
				instance_obj.GetComponent<PlayerScript>().championship_opponent = player_order.opponent;
			}
		}
		races_ordered_players_list.Clear();
		// Runs only after every car has been instantiated.
		ArbiterScript.arbiter_script.CreatePlayerOrderedList();	
	}
	////////////////////////////////////////////////////////	
	void InitPlayers ()
	{
		for (int i = 0; i < players.Count; i++)
		{
			PlayerScript player_script = players[i];
			player_script.InitPlayer();
		}			
	}
	////////////////////////////////////////////////////////	
	private static int ComparePlayerPoints(PlayerOrder p1, PlayerOrder p2)
	{
		// Returns 1 when p1 has fewer points, so higher scores sort first. On a tie the human goes
		// before bots, and bots compare by flag case-insensitively in descending order; the
		// Reverse in PlacePlayers inverts both tie rules.
		if (p1.points < p2.points) return 1;
		if (p1.points > p2.points) return -1;
		else
		{
			if (p1.is_human == true)
			{
				return -1;
			}
			else if (p2.is_human == true)
			{
				return 1;
			}
			else
			{
				return -String.Compare(p1.flag, p2.flag, true);
			}
		}
	}
	////////////////////////////////////////////////////////	
	
	public void FinishRace()
	{
		// Outside championship mode, or with no championship data, ammunition is not saved and the
		// scene just returns to the menu.
		if(MainMenuControllerScript.championship_data != null && MainMenuControllerScript.championship_data.championship_mode == true)
			RewriteStoreToChampionshipData();
		GoToMenu();
	}
	////////////////////////////////////////////////////////	
	private void RewriteStoreToChampionshipData ()
	{
		// The human's counts go into the championship record itself, each bot's into its opponent
		// record. A weapon count is copied only when that equipment is installed; nitros are
		// always copied.
		for (int i = 0; i < players.Count; i++)
		{
			PlayerScript script = players[i];
			ChampionshipData data = MainMenuControllerScript.championship_data;
			WeaponsStoreScript store = script.weapons_store_script;
            if (script.is_human)
			{
				if (data.Installed_rocket_luncher == true) data.Rockets = store.rockets;
				if (data.Installed_guidance_rocket_luncher == true) data.Guidance_rockets = store.guidance_rockets;
				if (data.Installed_mine_ejector == true) data.Mines = store.mines;
				if (data.Installed_timer_mine_ejector == true) data.Timer_mines = store.timer_mines;
				if (data.Installed_enhanced_mine_ejector == true) data.Enhanced_mines = store.enhanced_mines;
				if (data.Installed_jump_pneumatics == true) data.Pneumatic_jumps = store.pneumatic_jumps;
				data.Nitros = store.nitros;
			}
			else
			{
				if (script.championship_opponent.Installed_rocket_luncher == true) script.championship_opponent.Rockets = store.rockets;
				if (script.championship_opponent.Installed_guidance_rocket_luncher == true) script.championship_opponent.Guidance_rockets = store.guidance_rockets;
				if (script.championship_opponent.Installed_mine_ejector == true) script.championship_opponent.Mines = store.mines;
				if (script.championship_opponent.Installed_timer_mine_ejector == true) script.championship_opponent.Timer_mines = store.timer_mines;
				if (script.championship_opponent.Installed_enhanced_mine_ejector == true) script.championship_opponent.Enhanced_mines = store.enhanced_mines;
				if (script.championship_opponent.Installed_jump_pneumatics == true) script.championship_opponent.Pneumatic_jumps = store.pneumatic_jumps;
				script.championship_opponent.Nitros = store.nitros;
			}
			
		}
	}
	////////////////////////////////////////////////////////	
	private void GoToMenu ()
	{
		Application.LoadLevel("menu");
	}
	////////////////////////////////////////////////////////
	void Update () 
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape key presses go to the shared escape handler rather than being handled here.
			EscapeHandler.EscapeButtonPopupPressed();
		}
	}
}
