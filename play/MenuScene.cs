// The `menu` scene: the objects, components and wiring the menu scripts expect, as the engine's inspector would load them.
using System.Collections.Generic;
using UnityEngine;
using static Play.SceneKit;

namespace Play
{
	public static class MenuScene
	{
		/// <summary>
		/// Caption reads the UILabel on the child named "Label". That child exists only when Button
		/// got a non-null caption, so the settings and quick-race buttons pass "" rather than null
		/// before their labels are fetched here.
		/// </summary>
		static UILabel Caption(GameObject button) { return button.transform.Find("Label").GetComponent<UILabel>(); }
		/// <summary>
		/// Adds one onClick delegate per callback, in the order given, so a button wired with
		/// (hide, show) hides its stage before showing the next one. A null caption adds no "Label"
		/// child, and Caption cannot then be used on the button.
		/// </summary>
		static GameObject Button(GameObject p, string name, string caption, params EventDelegate.Callback[] on)
		{
			var b = Add<UIButton>(p, name);
			foreach (var c in on) b.onClick.Add(new EventDelegate(c));
			if (caption != null) Label(b.gameObject, "Label", caption);
			return b.gameObject;
		}
		/// <summary>
		/// Every menu tween takes 0.2 s and starts disabled, so nothing animates on load. An NGUI
		/// tweener plays only once a script enables or starts it.
		/// </summary>
		static T Tween<T>(GameObject g) where T : UITweener { var t = g.AddComponent<T>(); t.duration = 0.2f; t.enabled = false; return t; }
		// A popup that the back key closes through its button, and that hides itself with SetDisable.
		// (Scripts that register their own escape button get no SimplePopup.)
		static EnableDisableButtonScript Popup(GameObject p, string name, out GameObject close, string closeName = "Button ok", string caption = "OK", bool simple = true)
		{
			// The popup object starts inactive, so it stays hidden until a script shows it.
			var g = Go(p, name, false);
			Tween<TweenScale>(g);
			// The hide script has to exist before the close button is made, because that button's
			// only callback is hide.SetDisable.
			var hide = g.AddComponent<EnableDisableButtonScript>();
			close = Button(g, closeName, caption, hide.SetDisable);
			// When simple is set, the back key goes through SimplePopup to the same close button,
			// so pressing back and clicking the button do the same thing.
			if (simple) g.AddComponent<SimplePopup>().button_for_escape = close.GetComponent<UIButton>();
			return hide;
		}
		// A horizontal carousel: a clipped scroll view whose grid is centred on a child; children 200 apart.
		static GameObject Carousel(GameObject p, string name)
		{
			var sv = Go(p, name);
			// NGUI's clip region is (centre x, centre y, width, height). This one is 600 by 200
			// around the scroll view's origin, so about three children spaced 200 apart show at
			// once.
			sv.AddComponent<UIPanel>().baseClipRegion = new Vector4(0f, 0f, 600f, 200f);
			sv.AddComponent<UIScrollView>();
			var grid = Go(sv, "Grid");
			grid.AddComponent<UICenterOnChild>();
			// Returns the grid rather than the scroll view. Callers parent their items to it and
			// place each at 200 times its index themselves, which is the spacing the centring
			// relies on.
			return grid;
		}

