using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Race referee on the main_object: starts the race, keeps the cars in order, counts laps, frees
/// the weapons after the first lap and ends the race with the results, rewards and championship data.
/// </summary>
public class ArbiterScript : MonoBehaviour {
	////////////////////////////////////////////////////////
	public static ArbiterScript arbiter_script;
	/// <summary>
	/// Last car at index 0, the leader at the last index.
	/// </summary>
	[HideInInspector]
	public List<PlayerScript> players_ordered = new List<PlayerScript>();
	// Used when the scene runs without championship data.
	public int lap_count = 3;
	public UILabel position_label;
	public RaceResultsTableScript race_results_table;
	public RewardTableScript reward_table;
	public LapRecordLabelScript lap_record_label;
	public float check_sequence_period = 0.25f;
	public float weapons_free_label_time = 2.0f;
	public float finish_line_cast_lenght = 2.0f;
	private float check_sequence_time;
	private bool race_started = false;
	private bool race_finished = false;
	private float race_start_time;
	private TrackDataScript track_data;
	private int finish_line_mask = 1 << 8;
	////////////////////////////////////////////////////////
	void Awake ()
	{
		arbiter_script = this;
	}
	////////////////////////////////////////////////////////
	void Start ()
	{
		track_data = GameObject.FindWithTag("track_data").GetComponent<TrackDataScript>();
	}
	////////////////////////////////////////////////////////
	public void CreatePlayerOrderedList ()
	{
		players_ordered = new List<PlayerScript>(MainObjectScript.m_script.players);
		if (MainMenuControllerScript.championship_data != null)
			lap_count = MainMenuControllerScript.championship_data.current_race_lap_count;
	}
	////////////////////////////////////////////////////////
	/// <summary>
	/// Distance covered in the current lap. A car past the last waypoint but short of the line
	/// measures negative and is at the end of its lap.
	/// </summary>
	public float LapProgress (PlayerScript p)
	{
		float progress = p.next_arbiter_wp.dist_to_finish_line - (p.next_arbiter_wp.position - p.transform.position).magnitude;
		if (progress < 0f && p.arbiter_lap_enabled) progress += TrackDataScript.track_lenght_from_wp;
		return progress;
	}
	////////////////////////////////////////////////////////
	/// <summary>
	/// Sorts ascending: finished cars above running ones (earlier finish higher), then more laps,
	/// then more distance in the lap.
	/// </summary>
	private int ComparePlayers (PlayerScript p1, PlayerScript p2)
	{
		if (p1.arbiter_race_finished != p2.arbiter_race_finished) return p1.arbiter_race_finished ? 1 : -1;
		if (p1.arbiter_race_finished) return p2.arbiter_race_finish_time.CompareTo(p1.arbiter_race_finish_time);
		if (p1.arbiter_lap_count != p2.arbiter_lap_count) return p1.arbiter_lap_count.CompareTo(p2.arbiter_lap_count);
		return LapProgress(p1).CompareTo(LapProgress(p2));
	}
	////////////////////////////////////////////////////////
	public void CheckPlayerSequence ()
	{
		// OrderBy is stable, so cars level on every key keep their order.
		players_ordered = players_ordered.OrderBy(p => p, Comparer<PlayerScript>.Create(ComparePlayers)).ToList();
	}
	////////////////////////////////////////////////////////
	public void UpdatePlayerPositionLabelAndHUD ()
	{
		for (int i = 0; i < players_ordered.Count; i++)
		{
			PlayerScript p = players_ordered[i];
			p.player_position = players_ordered.Count - i;
			p.UpdateHudName();
			if (p.is_human)
				position_label.text = p.player_position + "/" + players_ordered.Count;
		}
	}
	////////////////////////////////////////////////////////
	void Update ()
	{
		if (race_finished) return;
		if (!race_started)
		{
			if (!MainObjectScript.m_script.race_prepared) return;
			StartRace();
		}
		for (int i = 0; i < players_ordered.Count; i++)
		{
			PlayerScript p = players_ordered[i];
			if (!p.arbiter_race_finished && p.arbiter_lap_enabled && CrossesFinishLine(p)) LapDone(p);
			if (race_finished) return;
		}
		if (Time.time > check_sequence_time)
		{
			check_sequence_time = Time.time + check_sequence_period;
			CheckPlayerSequence();
			UpdatePlayerPositionLabelAndHUD();
		}
	}
	////////////////////////////////////////////////////////
	private void StartRace ()
	{
		race_started = true;
		race_start_time = Time.time;
		foreach (PlayerScript p in players_ordered)
		{
			p.arbiter_allow_drive = true;
			p.break_before_start = false;
			p.arbiter_lap_time_start = Time.time;
		}
	}
	////////////////////////////////////////////////////////
	/// <summary>
	/// The line is found as FinishLineScript finds it: a short cast along the car's motion on the
	/// finish line layer.
	/// </summary>
	private bool CrossesFinishLine (PlayerScript p)
	{
		Vector3 v = p.rigidbody.velocity;
		float lenght = Mathf.Max(finish_line_cast_lenght, v.magnitude * Time.deltaTime);
		return Physics.Linecast(p.transform.position, p.transform.position + v.normalized * lenght, finish_line_mask);
	}
	////////////////////////////////////////////////////////
	public void LapDone (PlayerScript p)
	{
		float lap_time = Time.time - p.arbiter_lap_time_start;
		p.arbiter_lap_times.Add(lap_time);
		if (lap_time < p.best_lap) p.best_lap = lap_time;
		p.arbiter_lap_count++;
		p.arbiter_lap_time_start = Time.time;
		p.arbiter_lap_enabled = false;
		if (!p.weapons_free)
		{
			p.weapons_free = true;
			if (p.is_human)
			{
				ButtonControlScript.this_script.EnableButtonsOnWeaponsFree();
				StartCoroutine(ShowForAMoment(ButtonControlScript.this_script.weapons_free_label));
			}
		}
		ChampionshipData data = MainMenuControllerScript.championship_data;
		if (p.is_human && data != null && lap_time < data.current_track_lap_record)
		{
			data.current_track_lap_record = lap_time;
			data.stats_lap_records_beaten++;
			lap_record_label.gameObject.SetActive(true);
		}
		if (p.arbiter_lap_count >= lap_count)
		{
			p.arbiter_race_finished = true;
			p.arbiter_race_finish_time = Time.time - race_start_time;
			if (p.is_human) FinishRace();
		}
	}
	////////////////////////////////////////////////////////
	IEnumerator ShowForAMoment (GameObject label)
	{
		label.SetActive(true);
		yield return new WaitForSeconds(weapons_free_label_time);
		label.SetActive(false);
	}
	////////////////////////////////////////////////////////
	/// <summary>
	/// Ends the race when the human finishes: the others get a finish time estimated from their
	/// remaining distance at the track's pace, then the popups and the championship data follow.
	/// </summary>
	private void FinishRace ()
	{
		race_finished = true;
		float race_time = Time.time - race_start_time;
		float track_lenght = TrackDataScript.track_lenght_from_wp;
		float pace = track_lenght / track_data.default_lap_time;
		foreach (PlayerScript p in players_ordered)
		{
			if (p.arbiter_race_finished) continue;
			float remaining = (lap_count - p.arbiter_lap_count) * track_lenght - LapProgress(p);
			p.arbiter_race_finish_time = race_time + Mathf.Max(remaining, 0f) / pace;
			p.arbiter_race_finished = true;
		}
		CheckPlayerSequence();
		UpdatePlayerPositionLabelAndHUD();

		PlayerScript human = MainObjectScript.m_script.human_player;
		int place = human.player_position;
		bool best_lap_of_race = true;
		foreach (PlayerScript p in players_ordered)
		{
			if (p != human && p.best_lap < human.best_lap) best_lap_of_race = false;
		}
		int place_v = GameSettings.reward_positions[place - 1];
		int agressiveness_v = Mathf.RoundToInt(human.damage_dealt * GameSettings.reward_damage_dealt_factor);
		int best_lap_v = best_lap_of_race ? GameSettings.reward_best_lap : 0;
		int additional_v = GameSettings.reward_race_finish;
		int total_v = place_v + agressiveness_v + best_lap_v + additional_v;

		ChampionshipData data = MainMenuControllerScript.championship_data;
		if (data != null)
		{
			data.cash += total_v;
			data.stats_cash_earned += total_v;
			data.points += GameSettings.race_points[place - 1];
			if (place == 1) data.wins++;
			data.current_race_pos = place - 1;
			data.current_race_track_finished = data.current_race_track;
			data.stats_rockets_fired += human.rocket_shoot_script.rockets_fired_count;
			data.stats_mines_droped += human.mine_drop_script.mines_dropped_count;
			data.stats_nitro_used += human.nitro_script.nitro_used_count;
			foreach (PlayerScript p in players_ordered)
			{
				Opponent o = p.championship_opponent;
				if (p.is_human) continue;
				o.Points += GameSettings.race_points[p.player_position - 1];
				if (p.player_position == 1) o.Wins++;
				o.Cash += GameSettings.race_rewards[p.player_position - 1];
			}
			race_results_table.gameObject.SetActive(true);
			race_results_table.Create(players_ordered);
		}
		reward_table.gameObject.SetActive(true);
		reward_table.Create(place, place_v, agressiveness_v, best_lap_v, additional_v, total_v);
	}
}
