using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Play;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Runs the game through the start's commands, with a save folder of its own.
public static class Game
{
	public static string save_dir;

	// Starts a race that waits on the loading panel.
	public const string Tap = "click @Loading panel/Tap label";

	public static ChampionshipData Data { get { return MainMenuControllerScript.championship_data; } }
	public static PlayerScript Human { get { return MainObjectScript.m_script.human_player; } }
	public static List<PlayerScript> Bots { get { return MainObjectScript.m_script.players.Where(p => !p.is_human).ToList(); } }
	public static List<TrackWaypoint> Waypoints { get { return GameObject.FindWithTag("track_data").GetComponent<TrackDataScript>().waypoints; } }

	public static void Boot(bool fresh = true)
	{
		if (fresh || save_dir == null) save_dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Commands.Boot(save_dir);
	}

	// Runs each command and returns everything they printed. In the lines "@" stands for "UI Root/",
	// "#" for the quick race equipment popup.
	public static string Do(params string[] lines)
	{
		var output = new StringBuilder();
		foreach (var line in lines) output.Append(Commands.Run(line.Replace("#", "@Quick Race Panel/Equipment Popup/").Replace("@", "UI Root/")));
		return output.ToString();
	}

	public static string Show() { return Do("show"); }

	// The object at the path (as in Do) found as the start finds it, if it is shown.
	public static GameObject Shown(string path)
	{
		var t = Commands.Lookup(path.Replace("@", "UI Root/"));
		return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
	}

	// From the menu to a new easy championship, left on its panel.
	public static void NewChampionship(string name = "Ann")
	{
		Do("click @Main Panel/Play Button", "click @Play Panel/New Championship Button", "type @New Championship Panel/Name Step/Name Input " + name,
			"click @New Championship Panel/Name Step/Next Button", "click @New Championship Panel/Flag Step/Next Button",
			"click @New Championship Panel/Difficulty Step/Start Button", "wait 1");
	}

	// Boots afresh and goes from the menu, after the given set-up clicks, to a quick race waiting for the tap.
	public static void QuickRace(params string[] setup)
	{
		Boot();
		Do("click @Main Panel/Play Button", "click @Play Panel/Quick Race Button");
		Do(setup.Select(c => "click " + c).ToArray());
		Do("click @Quick Race Panel/Button race", "wait 3.5");
	}

	// Boots afresh into a started quick race on the first track.
	public static void StartQuickRace()
	{
		QuickRace();
		Do(Tap);
	}
}
