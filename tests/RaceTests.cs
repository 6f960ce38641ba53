using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Edelweiss.DecalSystem;
using static Game;
using Analytics = UnityEngine.Cloud.Analytics.UnityAnalytics;

// The track scenes, run through the start's commands as a player gives them. The HUD is checked within the others:
// speed, position, weapons-free, lap-record and lap-timer labels, rival tags, counts and the rocket alert.
public class RaceTests
{
	static CarControl Car(PlayerScript p) { return p.GetComponent<CarControl>(); }
	static List<DS_Decals> Scorches() { return Engine.Roots.Select(r => r.GetComponent<DS_Decals>()).Where(d => d != null).ToList(); }

	// Runs frames until the condition holds or the time is up.
	static bool Until(Func<bool> done, float seconds)
	{
		for (float t = 0; t < seconds && !done(); t += 0.1f) Do("wait 0.1");
		return done();
	}

	[Fact]
	public void SetUp_GridByPointsLoadoutPaintRivalTagsAndTapToStart()
	{
		Boot();
		NewChampionship();
		Data.points = 30;
		Data.opponents_list[0].Points = 50;
		Data.Has_rocket_luncher = Data.Installed_rocket_luncher = true;
		Data.Rockets = 4;
		Data.Engine_upgrades = 2;
		Data.color = "paint_green";
		var s = Do("click @Championship Panel/Button next", "click @Track Select Panel/Button race", "wait 1", "show");
		Assert.Contains("Loading panel/Loading label: Loading...", s);
		Assert.DoesNotContain("Tap label", s);
		// Fewest points start in front: the six rivals on 0, then the human on 30, the rival on 50 last.
		var starts = MainObjectScript.m_script.players_start_positions;
		Assert.True((starts[6].position - Human.transform.position).magnitude < 0.5f);
		Assert.True((starts[7].position - Bots.Single(b => b.championship_opponent == Data.opponents_list[0]).transform.position).magnitude < 0.5f);
		Assert.Equal((4, GameSettings.engine_upgrades[2], "paint_green"), (Human.weapons_store_script.rockets, Car(Human).motorPerformancePeak, Human.car_mesh_renderer.materials[0].mainTexture.name));
		Assert.Equal("rocket", ButtonControlScript.this_script.front_sprite.spriteName);
		s = Do("wait 2.5", "show");
		Assert.Contains("Loading panel/Tap label: Tap to start", s);
		foreach (var b in Bots)
		{
			var o = b.championship_opponent;
			Assert.Contains("Name tag(Clone)/Name: " + b.player_position + ". " + o.Name + "\n", s);
			Assert.Equal(o.Car_color, b.car_mesh_renderer.materials[0].mainTexture.name);
			Assert.Equal(GameSettings.engine_upgrades[o.Engine_upgrades] * GameSettings.difficulty_to_engine[0], Car(b).motorPerformancePeak);
			Assert.True(b.rigidbody.velocity.magnitude < 1f);
		}
		s = Do(Tap, "wait 2", "show");
		Assert.DoesNotContain("Loading panel", s);
		Assert.All(Bots, b => Assert.True(b.rigidbody.velocity.magnitude > 5f));
	}

	[Fact]
	public void Race_TwoLapsEndWithResultsRewardChampionshipDataAndOkBackToMenu()
	{
		QuickRace();
		int cash = Data.cash;
		Do(Tap, "axis Vertical 1", "axis Horizontal 0.126");
		Assert.True(Until(() => Human.arbiter_lap_count == 1, 30));
		var s = Do("wait 0.5", "show");
		Assert.Contains("HUD/Weapons free label: Weapons free!", s);
		Assert.Contains("HUD/Lap record label: New lap record!", s);
		Assert.Contains("Player car(Clone)/Lap time: 0:0:", s);
		Assert.True(Until(() => Human.arbiter_race_finished, 30));
		s = Do("show");
		Assert.Contains("HUD/Position label: 1/8", s);
		Assert.Contains("Race results/Title: Race results for track 1", s);
		Assert.Equal(8, s.Split('\n').Count(l => l.Contains("Race results/Grid/Results row(Clone)/Name: ")));
		Assert.Contains("Results row(Clone)/Position: 1\nUI Root/Race results/Grid/Results row(Clone)/Name: Player\n", s);
		Assert.Contains("Reward/Place value: 40000", s);
		Assert.Contains("Reward/Total value: 60000", s);
		Assert.All(Bots, b => Assert.True(b.arbiter_race_finished && b.arbiter_race_finish_time > Human.arbiter_race_finish_time));
		Assert.Equal((cash + 60000, 25, 1, 0, 0), (Data.cash, Data.points, Data.wins, Data.current_race_pos, Data.current_race_track_finished));
		Assert.Equal(18 + 12 + 10 + 8 + 5 + 2, Data.opponents_list.Sum(o => o.Points));
		float best = Human.best_lap;
		Assert.Equal(best, Data.current_track_lap_record);
		Do("click @Race results/Button ok", "wait 1");
		Assert.Equal("menu", Application.loadedLevelName);
		Assert.Equal(best, GameSettings.GetLapRecordForTrack(1));
	}