		public static void Build()
		{
			// Clears the root list and destroys the prefabs that the last menu build made. The
			// track builder keeps its own prefab list under "track".
			Begin("menu");

			// 3D side: the camera the track select flies, the surface for the track model, the garage car.
			var rig = Root("Camera Rig");
			// camPos, camRot and camLocal are shared by both track-select stages. Their "to"
			// values (10 up and 20 back, pitched 30 degrees) are where the rig ends up when a
			// tween plays forward.
			var camPos = Tween<TweenPosition>(rig);
			camPos.to = new Vector3(0f, 10f, -20f);
			var camRot = Tween<TweenRotation>(rig);
			camRot.to = new Vector3(30f, 0f, 0f);
			var cam = Go(rig, "Main Camera");
			var camLocal = Tween<TweenPosition>(cam);
			// Surface starts empty. The controller and both track-select scripts receive it, as
			// the place for the track model.
			var surface = Root("Surface");

			var garage = Root("Garage");
			var car = Go(garage, "Car");
			// A single "paint" material. The same renderer goes to the wire script and to the
			// controller, so paint changes and weapon visuals act on one mesh.
			var carRenderer = Renderer(car, "paint");
			car.AddComponent<RotateCarMenuScript>();
			// Hands the garage car its launcher and ejector objects, their renderers and the five
			// equipment textures. The field names are the script's own spelling.
			var wire = car.AddComponent<ChampionshipWireScript>();
			wire.car_mesh_renderer = carRenderer;
			wire.Rocket_luncher = Go(car, "Rocket Launcher");
			wire.Rocket_luncher_mesh_renderer = Renderer(wire.Rocket_luncher, "rocket_luncher");
			wire.Fake_rocket = Go(wire.Rocket_luncher, "Fake rocket");
			wire.Fake_guidance_rocket = Go(wire.Rocket_luncher, "Fake guidance rocket");
			wire.Mine_ejector = Go(car, "Mine Ejector");
			wire.Static_mine_ejector_mesh_renderer = Renderer(wire.Mine_ejector, "mine_ejector");
			// The rotated ejector's renderer takes its two materials in this order: mine_ejector
			// first, mine_ejector_inner second.
			wire.Rotated_mine_ejector_mesh_renderer = Renderer(Go(wire.Mine_ejector, "Rotated"), "mine_ejector", "mine_ejector_inner");
			wire.Fake_mine = Go(wire.Mine_ejector, "Fake mine");
			wire.Fake_timer_mine = Go(wire.Mine_ejector, "Fake timer mine");
			wire.Fake_enhanced_mine = Go(wire.Mine_ejector, "Fake enhanced mine");
			wire.Rocket_luncher_texture = Tex("rocket_luncher");
			wire.Guidance_rocket_luncher_texture = Tex("guidance_rocket_luncher");
			wire.Mine_ejector_texture = Tex("mine_ejector");
			wire.Enhanced_mine_ejector_texture = Tex("enhanced_mine_ejector");
			wire.Timer_mine_ejector_texture = Tex("timer_mine_ejector");

			// The UI root carries the controller, the navigation and the music.
			var ui = Root("UI Root");
			var uiCam = Go(ui, "Camera");
			// The camera is tagged "ui_camera". An orthographic size of 360 makes the visible
			// height 720 UI units.
			uiCam.tag = "ui_camera";
			uiCam.transform.localPosition = new Vector3(0f, 0f, -10f);
			var uiCamera = uiCam.AddComponent<Camera>();
			uiCamera.isOrthoGraphic = true;
			uiCamera.orthographicSize = 360f;
			var music = ui.AddComponent<AudioSource>();
			// A clip object holding only a name and a 120 s length, looped on the UI root.
			music.clip = new AudioClip { name = "menu_music", length = 120f };
			music.loop = true;
			music.enabled = false;
			// The navigation and the controller sit on the same object as the music. Most stage
			// and popup fields below are filled on these two.
			var nav = ui.AddComponent<MainMenuNavigationScript>();
			var mc = ui.AddComponent<MainMenuControllerScript>();
			ui.AddComponent<UnityAnalyticsIntegration>();
			mc.surface_object = surface;
			mc.car_mesh_renderer = carRenderer;
			// The two arrays built from paints are parallel. For example, index 1 gives the
			// texture "paint_red" and the sprite name "button_paint_red", so one index picks both
			// the car texture and the button's sprite.
			string[] paints = { "paint_blue", "paint_red", "paint_black", "paint_white", "paint_green", "paint_orange" };
			mc.car_textures = System.Array.ConvertAll(paints, n => (Texture)Tex(n));
			mc.paint_button_sprite_names = System.Array.ConvertAll(paints, n => "button_" + n);

			// Track entries: prefabs outside the scene; the same list serves championship and quick race.
			var tracks = new MenuTrackScript[TrackScene.scene_names.Length];
			for (int i = 0; i < tracks.Length; i++)
			{
				// Prefabs are named "Track 1", "Track 2" and so on. track_id is 1-based, while i
				// indexes scene_names.
				var t = tracks[i] = Prefab("Track " + (i + 1)).AddComponent<MenuTrackScript>();
				t.track_id = i + 1;
				// track_lenght comes out as 0.6, 0.8 and 1.0. Those are the lap lengths of 600,
				// 800 and 1000 m in TrackScene's layouts, expressed in km.
				t.track_lenght = 0.6f + 0.2f * i;
				t.scene_name = TrackScene.scene_names[i];
				t.lap_count = 2;
				// Track 2: top three on easy; track 3: a win on medium (places are zero-based).
				t.is_locked = i > 0;
				t.unlock_place = i == 1 ? 2 : 0;
				t.unlock_difficulty = i == 2 ? 1 : 0;
			}
			// Both fields get the same array, so any change made to an entry through one list
			// shows in the other.
			mc.menu_championship_tracks = tracks;
			mc.menu_quick_race_tracks = tracks;

			// The No Ads button is a direct child of the UI root, outside every stage, so showing
			// or hiding a stage leaves it alone.
			mc.no_ad_button = Button(ui, "No Ads Button", "No ads", mc.NoAdButtonClicked);
			// These two empty transforms are the endpoints of the main panel's TweenTransform.
			var from = Go(ui, "Main Stage From");
			var to = Go(ui, "Main Stage To");

			// Main stage.
			var main = nav.main_stage = Go(ui, "Main Panel", false);
			var mainTween = Tween<TweenTransform>(main);
			mainTween.from = from.transform;
			mainTween.to = to.transform;
			mc.title_logo = Go(main, "Logo");
			mc.debug_ads_version_label = Label(main, "Ads Label");
			// Both menu buttons hide the main stage before showing their target.
			Button(main, "Play Button", "Play", nav.DisableMainStage, nav.ShowPlayStage);
			Button(main, "Settings Button", "Settings", nav.DisableMainStage, nav.ShowSettingsStage);

			// Settings.
			var settings = nav.settings_stage = Go(ui, "Settings Panel", false);
			Tween<TweenScale>(settings);
			// Settings gets the hide script but no SimplePopup, so the back key is not routed to
			// its back button through this build.
			var settingsHide = settings.AddComponent<EnableDisableButtonScript>();
			Button(settings, "back button", "Back", settingsHide.SetDisable, nav.ShowMainStage);
			// Built with an empty caption so the Label child exists. The controller writes the
			// toggle text into the three labels kept here.
			mc.music_button_label = Caption(Button(settings, "Music Button", "", mc.MusicToggleButtonClicked));
			mc.sound_button_label = Caption(Button(settings, "Sound Button", "", mc.SoundToggleButtonClicked));
			mc.controls_button_label = Caption(Button(settings, "Controls Button", "", mc.ControlsButtonToggle));

			// Play stage: new, continue, quick race. Its sub-stages open over it.
			var play = nav.play_stage = Go(ui, "Play Panel", false);
			Tween<TweenScale>(play);
			var playHide = play.AddComponent<EnableDisableButtonScript>();
			Button(play, "back button", "Back", playHide.SetDisable, nav.ShowMainStage);
			// Each leaves the Play panel; the stages' back buttons (and a failed continue) show it again.
			Button(play, "New Championship Button", "New championship", playHide.SetDisable, nav.NewChampionshipButtonClicked);
			// Only the Continue button is stored, as its UIButton. The navigation script can reach
			// it, for instance to enable or disable it.
			nav.ContinueChampionshipButton = Button(play, "Continue Championship Button", "Continue championship", playHide.SetDisable, mc.ContinueChampionshipButtonClicked).GetComponent<UIButton>();
			// Quick race creates the championship data before ShowQuickRaceStage runs, so that
			// data exists by the time the stage opens.
			Button(play, "Quick Race Button", "Quick race", playHide.SetDisable, mc.CreateChampionshipDataForQuickRace, nav.ShowQuickRaceStage);

			// New championship: name, then flag, then difficulty.
			var newc = nav.new_championship_stage = Go(ui, "New Championship Panel", false);
			Tween<TweenScale>(newc);
			// Back hides this whole panel and returns to Play without touching the steps, so an
			// unfinished entry resumes at the step it left.
			Button(newc, "back button", "Back", nav.DisableNewChampionshipStage, nav.ShowPlayStage);
			var nameStep = Go(newc, "Name Step");
			var flagStep = Go(newc, "Flag Step", false);
			var diffStep = Go(newc, "Difficulty Step", false);
			Label(nameStep, "Title", "Enter your name");
			// The input's text is shown through its child label. Every change calls
			// NameInputChange.
			var input = mc.new_championship_uiinput = Add<UIInput>(nameStep, "Name Input");
			input.label = Label(input.gameObject, "Label");
			input.onChange.Add(new EventDelegate(mc.NameInputChange));
			var toFlag = nameStep.AddComponent<ActivateNextStepScript>();
			toFlag.disable_target = nameStep;
			toFlag.target = flagStep;
			mc.new_championship_next_button = Button(nameStep, "Next Button", "Next", toFlag.Execute);
			// Next starts disabled, so the flag step cannot be reached until something enables the
			// button again.
			mc.new_championship_next_button.GetComponent<UIButton>().isEnabled = false;

			var flags = Carousel(flagStep, "Flags");
			// SelectFlagScript gets the carousel's centring component, the one that knows which
			// flag is in the middle.
			flagStep.AddComponent<SelectFlagScript>().center_on_child = flags.GetComponent<UICenterOnChild>();
			string[] nations = { "Poland", "United-States", "Russia", "Germany", "Japan", "China", "Brazil", "France", "Spain", "Italy" };
			for (int i = 0; i < nations.Length; i++)
			{
				var f = Add<UISprite>(flags, nations[i]);
				f.spriteName = nations[i];
				// Flags sit 200 apart along x: Poland at 0 and Italy, the tenth, at 1800. The
				// sprite name equals the object name.
				f.transform.localPosition = new Vector3(200f * i, 0f, 0f);
			}
			mc.nationality_label = Label(flagStep, "Nationality Label");
			// ScaleOnCenterScript lives on the flag grid and writes to the same nationality label
			// the controller holds.
			flags.AddComponent<ScaleOnCenterScript>().nation_label = mc.nationality_label;
			var toDiff = flagStep.AddComponent<ActivateNextStepScript>();
			toDiff.disable_target = flagStep;
			toDiff.target = diffStep;
			Button(flagStep, "Next Button", "Next", toDiff.Execute);

			var levels = Carousel(diffStep, "Difficulty");
			string[] names = { "EASY", "MEDIUM", "HARD" };
			// EASY at x 0, MEDIUM at 200 and HARD at 400. The label text equals the object name.
			for (int i = 0; i < names.Length; i++) Label(levels, names[i], names[i]).transform.localPosition = new Vector3(200f * i, 0f, 0f);
			// The controller reads the chosen difficulty through the RememberOnCenterScript on the
			// difficulty grid.
			mc.difficulty_selected = levels.AddComponent<RememberOnCenterScript>();
			var toName = diffStep.AddComponent<ActivateNextStepScript>();
			toName.disable_target = diffStep;
			toName.target = nameStep;
			// The data is created first, then the panel is hidden. Finally toName puts the name
			// step back on, so the next new championship starts from the name.
			Button(diffStep, "Start Button", "Start", mc.CreateChampionshipDataForNewChampionship, nav.DisableNewChampionshipStage, toName.Execute);

			// Championship stage: the garage with cash, paint and the shop.
			var champ = nav.championship_stage = Go(ui, "Championship Panel", false);
			var cms = champ.AddComponent<ChampionshipMenuScript>();
			// Back and Next each hide this stage before showing another. Standings only opens the
			// points table over it.
			cms.back_button = Button(champ, "Button back", "Back", nav.DisableChampionshipStage, nav.ShowPlayStage);
			cms.next_button = Button(champ, "Button next", "Next race", nav.DisableChampionshipStage, nav.ShowTrackSelectForChampionshipStage);
			cms.table_button = Button(champ, "Button table", "Standings", nav.ShowChampionshipPointsTable);
			cms.cash_menu = Go(champ, "Cash Menu");
			mc.cash_panel_label = Label(cms.cash_menu, "Cash Label");
			mc.gold_panel_label = Label(cms.cash_menu, "Gold Label");
			Button(cms.cash_menu, "Buy Gold Button", "Buy gold", mc.BuyGoldButtonClicked);
			var shop = cms.bottom_menu = Go(champ, "Bottom Menu");
			// The five garage parts get scale tweens (0.2 s, disabled) for ChampionshipMenuScript
			// to use.
			foreach (var g in new[] { cms.back_button, cms.next_button, cms.table_button, cms.cash_menu, shop }) Tween<TweenScale>(g);
			mc.paint_button_sprite = Add<UISprite>(shop, "Paint Button");
			// The paint button is a sprite with a UIButton added to the same object. The
			// controller keeps the sprite, whose names line up with paint_button_sprite_names.
			mc.paint_button_sprite.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(mc.ChangeCarPaintButtonClicked));
			Label(mc.paint_button_sprite.gameObject, "Label", "Paint");

