using System;
using System.IO;
using System.Text;
using Play;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Runs the game through the start's commands, with a save folder of its own.
public static class Game
{
	public static string save_dir;

	public static void Boot(bool fresh = true)
	{
		if (fresh || save_dir == null) save_dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Commands.Boot(save_dir);
	}

	// Runs each command and returns everything they printed.
	public static string Do(params string[] lines)
	{
		var o = new StringBuilder();
		foreach (var l in lines) o.Append(Commands.Run(l));
		return o.ToString();
	}

	public static string Show() { return Do("show"); }

	// From the menu into a started quick race on the first track.
	public static void StartQuickRace()
	{
		Do("click UI Root/Main Panel/Play Button", "click UI Root/Play Panel/Quick Race Button",
			"click UI Root/Quick Race Panel/Button race", "wait 3.5", "click UI Root/Loading panel/Tap label");
	}
}