	[Fact]
	public void HumanDriving_TouchButtonsKeysJoystickAndTiltReachTheCar()
	{
		QuickRace();
		var car = Car(Human);
		Do(Tap, "press @HUD/Throttle", "press @HUD/Right", "wait 1");
		Assert.Equal((1f, 1f), (car.motorInput, car.steerInput));
		Assert.Matches("HUD/Speed label: [1-9][0-9]* km/h", Do("show"));
		Do("release @HUD/Throttle", "release @HUD/Right", "axis Vertical -1", "axis Horizontal -1", "wait 0.2");
		Assert.Equal((0f, 1f, -1f), (car.motorInput, car.brakeInput, car.steerInput));
		// The on-screen joystick: a finger dragged 90 px down is full throttle.
		Do("axis Vertical 0", "axis Horizontal 0", "touch 1 960 200", "touch 1 960 110", "wait 0.2");
		Assert.Equal(1f, car.motorInput, 3);
		Do("untouch 1", "click @Pause button", "click @Pause menu/Controls button", "click @Pause menu/Continue button", "tilt -20", "wait 0.2");
		Assert.Equal(0.5f, car.steerInput, 3);
	}

	[Fact]
	public void KeyboardHandbrake_BrakesOnlyTheHumansCar()
	{
		QuickRace();
		Do(Tap, "axis Jump 1", "wait 0.5");
		Assert.Equal(1f, Car(Human).handbrakeInput);
		Assert.All(Bots, b => Assert.Equal(0f, Car(b).handbrakeInput));
	}

	[Fact]
	public void AiDriving_FollowsTheWaypointsAtTheirSpeedsPassesCarsAndBacksOffABarrier()
	{
		QuickRace();
		// The leader is turned to face the outer barrier, its nose almost on it, before the start.
		var stuck = Bots.OrderBy(b => b.player_position).First();
		var out_dir = stuck.transform.position;
		out_dir.y = 0;
		out_dir.Normalize();
		stuck.transform.position = out_dir * 104f;
		stuck.transform.rotation = Quaternion.LookRotation(out_dir);
		Do(Tap);
		var tasks = new HashSet<string>();
		float fastest = 0f;
		for (int i = 0; i < 100; i++)
		{
			Do("wait 0.1");
			foreach (var b in Bots)
			{
				var ai = b.GetComponent<AIScript>();
				tasks.Add((b == stuck ? "stuck " : "") + ai.GetCurrentSteerTask()?.GetType().Name);
				fastest = Mathf.Max(fastest, b.rigidbody.velocity.magnitude * 3.6f);
			}
		}
		Assert.Contains("stuck BarrierAvoidance", tasks);
		Assert.Contains("BypassCar", tasks);
		float radius = new Vector2(Waypoints[0].position.x, Waypoints[0].position.z).magnitude;
		Assert.True(fastest < Waypoints.Max(w => w.slow_to_speed) * 3.6f * 1.05f, "bend speed " + fastest);
		foreach (var b in Bots)
		{
			var p = b.transform.position;
			Assert.True(b.next_arbiter_wp.order > 5 && Mathf.Abs(new Vector2(p.x, p.z).magnitude - radius) < 10f, b.player_name + " at " + p);
		}
	}

