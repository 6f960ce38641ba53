/*
 * Xunit tests that drive the menu scene as a player would: Game's Do runs scripted commands such
 * as click, type, drag, key, wait and show, and the tests check the text dump that show returns,
 * the saved keys, the plugin call log and the analytics events. Boot clears that log and those
 * events before starting the game, so each test sees only its own calls, and Boot(fresh: false)
 * acts as a restart that keeps what earlier steps saved. Several tests chain championship races
 * through RaceAndReturn, which ends each race through the referee instead of driving it.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Game;
using Analytics = UnityEngine.Cloud.Analytics.UnityAnalytics;

// The menu scene's jobs, run through the start's commands as a player gives them.
public class MenuTests
{
	/// <summary>
	/// Reads the static field anew on each use, so after a Boot or a scene load a test gets
	/// whichever controller the field then holds.
	/// </summary>
	static MainMenuControllerScript Menu { get { return MainMenuControllerScript.this_script; } }

	/// <summary>
	/// Both logs are cleared before Game.Boot runs, so calls made during the boot itself stay in
	/// them; fresh is passed straight through, and false keeps saved data.
	/// </summary>
	static void Boot(bool fresh = true) { PluginLog.calls.Clear(); Analytics.events.Clear(); Game.Boot(fresh); }

	// Runs the championship's next race and ends it through the referee with the human's last lap, the given
	// number of rivals already home, then comes back as the results' OK does.
	static void RaceAndReturn(int place, float lap)
	{
		// After the 3.5 s wait and Tap the track scene must be loaded, which the next line checks
		// against the scene name listed for the current track.
		Do("click @Championship Panel/Button next", "click @Track Select Panel/Button race", "wait 3.5", Tap);
		Assert.Equal(Play.TrackScene.scene_names[Data.current_race_track], Application.loadedLevelName);
		// Marking place - 1 bots as already home puts the human at that place when its last lap
		// ends; place 1 marks none.
		foreach (var b in Bots.Take(place - 1)) b.arbiter_race_finished = true;
		var a = ArbiterScript.arbiter_script;
		// One lap short of the race length, so the LapDone below counts the last lap and ends the
		// race.
		Human.arbiter_lap_count = a.lap_count - 1;
		// Backdating the lap start makes this lap last exactly lap seconds; for example, 70 gives
		// the 70 s record checked in BackFromRaces.
		Human.arbiter_lap_time_start = Time.time - lap;
		a.LapDone(Human);
		Do("click @Race results/Button ok", "wait 1");
	}

	[Fact]
	public void MenuStart_LoadsSavedTracksAndShowsBannerAndMusic()
	{
		Boot();
		// Saves an unlock of track 2 and a 75.5 s record on track 1, then boots again without
		// clearing, to show both are loaded on start.
		GameSettings.UnlockTrack(2);
		GameSettings.RememberTrackRecord(1, 75.5f);
		Boot(fresh: false);
		var s = Do("wait 2", "show");
		Assert.Contains("Main Panel/Ads Label: Version with ads:(", s);
		Assert.Contains("UI Root/No Ads Button/Label: No ads", s);
		Assert.Contains(PluginLog.calls, c => c.StartsWith("AdMob: CreateAdBanner"));
		Assert.True(Menu.GetComponent<AudioSource>().isPlaying);
		s = Do("click @Main Panel/Play Button", "click @Play Panel/Quick Race Button", "show");
		// 75.5 s is shown as minutes, seconds and hundredths: 1:15.50.
		Assert.Contains("Best Lap: 1:15.50", s);
		// Track 2 was unlocked above, so one step right from track 1 shows no lock label.
		Assert.DoesNotContain("Lock/Label", Do("click @Quick Race Panel/Button right", "show"));
	}

	[Fact]
	public void Navigation_ButtonsAndBackKeySwitchPanels()
	{
		Boot();
		var s = Do("click @Main Panel/Play Button", "show");
		Assert.Contains("Play Panel/Quick Race Button", s);
		Assert.DoesNotContain("Main Panel/", s);
		s = Do("click @Play Panel/back button", "click @Main Panel/Settings Button", "show");
		Assert.Contains("Settings Panel/Music Button", s);
		Assert.DoesNotContain("Play Panel/", s);
		// Escape leaves the settings panel for the main panel, as the back buttons do.
		s = Do("key Escape", "show");
		Assert.Contains("Main Panel/Play Button", s);
		Assert.DoesNotContain("Settings Panel/", s);
	}

	[Fact]
	public void Settings_TogglesShowAndSave()
	{
		Boot();
		var s = Do("click @Main Panel/Settings Button", "click @Settings Panel/Music Button", "click @Settings Panel/Sound Button",
			"click @Settings Panel/Controls Button", "show");
		Assert.Contains("Music Button/Label: Music Off", s);
		Assert.Contains("Sound Button/Label: Sound Off", s);
		Assert.Contains("Controls Button/Label: Controls Tilt", s);
		// With music and sound both off, the listener volume is 0.
		Assert.Equal(0f, AudioListener.volume);
		// All three toggles save false under their GameSettings_ keys; for controls, false means
		// tilt instead of touch.
		Assert.False(ES2.Load<bool>("GameSettings_music_on") || ES2.Load<bool>("GameSettings_sound_on") || ES2.Load<bool>("GameSettings_control_is_touch"));
		// A second click flips the setting back, so each click inverts it.
		Assert.Contains("Sound Button/Label: Sound On", Do("click @Settings Panel/Sound Button", "show"));
	}

	[Fact]
	public void NewChampionship_NameFlagDifficultyMakeASavedChampionship()
	{
		Boot();
		// A drag of 200 to the left moves the flag choice one step, here to United-States as the
		// next line checks.
		Do("click @Main Panel/Play Button", "click @Play Panel/New Championship Button", "type @New Championship Panel/Name Step/Name Input Ann Lee",
			"click @New Championship Panel/Name Step/Next Button", "drag @New Championship Panel/Flag Step/Flags -200 0");
		Assert.Contains("Flag Step/Nationality Label: United-States", Do("show"));
		// The same drag on the difficulty list gives difficulty 1.
		var s = Do("click @New Championship Panel/Flag Step/Next Button", "drag @New Championship Panel/Difficulty Step/Difficulty -200 0",
			"click @New Championship Panel/Difficulty Step/Start Button", "wait 1", "show");
		// A new championship starts with 30000 cash; no gold was added in this test, so gold shows
		// 0.
		Assert.Contains("Cash Menu/Cash Label: 30000", s);
		Assert.Contains("Cash Menu/Gold Label: 0", s);
		// A new championship gets 7 rivals.
		Assert.Equal(("Ann Lee", "United-States", 1, 7), (Data.name, Data.nationality, Data.difficulty, Data.opponents_list.Count));
		Assert.Equal("Ann Lee", ES2.Load<string>("ChampionshipData_name"));
		// Rivals are saved one by one under Opponent_<index>_ keys, so index 6 is the last of the
		// 7.
		Assert.Equal(Data.opponents_list[6].Name, ES2.Load<string>("Opponent_6_Name"));
	}

	[Fact]
	public void NewChampionship_BlankNameKeepsNextDisabled_AndASaveAsksBeforeOverwriting()
	{
		Boot();
		NewChampionship();
		Boot(fresh: false);
		Do("click @Main Panel/Play Button", "click @Play Panel/New Championship Button");
		// With a save present the button asks for confirmation first, so the name step is not
		// shown yet.
		Assert.DoesNotContain("Name Step", Do("show"));
		var s = Do("click @Popup confirm/Button no", "show");
		Assert.DoesNotContain("Popup confirm", s);
		Assert.DoesNotContain("Name Step", s);
		// Yes goes on to the name step; a name of spaces only leaves Next without effect, so the
		// flag step never opens.
		Do("click @Play Panel/New Championship Button", "click @Popup confirm/Button yes", "type @New Championship Panel/Name Step/Name Input    ",
			"click @New Championship Panel/Name Step/Next Button");
		s = Do("show");
		Assert.Contains("Name Step/Next Button", s);
		Assert.DoesNotContain("Flag Step", s);
		// The earlier save, made with the helper's default name Ann, stays as it was.
		Assert.Equal("Ann", ES2.Load<string>("ChampionshipData_name"));
	}

	[Fact]
	public void Continue_AfterRestart_LoadsChampionshipRivalsSettingsAndGold()
	{
		Boot();
		// Music is turned off and 3 gold are added before the championship starts, so after the
		// restart both must come from saved settings.
		Do("click @Main Panel/Settings Button", "click @Settings Panel/Music Button", "click @Settings Panel/back button");
		GameSettings.AddGold(3);
		NewChampionship("Bo");
		var rivals = Data.opponents_list.Select(o => (o.Name, o.Nationality, o.Cash)).ToList();
		Boot(fresh: false);
		// Right after the restart no championship is in memory; only Continue loads one.
		Assert.Null(Data);
		var s = Do("wait 2", "click @Main Panel/Play Button", "click @Play Panel/Continue Championship Button", "wait 1", "show");
		Assert.Contains("Cash Menu/Gold Label: 3", s);
		Assert.Contains("Cash Menu/Cash Label: 30000", s);
		Assert.Equal("Bo", Data.name);
		// Rivals come back in the same order with the same names, nationalities and cash.
		Assert.Equal(rivals, Data.opponents_list.Select(o => (o.Name, o.Nationality, o.Cash)).ToList());
		Assert.False(GameSettings.music_on);
		Assert.False(Menu.GetComponent<AudioSource>().isPlaying);
	}

	// Loaded rivals shop and refit in their own buying style; style 2 puts only jumps at the back.
	[Fact]
	public void Continue_LoadedRivalsKeepTheirBuyingStyle()
	{
		Boot();
		// A fixed seed makes the rival list repeat from run to run, so the two style-2 names below
		// are in it.
		Random.seed = 3;
		NewChampionship();
		// With no cash and both back items owned, the rivals can only refit what they have, so
		// their buying style alone picks the back slot.
		foreach (var o in Data.opponents_list) { o.Cash = 0; o.Has_mine_ejector = o.Has_jump_pneumatics = true; }
		Data.Save();
		Boot(fresh: false);
		Do("wait 2", "click @Main Panel/Play Button", "click @Play Panel/Continue Championship Button", "wait 1",
			"click @Championship Panel/Button next", "click @Track Select Panel/Button race");
		var style2 = new[] { "Luis Santos Rocha", "Grato Garica Montoya" };
		Assert.Contains(Data.opponents_list, o => style2.Contains(o.Name));
		// Style-2 rivals put the jumps at the back; all others put the mine ejector there.
		Assert.All(Data.opponents_list, o => Assert.Equal(style2.Contains(o.Name) ? "Has_jump_pneumatics" : "Has_mine_ejector", o.Back_equipment_slot));
	}

	[Fact]
	public void Continue_WithNoSave_ShowsTheWarning()
	{
		Boot();
		var s = Do("click @Main Panel/Play Button", "click @Play Panel/Continue Championship Button", "show");
		Assert.Contains("Popup warning/Label: No saved championship to continue", s);
		Assert.DoesNotContain("Championship Panel", s);
		// OK closes the warning and leaves the play panel as it was.
		Assert.DoesNotContain("Popup warning", Do("click @Popup warning/Button ok", "show"));
	}

	[Fact]
	public void Shop_BuysInstallsAndPaints()
	{
		Boot();
		NewChampionship();
		// Buying and then installing puts the launcher in the front slot and shows it on the
		// garage car.
		var s = Do("click @Championship Panel/Bottom Menu/Rocket Launcher", "click @Popup buy item/Button ok", "click @Popup buy item/Button install", "show");
		Assert.Contains("Rocket Launcher/Installed: INSTALLED", s);
		Assert.Equal("Has_rocket_luncher", Data.Front_equipment_slot);
		Assert.NotNull(Shown("Garage/Car/Rocket Launcher"));
		// Two plus clicks raise the count to 3 rockets, priced at $1500 in all.
		Do("click @Championship Panel/Bottom Menu/Rockets", "click @Popup buy item/Count/Button plus", "click @Popup buy item/Count/Button plus");
		Assert.Contains("Popup buy item/Price: $1500", Do("show"));
		s = Do("click @Popup buy item/Button ok", "wait 1", "click @Championship Panel/Bottom Menu/Engine", "click @Popup buy item/Button ok", "wait 1", "show");
		// 30000, less the launcher, the 1500 for rockets and the engine upgrade, leaves 13500.
		Assert.Contains("Cash Label: 13500", s);
		Assert.Contains("Rockets/Count: 3", s);
		Assert.Contains("Engine/Title: ENGINE MK2", s);
		Assert.Equal((3, 1), (Data.Rockets, Data.Engine_upgrades));
		// With rockets owned, a dummy rocket appears on the installed launcher.
		Assert.NotNull(Shown("Garage/Car/Rocket Launcher/Fake rocket"));
		// The paint button gives red here and sets the texture of the car's first material.
		Do("click @Championship Panel/Bottom Menu/Paint Button");
		Assert.Equal("paint_red", Data.color);
		Assert.Equal("paint_red", Menu.car_mesh_renderer.materials[0].mainTexture.name);
	}

	[Fact]
	public void Shop_TooLittleCash_OffersGoldAndKeepsCash()
	{
		Boot();
		NewChampionship();
		// The guidance launcher costs more than the 30000 starting cash, so the popup offers gold
		// in place of OK.
		var s = Do("click @Championship Panel/Bottom Menu/Guidance Rocket Launcher", "show");
		Assert.Contains("Popup buy item/Button buy gold", s);
		Assert.DoesNotContain("Popup buy item/Button ok", s);
		s = Do("click @Popup buy item/Button buy gold", "show");
		Assert.Contains("Popup buy gold/Button exchange", s);
		Assert.DoesNotContain("Popup buy item", s);
		// Going to the gold popup buys nothing and spends no cash.
		Assert.Equal(30000, Data.cash);
		Assert.False(Data.Has_guidance_rocket_luncher);
	}

	[Fact]
	public void Gold_ExchangedForCash()
	{
		Boot();
		GameSettings.AddGold(2);
		NewChampionship();
		// One exchange turns 1 of the 2 gold into 200000 cash.
		var s = Do("click @Championship Panel/Cash Menu/Buy Gold Button", "click @Popup buy gold/Button exchange", "show");
		Assert.Contains("Popup buy gold/Gold Label: 1", s);
		Assert.Contains("Popup buy gold/Plus Cash Label: +200000", s);
		// OK applies both changes and saves them, as the saved keys below show.
		s = Do("click @Popup buy gold/Button ok", "show");
		Assert.Contains("Cash Menu/Cash Label: 230000", s);
		Assert.Contains("Cash Menu/Gold Label: 1", s);
		Assert.DoesNotContain("Popup buy gold", s);
		Assert.Equal((1, 230000), (ES2.Load<int>("GameSettings_gold"), ES2.Load<int>("ChampionshipData_cash")));
	}

	[Fact]
	public void GoldPack_UnpaidRequestKeepsGold_PaidOneAddsGoldAndRemovesAds()
	{
		Boot();
		// Without next_purchase_succeeds set, the purchase request is logged but adds no gold.
		Do("click @No Ads Button", "click @Popup buy gold/Gold No Ads Grid/10 gold no ads");
		Assert.Contains("Billing: purchase 10_gold_no_ads", PluginLog.calls);
		Assert.Equal(0, GameSettings.GetGold());
		AndroidInAppPurchaseManager.next_purchase_succeeds = true;
		Do("click @Popup buy gold/Gold No Ads Grid/10 gold no ads");
		Assert.Equal(10, GameSettings.GetGold());
		Assert.Equal(10, ES2.Load<int>("GameSettings_gold"));
		// The no-ads pack also removes the ad banner.
		Assert.Contains(PluginLog.calls, c => c.StartsWith("AdMob: DestroyBanner"));
		AndroidInAppPurchaseManager.next_purchase_succeeds = true;
		// 5 more gold on top of the 10 makes 15, and with ads gone the no-ads packs are no longer
		// shown.
		var s = Do("click @Popup buy gold/Gold Grid/5 gold", "show");
		Assert.Equal(15, GameSettings.GetGold());
		Assert.Contains("Popup buy gold/Gold Label: 15", s);
		Assert.DoesNotContain("Gold No Ads Grid", s);
	}

	[Fact]
	public void Standings_TableAndShare()
	{
		Boot();
		NewChampionship("Ann");
		var s = Do("click @Championship Panel/Button table", "show");
		// No race has been run yet, and easy is the difficulty a new championship gets through the
		// helper.
		Assert.Contains("Points Table/Title: Current Championship standings after 0 races", s);
		Assert.Contains("Points Table/Difficulty: Difficulty: easy", s);
		// Eight rows: the human and the 7 rivals.
		Assert.Equal(8, s.Split('\n').Count(l => l.Contains("Points Table/Grid/") && l.Contains("/Name: ")));
		Assert.Contains("/Name: Ann", s);
		// The share call is checked only after a short wait.
		Do("click @Points Table/Button share", "wait 0.1");
		Assert.Contains(PluginLog.calls, c => c.StartsWith("Share: ") && c.Contains("Hi, this is a table of my current championship"));
		s = Do("click @Points Table/Button ok", "show");
		Assert.DoesNotContain("Points Table", s);
		Assert.Contains("Championship Panel/Button table", s);
	}

	[Fact]
	public void TrackSelect_ChampionshipTrackAndQuickRaceSetUp()
	{
		Boot();
		NewChampionship();
		var s = Do("click @Championship Panel/Button next", "show");
		Assert.Contains("Track Select Panel/Title: TRACK 1", s);
		// Track 1 is 0.6 km long and raced over 2 laps in the championship.
		Assert.Contains("Track Select Panel/Bottom Menu/Length: 0.6 km", s);
		Assert.Contains("Track Select Panel/Bottom Menu/Laps: 2", s);
		Do("click @Track Select Panel/Button back", "click @Championship Panel/Button back", "click @Play Panel/Quick Race Button");
		// Left from track 1 wraps round to track 3; one click each sets difficulty to Medium, laps
		// to 3 and opponents to 0.
		s = Do("click @Quick Race Panel/Button left", "click @Quick Race Panel/Bottom Menu/Difficulty Button", "click @Quick Race Panel/Bottom Menu/Laps Button",
			"click @Quick Race Panel/Bottom Menu/Opponents Button", "show");
		Assert.Contains("Quick Race Panel/Title: QUICK RACE - TRACK 3", s);
		Assert.Contains("Difficulty Button/Label: Medium", s);
		Assert.Contains("Laps Button/Label: 3", s);
		Assert.Contains("Opponents Button/Label: 0", s);
		Do("click @Quick Race Panel/Bottom Menu/Equipment Button", "click @Quick Race Panel/Equipment Popup/Engine/MK3",
			"click @Quick Race Panel/Equipment Popup/Back/timer_mine_dropper", "click @Quick Race Panel/Equipment Popup/Randomize AI",
			"click @Quick Race Panel/Equipment Popup/Button ok");
		// Track index 2 is track 3, as indices start at 0; MK3 means 3 engine upgrades, and
		// timer_mine_dropper sets Has_timer_mine_ejector.
		Assert.Equal((2, 1, 3, 0, 3, "Has_timer_mine_ejector", true), (Data.current_race_track, Data.difficulty, Data.current_race_lap_count,
			Data.opponents_count, Data.Engine_upgrades, Data.Back_equipment_slot, Data.randomize_ai_equipment));
		Assert.DoesNotContain("Equipment Popup", Do("show"));
	}

	[Fact]
	public void TrackSelect_LockedTrackDisablesRace()
	{
		Boot();
		var s = Do("click @Main Panel/Play Button", "click @Play Panel/Quick Race Button", "click @Quick Race Panel/Button right", "show");
		// Track 2 needs a top-three finish on easy, and track 3 a win on medium.
		Assert.Contains("Lock/Label: Finish the race in Championship mode (difficulty: easy) on this race track at least on 3 position to unlock it", s);
		// Race on a locked track loads nothing, so the menu stays loaded.
		Do("click @Quick Race Panel/Button race");
		Assert.Equal("menu", Application.loadedLevelName);
		Assert.Contains("Lock/Label: Win the race in Championship mode (difficulty: medium)", Do("click @Quick Race Panel/Button right", "show"));
		// A third step right wraps back to track 1, which has no lock.
		Assert.DoesNotContain("Lock/Label", Do("click @Quick Race Panel/Button right", "show"));
	}

	[Fact]
	public void QuickRaceEquipment_ClearingAWeaponKeepsTheShield()
	{
		Boot();
		Do("click @Main Panel/Play Button", "click @Play Panel/Quick Race Button", "click @Quick Race Panel/Bottom Menu/Equipment Button",
			"click @Quick Race Panel/Equipment Popup/Shield/MK2", "click @Quick Race Panel/Equipment Popup/Front/rocket_luncher",
			"click @Quick Race Panel/Equipment Popup/Back/mine_dropper");
		Assert.Equal(("Has_rocket_luncher", "Has_mine_ejector"), (Data.Front_equipment_slot, Data.Back_equipment_slot));
		// Clicking a chosen weapon again empties its slot and uninstalls it, while the MK2 shield
		// stays at 2.
		Do("click @Quick Race Panel/Equipment Popup/Front/rocket_luncher", "click @Quick Race Panel/Equipment Popup/Back/mine_dropper");
		Assert.Equal((2, "", ""), (Data.Active_armor_upgrades, Data.Front_equipment_slot, Data.Back_equipment_slot));
		Assert.False(Data.Installed_rocket_luncher || Data.Installed_mine_ejector);
	}

	[Fact]
	public void StartRace_RivalsShopAndTheTrackLoadsWithATip()
	{
		Boot();
		NewChampionship();
		int rivalsCash = Data.opponents_list.Sum(o => o.Cash);
		// Cleared so that only the calls made by this race start are counted.
		PluginLog.calls.Clear();
		var s = Do("click @Championship Panel/Button next", "click @Track Select Panel/Button race", "show");
		Assert.Equal("track_01", Application.loadedLevelName);
		Assert.Contains("Tip: " + GameSettings.current_tip, s);
		Assert.Contains(GameSettings.current_tip, GameSettings.tips);
		// Rivals spend some of their cash shopping before the race loads.
		Assert.True(Data.opponents_list.Sum(o => o.Cash) < rivalsCash);
		Assert.Contains("Vungle: playAd", PluginLog.calls);
		Assert.Contains(Analytics.events, e => e.Key == "LoadLevel" && (string)e.Value["track"] == "track_01");
	}

	[Fact]
	public void Races_InterstitialEveryMaxRaceCountToAd()
	{
		Boot();
		var ads = new System.Collections.Generic.List<int>();
		// Three quick races, each ended by loading the menu directly.
		for (int race = 0; race < 3; race++)
		{
			PluginLog.calls.Clear();
			Do("wait 1", "click @Main Panel/Play Button", "click @Play Panel/Quick Race Button", "click @Quick Race Panel/Button race");
			ads.Add(PluginLog.calls.Count(c => c == "Vungle: playAd"));
			Application.LoadLevel("menu");
		}
		// Here the ad plays on the first and third start, so one start in every two.
		Assert.Equal(new[] { 1, 0, 1 }, ads);
	}

	[Fact]
	public void QuickRace_LoadsTheQuickRaceListsScene()
	{
		Boot();
		Do("click @Main Panel/Play Button", "click @Play Panel/Quick Race Button");
		// With the scene list reversed, the selected track 1 loads track_03, which shows the race
		// scene comes from this list.
		Menu.menu_quick_race_tracks = Menu.menu_quick_race_tracks.Reverse().ToArray();
		Do("click @Quick Race Panel/Button race");
		Assert.Equal("track_03", Application.loadedLevelName);
	}

	[Fact]
	public void BackFromRaces_LapRecordUnlockNextTrackAndSeasonEnd()
	{
		Boot();
		NewChampionship();
		// Medium difficulty, so that winning the last race can unlock track 3.
		Data.difficulty = 1;
		// A 70 s win on track 1 saves the record under key 1 and saves 1 as the next race's track
		// index; it unlocks nothing.
		RaceAndReturn(1, 70f);
		Assert.Equal(70f, ES2.LoadDictionary<int, float>("GameSettings_track_records")[1]);
		Assert.Equal(1, ES2.Load<int>("ChampionshipData_current_race_track"));
		Assert.DoesNotContain("Popup track unlocked", Do("show"));
		// Track 2 asks for the top three, track 3 for a win on medium.
		RaceAndReturn(3, 80f);
		var s = Do("show");
		Assert.Contains("Popup track unlocked/Title - label: Congratulations!!! You have unlocked track 2 in quick race mode", s);
		Assert.Equal(new[] { 2 }, ES2.LoadList<int>("GameSettings_unlocked_tracks"));
		// After the OK, Next shows the last track, track 3.
		s = Do("click @Popup track unlocked/Button ok", "click @Championship Panel/Button next", "show");
		Assert.Contains("Track Select Panel/Title: TRACK 3", s);
		Do("click @Track Select Panel/Button back");
		// A medium win on the last track unlocks track 3, ends the season as champion and deletes
		// the saved championship.
		RaceAndReturn(1, 90f);
		s = Do("show");
		Assert.Contains("Popup track unlocked/Title - label: Congratulations!!! You have unlocked track 3 in quick race mode", s);
		Assert.Equal(new[] { 2, 3 }, ES2.LoadList<int>("GameSettings_unlocked_tracks"));
		Assert.Contains("Championship End Panel/Message: Congratulations! You have won the championship!", s);
		Assert.Contains("Championship End Panel/Difficulty: Medium", s);
		Assert.NotNull(Shown("@Championship End Panel/First place"));
		Assert.False(ES2.Exists("ChampionshipData"));
		Do("click @Championship End Panel/Background bottom/Button share", "wait 0.1");
		Assert.Contains(PluginLog.calls, c => c.StartsWith("Share: ") && c.Contains("Hi, these are my final"));
		Assert.Contains("Main Panel/Play Button", Do("click @Championship End Panel/Background bottom/Button ok", "show"));
	}

	// Second or third place overall ends the season with the podium message.
	[Fact]
	public void SeasonEnd_SecondPlaceGetsThePodiumMessage()
	{
		Boot();
		NewChampionship();
		// Skips to the last track with a rival 500 points ahead, so second place in this race
		// leaves the human second overall.
		Data.current_race_track = 2;
		Data.points = 500;
		Data.opponents_list[0].Points = 1000;
		RaceAndReturn(2, 90f);
		// Ann is the name the helper gives by default.
		Assert.Contains("Championship End Panel/Message: Ann, you finished the championship on the podium, in position 2", Do("show"));
		Assert.NotNull(Shown("@Championship End Panel/Second place"));
	}

	[Fact]
	public void BackKey_ClosesTheTopPopupBeforeLeavingThePanel()
	{
		Boot();
		NewChampionship();
		// Opens the gold popup, then the points table over it; each Escape below closes only the
		// topmost one.
		Do("click @Championship Panel/Cash Menu/Buy Gold Button", "click @Championship Panel/Button table");
		var s = Do("key Escape", "show");
		Assert.DoesNotContain("Points Table", s);
		Assert.Contains("Popup buy gold", s);
		s = Do("key Escape", "show");
		Assert.DoesNotContain("Popup buy gold", s);
		Assert.Contains("Championship Panel/Button next", s);
		s = Do("key Escape", "show");
		Assert.DoesNotContain("Championship Panel", s);
		Assert.Contains("Play Panel/Quick Race Button", s);
	}
}
