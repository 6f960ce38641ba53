/*
 * Keeps the game's tuning tables and the player's saved state as static members shared by every
 * scene, and saves and loads that state through ES2 under keys prefixed "GameSettings_". Settings
 * flags, unlocked track ids, track records and gold each have a save and load pair. Load methods
 * overwrite memory only when their key exists, so the defaults stand on a first run. UnlockTrack,
 * RememberTrackRecord and AddGold save right after changing memory.
 */
using UnityEngine;
using System.Collections.Generic;

public static class GameSettings  {
	/// <summary>
	/// Both name arrays have three entries, like the difficulty_to_ tables below, so all of them
	/// line up by index.
	/// </summary>
	public static string [] difficulty_name_small     = {"easy", "medium", "hard"};
	public static string [] difficulty_name_big       = {"Easy", "Medium", "Hard"};
	
	public static int max_race_count_to_ad            = 2;
	public static bool is_admob                       = true;
	public static bool is_inmobi                      = false;
	public static bool is_vungle                      = true;
	public static string inmobi_initialization_property_id  = "YOUR_INMOBI_INITIALIZATION_PROPERTY_ID";
	public static string inmobi_banner_property_id          = "YOUR_INMOBI_BANNER_PROPERTY_ID";
	public static string inmobi_interstitial_property_id    = "YOUR_INMOBI_INTERSTITIAL_PROPERTY_ID";
	public static string admob_interstitial_unit_id   = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
	public static string admob_banner_unit_id         = "YOUR_ADMOB_BANNER_UNIT_ID";
	public static string vungle_app_id                = "YOUR_VUNGLE_APP_ID";
	
	public static bool sound_on                       = true;
	public static bool control_is_touch               = true;
	public static bool music_on                       = true;	
	public static int Human_starting_cash			  = 30000;
	public static int AI_starting_cash				  = 30000;
	public static int cash_per_gold					  = 200000;
	private static int gold = 0;
	
	public static float [] difficulty_to_engine       = {0.8f, 0.9f, 1.0f};
	public static float [] difficulty_to_nitro        = {0.8f, 0.9f, 1.0f};
	public static float [] difficulty_to_armor        = {0.8f, 0.9f, 1.0f};
	public static float [] difficulty_to_agressivennes= {0.2f, 0.4f, 0.7f};
	
	/// <summary>
	/// Each upgrade table has five entries that rise from first to last.
	/// </summary>
	public static float [] engine_upgrades            = {6.0f, 6.5f, 7.0f, 7.5f, 8.0f};
	public static float [] tires_upgrades             = {0.9f, 0.95f, 1.0f, 1.05f, 1.1f};
	public static float [] nitro_upgrades             = {12.0f, 12.5f, 13.0f, 13.5f, 14.0f};
	public static float [] armor_upgrades             = {0.0f, 1000.0f, 1400.0f, 2000.0f, 2500.0f};
	
	/// <summary>
	/// Both tables have eight entries ordered from highest to lowest, and race_rewards stays at
	/// 10000 for its last four.
	/// </summary>
	public static int [] race_points                  = {25, 18, 12, 10, 8, 5, 2, 0};
	public static int [] race_rewards                 = {50000, 30000, 20000, 15000, 10000, 10000, 10000, 10000};
	
	public static int[] reward_positions              = {40000, 30000, 20000, 10000, 5000, 3000, 0, 0}; // when the race is over
	public static int reward_race_finish              = 10000;
	/// <summary>
	/// For example, 50000 total damage dealt gives 50000 * 0.006 = 300.
	/// </summary>
	public static float reward_damage_dealt_factor    = 0.006f; // multipled by the damage dealt to other racers in total
	public static int reward_best_lap                 = 10000; //when the player achieves the best lap of the race
	
	public static int max_lap_count_in_qr_mode        = 15;
	
	/// <summary>
	/// Keyed by track id, and RememberTrackRecord keeps the lower value for each track.
	/// </summary>
	public static Dictionary<int, float> track_records= new Dictionary<int, float>();
	
	public static List<int> unlocked_tracks           = new List<int>();
	
	/// <summary>
	/// LoadingPanelScript shows this text after a "Tip: " prefix in its Awake, so it must be set
	/// before that panel wakes.
	/// </summary>
	public static string current_tip = "Debug tip";
	public static string [] tips = {
		"When firing a rocket, release the throttle button right before launch to lower the rocket's flight path",
		"Weapons are always locked during the first lap",
		"Timer mines explode about 2 seconds after deployment, so it is better not to drop them when your velocity is low",
		"Rockets explode at close range to the opponent, so it is not necessary to aim too carefully",
		"By performing a pneumatic jump, you temporarily increase your velocity",
		"Advanced mines detect opponents not only above them, but also in close proximity to both their sides"
	};
	