	// BypassCar of a computer car passing a rival parked on track_03's first straight. It first aims
	// 3 m outside the rival; then, from (fwd, lat) of the rival, a new aim lies on the other side, and the side may only
	// change when the car is over sqrt(40) m from the steer point (rival + up + offset): 7.3 m away it changes and the
	// car heads straight on (steer 0); 1.4 m away it keeps the old point, square to its right (steer 1).
	// Level with waypoint 7 and 7 m inside, the way to it runs along the rival's cross line, so no side is found and the
	// car, facing inward, keeps the old point behind on its left (steer -1), not the rival's centre on its right.
	[Theory]
	[InlineData(-2f, -3f, 8, 0f, 0f)]
	[InlineData(3f, 3f, 6, 90f, 1f)]
	[InlineData(1f, -7f, 6, 90f, -1f)]
	public void BypassCar_SwitchesSideOnlyAwayFromTheSteerPoint(float fwd, float lat, int wp, float heading, float steer)
	{
		Boot();
		GameSettings.UnlockTrack(3);
		Do("click @Main Panel/Play Button", "click @Play Panel/Quick Race Button", "click @Quick Race Panel/Button left", "click @Quick Race Panel/Button race", "wait 1");
		Assert.Equal("track_03", Application.loadedLevelName);
		MainObjectScript.m_script.debug_disable_ai = true;
		PlayerScript car = Bots[0], rival = Bots[1];
		var wps = Waypoints;
		// The rival 1 m short of waypoint 7; forward is +x, outward +z.
		Vector3 at = wps[6].position - Vector3.right;
		at.y = 0.05f;
		Action<PlayerScript, float, float, float> put = (p, x, z, deg) =>
		{
			p.transform.position = at + new Vector3(x, 0f, z);
			p.transform.rotation = Quaternion.Euler(0f, 90f + deg, 0f);
			p.rigidbody.velocity = Vector3.zero;
			p.Current_wp = wps[6];
		};
		put(rival, 0, 0, 0);
		put(car, -10, 0, 0);
		car.rigidbody.velocity = Vector3.right * 10f;
		var seen = car.enemies.Single(e => e.enemy_player_script == rival);
		seen.visible = true;
		seen.angle_to_enemy = 0f;
		var task = new BypassCar(car.GetComponent<AIScript>());
		Assert.True(task.CheckActivation());
		car.rigidbody.velocity = Vector3.zero;
		rival.rigidbody.velocity = Vector3.right * -5f;
		task.HandleSteer();
		Do("wait 0.25");
		put(rival, 0, 0, 0);
		put(car, fwd, lat, heading);
		car.Current_wp = wps[wp];
		rival.rigidbody.velocity = (car.transform.position - rival.transform.position).normalized * 5f;
		Assert.Equal(steer, task.HandleSteer(), 1);
	}

	// A computer car 2 m inside waypoint 7 on track_03's first straight, an armed mine 10 m ahead (held just
	// above the road, which would block the line of sight to it). The way to the waypoint runs along the mine's cross line, so
	// there is no point to pass it by and the task stays off.
	[Fact]
	public void BypassMine_NoPointToPassBy_LeavesTheTaskOff()
	{
		Boot();
		GameSettings.UnlockTrack(3);
		Do("click @Main Panel/Play Button", "click @Play Panel/Quick Race Button", "click @Quick Race Panel/Button left", "click @Quick Race Panel/Bottom Menu/Equipment Button",
			"click #Back/mine_dropper", "click #Button ok", "click @Quick Race Panel/Button race", "wait 3.5", Tap);
		MainObjectScript.m_script.debug_disable_ai = true;
		ArbiterScript.arbiter_script.LapDone(Human);
		Do("click @HUD/Back button");
		Assert.True(Until(() => AIScript.activated_mines.Count > 0, 3));
		var mine = AIScript.activated_mines[0].transform;
		var wp = Waypoints[6];
		mine.position = new Vector3(wp.position.x + 10f, 0.1f, wp.position.z);
		var car = Bots[0];
		car.transform.position = new Vector3(wp.position.x, 0.05f, wp.position.z - 2f);
		car.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		car.rigidbody.velocity = Vector3.right * 10f;
		car.Current_wp = wp;
		Assert.False(new BypassMine(car.GetComponent<AIScript>()).CheckActivation());
	}

