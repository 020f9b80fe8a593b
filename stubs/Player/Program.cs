// Stand-in for the Unity player: builds the scenes in code (class Scenes), runs frames at a fixed step, feeds the
// touches, buttons and keys typed on standard input, and prints what happens (Engine.Log).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

/// <summary>What the Inspector would set on the starter scene's DeviceController and AppStarterScript.</summary>
public static class Settings
{
	public static DeviceSystem.storeEnum store;
	public static bool deletePrefs, googlePlayDebug;
	/// <summary>--debug: the TempUI panel to show (a switch's name); null leaves the debug helpers out.</summary>
	public static string debug;
}

public static partial class Scenes
{
	/// <summary>Extra words for the `show` status line.</summary>
	public static Func<string> status = () => "";

	/// <summary>Finds a scene by a word of its name: the names the game loads, or the plain words of --scene.</summary>
	public static Action Find(string name)
	{
		bool has(string word) { return name.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0; }
		if (has("Starter")) return Starter;
		if (has("Intro")) return Intro;
		if (has("Credits")) return Credits;
		if (has("Subscribe")) return Subscribe;
		if (has("Play")) return Room;
		return null;
	}

	/// <summary>The name the game loads for a scene word of --scene; the starter and the popup, which no code loads, keep theirs.</summary>
	public static string GameName(string name)
	{
		return new[] { "Starter", "ReggyIntro", "CreditsScene", "Subscribe", "ReggysPlaydate" }.FirstOrDefault(n => Find(n) == Find(name)) ?? name;
	}
}

public static class Player
{
	class Finger { public int id; public Vector2 pos, delta; public TouchPhase phase; }
	static readonly List<Finger> fingers = new List<Finger>();

