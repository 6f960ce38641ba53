/*
 * Xunit tests of the race referee: each starts a quick race, sets lap counts, positions and next
 * waypoints on players by hand, calls the referee's ordering and lap methods directly and checks
 * order, place numbers, weapon unlocking and the best-lap reward text.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Game;

// The race referee's rules, on a started quick race.
public class ArbiterTests
{
	static ArbiterScript Race()
	{
		StartQuickRace();
		return ArbiterScript.arbiter_script;
	}

	/// <summary>
	/// Picks the i-th non-human player in the referee's current order; ElementAt throws if there
	/// are fewer bots.
	/// </summary>
	static PlayerScript Bot(ArbiterScript a, int i) { return a.players_ordered.Where(p => !p.is_human).ElementAt(i); }

	[Fact]
	public void A_car_a_lap_ahead_ranks_above_one_further_round_the_same_lap_and_one_off_the_road_ranks_last()
	{
		var a = Race();
		PlayerScript ahead = Bot(a, 0), behind = Bot(a, 1), off = Bot(a, 2);
		var wps = Waypoints;
		ahead.arbiter_lap_count = 1;
		ahead.transform.position = wps[1].position;
		ahead.next_arbiter_wp = wps[2];
		behind.transform.position = wps[wps.Count - 2].position;
		behind.next_arbiter_wp = wps[wps.Count - 1];
		// Early in its first lap, 200 m off the road beside its next waypoint.
		off.transform.position = wps[1].position + Vector3.forward * 200f;
		off.next_arbiter_wp = wps[1];
		a.CheckPlayerSequence();
		a.UpdatePlayerPositionLabelAndHUD();
		Assert.True(a.players_ordered.IndexOf(ahead) > a.players_ordered.IndexOf(behind));
		Assert.True(ahead.player_position < behind.player_position);
		// The off-road car is at index 0 yet its place equals the player count, so players_ordered
		// runs from last place to first.
		Assert.Equal((0, a.players_ordered.Count), (a.players_ordered.IndexOf(off), off.player_position));
	}

	[Fact]
	public void Weapons_stay_locked_until_the_first_lap_is_done()
	{
		var a = Race();
		Do("wait 1");
		Assert.False(Human.weapons_free);
		a.LapDone(Human);
		Assert.True(Human.weapons_free);
		Assert.Equal(1, Human.arbiter_lap_count);
		Assert.False(Human.arbiter_race_finished);
	}

	[Theory]
	[InlineData(true, "10000")]
	[InlineData(false, "0")]
	public void The_best_lap_reward_goes_only_with_the_best_lap_of_the_race(bool human_best, string reward)
	{
		var a = Race();
		Do("wait 1");
		// The bot's best lap is set either slower or faster than the human's lap after the
		// one-second wait, which decides whether the human's reward line shows 10000 or 0.
		Bot(a, 0).best_lap = human_best ? 25f : 0.5f;
		Human.arbiter_lap_count = a.lap_count - 1;
		a.LapDone(Human);
		Assert.True(Human.arbiter_race_finished);
		Assert.Contains("Reward/Best lap value: " + reward + "\n", Show());
	}
}