			// Shop: upgrades (4 stages), equipment and ammo; each item is a button whose icon is its own sprite.
			var items = new (string name, string prop, string title, int kind, int cost)[]
			{
				("Engine", "Engine_upgrades", "ENGINE", 0, 5000), ("Tires", "Tires_upgrades", "TIRES", 0, 4000),
				("Nitro", "Nitro_upgrades", "NITRO", 0, 4000), ("Shield", "Active_armor_upgrades", "SHIELD", 0, 6000),
				("Rocket Launcher", "Has_rocket_luncher", "ROCKET LAUNCHER", 1, 10000),
				("Guidance Rocket Launcher", "Has_guidance_rocket_luncher", "GUIDED ROCKET LAUNCHER", 1, 40000),
				("Mine Ejector", "Has_mine_ejector", "MINE EJECTOR", 1, 8000),
				("Enhanced Mine Ejector", "Has_enhanced_mine_ejector", "ENHANCED MINE EJECTOR", 1, 15000),
				("Timer Mine Ejector", "Has_timer_mine_ejector", "TIMER MINE EJECTOR", 1, 12000),
				("Jump Pneumatics", "Has_jump_pneumatics", "JUMP PNEUMATICS", 1, 10000),
				("Rockets", "Rockets", "ROCKETS", 2, 500), ("Guidance Rockets", "Guidance_rockets", "GUIDED ROCKETS", 2, 800),
				("Mines", "Mines", "MINES", 2, 300), ("Enhanced Mines", "Enhanced_mines", "ENHANCED MINES", 2, 500),
				("Timer Mines", "Timer_mines", "TIMER MINES", 2, 400), ("Nitros", "Nitros", "NITROS", 2, 600),
				("Pneumatic Jumps", "Pneumatic_jumps", "PNEUMATIC JUMPS", 2, 400),
			};
			// kind 0 is an upgrade, 1 is equipment and 2 is ammo. Each entry becomes one icon in
			// the bottom menu; there are 17 in all.
			foreach (var it in items)
			{
				var icon = Add<UISprite>(shop, it.name);
				// For example, "Engine_upgrades" gives the sprite "icon_engine_upgrades", and
				// "Has_rocket_luncher" gives "icon_has_rocket_luncher".
				icon.spriteName = "icon_" + it.prop.ToLower();
				var b = icon.gameObject.AddComponent<BuyItemButtonScript>();
				icon.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(b.ButtonClicked));
				b.icon = icon;
				b.item_name = it.prop;
				b.title = it.title;
				b.popup_title = it.title;
				// Exactly one of the three flags is set for each kind 0, 1 or 2.
				b.is_upgrade = it.kind == 0;
				b.is_equipment = it.kind == 1;
				b.is_ammo = it.kind == 2;
				b.cost = it.cost;
				// Each step doubles the cost: Engine gives 5000, 10000, 20000 and 40000. The array
				// is filled for equipment and ammo too.
				b.upgrades_cost = new[] { it.cost, it.cost * 2, it.cost * 4, it.cost * 8 };
				b.title_label = Label(icon.gameObject, "Title", it.title);
				b.price_label = Label(icon.gameObject, "Price");
				b.owned_label = Label(icon.gameObject, "Owned", "OWNED");
				b.installed_label = Label(icon.gameObject, "Installed", "INSTALLED");
				b.item_count_label = Label(icon.gameObject, "Count");
				// Owned and Installed start hidden. Price and Count start empty, for
				// BuyItemButtonScript to fill.
				b.owned_label.gameObject.SetActive(false);
				b.installed_label.gameObject.SetActive(false);
			}

