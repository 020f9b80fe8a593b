// Stand-in for Unity's runtime statics: Time, Input, Application, SceneManager, PlayerPrefs, Debug and LayerMask.
// The player sets input and reads what the game asked for (scene loads, opened URLs, quit) through them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; } = Engine.FrameStep;
		public static float fixedDeltaTime { get { return Engine.FrameStep; } }
		public static int frameCount { get; internal set; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public TouchPhase phase { get; set; }
		public float pressure { get; set; }
		public int tapCount { get; set; }
	}

	public enum KeyCode { None, A, C, D, Escape, Space, Return }

	public static class Input
	{
		static Touch[] current = new Touch[0];
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static bool mouseHeld, mouseWasHeld;

		public static Touch[] touches { get { return (Touch[])current.Clone(); } }
		public static int touchCount { get { return current.Length; } }
		public static Touch GetTouch(int index) { return current[index]; }
		public static Vector3 mousePosition { get; set; }
		/// <summary>
		/// Only button 0 can be held in this stub, so buttons 1 and 2 always read false, while
		/// Unity reports the right and middle mouse buttons.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseHeld && !mouseWasHeld; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !mouseHeld && mouseWasHeld; }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

		// Host side: what the player feeds in before a frame.
		public static void SetTouches(params Touch[] touches) { current = touches; }
		public static void SetMouse(Vector3 position, bool held) { mousePosition = position; mouseHeld = held; }
		public static void PressKey(KeyCode key) { keysDown.Add(key); }

		internal static void EndFrame() { keysDown.Clear(); mouseWasHeld = mouseHeld; }
		internal static void Clear() { current = new Touch[0]; keysDown.Clear(); mouseHeld = mouseWasHeld = false; }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal string sceneName;
		public bool allowSceneActivation { get; set; } = true;
		public bool isDone { get; internal set; }
	}

	public static class Application
	{
		public static bool isPlaying { get { return true; } }
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static int targetFrameRate { get; set; } = -1;
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;

		public static void LoadLevel(string name) { Engine.LoadScene(name); }
		public static AsyncOperation LoadLevelAsync(string name) { return Engine.LoadSceneAsync(name); }

		public static void OpenURL(string url)
		{
			// OpenURL only records and logs the address here; Unity opens it with the system's
			// handler.
			Engine.OpenedUrls.Add(url);
			Engine.Log("open url: " + url);
		}

		public static void Quit()
		{
			// Quit only sets a flag and logs here; Unity closes the player.
			Engine.QuitRequested = true;
			Engine.Log("quit");
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.Log(message == null ? "Null" : message.ToString()); }
		/// <summary>
		/// Warnings and errors go to the same log as Log, with no level, and the context object is
		/// ignored; Unity marks them as warnings or errors and links the context.
		/// </summary>
		public static void LogWarning(object message) { Log(message); }
		public static void LogWarning(object message, Object context) { Log(message); }
		public static void LogError(object message) { Log(message); }
		/// <summary>
		/// DrawRay draws nothing here; Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
	}

	/// <summary>Kept in a file: the path comes from the PLAYERPREFS_FILE setting (environment), or the host sets it.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string file = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "player.prefs";

		public static string path { get { return file; } set { file = value; values = null; } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, string>();
					if (File.Exists(file))
						foreach (string line in File.ReadAllLines(file))
						{
							int eq = line.IndexOf('=');
							if (eq > 0) values[line.Substring(0, eq)] = line.Substring(eq + 1);
						}
				}
				return values;
			}
		}

		static void Save()
		{
			var lines = new List<string>();
			foreach (var pair in Values) lines.Add(pair.Key + "=" + pair.Value);
			File.WriteAllLines(file, lines);
		}

		internal static void Reload() { values = null; }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			return Values.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
		}
		/// <summary>
		/// Each SetInt and DeleteAll rewrites the whole file at once, while Unity writes
		/// PlayerPrefs to disk on PlayerPrefs.Save or when the application quits.
		/// </summary>
		public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); Save(); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteAll() { Values.Clear(); Save(); }
	}

	public struct LayerMask
	{
		/// <summary>Layer names by number; the player names its own layers.</summary>
		public static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

		public int value;
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }

		public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName); }
		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
			return mask;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene { name = Engine.ActiveScene }; }
	}
}