	[Fact]
	public void HumanWeapons_FireDropBoostAndShield_ScorchMarksShadowsAndEffects()
	{
		QuickRace("@Quick Race Panel/Bottom Menu/Opponents Button", "@Quick Race Panel/Bottom Menu/Equipment Button", "#Front/rocket_luncher",
			"#Back/timer_mine_dropper", "#Nitro/MK1", "#Shield/MK2", "#Button ok");
		Do(Tap, "axis Vertical 1", "axis Horizontal 0.126");
		Assert.True(Until(() => Human.weapons_free, 30));
		var s = Do("click @HUD/Front button", "click @HUD/Back button", "click @HUD/Nitro button", "show");
		Assert.Contains("HUD/Front button/Count: 9", s);
		Assert.Contains("HUD/Back button/Count: 9", s);
		Assert.Contains("HUD/Nitro button/Count: 9", s);
		var store = Human.weapons_store_script;
		Assert.Equal((9, 9, 9), (store.rockets, store.timer_mines, store.nitros));
		Assert.Equal(GameSettings.nitro_upgrades[1], Car(Human).motorPerformancePeak);
		Assert.NotNull(Shown("Rocket(Clone)"));
		// The rocket strikes the outer barrier and the timer mine goes off behind the car, each leaving
		// a scorch mark, one on the barrier's face and one on the asphalt; the shield takes the mine's blast.
		Assert.True(Until(() => Scorches().Count == 2, 5), "scorch marks: " + Scorches().Count);
		var marks = Scorches().Select(d => d.Projectors.Single().Position).ToList();
		Assert.Contains(marks, m => Mathf.Abs(m.y - 0.5f) < 0.01f);
		Assert.Contains(marks, m => new Vector2(m.x, m.z).magnitude > 104f);
		Assert.True(Human.active_armor_script.shield_power < GameSettings.armor_upgrades[2]);
		Assert.True(ButtonControlScript.this_script.armor_count_sprite.width < 100);
		var boom = Shown("Explosion(Clone)");
		Assert.True(boom.GetComponent<AudioSource>().isPlaying);
		Assert.InRange(boom.GetComponentInChildren<Light>().intensity, 1.5f, 1.85f);
		Do("wait 3");
		Assert.False(boom);
		// Shadows: the car's decal under it this frame; the windmill turns; the mirror camera flips the picture.
		var shadow = Engine.Roots.Single(r => r.name == "Main Object").GetComponent<FastDecalsRenderer>().decals.Single();
		shadow.y = Human.transform.position.y;
		Assert.True((shadow - Human.transform.position).magnitude < 1f);
		var blades = Shown("Windmill/Blades").transform.rotation;
		Do("wait 0.5");
		Assert.NotEqual(blades, Shown("Windmill/Blades").transform.rotation);
		Assert.True(Human.transform.Find("Mirror Camera").GetComponent<Camera>().projectionMatrix.m00 < 0f);
	}

	// A car driven onto a mine takes its blast, lands back on its wheels and lays its next mine.
	[Fact]
	public void Mines_ACarOverAMineIsBlownUp_ThenLaysItsNextMineOnTheRoad()
	{
		QuickRace("@Quick Race Panel/Bottom Menu/Equipment Button", "#Back/mine_dropper", "#Button ok");
		Do(Tap);
		ArbiterScript.arbiter_script.LapDone(Human);
		Do("click @HUD/Back button");
		Assert.True(Until(() => Shown("Mine(Clone)") != null, 2));
		// Moved before it arms to 4 m ahead of the car, which then drives over it.
		Shown("Mine(Clone)").transform.position += Human.transform.forward * 6f;
		float top = 0f;
		Do("axis Vertical 1");
		Assert.True(Until(() => (top = Mathf.Max(top, Human.transform.position.y)) > 0.15f && Shown("Mine(Clone)") == null, 4), "car rose to " + top);
		Do("axis Vertical 0", "axis Jump 1");
		Assert.True(Until(() => Car(Human).WheelFL.m_grounded && Human.rigidbody.velocity.magnitude < 1f, 10));
		Do("click @HUD/Back button");
		Assert.True(Until(() => Shown("Mine(Clone)") != null, 2));
	}

	[Fact]
	public void AiWeapons_RivalsUseNitroJumpsRocketsAndMines_RocketAlertShown()
	{
		Boot();
		NewChampionship();
		// Track 3 (straights) on hard, where rivals fire and drop most readily; five carry mines, two jumps, all rockets and nitro.
		Data.current_race_track = 2;
		Data.difficulty = 2;
		for (int i = 0; i < Data.opponents_list.Count; i++)
		{
			var o = Data.opponents_list[i];
			o.Cash = 0;
			o.Has_rocket_luncher = true;
			o.Rockets = o.Nitros = 10;
			o.Nitro_upgrades = 1;
			if (i < 5) { o.Has_mine_ejector = true; o.Mines = 10; o.Engine_upgrades = 4; }
			else { o.Has_jump_pneumatics = true; o.Pneumatic_jumps = 10; }
		}
		Do("click @Championship Panel/Button next", "click @Track Select Panel/Button race", "wait 3.5", Tap);
		Assert.Equal("track_03", Application.loadedLevelName);
		// The human waits up the first straight, a target for the rivals once their first lap is done.
		Do("axis Vertical 1", "wait 4", "axis Vertical 0", "axis Jump 1");
		var bots = Bots;
		bool alert = false;
		Func<int[]> used = () => new[] { bots.Sum(b => b.weapons_store_script.has_jump_pneumatics ? 10 - b.weapons_store_script.pneumatic_jumps : 0),
			bots.Sum(b => b.nitro_script.nitro_used_count), bots.Sum(b => b.rocket_shoot_script.rockets_fired_count), bots.Sum(b => b.mine_drop_script.mines_dropped_count) };
		Assert.True(Until(() => (alert |= Shown("@Rocket alert label") != null) && used().All(n => n > 0), 150),
			"jumps, nitro, rockets, mines: " + string.Join(", ", used()) + "; rocket alert " + alert);
	}