			// Track select: championship (the current track) and quick race (browse, set up, equipment).
			TrackSelectMenuScript TrackSelect(GameObject stage, bool quick)
			{
				var ts = stage.AddComponent<TrackSelectMenuScript>();
				ts.quick_race_mode = quick;
				ts.camera_tween_position = camPos;
				ts.camera_tween_rotation = camRot;
				ts.camera_tween_local_position = camLocal;
				ts.surface = surface.transform;
				// Back first calls TweenBackPosition, then hides this stage and shows Play (quick
				// race) or the championship stage.
				ts.back_button = Button(stage, "Button back", "Back", ts.TweenBackPosition,
					quick ? nav.DisableQuickRaceStage : nav.DisableTrackSelectForChampionshipStage, quick ? nav.ShowPlayStage : nav.ShowChampionshipStage);
				ts.next_button = Button(stage, "Button race", "Race", mc.RaceButtonClicked);
				// next_button and race_button are the same object: one field holds the GameObject,
				// the other its UIButton.
				ts.race_button = ts.next_button.GetComponent<UIButton>();
				ts.bottom_menu = Go(stage, "Bottom Menu");
				foreach (var g in new[] { ts.back_button, ts.next_button, ts.bottom_menu }) Tween<TweenScale>(g);
				ts.title_label = Label(stage, "Title");
				ts.track_lenght_label = Label(ts.bottom_menu, "Length");
				ts.best_lap_label = Label(ts.bottom_menu, "Best Lap");
				ts.lap_count_label = Label(ts.bottom_menu, "Laps");
				return ts;
			}
			var select = nav.race_track_select_stage = Go(ui, "Track Select Panel", false);
			// The championship stage's script is not kept here. Only the quick-race one needs the
			// extra controls below.
			TrackSelect(select, false);
			var quickStage = nav.quick_race_stage = Go(ui, "Quick Race Panel", false);
			var qs = TrackSelect(quickStage, true);
			Button(quickStage, "Button left", "<", qs.SelectTrackLeftButtonClicked);
			Button(quickStage, "Button right", ">", qs.SelectTrackRightButtonClicked);
			// The difficulty button starts with an empty caption. Three colours are given, as many
			// as the difficulty carousel has levels.
			qs.quick_race_difficulty_button = Button(qs.bottom_menu, "Difficulty Button", "", qs.DifficultyButtonClicked);
			qs.difficulty_colors = new[] { Color.green, Color.yellow, Color.red };
			qs.lap_count_button_label = Caption(Button(qs.bottom_menu, "Laps Button", "", qs.LapsButtonClicked));
			qs.opponent_count_button_label = Caption(Button(qs.bottom_menu, "Opponents Button", "", qs.OpponentsButtonClicked));
			Button(qs.bottom_menu, "Equipment Button", "Equipment", qs.EquipmentSelectButtonClicked);
			// The lock overlay starts hidden, with an empty label.
			qs.lock_background = Go(quickStage, "Lock", false);
			Label(qs.lock_background, "Label");
			var equip = qs.SelectEquipmentPopup = Go(quickStage, "Equipment Popup", false);
			// A null toggles list means an upgrade group, which gets MK1 to MK4. The weapon slots
			// list their items by name.
			var groups = new (string name, EventDelegate.Callback changed, string[] toggles)[]
			{
				("Engine", qs.EngineUpgradeChanged, null), ("Tires", qs.TiresUpgradeChanged, null),
				("Nitro", qs.NitroUpgradeChanged, null), ("Shield", qs.ShieldUpgradeChanged, null),
				("Front", qs.FrontEquipmentChanged, new[] { "rocket_luncher", "guidance_rocket_luncher" }),
				("Back", qs.BackEquipmentChanged, new[] { "mine_dropper", "enhanced_mine_dropper", "timer_mine_dropper", "pneumatic_jump_installation" }),
			};
			for (int i = 0; i < groups.Length; i++)
			{
				var g = Go(equip, groups[i].name);
				foreach (var n in groups[i].toggles ?? new[] { "MK1", "MK2", "MK3", "MK4" })
				{
					var t = Add<UIToggle>(g, n);
					// NGUI treats group 0 as no group, so groups are numbered 1 to 6. Only one
					// toggle in each group can be on.
					t.group = i + 1;
					// Upgrade groups always keep one MK selected, while a weapon slot may stay
					// empty.
					t.optionCanBeNone = groups[i].toggles != null; // a weapon slot may stay empty
					t.onChange.Add(new EventDelegate(groups[i].changed));
				}
			}
			// The Randomize AI checkbox is in no group and reports through its own handler.
			qs.ai_randomize_checkbox = Add<UIToggle>(equip, "Randomize AI");
			qs.ai_randomize_checkbox.onChange.Add(new EventDelegate(qs.RandomizeAIEquipmentCheckboxChanged));
			Button(equip, "Button ok", "OK", qs.PopupOkButtonClicked);