	public static string share_tite_championship_table        = "The Race";
	public static string share_msg_championship_table         = "Hi, this is a table of my current championship results in 'The Race'. You can check out the game here: https://play.google.com/store/apps/details?id=com.QUAREZO_DEV.TheRace";
	public static string share_tite_end_championship_table    = "The Race";
	public static string share_msg_end_championship_table     = "Hi, these are my final championship results in 'The Race'. You can check out the game here: https://play.google.com/store/apps/details?id=com.QUAREZO_DEV.TheRace";
	public static string share_tite_race_finish_table         = "The Race";
	/// <summary>
	/// Unlike the other two share messages, this one carries a {0} format slot for the track.
	/// </summary>
	public static string share_msg_race_finish_table          = "Hi, this is a table of my final results on the {0} track in 'The Race'. You can check out the game here: https://play.google.com/store/apps/details?id=com.QUAREZO_DEV.TheRace";
	
	/// <summary>
	/// Loads the three flags only when all three keys exist. If any key is missing, nothing is
	/// loaded, the defaults stay and false is returned.
	/// </summary>
	public static bool LoadSettings() {
		if (ES2.Exists("GameSettings_sound_on") && ES2.Exists("GameSettings_music_on") && ES2.Exists("GameSettings_control_is_touch")) {
			sound_on = ES2.Load<bool>("GameSettings_sound_on");
			music_on = ES2.Load<bool>("GameSettings_music_on");
			control_is_touch = ES2.Load<bool>("GameSettings_control_is_touch");
			return true;
		}
		return false;
	}
	
	//save new game settings
	public static void SaveSettings() {
		ES2.Save<bool>(sound_on, "GameSettings_sound_on");
		ES2.Save<bool>(music_on, "GameSettings_music_on");
		ES2.Save<bool>(control_is_touch, "GameSettings_control_is_touch");
	}
	
	public static void LoadLockedTracks() {
		// With no saved key the list keeps its contents, which are empty on a first run. Otherwise
		// the loaded list replaces the list object.
		if (!ES2.Exists("GameSettings_unlocked_tracks")) {
			return;
		}
		unlocked_tracks = ES2.LoadList<int>("GameSettings_unlocked_tracks");
	}
	
	public static void SaveLockedTracks() {
		ES2.Save<int>(unlocked_tracks, "GameSettings_unlocked_tracks");
	}
	
	/// <summary>
	/// An id that is already present is ignored, so this path adds no duplicates, and each new
	/// unlock writes back the whole list.
	/// </summary>
	public static void UnlockTrack(int id) {
		if (IsTrackUnlocked(id)) {
			return;
		}
		unlocked_tracks.Add(id);
		SaveLockedTracks();
	}
	
	public static bool IsTrackUnlocked(int id) {
		for (int i = 0; i < unlocked_tracks.Count; i++) {
			if (id == unlocked_tracks[i]) {
				return true;
			}
		}
		return false;
	}
	
	// true - lap record is updated, else false
	public static bool RememberTrackRecord(int track_id, float record) {
		float old_record = 0;
		// A value above the stored one is rejected. An equal or lower value replaces it and counts
		// as updated, and a track's first value is always stored. For example, with 62.5 stored,
		// 61.0 is saved and returns true, while 63.0 returns false and saves nothing.
		if (track_records.TryGetValue(track_id, out old_record)) {
			if (record > old_record) {
				return false;
			}
			track_records[track_id] = record;
		} else {
			track_records.Add(track_id, record);
		}
		SaveTrackRecords();
		return true;
	}
	
	public static float GetLapRecordForTrack(int track_id) {
		float lap_record = 0;
		if (track_records.TryGetValue(track_id, out lap_record)) {
			return lap_record;
		}
		// A track with no stored record reports 1000, not the 0 that TryGetValue leaves in
		// lap_record.
		return 1000;
	}
	
	public static bool SaveTrackRecords() {
		ES2.Save<int, float>(track_records, "GameSettings_track_records");
		return true;
	}
	
	public static bool LoadTrackRecords() {
		if (!ES2.Exists("GameSettings_track_records")) {
			return false;
		}
		// The loaded dictionary replaces the current one, which drops any records added in memory
		// before the load.
		track_records = ES2.LoadDictionary<int, float>("GameSettings_track_records");
		return true;
	}
	
	/// <summary>
	/// Adds count as given and saves the total at once. The main menu gold label is refreshed only
	/// when that script and its label both exist; otherwise only memory and storage change.
	/// </summary>
	public static void AddGold(int count) {
		gold += count;
		
		SaveGold();
		
		if (MainMenuControllerScript.this_script != null) {
		if (MainMenuControllerScript.this_script.gold_panel_label != null) {
			MainMenuControllerScript.this_script.gold_panel_label.text = gold.ToString();
		}
		}
	}
	
	public static bool SaveGold() {
		ES2.Save<int>(gold, "GameSettings_gold");
		return true;
	}
	
	/// <summary>
	/// When nothing is saved, gold keeps its current value, which is 0 before any change.
	/// </summary>
	public static bool LoadGold() {
		if (!ES2.Exists("GameSettings_gold")) {
			return false;
		}
		gold = ES2.Load<int>("GameSettings_gold");
		return true;
	}
		
	public static int GetGold() {
		return gold;
	}
	
	
}