	[Fact]
	public void Slipstream_CutsTheDragOfACarInARivalsWake()
	{
		QuickRace();
		float drag = Car(Human).airDrag;
		// Leaving the grid in a pack, some car soon drives in a rival's wake.
		Do(Tap);
		Assert.True(Until(() => MainObjectScript.m_script.players.Any(p => Car(p).airDrag < drag), 20));
	}

	[Fact]
	public void PauseMenu_PausesSoundControlsContinueRestartMenu_RestartRecordsAnalytics()
	{
		QuickRace();
		var s = Do(Tap, "axis Vertical 1", "wait 1", "click @Pause button", "show");
		var at = Human.transform.position;
		Assert.Contains("Pause menu/Continue button", s);
		Assert.Equal(0f, Time.timeScale);
		Do("wait 1", "click @Pause menu/Sound button", "click @Pause menu/Controls button");
		Assert.Equal(at, Human.transform.position);
		Assert.Equal((false, 0f, false, false), (GameSettings.sound_on, AudioListener.volume, ES2.Load<bool>("GameSettings_sound_on"), ES2.Load<bool>("GameSettings_control_is_touch")));
		Assert.Contains("Pause menu/Controls button: Conrols: Tilt", Do("show"));
		s = Do("key Escape", "wait 0.5", "show");
		Assert.DoesNotContain("Pause menu", s);
		Assert.Equal(1f, Time.timeScale);
		Assert.NotEqual(at, Human.transform.position);
		Analytics.events.Clear();
		s = Do("key Escape", "click @Pause menu/Restart button", "wait 0.5", "show");
		Assert.Equal("track_01", Application.loadedLevelName);
		Assert.Contains("Loading panel/Loading label", s);
		Assert.Equal(0f, Human.rigidbody.velocity.magnitude, 1);
		Assert.Contains(Analytics.events, e => e.Key == "LoadLevel" && (string)e.Value["mode"] == "LoadLevel - restart Quick Race" && (string)e.Value["track"] == "track_01");
		Do("wait 3.5", Tap, "click @Pause button", "click @Pause menu/Menu button");
		Assert.Equal(("menu", 1f), (Application.loadedLevelName, Time.timeScale));
	}

	[Fact]
	public void Reset_ARolledCarIsPutBackUpright_AFallenOneAtOnce()
	{
		QuickRace();
		Do(Tap);
		Human.transform.rotation = Quaternion.Euler(0f, Human.transform.eulerAngles.y, 180f);
		Assert.True(Until(() => Human.transform.up.y > 0.99f, 8));
		var wp = Human.Current_wp.prev_waypoint.position;
		Assert.Equal(new Vector2(wp.x, wp.z), new Vector2(Human.transform.position.x, Human.transform.position.z));
		Human.transform.position = wp + Vector3.down * 300f;
		Do("wait 0.1");
		Assert.True(Human.transform.position.y > -1f);
	}

	// The human's car put on the infield grass, standing still where no other reset check fires, is put back on the road.
	[Fact]
	public void OffTrack_ACarOnTheInfieldGrassIsResetToTheRoad()
	{
		StartQuickRace();
		var back = Human.next_arbiter_wp.prev_waypoint.position;
		Human.transform.position = new Vector3(0f, 0.05f, 0f);
		Human.rigidbody.velocity = Vector3.zero;
		Do("wait 0.1");
		Assert.True(Human.is_waiting_to_reset);
		Do("wait 2");
		Assert.False(Human.is_waiting_to_reset);
		Assert.Equal(new Vector2(back.x, back.z), new Vector2(Human.transform.position.x, Human.transform.position.z));
	}

	[Fact]
	public void LengthMeter_LKeyMeasuresTheDistanceDriven()
	{
		QuickRace();
		Do(Tap);
		var from = Human.transform.position;
		Do("key L", "axis Vertical 1", "wait 2");
		float driven = (Human.transform.position - from).magnitude;
		Func<float> shown = () => float.Parse(Do("show").Split('\n').Single(l => l.Contains("HUD/Length label: ")).Split(": ")[1]);
		Assert.InRange(shown(), driven * 0.8f, driven * 1.05f);
		Do("key L", "wait 0.5");
		float stopped = shown();
		Do("wait 1");
		Assert.Equal(stopped, shown());
	}
}
