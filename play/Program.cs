// The start: registers the scenes, loads the menu and runs typed commands, a fixed 0.02 s frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Play
{
	public static class Commands
	{
		/// <summary>
		/// The fixed step. "wait" turns seconds into steps with it, so 1 s is 50 frames.
		/// </summary>
		const float Frame = 0.02f;

		public static void Boot(string saveDir)
		{
			Engine.Reset();
			// The save folder is created before both persistent and data paths point at its full
			// path, so the game's saves land there.
			Directory.CreateDirectory(saveDir);
			Application.persistentDataPath = Application.dataPath = Path.GetFullPath(saveDir);
			Engine.RegisterScene("menu", MenuScene.Build);
			// One registration per track scene. Each closure builds the scene with its own name.
			foreach (var s in TrackScene.scene_names) { var n = s; Engine.RegisterScene(n, () => TrackScene.Build(n)); }
			// The first boot takes the snapshot; later boots restore it. The snapshot is taken
			// after the engine reset and the scene registration.
			ResetStatics();
			MSP_Input.GyroAccel.SetRoll(0f);
			// The billing plug-in's product list (its settings in the editor): the game's SKUs.
			foreach (var f in typeof(GameBillingManager).GetFields())
				if (f.IsLiteral) SA_Singleton<AndroidInAppPurchaseManager>.instance.addProduct((string)f.GetValue(null));
			Application.LoadLevel("menu");
			// Runs 30 frames (0.6 s) so the menu's start-up frames finish before the first
			// command.
			Frames(30);
		}

		// The game's static fields back to a fresh process: the values seen at the first boot (collections copied).
		static List<(FieldInfo f, object v)> fresh;
		/// <summary>
		/// On the first call, every writable static field of every non-generic,
		/// non-compiler-generated type in the game assembly is recorded. Each call then writes a
		/// fresh copy of its value back.
		/// </summary>
		static void ResetStatics()
		{
			if (fresh == null)
			{
				fresh = new List<(FieldInfo, object)>();
				foreach (var t in typeof(MainMenuControllerScript).Assembly.GetTypes())
					if (!t.ContainsGenericParameters && !t.IsDefined(typeof(CompilerGeneratedAttribute), false))
						foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
							if (!f.IsLiteral && !f.IsInitOnly) fresh.Add((f, Copy(f.GetValue(null))));
			}
			foreach (var (f, v) in fresh) f.SetValue(null, Copy(v));
		}
		/// <summary>
		/// Arrays are cloned; a generic collection is rebuilt through its copy constructor;
		/// anything else is shared as is. A restored List therefore never aliases the snapshot.
		/// </summary>
		static object Copy(object v) { return v is Array a ? a.Clone() : v is ICollection && v.GetType().IsGenericType ? Activator.CreateInstance(v.GetType(), v) : v; }

		static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Step(Frame); }
		/// <summary>
		/// Invariant culture, so "0.5" parses the same in any locale.
		/// </summary>
		static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		// PATH: a root's name, then child names, split on '/'.
		public static Transform Lookup(string path)
		{
			// "UI Root/Main Panel/Play Button" gives the root "UI Root" and the rest "Main
			// Panel/Play Button", which Transform.Find walks. Only the first root with that name
			// is searched.
			var parts = path.Split('/', 2);
			var root = Engine.Roots.Find(r => r.name == parts[0]);
			return root == null ? null : parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
		}
		static GameObject Find(string path)
		{
			var t = Lookup(path);
			if (t == null) throw new ArgumentException("no object at " + path);
			// Unlike Lookup, Find also rejects an object that is hidden by itself or by any
			// parent.
			if (!t.gameObject.activeInHierarchy) throw new ArgumentException("not shown: " + path);
			return t.gameObject;
		}
		static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

		// Runs one command line and returns what it printed (log lines included).
		public static string Run(string line)
		{
			var old = Console.Out;
			var o = new StringWriter();
			// Console output during the command, log lines included, goes into the returned text.
			// finally puts the real writer back even when the command throws.
			Console.SetOut(o);
			try { Do(line.Trim(), o); }
			catch (Exception e) { o.WriteLine("error: " + (e.InnerException ?? e).Message); }
			finally { Console.SetOut(old); }
			return o.ToString();
		}

		static void Do(string line, TextWriter o)
		{
			// Blank lines and lines starting with # do nothing and run no frames.
			if (line.Length == 0 || line[0] == '#') return;
			var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			string rest = line.Substring(w[0].Length).Trim();
			switch (w[0])
			{
				case "click": Find(rest).SendMessage("OnClick", SendMessageOptions.DontRequireReceiver); Frames(1); break;
				// press sends OnPress(true) and release sends OnPress(false). DontRequireReceiver
				// means an object with no handler is not an error.
				case "press": case "release": Find(rest).SendMessage("OnPress", w[0] == "press", SendMessageOptions.DontRequireReceiver); Frames(1); break;
				case "type":
					// The longest leading words that name an object are the path; the rest is the text.
					for (int k = w.Length - 1; ; k--)
					{
						if (k == 0) throw new ArgumentException("no object at " + rest);
						var p = string.Join(" ", w, 1, k);
						if (Lookup(p) == null) continue;
						(Find(p).GetComponent<UIInput>() ?? throw new ArgumentException("no text input at " + p)).text = rest.Substring(p.Length).Trim();
						break;
					}
					Frames(1); break;
				case "drag":
					// The last two words are dx and dy; the words between the command and them
					// form the path.
					string head = string.Join(" ", w, 1, Math.Max(w.Length - 3, 0));
					var sv = NGUITools.FindInParents<UIScrollView>(Find(head)) ?? throw new ArgumentException("no scroll view holds " + head);
					sv.MoveRelative(new Vector3(F(w[w.Length - 2]), F(w[w.Length - 1]), 0f));
					// Recentres after the move so the carousel settles on a child, then runs two
					// frames.
					sv.gameObject.GetComponentInChildren<UICenterOnChild>()?.Recenter();
					Frames(2); break;
				// Key names ignore case: "key escape" becomes KeyCode.Escape.
				case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); Frames(2); break;
				case "axis": Input.SetAxis(w[1], F(w[2])); Frames(1); break;
				case "tilt": MSP_Input.GyroAccel.SetRoll(F(w[1])); Frames(1); break;
				case "touch": Input.SetTouch(int.Parse(w[1]), new Vector2(F(w[2]), F(w[3]))); Frames(1); break;
				case "untouch": Input.EndTouch(int.Parse(w[1])); Frames(1); break;
				// 1 s gives 50 frames and 0.1 s gives 5.
				case "wait": Frames(Mathf.RoundToInt(F(w[1]) / Frame)); break;
				case "show":
					o.WriteLine("scene: " + Application.loadedLevelName);
					foreach (var r in Engine.Roots) Show(r.transform, o);
					break;
				case "cars":
					foreach (var r in Engine.Roots)
						foreach (var p in r.GetComponentsInChildren<PlayerScript>())
						{
							var v = p.transform.position;
							// m/s times 3.6 gives km/h, so 10 m/s reads 36. A car without a
							// rigidbody shows 0.
							float kmh = p.rigidbody == null ? 0f : p.rigidbody.velocity.magnitude * 3.6f;
							o.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} ({1}): place {2}, lap {3}, finished {4}, {5:0} km/h, at ({6:0.0}, {7:0.0}, {8:0.0})",
								p.name, p.player_name, p.player_position, p.arbiter_lap_count, p.arbiter_race_finished, kmh, v.x, v.y, v.z));
						}
					break;
				default: throw new ArgumentException("unknown command " + w[0]);
			}
		}

		// Every shown label (or GUI text) with text, depth first in scene order.
		static void Show(Transform t, TextWriter o)
		{
			// Skipping an inactive object skips its whole subtree, so only labels shown in the
			// hierarchy are printed.
			if (!t.gameObject.activeSelf) return;
			var l = t.GetComponent<UILabel>();
			var g = t.GetComponent<GUIText>();
			// A UILabel wins over a GUIText on the same object. A disabled component counts as no
			// text.
			string text = l != null && l.enabled ? l.text : g != null && g.enabled ? g.text : null;
			if (!string.IsNullOrEmpty(text)) o.WriteLine(PathOf(t) + ": " + text.Replace("\n", " "));
			foreach (Transform c in t) Show(c, o);
		}
	}

	static class Program
	{
		static void Main(string[] args)
		{
			// GAME_SAVE_DIR chooses the save folder, with "save" relative to the working directory
			// as the default.
			Commands.Boot(Environment.GetEnvironmentVariable("GAME_SAVE_DIR") ?? "save");
			var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
			for (string line; (line = input.ReadLine()) != null; )
			{
				// Blank lines are not echoed. Every other line is echoed with "> " and followed by
				// its output.
				if (line.Trim().Length == 0) continue;
				Console.WriteLine("> " + line);
				Console.Write(Commands.Run(line));
			}
		}
	}
}
