// The track scenes: a closed loop with its waypoints, the main object, the car prefabs and the race UI, as the engine's inspector would load them.
using System.Reflection;
using UnityEngine;
using Edelweiss.DecalSystem;
using static Play.SceneKit;

namespace Play
{
	public static class TrackScene
	{
		/// <summary>
		/// The order here sets the order of the layouts rows and of the menu's track entries.
		/// </summary>
		public static readonly string[] scene_names = { "track_01", "track_02", "track_03" };
		// Per track: lap length and straight length (no straight: a circle), in metres, as the menu lists them.
		static readonly float[,] layouts = { { 600f, 0f }, { 800f, 0f }, { 1000f, 280f } };
		/// <summary>
		/// The road is 20 m wide. Waypoints are about 24 m apart.
		/// </summary>
		const float HalfWidth = 10f, WpSpacing = 24f;
		const int TrackLayer = 11, FinishLayer = 8, CarLayer = 9, TestLayer = 10, UILayer = 5;

		/// <summary>
		/// Set by Build and read by At and Bend, so At gives positions only for the track most
		/// recently built.
		/// </summary>
		static float R, S;

		static UIButton Button(GameObject p, string name, string text, params EventDelegate.Callback[] on)
		{
			// Unlike the menu's Button, this puts the UIButton on the label itself and returns it,
			// so the button's own label is on the same object.
			var b = Label(p, name, text).gameObject.AddComponent<UIButton>();
			foreach (var c in on) b.onClick.Add(new EventDelegate(c));
			return b;
		}
		// A held button: press and release reach the handlers.
		static GameObject Held(GameObject p, string name, EventDelegate.Callback down, EventDelegate.Callback up)
		{
			var t = Add<UIEventTrigger>(p, name);
			// The sprite name is the lowered object name: "Throttle" becomes "throttle".
			t.gameObject.AddComponent<UISprite>().spriteName = name.ToLower();
			t.onPress.Add(new EventDelegate(down));
			t.onRelease.Add(new EventDelegate(up));
			return t.gameObject;
		}
		static AudioSource Sound(GameObject g, string clip)
		{
			var a = g.AddComponent<AudioSource>();
			// A one-second clip that waits for a script to play it.
			a.playOnAwake = false;
			a.clip = new AudioClip { name = clip, length = 1f };
			return a;
		}
		// A solid box from min to max that decals can land on: collider, mesh and renderer.
		static GameObject Block(GameObject p, string name, Vector3 min, Vector3 max, string material = "concrete")
		{
			// For min (-5,0,-1) and max (5,3,1): centre (0,1.5,0) and size (10,3,2). The object
			// sits at the centre and the collider is centred on it.
			Vector3 center = (min + max) * 0.5f, size = max - min;
			var g = Go(p, name, true, center.x, center.y, center.z);
			g.AddComponent<BoxCollider>().size = size;
			// The mesh has only two vertices, at opposite corners, which give it the block's
			// bounds.
			g.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = name, vertices = new[] { size * -0.5f, size * 0.5f } };
			Renderer(g, material);
			return g;
		}

		// The centre line at distance s from the start: a straight, a bend, the other straight, the other bend (clockwise seen from above).
		static Vector3 At(float s, out Vector3 dir)
		{
			// L is the lap: 2S + 2πR. The double modulo wraps any s into [0, L), so s = -10 on a
			// 600 m lap becomes 590.
			float L = 2f * S + 2f * Mathf.PI * R;
			s = (s % L + L) % L;
			// Start straight: along +x at z = R, from x = -S/2 to S/2.
			if (s < S) { dir = Vector3.right; return new Vector3(s - S / 2f, 0f, R); }
			s -= S;
			// East bend around (S/2, 0), from angle 0 (north) to π (south).
			if (s < Mathf.PI * R) return Bend(S / 2f, s / R, out dir);
			s -= Mathf.PI * R;
			if (s < S) { dir = -Vector3.right; return new Vector3(S / 2f - s, 0f, -R); }
			// After the westward straight at z = -R, the west bend around (-S/2, 0) runs from
			// angle π to 2π.
			return Bend(-S / 2f, Mathf.PI + (s - S) / R, out dir);
		}
		static Vector3 Bend(float cx, float a, out Vector3 dir)
		{
			// At a = 0 the position is (cx, 0, R) heading +x. At a = π/2 it is (cx + R, 0, 0)
			// heading -z.
			dir = new Vector3(Mathf.Cos(a), 0f, -Mathf.Sin(a));
			return new Vector3(cx + R * Mathf.Sin(a), 0f, R * Mathf.Cos(a));
		}
		// Outward from the loop (left of the direction of travel).
		static Vector3 Side(Vector3 dir) { return Vector3.Cross(dir, Vector3.up); }