			// Popups.
			Label(mc.popup_warning = Popup(ui, "Popup warning", out _).gameObject, "Label", "No saved championship to continue");
			var unlocked = mc.popup_track_unlocked = Popup(ui, "Popup track unlocked", out _).gameObject;
			Label(unlocked, "Title - label");
			// The close button here is "No", captioned "No". After the click hides the popup,
			// ShowPlayStage, added next, brings Play back, and the back key does the same.
			var confirm = nav.popup_confirm = Popup(ui, "Popup confirm", out var keep, "Button no", "No").gameObject;
			keep.GetComponent<UIButton>().onClick.Add(new EventDelegate(nav.ShowPlayStage));
			Label(confirm, "Label", "Start a new championship? The saved one will be lost.");
			// Yes runs the navigation's confirm before hiding the popup.
			Button(confirm, "Button yes", "Yes", nav.NewChampionshipConfirmOKPressed, confirm.GetComponent<EnableDisableButtonScript>().SetDisable);

			// Built by hand rather than with Popup, so it has no hide script or SimplePopup. Every
			// way out goes through pc.HidePopup.
			var buy = Go(ui, "Popup buy item", false);
			var pc = mc.popup_championship_script = buy.AddComponent<PopUpChampionshipScript>();
			pc.tween = Tween<TweenScale>(buy);
			pc.icon_sprite = Add<UISprite>(buy, "Icon");
			pc.title_label = Label(buy, "Title");
			pc.price_label = Label(buy, "Price");
			pc.ok_button = Button(buy, "Button ok", "Buy", pc.OkButtonClicked);
			// Buy gold hides this popup before the controller opens the gold popup, so the two are
			// never shown together.
			pc.buy_gold_button = Button(buy, "Button buy gold", "Not enough cash: buy gold", pc.HidePopup, mc.BuyGoldButtonClicked);
			pc.install_button = Button(buy, "Button install", "Install", pc.InstallButtonClicked, pc.HidePopup).GetComponent<UIButton>();
			pc.cancel_button = Button(buy, "Button cancel", "Cancel", pc.HidePopup).GetComponent<UIButton>();
			pc.item_count_container = Go(buy, "Count");
			pc.item_count_label = Label(pc.item_count_container, "Label");
			Button(pc.item_count_container, "Button plus", "+", pc.PlusCountButtonClick);
			Button(pc.item_count_container, "Button minus", "-", pc.MinusCountButtonClick);
			// At first only Buy and Cancel are visible. The install button and the count controls
			// wait for PopUpChampionshipScript.
			foreach (var g in new[] { pc.buy_gold_button, pc.install_button.gameObject, pc.item_count_container }) g.SetActive(false);