	public static void Boot(string scene)
	{
		Engine.Reset();
		// A fresh start of the app: the game's static fields are back at their defaults.
		foreach (Type t in typeof(DeviceSystem).Assembly.GetTypes())
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsLiteral && !f.IsInitOnly && !t.ContainsGenericParameters) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
		fingers.Clear();
		UnityEngine.Random.InitState(1);
		Engine.FindScene = Scenes.Find;
		if (Scenes.Find(scene) == null) throw new ArgumentException("no such scene: " + scene);
		Engine.SwitchScene(Scenes.GameName(scene));
		Wait(0.1f);
	}

	/// <summary>Runs one frame; a click holds the mouse button down in it, as a press on a button does.</summary>
	public static void Frame(bool click = false)
	{
		Input.SetTouches(fingers.Select(f => new Touch { fingerId = f.id, position = f.pos, deltaPosition = f.delta, deltaTime = Time.deltaTime, phase = f.phase, pressure = 1f, tapCount = 1 }).ToArray());
		Finger first = fingers.FirstOrDefault();
		Input.SetMouse(first != null ? (Vector3)first.pos : Input.mousePosition, click || first != null && first.phase != TouchPhase.Ended);
		Engine.Frame();
		fingers.RemoveAll(f => f.phase == TouchPhase.Ended);
		foreach (Finger f in fingers) { f.phase = TouchPhase.Stationary; f.delta = Vector2.zero; }
	}

	public static void Wait(float seconds)
	{
		int frames = Math.Max(1, (int)Math.Round(seconds / Engine.FrameStep));
		for (int i = 0; i < frames; i++) Frame();
	}

	static void Down(params Vector2[] points)
	{
		foreach (Vector2 p in points) fingers.Add(new Finger { id = fingers.Count, pos = p, phase = TouchPhase.Began });
		Frame();
	}

	static void Move(float seconds, params Vector2[] to)
	{
		int frames = Math.Max(1, (int)Math.Round(seconds / Engine.FrameStep));
		Vector2[] from = fingers.Select(f => f.pos).ToArray();
		for (int i = 1; i <= frames; i++)
		{
			for (int k = 0; k < fingers.Count && k < to.Length; k++)
			{
				Vector2 p = from[k] + (to[k] - from[k]) * ((float)i / frames);
				fingers[k].delta = p - fingers[k].pos;
				fingers[k].pos = p;
				fingers[k].phase = TouchPhase.Moved;
			}
			Frame();
		}
	}

	/// <summary>Rubs the fingers that are down back and forth around where they are.</summary>
	static void Rub(float seconds)
	{
		int frames = Math.Max(1, (int)Math.Round(seconds / Engine.FrameStep));
		for (int i = 0; i < frames; i++)
		{
			Vector2 step = new Vector2(i % 10 < 5 ? 12f : -12f, 0f);
			foreach (Finger f in fingers) { f.pos += step; f.delta = step; f.phase = TouchPhase.Moved; }
			Frame();
		}
	}

	static void Release()
	{
		foreach (Finger f in fingers) f.phase = TouchPhase.Ended;
		Frame();
	}

	/// <summary>A screen point: "x y" on the screen, "x y z" in the world, or a named object (its collider's centre).</summary>
	static Vector2 Point(string[] words, ref int at)
	{
		if (at + 1 < words.Length && float.TryParse(words[at], NumberStyles.Float, CultureInfo.InvariantCulture, out float x))
		{
			float y = Num(words[at + 1]);
			if (at + 2 < words.Length && float.TryParse(words[at + 2], NumberStyles.Float, CultureInfo.InvariantCulture, out float z)) { at += 3; return ToScreen(new Vector3(x, y, z)); }
			at += 2;
			return new Vector2(x, y);
		}
		GameObject go = Named(words[at++]);
		Collider col = go.GetComponent<Collider>();
		return ToScreen(col != null ? col.bounds.center : go.transform.position);
	}

	static GameObject Named(string name)
	{
		GameObject go = GameObject.Find(name);
		if (go == null) throw new ArgumentException("no active object named " + name);
		return go;
	}

	public static Vector2 ToScreen(Vector3 world)
	{
		Camera cam = Camera.main;
		if (cam == null) return new Vector2(Screen.width / 2f, Screen.height / 2f);
		Vector3 local = Quaternion.Inverse(cam.transform.rotation) * (world - cam.transform.position);
		float f = Screen.height / 2f / (float)Math.Tan(cam.fieldOfView * Mathf.Deg2Rad / 2f);
		return new Vector2(Screen.width / 2f + local.x / local.z * f, Screen.height / 2f + local.y / local.z * f);
	}

	static float Num(string s) { return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture); }

	static string F(float x) { return x.ToString("0.##", CultureInfo.InvariantCulture); }

	/// <summary>`show`: scene, time and the camera's view, then what the screen shows: the visible texts, toggles, images
	/// (alpha) and scroll views, and the GUI labels drawn in the last frame.</summary>
	static void Show()
	{
		Camera cam = Camera.main;
		Engine.Log("show: scene " + Engine.ActiveScene + ", time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + (cam != null ? ", camera fov " + F(cam.fieldOfView) : "") + Scenes.status());
		IEnumerable<string> Seen<T>(Func<T, string> say) where T : Behaviour { return Engine.AllComponents<T>().Where(c => c.enabled).Select(c => c.name + " " + say(c)); }
		void Line(string what, IEnumerable<string> items) { if (items.Any()) Engine.Log("  " + what + ": " + string.Join(", ", items)); }
		Line("texts", Seen<Text>(t => "\"" + string.Join("; ", t.text.Split('\n', StringSplitOptions.RemoveEmptyEntries)) + "\""));
		Line("ui", Seen<Toggle>(t => t.isOn ? "on" : "off").Concat(Seen<Image>(i => "alpha " + F(i.color.a))).Concat(Seen<ScrollRect>(s => "at " + F(s.verticalNormalizedPosition))));
		Line("gui", GUI.labels.Select(l => "\"" + l + "\""));
	}

	/// <summary>Runs one command line at the current game time.</summary>
	public static void Execute(string line)
	{
		string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#")) return;
		int at = 1;
		switch (w[0])
		{
			case "wait": Wait(Num(w[1])); break;
			case "tap": Down(Point(w, ref at)); Release(); break;
			case "hold": Down(Point(w, ref at)); Wait(Num(w[at])); Release(); break;
			case "touch": Down(Point(w, ref at)); break;
			case "move": { Vector2 to = Point(w, ref at); Move(at < w.Length ? Num(w[at]) : 0.5f, to); break; }
			case "release": Release(); break;
			case "rub": Rub(Num(w[1])); break;
			case "drag":
			{
				Down(Point(w, ref at));
				Vector2 to = Point(w, ref at);
				Move(at < w.Length ? Num(w[at]) : 0.5f, to);
				Release();
				break;
			}
			case "swipe2":
			{
				Vector2 dir = w[1] == "up" ? Vector2.up : w[1] == "down" ? new Vector2(0f, -1f) : w[1] == "left" ? new Vector2(-1f, 0f) : Vector2.right;
				Vector2 a = new Vector2(Screen.width / 2f - 100f, Screen.height / 2f), b = new Vector2(Screen.width / 2f + 100f, Screen.height / 2f);
				float d = Screen.height / 3f;
				Down(a, b);
				Move(0.2f, a + dir * d, b + dir * d);
				Release();
				break;
			}
			case "press":
			{
				GameObject go = Named(w[1]);
				Toggle toggle = go.GetComponent<Toggle>();
				if (toggle != null) toggle.isOn = !toggle.isOn;
				else go.GetComponent<Button>().Press();
				Frame(true);
				break;
			}
			case "type": Named(w[1]).GetComponent<Text>().text = string.Join(" ", w.Skip(2)); Frame(); break;
			case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); Frame(); break;
			case "pause": Engine.Pause(true); Frame(); break;
			case "resume": Engine.Pause(false); Frame(); break;
			case "screen": Screen.width = (int)Num(w[1]); Screen.height = (int)Num(w[2]); break;
			case "show": Show(); break;
			default: throw new ArgumentException("unknown command: " + w[0]);
		}
	}

	public static int Main(string[] args)
	{
		string scene = "Starter";
		for (int i = 0; i < args.Length; i++)
		{
			switch (args[i])
			{
				case "--scene": scene = args[++i]; break;
				case "--prefs": PlayerPrefs.path = args[++i]; break;
				case "--store": Settings.store = (DeviceSystem.storeEnum)Enum.Parse(typeof(DeviceSystem.storeEnum), args[++i]); break;
				case "--delete-prefs": Settings.deletePrefs = true; break;
				case "--google-play-debug": Settings.googlePlayDebug = true; break;
				case "--screen": Screen.width = int.Parse(args[++i]); Screen.height = int.Parse(args[++i]); break;
				case "--debug": Settings.debug = i + 1 < args.Length && !args[i + 1].StartsWith("--") ? args[++i] : "emotions"; break;
				default: Console.Error.WriteLine("usage: Player [--scene NAME] [--prefs FILE] [--store appstore|amazon|google] [--delete-prefs] [--google-play-debug] [--screen W H] [--debug [PANEL]]"); return 2;
			}
		}
		Boot(scene);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Engine.Log("> " + line);
			try { Execute(line); }
			catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is FormatException || e is NullReferenceException)
			{
				Engine.Log("error: " + e.Message);
			}
			if (Engine.QuitRequested) break;
		}
		return 0;
	}
}