		public static void Build(string scene_name)
		{
			Begin("track");
			// A name not in scene_names gives -1, and the layouts read below throws.
			int track = System.Array.IndexOf(scene_names, scene_name);
			float lap = layouts[track, 0], finish;
			S = layouts[track, 1];
			// Solves lap = 2S + 2πR. Track 1: R = 600 / 2π ≈ 95.5 m. Track 3: (1000 − 560) / 2π ≈
			// 70.0 m.
			R = (lap - 2f * S) / (2f * Mathf.PI);
			// Track 3's line is 70 m into the start straight, at x = -70. On a circle it sits at
			// the top, (0, 0, R).
			finish = S / 4f;
			Vector3 dir;

			// Ground and barriers on the track layer. The barriers are blocks with a corner on the road's edge, so none
			// juts into the road: inside, rectangles centred on each bend; outside, a staircase round each bend.
			float rin = R - HalfWidth, rout = R + HalfWidth, far = rout + 40f;
			var ground = Root("Ground");
			// Go copies the parent's layer when a child is made, so the layer has to be set before
			// the blocks are added.
			ground.layer = TrackLayer;
			// A slab 1 m thick with its top at y = 0, reaching 40 m past the outer edge on every
			// side.
			Block(ground, "Asphalt", new Vector3(-S / 2f - far, -1f, -far), new Vector3(S / 2f + far, 0f, far));
			var barriers = Root("Barriers");
			barriers.layer = TrackLayer;
			// Only the straights need the infield rectangle and the two outer strips along them.
			if (S > 0f)
			{
				Block(barriers, "Infield", new Vector3(-S / 2f, 0f, -rin), new Vector3(S / 2f, 3f, rin));
				Block(barriers, "Outer north", new Vector3(-S / 2f, 0f, rout), new Vector3(S / 2f, 3f, far));
				Block(barriers, "Outer south", new Vector3(-S / 2f, 0f, -far), new Vector3(S / 2f, 3f, -rout));
			}
			// j steps the quarter angle a = jπ/32 from 0 to π/2 in 17 steps. sx mirrors each step
			// onto the east and the west half.
			for (int j = 0; j <= 16; j++)
				foreach (float sx in new[] { -1f, 1f })
				{
					float a = j * Mathf.PI / 32f, cx = S > 0f ? sx * S / 2f : 0f, x = cx + sx * rout * Mathf.Cos(a), z = rout * Mathf.Sin(a);
					// The end steps give flat boxes, so they are skipped. On a circle cx is 0 for
					// both values of sx, so only sx = 1 builds the inner boxes, once.
					if (j > 0 && j < 16 && (S > 0f || sx > 0f))
						Block(barriers, "Inner " + j, new Vector3(cx - rin * Mathf.Cos(a), 0f, -rin * Mathf.Sin(a)), new Vector3(cx + rin * Mathf.Cos(a), 3f, rin * Mathf.Sin(a)));
					// Each outer step runs from the outer circle at angle a out to the slab's
					// edge, once north and once south, under the same name.
					Block(barriers, "Outer " + j, new Vector3(Mathf.Min(x, sx * (S / 2f + far)), 0f, z), new Vector3(Mathf.Max(x, sx * (S / 2f + far)), 3f, far));
					Block(barriers, "Outer " + j, new Vector3(Mathf.Min(x, sx * (S / 2f + far)), 0f, -far), new Vector3(Mathf.Max(x, sx * (S / 2f + far)), 3f, -z));
				}

			// Grass in the middle of the infield, on the default layer, well away from the road: a car that lands on it is reset.
			float h = rin / 2f;
			// h is half of rin: about 42.7 m on track 1. The grass is 1 m thick around the centre,
			// stretched by the straights, on the default layer because Root sets none.
			Block(Root("Grass"), "Infield grass", new Vector3(-S / 2f - h, -0.5f, -h), new Vector3(S / 2f + h, 0.5f, h), "grass").AddComponent<SurfaceScript>();

			// The finish line across the start straight, a trigger on its own layer.
			var line = Root("Finish line");
			line.tag = "finish_line";
			line.layer = FinishLayer;
			// Raised 1 m. At the line the heading is +x on every layout, so the unrotated box's
			// thin x side lies along the road.
			line.transform.position = At(finish, out dir) + Vector3.up;
			var trigger = line.AddComponent<BoxCollider>();
			// 22 m across the road's 20 m, 6 m tall and 0.5 m thick along the direction of travel.
			trigger.size = new Vector3(0.5f, 6f, 2f * HalfWidth + 2f);
			trigger.isTrigger = true;
			// The start line painted on the asphalt: a quad made with the decal tool, 2 m deep across the road, the lower half of its texture.
			var paint = Go(line, "Start line paint", true, 0f, -0.99f, 0f).AddComponent<VeldaLin.Decals.qd_Decal>();
			// The 90° turn about x lays the quad flat and turns its -forward normals upward. The
			// scale then gives 2 m along the road and 20 m across it.
			paint.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
			paint.transform.localScale = new Vector3(2f, 2f * HalfWidth, 1f);
			paint.gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "Quad", vertices = new[] { new Vector3(0.5f, -0.5f, 0f), new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, 0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f) }, normals = new[] { -Vector3.forward, -Vector3.forward, -Vector3.forward, -Vector3.forward } };
			paint.gameObject.AddComponent<qd_DecalDebug>();
			paint.SetTexture(Tex("start_line"));
			paint.SetUVRect(new Rect(0f, 0f, 1f, 0.5f));
			// The material's texture is read from the decal after SetTexture, so the two calls
			// must stay in this order.
			Renderer(paint.gameObject, "start_line").material.mainTexture = paint.texture;

			// Waypoints round the loop, the first just past the line. Computer cars slow down in the bends (km/h: the radius
			// in metres plus 15), may use nitro at every third and jump anywhere.
			var data = Root("Track data");
			data.tag = "track_data";
			var track_data = data.AddComponent<TrackDataScript>();
			// 600 / 25 gives 24 for track 1 and 40 for track 3.
			track_data.default_lap_time = lap / 25f;
			// 600 / 24 = 25 waypoints; 800 / 24 ≈ 33.3, giving 33; 1000 / 24 ≈ 41.7, giving 42.
			int wps = Mathf.RoundToInt(lap / WpSpacing);
			for (int i = 0; i < wps; i++)
			{
				// Spread evenly over the lap, starting 3 m past the line, and raised 3 m above the
				// centre line.
				var p = At(finish + 3f + lap * i / wps, out dir);
				var wp = Add<WaypointScript>(data, "Waypoint " + (i + 1));
				wp.transform.position = p + Vector3.up * 3f;
				wp.order = i + 1;
				// |x| > S/2 puts a waypoint in a bend. On a circle that is nearly every waypoint:
				// track 1 slows to about 110.5 km/h and track 3 to about 85 km/h.
				if (Mathf.Abs(p.x) > S / 2f) wp.slow_to_speed_kmh = R + 15f;
				// Ninety percent of whatever slow speed the waypoint has, so about 99.5 on track
				// 1.
				wp.slow_to_speed_when_bypass_kmh = wp.slow_to_speed_kmh * 0.9f;
				// Waypoints 2, 5, 8 and so on (order i + 1) allow nitro.
				wp.allow_use_nos = i % 3 == 1;
				wp.allow_use_jump_pneumatics = true;
			}

			// Eight grid slots in pairs after the line, slot 0 in front.
			var grid = Root("Start positions");
			var starts = new Transform[8];
			for (int i = 0; i < 8; i++)
			{
				// Integer division pairs the slots: slots 0 and 1 at 30 m past the line, 2 and 3
				// at 22 m, down to 6 and 7 at 6 m.
				var p = At(finish + 30f - (i / 2) * 8f, out dir);
				starts[i] = Go(grid, "Start " + (i + 1)).transform;
				// Even slots sit 3 m to the outer side and odd slots 3 m to the inner side, 5 cm
				// up, facing along the road.
				starts[i].position = p + Side(dir) * (i % 2 == 0 ? 3f : -3f) + Vector3.up * 0.05f;
				starts[i].rotation = Quaternion.LookRotation(dir);
			}

			var windmill = Root("Windmill");
			// Centred north of the loop, 25 m beyond the road's outer edge and 10 m up.
			windmill.transform.position = new Vector3(0f, 10f, R + HalfWidth + 25f);
			var rotate = Add<Rotate>(windmill, "Blades");
			rotate.axis = Vector3.forward;
			rotate.rate = 45f;
			Renderer(rotate.gameObject, "blades");

			// Made with new rather than Root, so it stays out of the root list and inactive.
			// MainObjectScript receives it as instantiate_object.
			var intro = new GameObject("Intro camera");
			intro.SetActive(false);
			// Sees every layer except UI layer 5.
			intro.AddComponent<Camera>().cullingMask = ~(1 << UILayer);
			intro.transform.position = At(finish, out dir) + new Vector3(0f, 15f, 35f);
			// Placed 15 up and 35 north of the line, looking along (0, -15, -35), which points
			// straight back at the line.
			intro.transform.rotation = Quaternion.LookRotation(new Vector3(0f, -15f, -35f));

			// The main object and what the scripts fetch from it.
			var main = Root("Main Object");
			main.tag = "main_object";
			var main_script = main.AddComponent<MainObjectScript>();
			var arbiter = main.AddComponent<ArbiterScript>();
			var decals = main.AddComponent<DecalSystemScript>();
			var fast_decals = main.AddComponent<FastDecalsRenderer>();
			main.AddComponent<MSP_Input.GyroAccel>();
			main.AddComponent<MSP_Input.VirtualJoystick>().virtualJoystick = new[] { new MSP_Input.VirtualJoystick.Joystick { name = "Joystick", buttonTexture = Tex("joystick_button"), backgroundTexture = Tex("joystick_background") } };
			main.AddComponent<MSP_Input.VirtualTouchpad>().virtualTouchPad = new[] { new MSP_Input.VirtualTouchpad.Touchpad { name = "Touchpad", backgroundTexture = Tex("touchpad") } };
			var joy = main.AddComponent<JoystickScript>();
			joy.Circle1_texture = Tex("joystick_circle");
			joy.Circle2_texture = Tex("joystick_knob");
			main_script.players_start_positions = starts;
			main_script.instantiate_object = intro;
			main_script.debug_difficulty = 1;
			var decals_prefab = Prefab("Decals").AddComponent<DS_Decals>();
			// DecalSystemScript's decal prefab is a non-public field, so it is set through
			// reflection.
			typeof(DecalSystemScript).GetField("m_DecalsPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(decals, decals_prefab);

			// The UI root: HUD, pause menu, loading panel, results and reward popups, UI camera.
			var ui = Root("UI Root");
			ui.tag = "main_ui_root";
			// The UI layer is set before any child is added, so every UI child inherits layer 5.
			ui.layer = UILayer;
			var pause_menu_script = ui.AddComponent<PauseMenuScript>();
			var ui_camera = Add<Camera>(ui, "Camera");
			ui_camera.isOrthoGraphic = true;
			ui_camera.orthographicSize = 1f;
			ui_camera.gameObject.tag = "ui_camera";
			// The UI camera draws only layer 5, the layer the intro camera leaves out.
			ui_camera.cullingMask = 1 << UILayer;
			// The HUD Text example's root for the cars' floating texts, and its chat manager.
			Go(ui, "HUD Root").AddComponent<HUDRoot>().gameObject.AddComponent<ChatManager>();
			Label(ui, "Rocket alert label", "Rocket alert!", false);

			var hud = Go(ui, "HUD");
			var buttons = hud.AddComponent<ButtonControlScript>();
			// Two keys at (0,0) and (1,1), both with slope 1: a straight line, so output equals
			// input.
			buttons.steering_curve = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
			Held(hud, "Throttle", buttons.ThrottlePressed, buttons.ThrottleReleased);
			Held(hud, "Brake", buttons.BreakPressed, buttons.BreakReleased);
			buttons.left_button = Held(hud, "Left", buttons.LeftPressed, buttons.LeftReleased);
			buttons.right_button = Held(hud, "Right", buttons.RightPressed, buttons.RightReleased);
			UILabel count;
			UISprite sprite, bar;
			// The three out locals are reused for all three buttons. Each result is stored before
			// the next call overwrites them.
			buttons.front_button = Weapon(hud, "Front button", buttons.FrontButtonClicked, out sprite, out count, out bar);
			buttons.front_sprite = sprite; buttons.front_count_label = count; buttons.front_count_sprite = bar;
			buttons.back_button = Weapon(hud, "Back button", buttons.BackButtonClicked, out sprite, out count, out bar);
			buttons.back_sprite = sprite; buttons.back_count_label = count; buttons.back_count_sprite = bar;
			buttons.nitro_button = Weapon(hud, "Nitro button", buttons.NitroButtonClicked, out sprite, out count, out bar);
			buttons.nitro_sprite = sprite; buttons.nitro_count_label = count; buttons.nitro_count_sprite = bar;
			buttons.armor_sprite = Add<UISprite>(hud, "Armor");
			buttons.armor_sprite.spriteName = "shield";
			buttons.armor_count_sprite = Add<UISprite>(buttons.armor_sprite.gameObject, "Bar");
			buttons.weapons_free_label = Label(hud, "Weapons free label", "Weapons free!", false).gameObject;
			Label(hud, "Speed label").gameObject.AddComponent<SpeedTextScript>();
			arbiter.position_label = Label(hud, "Position label");
			var length_label = Label(hud, "Length label");
			var record = Label(hud, "Lap record label", "New lap record!", false);
			var record_script = record.gameObject.AddComponent<LapRecordLabelScript>();
			record_script.text_msg = record;
			record_script.t_alpha = record.gameObject.AddComponent<TweenAlpha>();
			// Alpha starts at 0. The first move goes from 400 to 200, and the second starts there
			// and ends at 600.
			record_script.t_alpha.from = 0f;
			record_script.t_position1 = record.gameObject.AddComponent<TweenPosition>();
			record_script.t_position1.from = new Vector3(0f, 400f, 0f);
			record_script.t_position1.to = new Vector3(0f, 200f, 0f);
			record_script.t_position2 = record.gameObject.AddComponent<TweenPosition>();
			record_script.t_position2.from = record_script.t_position1.to;
			record_script.t_position2.to = new Vector3(0f, 600f, 0f);
			// The label hides itself once the second move finishes.
			record_script.t_position2.onFinished.Add(new EventDelegate(record_script.DisableThis));
			// All three tweens take 0.5 s and start disabled. LapRecordLabelScript starts them.
			foreach (UITweener t in new UITweener[] { record_script.t_alpha, record_script.t_position1, record_script.t_position2 }) { t.duration = 0.5f; t.enabled = false; }
			arbiter.lap_record_label = record_script;

			var pause_menu = Go(ui, "Pause menu", active: false);
			var show_hide = pause_menu.AddComponent<EnableDisableButtonScript>();
			var resume = Button(pause_menu, "Continue button", "Continue", pause_menu_script.ContinueButtonClicked, show_hide.SetDisable);
			// The back key resumes the race, the same as clicking Continue.
			pause_menu.AddComponent<SimplePopup>().button_for_escape = resume;
			Button(pause_menu, "Restart button", "Restart", pause_menu_script.RestartRaceButtonClicked);
			Button(pause_menu, "Menu button", "Menu", pause_menu_script.GoToMenuButtonClicked);
			Button(pause_menu, "Sound button", "Sound on/off", pause_menu_script.SoundOnOffButtonClicked);
			// This Button returns the UIButton on the label itself, so GetComponent reads that
			// button's own label.
			buttons.controls_button_label = Button(pause_menu, "Controls button", "Controls", pause_menu_script.ToggleControlButtonClicked).GetComponent<UILabel>();
			// The Pause button sits on the UI root, outside the menu. It pauses, then shows the
			// menu.
			Button(ui, "Pause button", "Pause", pause_menu_script.PauseButtonClicked, show_hide.SetEnable);

			// The loading panel is the one UI panel built active.
			var loading = Go(ui, "Loading panel").AddComponent<LoadingPanelScript>();
			loading.loading_label = Label(loading.gameObject, "Loading label", "Loading...").gameObject;
			loading.tap_label = Button(loading.gameObject, "Tap label", "Tap to start", loading.TapButtonClicked).gameObject;
			// Only "Loading..." shows at first. LoadingPanelScript can turn on "Tap to start".
			loading.tap_label.SetActive(false);
			loading.tip_label = Label(loading.gameObject, "Tip label");

			var results = Go(ui, "Race results", active: false);
			results.AddComponent<UISprite>().spriteName = "popup";
			var table = results.AddComponent<RaceResultsTableScript>();
			table.title = Label(results, "Title");
			table.difficulty_label = Label(results, "Difficulty");
			// The grid starts hidden. Rows stack 40 units apart.
			table.parent_grid = Add<UIGrid>(results, "Grid", false);
			table.parent_grid.arrangement = UIGrid.Arrangement.Vertical;
			table.parent_grid.cellHeight = 40f;
			table.button_for_escape = Button(results, "Button ok", "OK", main_script.FinishRace);
			Button(results, "Button share", "Share", table.ShareButtonClicked);
			var row = Prefab("Results row");
			// Six columns for the six cells added below: position, flag, name, best lap, end time
			// and points.
			row.AddComponent<UITable>().columns = 6;
			var row_script = row.AddComponent<RacePointsTableRowScript>();
			row_script.position = Label(row, "Position");
			row_script.flag = Add<UISprite>(row, "Flag");
			row_script.name = Label(row, "Name");
			row_script.best_lap = Label(row, "Best lap");
			row_script.end_time = Label(row, "End time");
			row_script.points = Label(row, "Points");
			row_script.outline_color = Color.yellow;
			table.table_row_prefab = row;
			arbiter.race_results_table = table;

			var reward = Go(ui, "Reward", active: false).AddComponent<RewardTableScript>();
			reward.place_label = Label(reward.gameObject, "Place");
			reward.place_label_value = Label(reward.gameObject, "Place value");
			Label(reward.gameObject, "Aggressiveness", "Aggressiveness:");
			reward.agressiveness_label_value = Label(reward.gameObject, "Aggressiveness value");
			Label(reward.gameObject, "Best lap", "Best lap:");
			reward.best_lap_label_value = Label(reward.gameObject, "Best lap value");
			Label(reward.gameObject, "Race finish", "Race finish:");
			reward.additional_label_value = Label(reward.gameObject, "Race finish value");
			Label(reward.gameObject, "Total", "Total:");
			reward.total_label_value = Label(reward.gameObject, "Total value");
			// OK and the back key both call FinishRace, the same as in the results table.
			reward.button_for_escape = Button(reward.gameObject, "Button ok", "OK", main_script.FinishRace);
			arbiter.reward_table = reward;

			// Prefabs the cars use: rival name tag, floating HUD text, test collider, rockets, mines, explosion.
			var tag = Prefab("Name tag").AddComponent<MyUIFollowTarget>();
			tag.flag_sprite = Add<UISprite>(tag.gameObject, "Flag");
			tag.name_label = Label(tag.gameObject, "Name");
			var hud_text = Prefab("HUD text");
			hud_text.AddComponent<HUDTextScript>().hud_text = Add<HUDText>(hud_text, "Text");
			var test_collider = Prefab("Player collider");
			test_collider.layer = TestLayer;
			// The same size the two cars' colliders copy. The object sits on test layer 10 and
			// starts inactive.
			test_collider.AddComponent<BoxCollider>().size = new Vector3(1.9f, 1.3f, 4.4f);
			test_collider.SetActive(false);
			var explosion = Prefab("Explosion");
			explosion.AddComponent<ParticleSystem>().loop = false;
			// The explosion removes itself after 3 s. Its particles do not loop.
			explosion.AddComponent<AutoDestroyScript>().time_to_destroy = 3f;
			var boom = explosion.AddComponent<ExplosionSoundScript>();
			boom.audio_explosion = Sound(explosion, "explosion_1");
			// Two clips: the source's own (1 s) and a 1.5 s second one.
			boom.clips = new[] { boom.audio_explosion.clip, new AudioClip { name = "explosion_2", length = 1.5f } };
			Add<Light>(explosion, "Flash").gameObject.AddComponent<LightFlicker>();
			// Rockets and mines share the one explosion prefab.
			var rocket = Rocket("Rocket", false, explosion);
			var guided = Rocket("Guided rocket", true, explosion);
			var mine = Mine("Mine", explosion);
			var timer_mine = Mine("Timer mine", explosion);
			timer_mine.GetComponent<MineScript>().is_mine_with_timer = true;
			var enhanced_mine = Mine("Enhanced mine", explosion);
			enhanced_mine.GetComponent<MineScript>().is_enhanced_mine = true;

			// The two cars: the human's with its cameras and meter, the computer's with its driver.
			GameObject[] cars = new GameObject[2];
			// k = 0 is the human's "Player car" and k = 1 is the computer's. Both become prefabs
			// that MainObjectScript receives.
			for (int k = 0; k < 2; k++)
			{
				bool human = k == 0;
				var car = cars[k] = Prefab(human ? "Player car" : "Computer car");
				car.layer = CarLayer;
				car.AddComponent<Rigidbody>().mass = 1000f;
				// Reads the test collider's size, so the two stay the same.
				car.AddComponent<BoxCollider>().size = test_collider.GetComponent<BoxCollider>().size;
				// Clear of the road by 0.3 m, above a mine's blast point.
				car.GetComponent<BoxCollider>().center = new Vector3(0f, 0.9f, 0f);
				var control = car.AddComponent<CarControl>();
				control.WheelFL = Add<CarWheel>(car, "WheelFL");
				control.WheelFR = Add<CarWheel>(car, "WheelFR");
				control.WheelRL = Add<CarWheel>(car, "WheelRL");
				control.WheelRR = Add<CarWheel>(car, "WheelRR");
				control.CenterOfMass = Go(car, "CenterOfMass", true, 0f, 0.5f, 0f).transform;
				car.AddComponent<CarSettings>();
				car.AddComponent<WeaponsStoreScript>();
				var player = car.AddComponent<PlayerScript>();
				player.is_human = human;
				player.player_collider = test_collider;
				// 1 << 9 is 512, the car layer only.
				player.only_car_layer_mask = 1 << CarLayer;
				player.hud_prefab = tag.gameObject;
				player.target_for_hud = car.transform;
				player.alert_rockets_beep = Sound(car, "rocket_alert");
				// 2500 is the square of 50 m.
				player.alert_rockets_max_dist_sqr = 2500f;
				car.AddComponent<ChatParticipant>().prefab = hud_text;

				var body = Go(car, "sportCoupe");
				// Three materials, in this order: paint, glass, rear_light.
				player.car_mesh_renderer = Renderer(Go(body, "Body"), "paint", "glass", "rear_light");
				var shoot = car.AddComponent<RocketShootScript>();
				shoot.rocket_prefab = rocket;
				shoot.guidance_rocket_prefab = guided;
				shoot.rocket_throw = Sound(car, "rocket_throw");
				// The launcher starts hidden, 1.2 m up and 0.5 m back.
				shoot.rocket_luncher = Go(body, "RocketLuncher", false, 0f, 1.2f, -0.5f);
				shoot.rocket_luncher_renderer = Renderer(shoot.rocket_luncher, "rocket_luncher");
				shoot.fake_rocket = Go(shoot.rocket_luncher, "Fake rocket", false, 0f, 0.54f);
				Renderer(shoot.fake_rocket, "fake_rocket");
				shoot.fake_rocket_position = Go(shoot.rocket_luncher, "Rocket position", true, 0f, 0.8f, 0.5f).transform;
				shoot.fake_rocket_material = new Material(Shader.Find("Diffuse")) { name = "rocket" };
				shoot.fake_guidance_rocket_material = new Material(Shader.Find("Diffuse")) { name = "guidance_rocket" };
				shoot.rocket_luncher_texture = Tex("rocket_luncher");
				shoot.guidance_rocket_luncher_texture = Tex("guidance_rocket_luncher");

				var drop = car.AddComponent<MineDropScript>();
				drop.mine_prefab = mine;
				drop.timer_mine_prefab = timer_mine;
				drop.enhanced_mine_prefab = enhanced_mine;
				drop.mine_drop_audio_source = Sound(car, "mine_drop");
				// The ejector starts hidden, 0.3 m up and 2 m back. The three fake mines sit under
				// its rotating part.
				drop.mine_ejector = Go(body, "MineEjector", false, 0f, 0.3f, -2f);
				drop.Static_mine_ejector_mesh_renderer = Renderer(drop.mine_ejector, "mine_ejector");
				var rotated = Go(drop.mine_ejector, "Rotated");
				drop.Rotated_mine_ejector_mesh_renderer = Renderer(rotated, "mine_ejector", "mine_ejector_inner");
				drop.fake_mine = Go(rotated, "Fake mine", active: false);
				drop.fake_timer_mine = Go(rotated, "Fake timer mine", active: false);
				drop.fake_enhanced_mine = Go(rotated, "Fake enhanced mine", active: false);
				drop.Mine_ejector_texture = Tex("mine_ejector");
				drop.Timer_mine_ejector_texture = Tex("timer_mine_ejector");
				drop.Enhanced_mine_ejector_texture = Tex("enhanced_mine_ejector");

				car.AddComponent<NitroScript>();
				// One flame either side, 0.5 m out, 0.4 m up and 2.2 m back. Particles wait for a
				// script and the light starts off.
				player.nitro_flame_left = Flame(body, "Nitro flame left", -0.5f);
				player.nitro_flame_right = Flame(body, "Nitro flame right", 0.5f);
				car.AddComponent<PneumaticJumpScript>().jump_audio_source = Sound(car, "jump");
				var armor = car.AddComponent<ActiveArmorScript>();
				// The shield starts hidden.
				armor.shield = Go(body, "Shield", active: false);
				Renderer(armor.shield, "shield");
				car.AddComponent<AerodynamicTrailScript>().reduce_factors = new[] { 2.2f, 1.6f, 1.1f, 0.6f };

				if (human)
				{
					car.AddComponent<HumanScript>();
					car.AddComponent<CarControlMapping>();
					car.AddComponent<ControlPicker>();
					// The pivot starts inactive, and so the camera under it is off until a script
					// turns the pivot on.
					var pivot = Go(car, "DriverFrontPivot", false);
					player.main_camera = Add<Camera>(pivot, "Main Camera");
					player.main_camera.gameObject.tag = "MainCamera";
					// 2.5 m up and 6 m behind, pitched 10° down. This camera also carries the
					// audio listener.
					player.main_camera.transform.localPosition = new Vector3(0f, 2.5f, -6f);
					player.main_camera.transform.localRotation = Quaternion.Euler(10f, 0f, 0f);
					player.main_camera.gameObject.AddComponent<AudioListener>();
					var mirror = Go(car, "Mirror Camera", false, 0f, 1.2f, 0.3f);
					mirror.AddComponent<Camera>();
					// Turned 180° to look backward.
					mirror.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
					mirror.AddComponent<MirrorCameraScript>();
					// Writes to the HUD's length label.
					car.AddComponent<LenghtMeterScript>().lenght_label = length_label;
					// The lap timer: the current and the best lap, from the second crossing of the line.
					var timer = car.AddComponent<FinishLineScript>();
					timer.car = car.GetComponent<Rigidbody>();
					timer.g_text_actual_time = Add<GUIText>(car, "Lap time");
					timer.g_text_last_time = Add<GUIText>(car, "Best lap time");
					var shadow = car.AddComponent<DecalShadowScript>();
					shadow.f_d_renderer = fast_decals;
					shadow.pos_correction = new Vector3(0f, 0f, 0.2f);
					var follow = car.AddComponent<UpdateDecalShadowScript>();
					follow.car = car.transform;
					follow.projektor = Go(car, "Shadow projector", true, 0f, 5f).transform;
					// The projector sits 5 m up and points straight down.
					follow.projektor.localRotation = Quaternion.Euler(90f, 0f, 0f);
				}
				else
				{
					car.AddComponent<CarVisuals>();
					car.AddComponent<AIScript>();
					var shadow = car.AddComponent<DynamicDecalShadowScript>();
					shadow.center = control.CenterOfMass;
					// 1 << 11 is 2048, the track layer.
					shadow.track_mask = 1 << TrackLayer;
					shadow.shadow_size_on_ground = new Vector2(2f, 4.5f);
				}
			}
			// Slot 0 of cars is the human's.
			main_script.player_car_prefab = cars[0];
			main_script.bot_car_prefab = cars[1];

			// Activates Ground, Barriers, Grass, Finish line, Track data, Start positions,
			// Windmill, Main Object and UI Root in that order. The intro camera is not among them.
			End();
		}

		// A weapon button of the HUD: its icon, its count label (shown for a moment after use) and its ammunition bar.
		static GameObject Weapon(GameObject hud, string name, EventDelegate.Callback on, out UISprite sprite, out UILabel count, out UISprite bar)
		{
			var b = Add<UIButton>(hud, name);
			b.onClick.Add(new EventDelegate(on));
			sprite = Add<UISprite>(b.gameObject, "Sprite");
			// The count label starts hidden. The bar is 100 units wide.
			count = Label(b.gameObject, "Count", "", false);
			bar = Add<UISprite>(b.gameObject, "Bar");
			bar.width = 100;
			return b.gameObject;
		}

		static GameObject Flame(GameObject body, string name, float x)
		{
			var g = Go(body, name, true, x, 0.4f, -2.2f);
			g.AddComponent<ParticleSystem>().playOnAwake = false;
			Add<Light>(g, "Light", false);
			return g;
		}

		static GameObject Rocket(string name, bool guided, GameObject explosion)
		{
			var g = Prefab(name);
			g.AddComponent<Rigidbody>();
			Sound(g, "rocket_engine");
			var r = g.AddComponent<RocketScript>();
			r.is_guidance = guided;
			r.is_distance_explode = true;
			r.explosion_prefab = explosion;
			// 512 | 2048 = 2560: cars and track.
			r.layer_mask_for_explode = (1 << CarLayer) | (1 << TrackLayer);
			// The collider, engine light, flare and smoke all start inactive.
			r.rocket_collider = Go(g, "Collider", active: false);
			r.rocket_collider.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 1.2f);
			r.engine_light = Go(g, "Engine light", active: false);
			r.engine_light.AddComponent<Light>();
			r.engine_flare = Add<LensFlare>(g, "Flare", false);
			r.smoke = Go(g, "Smoke", active: false);
			r.smoke.AddComponent<ParticleSystem>();
			r.smoke.AddComponent<WFX_AutoDestructShuriken>().enabled = false;
			Renderer(g, "rocket");
			return g;
		}

		static GameObject Mine(string name, GameObject explosion)
		{
			var g = Prefab(name);
			var m = g.AddComponent<MineScript>();
			m.explosion_prefab = explosion;
			Renderer(Go(g, "mesh"), "mine", "mine_glass", "mine_light");
			m.halo_object = Go(g, "Halo", active: false);
			m.halo_object.AddComponent<Light>();
			return g;
		}
	}

	// The device's part: the player's car listens to the control last touched, the keys (axes), the on-screen
	// joystick, or the HUD buttons and tilt, as CarControlMapping's modes allow one at a time.
	class ControlPicker : MonoBehaviour
	{
		/// <summary>
		/// Runs every frame on the human car. CarControlMapping is added to that car alongside it.
		/// </summary>
		void Update()
		{
			var m = GetComponent<CarControlMapping>();
			// Keyboard control counts as on while either axis is non-zero.
			m.is_keyboard_control = Input.GetAxis("Horizontal") != 0f || Input.GetAxis("Vertical") != 0f;
			m.is_joy_control = true;
			// Needs MainObjectScript.m_script set and a JoystickScript on its object; the main
			// object has one. Buttons count as on while the joystick's delta is zero.
			m.is_button_control = MainObjectScript.m_script.GetComponent<JoystickScript>().delta_move_abs == Vector2.zero;
		}
	}
}
