using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test runs the player in this process, with its own PlayerPrefs file, and fails on any exception the game raised.</summary>
public abstract class PlayerTest : IDisposable
{
	protected readonly string prefs = Path.GetTempFileName();

	protected PlayerTest()
	{
		Engine.Out = TextWriter.Null;
		PlayerPrefs.path = prefs;
		Settings.store = DeviceSystem.storeEnum.appstore;
		Settings.deletePrefs = Settings.googlePlayDebug = false;
		Settings.debug = null;
		Screen.width = 1024;
		Screen.height = 768;
	}

	protected static void Start(string scene = "Starter") { Player.Boot(scene); }

	/// <summary>Starts at the play scene and waits for its fade-in to end.</summary>
	protected static GameSystem Room()
	{
		Start("play");
		Run("wait 1.2");
		return Only<GameSystem>();
	}

	/// <summary>Sets the meters as the game's reactions do and lets the emotion system pick the mood.</summary>
	protected static bool Meters(float happy, float tired, float sad, float angry)
	{
		EmotionSystem.happyMeter = happy;
		EmotionSystem.tiredMeter = tired;
		EmotionSystem.sadMeter = sad;
		EmotionSystem.angryMeter = angry;
		return Only<EmotionSystem>().CheckForEmotionChange();
	}

	/// <summary>Sets the meters and waits for the mood's own animation to play.</summary>
	protected static void Mood(float happy, float tired, float sad, float angry)
	{
		Meters(happy, tired, sad, angry);
		Run("wait 3");
	}

	protected static void Run(params string[] commands) { foreach (string c in commands) Player.Execute(c); }

	protected static bool Logged(string text) { return Engine.Lines.Any(l => l.Contains(text)); }

	protected static int Count(string text) { return Engine.Lines.Count(l => l.Contains(text)); }

	protected static T Find<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }

	/// <summary>A touch target at an object's collider (for one of two items of the same name).</summary>
	protected static string At(GameObject go)
	{
		Vector2 p = Player.ToScreen(go.GetComponent<Collider>().bounds.center);
		return p.x.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + p.y.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>Takes the rear wall right of the window and the backdrop off the Clickable layer: a touch there meets nothing clickable.</summary>
	protected static void NothingClickableBehindTheRearWall() { foreach (string wall in new[] { "WallRearRight", "Outside" }) GameObject.Find(wall).layer = 0; }

	protected static T Only<T>() { return Engine.AllComponents<T>().Single(); }

	public void Dispose()
	{
		File.Delete(prefs);
		Assert.Empty(Engine.Exceptions);
	}
}