			// Gold: the no-ads packs until ads are removed, then the plain packs; exchange gold for cash.
			var goldHide = Popup(ui, "Popup buy gold", out var goldCancel, "Button cancel", "Cancel", false);
			var gold = mc.popup_buygold_popup = goldHide.gameObject;
			var bg = gold.AddComponent<BuyGoldPopupScript>();
			bg.cancel_button = goldCancel;
			bg.button_for_escape = goldCancel.GetComponent<UIButton>();
			bg.gold_noads_grid = Add<UIGrid>(gold, "Gold No Ads Grid");
			bg.gold_grid = Add<UIGrid>(gold, "Gold Grid");
			var packs = new List<BuyGoldItemScript>();
			foreach (var n in new[] { 5, 10, 15, 20, 25 })
				foreach (var noads in new[] { true, false })
				{
					// Ten packs: five amounts, each with and without no-ads. For n = 5 with
					// no-ads: object "5 gold no ads" in the no-ads grid, item "5_gold_no_ads",
					// title "5 gold + no ads".
					var p = Add<BuyGoldItemScript>((noads ? bg.gold_noads_grid : bg.gold_grid).gameObject, n + (noads ? " gold no ads" : " gold"));
					p.item = n + (noads ? "_gold_no_ads" : "_gold");
					p.title = n + " gold" + (noads ? " + no ads" : "");
					p.is_noad = noads;
					p.title_label = Label(p.gameObject, "Title");
					p.price_label = Label(p.gameObject, "Price");
					p.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(p.ButtonPressed));
					packs.Add(p);
				}
			// buy_items alternates between the two kinds: 5 with no-ads, 5, 10 with no-ads, 10,
			// and so on.
			bg.buy_items = packs.ToArray();
			bg.gold_label = Label(gold, "Gold Label");
			bg.plus_cash_label = Label(gold, "Plus Cash Label");
			bg.exchange_button = Button(gold, "Button exchange", "Exchange gold", bg.ExchangeButtonPressed).GetComponent<UIButton>();
			// OK runs the script's handler before hiding the popup.
			bg.ok_button = Button(gold, "Button ok", "OK", bg.OkButtonClicked, goldHide.SetDisable).GetComponent<UIButton>();

			// Standings table; rows come from a prefab.
			var row = Prefab("Points Table Row");
			row.AddComponent<UITable>();
			var rs = row.AddComponent<PointsTableRowScript>();
			rs.position = Label(row, "Position");
			rs.flag = Add<UISprite>(row, "Flag");
			rs.name = Label(row, "Name");
			rs.points = Label(row, "Points");
			rs.wins = Label(row, "Wins");
			rs.outline_color = Color.yellow;
			// Built without SimplePopup. The default OK button still hides the table, and
			// PointsTableScript holds that button.
			var tableHide = Popup(ui, "Points Table", out var tableOk, simple: false);
			var table = tableHide.gameObject;
			var pts = nav.points_table_script = table.AddComponent<PointsTableScript>();
			var tableSprite = table.AddComponent<UISprite>();
			tableSprite.width = 800; tableSprite.height = 600;
			pts.ok_button = tableOk.GetComponent<UIButton>();
			pts.table_row_prefab = row;
			pts.title = Label(table, "Title");
			pts.difficulty_label = Label(table, "Difficulty");
			pts.parent_grid = Add<UIGrid>(table, "Grid");
			// Rows stack vertically, 50 units apart.
			pts.parent_grid.arrangement = UIGrid.Arrangement.Vertical;
			pts.parent_grid.cellHeight = 50f;
			Button(table, "Button share", "Share", pts.ShareButtonClicked);

			// Season end: rank, podium and stats.
			var end = nav.championship_end_stage = Go(ui, "Championship End Panel", false);
			var endBg = Add<UISprite>(end, "Background");
			endBg.width = 1000; endBg.height = 600;
			var ce = end.AddComponent<ChampionshipEndScript>();
			var endHide = end.AddComponent<EnableDisableButtonScript>();
			ce.message = Label(end, "Message");
			// The {0} and {1} placeholders are for ChampionshipEndScript to fill.
			ce.msg_first_place = "Congratulations!{0}You have won the championship!";
			ce.msg_podium = "{0}, you finished the championship on the podium, in position {1}";
			ce.msg_no_podium = "{0}, you finished the championship in position {1}";
			// All three podium sprites start hidden.
			ce.first_place_sprite = Go(end, "First place", false);
			ce.second_place_sprite = Go(end, "Second place", false);
			ce.third_place_sprite = Go(end, "Third place", false);
			ce.stats_race_won = Label(end, "Races won");
			ce.stats_difficulty = Label(end, "Difficulty");
			ce.stats_lap_records_beaten = Label(end, "Lap records");
			ce.stats_cash_earned = Label(end, "Cash earned");
			ce.stats_rockets_fired = Label(end, "Rockets fired");
			ce.stats_mines_dropped = Label(end, "Mines dropped");
			var endBottom = Go(end, "Background bottom");
			// OK finishes the championship in the controller before hiding the panel.
			Button(endBottom, "Button ok", "OK", mc.ChampionshipFinished, endHide.SetDisable);
			Button(endBottom, "Button share", "Share", mc.ShareEndChampionshipScreen);

			// Loading splash with the tip.
			mc.loading_splash_object = Go(ui, "Loading", false);
			Label(Go(mc.loading_splash_object, "background"), "Label - tip");

			// Activates Camera Rig, Surface, Garage and UI Root in that order. The track prefabs
			// are not roots, so End leaves them as Engine.Prefab made them.
			End();
		}
	}
}
