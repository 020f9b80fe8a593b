// Stand-in for Unity's player loop: the frame loop, callbacks by name, coroutines, scenes, Instantiate and Destroy.
// The player (stubs/Player) builds scenes and calls Engine.Frame(); nothing here renders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
	public static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo[]> methodCache = new Dictionary<string, MethodInfo[]>();
		static List<GameObject> building;
		static string pendingScene;
		static readonly List<AsyncOperation> pendingAsync = new List<AsyncOperation>();
		static readonly HashSet<string> missingScenes = new HashSet<string>();

		/// <summary>The host's scenes: returns the builder for a scene name, or null when there is no such scene.</summary>
		public static Func<string, Action> FindScene = n => null;
		public static TextWriter Out = Console.Out;
		public static readonly List<string> Lines = new List<string>();
		public static readonly List<Exception> Exceptions = new List<Exception>();
		public static readonly List<string> OpenedUrls = new List<string>();
		public static bool QuitRequested;
		public static string ActiveScene = "";
		public static float FrameStep = 0.02f;

		public static IEnumerable<GameObject> Objects { get { return objects.ToArray(); } }

		public static void Log(string line)
		{
			Lines.Add(line);
			Out.WriteLine(line);
			Out.Flush();
		}

		/// <summary>Forgets every object and scene, for a fresh run in the same process.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
			objects.Clear(); toDestroy.Clear(); pendingAsync.Clear(); missingScenes.Clear(); Lines.Clear(); Exceptions.Clear(); OpenedUrls.Clear();
			pendingScene = null; building = null; QuitRequested = false; ActiveScene = "";
			Time.time = 0f; Time.frameCount = 0; Time.deltaTime = FrameStep;
			Input.Clear();
			PlayerPrefs.Reload();
		}

		public static IEnumerable<T> AllComponents<T>()
		{
			foreach (GameObject go in objects.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (c is T t && !c.destroyed) yield return t;
		}

		/// <summary>A prefab: an object outside the scene, only for Instantiate.</summary>
		public static GameObject NewPrefab(string name) { return new GameObject(name, true); }

		internal static bool Building(GameObject go) { return building != null && building.Contains(go); }

		internal static void Register(GameObject go) { objects.Add(go); if (building != null) building.Add(go); }

		// ---- scenes ----

		public static bool LoadScene(string name)
		{
			Action build = FindScene(name);
			if (build == null)
			{
				if (missingScenes.Add(name)) Log("no such scene yet: " + name);
				return false;
			}
			pendingScene = name;
			return true;
		}

		internal static AsyncOperation LoadSceneAsync(string name)
		{
			var op = new AsyncOperation { sceneName = name };
			if (FindScene(name) == null) { if (missingScenes.Add(name)) Log("no such scene yet: " + name); }
			else pendingAsync.Add(op);
			return op;
		}

		/// <summary>Switches to a scene now: all but DontDestroyOnLoad objects go, the builder makes the new ones, then they wake.</summary>
		public static void SwitchScene(string name)
		{
			Action build = FindScene(name);
			pendingScene = null;
			pendingAsync.Clear();
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null && !go.dontDestroy) DestroyNow(go);
			ActiveScene = name;
			missingScenes.Clear();
			Log("scene loaded: " + name);
			BuildScene(build);
		}

		/// <summary>Runs a builder with Awake held back, then wakes every active object it made, in order.</summary>
		public static void BuildScene(Action build)
		{
			var made = building = new List<GameObject>();
			try { build(); }
			finally { building = null; }
			foreach (GameObject go in made)
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray()) Wake(c);
		}

		// ---- frame ----

		public static void Frame()
		{
			WWW.Settle();
			// Time advances by exactly FrameStep every frame, unlike Unity, where deltaTime
			// follows real elapsed time.
			Time.deltaTime = FrameStep;
			Time.time += FrameStep;
			Time.frameCount++;
			var behaviours = AllComponents<MonoBehaviour>().ToList();
			foreach (MonoBehaviour mb in behaviours)
				if (!mb.started && Live(mb)) { mb.started = true; CallStart(mb); }
			behaviours = AllComponents<MonoBehaviour>().ToList();
			// FixedUpdate runs exactly once per frame here, unlike Unity, which runs it on its own
			// fixed timestep, zero or several times in a frame.
			ForEachLive(behaviours, mb => Invoke(mb, "FixedUpdate", null, false));
			foreach (Component c in AllComponents<Component>().ToList()) if (LiveComponent(c)) Guard(c.EngineFixed);
			if (Input.GetMouseButtonDown(0)) Physics.ClickAt(Input.mousePosition);
			ForEachLive(behaviours, mb => Invoke(mb, "Update", null, false));
			foreach (MonoBehaviour mb in behaviours)
				foreach (Coroutine co in mb.coroutines.ToArray()) if (!mb.destroyed && mb.gameObject.activeInHierarchy) co.Step();
			foreach (Component c in AllComponents<Component>().ToList()) if (LiveComponent(c)) Guard(c.EngineFrame);
			ForEachLive(behaviours, mb => Invoke(mb, "LateUpdate", null, false));
			GUI.labels.Clear();
			// OnGUI is called once per frame here, unlike Unity, which can call it several times
			// per frame, once for each GUI event such as layout and repaint.
			ForEachLive(behaviours, mb => Invoke(mb, "OnGUI", null, false));
			EndOfFrame();
			Input.EndFrame();
		}

		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds / FrameStep);
			for (int i = 0; i < frames; i++) Frame();
		}

		/// <summary>Tells every script the app was paused or resumed.</summary>
		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in AllComponents<MonoBehaviour>().ToList()) Invoke(mb, "OnApplicationPause", paused, false);
		}

		static void EndOfFrame()
		{
			foreach (var d in toDestroy.ToArray())
				if (d.Value <= Time.time + 1e-4f) { toDestroy.Remove(d); if (d.Key) DestroyNow(d.Key); }
			AsyncOperation op = pendingAsync.FirstOrDefault(o => o.allowSceneActivation);
			if (op != null) { op.isDone = true; pendingScene = op.sceneName; }
			if (pendingScene != null) SwitchScene(pendingScene);
		}

		static bool Live(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy; }
		static bool LiveComponent(Component c) { return !c.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled); }
		static void ForEachLive(List<MonoBehaviour> list, Action<MonoBehaviour> act) { foreach (MonoBehaviour mb in list) if (Live(mb)) act(mb); }

		static void CallStart(MonoBehaviour mb)
		{
			MethodInfo m = FindMethod(mb.GetType(), "Start", 0);
			if (m == null) return;
			object r = Guard(() => m.Invoke(mb, null));
			if (r is IEnumerator e) StartCoroutine(mb, e, null);
		}

		// ---- callbacks by name ----

		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			foreach (MethodInfo m in Methods(type, name)) if (m.GetParameters().Length == args) return m;
			return null;
		}

		static MethodInfo[] Methods(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			if (!methodCache.TryGetValue(key, out MethodInfo[] found))
			{
				var l = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == name && m.GetParameters().Length <= 1 && !l.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition())) l.Add(m);
				methodCache[key] = found = l.ToArray();
			}
			return found;
		}

		/// <summary>Calls a method by name (through base classes, private too) with no argument or one; false when there is none.</summary>
		internal static bool Invoke(MonoBehaviour mb, string name, object arg, bool message)
		{
			MethodInfo[] ms = Methods(mb.GetType(), name);
			if (ms.Length == 0) return false;
			MethodInfo pick = null;
			foreach (MethodInfo m in ms)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) { pick = m; break; }
				if (ps.Length == 0 && pick == null) pick = m;
			}
			if (pick == null) return false;
			object[] args = pick.GetParameters().Length == 1 ? new[] { arg } : null;
			object r = Guard(() => pick.Invoke(mb, args));
			if (r is IEnumerator e) StartCoroutine(mb, e, null);
			return true;
		}

		static object Guard(Func<object> f)
		{
			try { return f(); }
			catch (Exception e) { Report(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e); return null; }
		}
		static void Guard(Action a) { Guard(() => { a(); return null; }); }

		internal static void Report(Exception e)
		{
			Exceptions.Add(e);
			Log("exception: " + e.GetType().Name + ": " + e.Message + Environment.NewLine + e.StackTrace);
		}

		// ---- lifecycle ----

		internal static void Wake(Component c)
		{
			if (c.destroyed || !c.gameObject.activeInHierarchy) return;
			if (c is MonoBehaviour mb)
			{
				if (!mb.awoken) { mb.awoken = true; Invoke(mb, "Awake", null, false); }
				if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Invoke(mb, "OnEnable", null, false);
			}
		}

		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			if (Building(go) && nowActive) return;
			foreach (Component c in go.components.ToArray())
			{
				if (nowActive) Wake(c);
				else if (c is MonoBehaviour mb && mb.awoken)
				{
					mb.StopAllCoroutines();
					if (mb.enabled) Invoke(mb, "OnDisable", null, false);
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.active) ActivationChanged(child.gameObject, nowActive);
		}

		internal static void ScheduleDestroy(Object obj, float at) { toDestroy.Add(new KeyValuePair<Object, float>(obj, at)); }

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				bool wasActive = go.activeInHierarchy;
				foreach (Component c in go.components.ToArray()) EndComponent(c, wasActive);
				go.destroyed = true;
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				objects.Remove(go);
			}
			else if (obj is Component c)
			{
				EndComponent(c, c.gameObject.activeInHierarchy);
				c.gameObject.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		static void EndComponent(Component c, bool active)
		{
			if (c is MonoBehaviour mb)
			{
				mb.StopAllCoroutines();
				if (active && mb.awoken && mb.enabled) Invoke(mb, "OnDisable", null, false);
				if (mb.awoken) Invoke(mb, "OnDestroy", null, false);
			}
			c.destroyed = true;
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			var co = new Coroutine(owner, routine, methodName);
			owner.coroutines.Add(co);
			co.Step();
			return co;
		}

		// ---- Instantiate ----

		internal static T Clone<T>(T original, Vector3? position, Quaternion? rotation) where T : Object
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) throw new ArgumentException("Instantiate needs a GameObject or Component");
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(source, null, map);
			copy.name = source.name + "(Clone)";
			copy.transform.localPosition = position ?? source.transform.position;
			copy.transform.localRotation = rotation ?? source.transform.rotation;
			foreach (var pair in map)
				if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
			foreach (var pair in map) if (pair.Value is Component c && IsEngineType(c.GetType())) c.OnInstantiated();
			if (building == null && copy.activeInHierarchy)
				foreach (var pair in map.ToList()) if (pair.Value is Component c) Wake(c);
			return (T)map[original];
		}

		static GameObject CopyTree(GameObject from, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(from.name) { tag = from.tag, layer = from.layer, active = from.active };
			map[from] = go;
			map[from.transform] = go.transform;
			if (parent != null)
			{
				go.transform.SetParent(parent, false);
				go.transform.localPosition = from.transform.localPosition;
				go.transform.localRotation = from.transform.localRotation;
			}
			go.transform.localScale = from.transform.localScale;
			foreach (Component c in from.components)
			{
				if (c is Transform || c.destroyed) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.gameObject = go;
				go.components.Add(nc);
				map[c] = nc;
			}
			foreach (Transform child in from.transform.children) CopyTree(child.gameObject, go.transform, map);
			return go;
		}

		static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool engine = IsEngineType(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// For script types only public fields are copied, so private fields marked
					// SerializeField keep their defaults in the clone, unlike Unity, which copies
					// them. Public fields that Unity would not serialize, such as those marked
					// NonSerialized, are copied here.
					if (!engine && !f.IsPublic) continue;
					if (f.IsInitOnly && !engine) continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			if (value is Array a)
			{
				var copy = (Array)a.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(Remap(item, map));
				return copy;
			}
			// Any other value, including an instance of a plain serializable class, is shared by
			// reference between the original and the clone, unlike Unity, which gives the clone
			// its own copy.
			return value;
		}
	}
}

namespace UnityEngine
{
	using UnityEngine.StandIn;

	public class YieldInstruction { }

	public abstract class CustomYieldInstruction
	{
		public abstract bool keepWaiting { get; }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator root;
		internal readonly string methodName;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		static readonly object NextFrame = new object();
		object waitingOn;
		float resumeAt;
		int steppedFrame = -1;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner; root = routine; this.methodName = methodName;
			stack.Push(routine);
		}

		internal void Stop() { done = true; owner.coroutines.Remove(this); }

		bool Waiting()
		{
			switch (waitingOn)
			{
				case WaitForSeconds _: return Time.time + 1e-4f < resumeAt;
				case CustomYieldInstruction c: return c.keepWaiting;
				case AsyncOperation a: return !a.isDone;
				case Coroutine c: return !c.done;
			}
			return false;
		}

		internal void Step()
		{
			if (done || steppedFrame == Time.frameCount && waitingOn != null) return;
			if (Waiting()) return;
			steppedFrame = Time.frameCount;
			waitingOn = null;
			while (!done)
			{
				IEnumerator top = stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Engine.Report(e); Stop(); return; }
				if (done) return;
				if (!moved)
				{
					stack.Pop();
					if (stack.Count == 0) { Stop(); return; }
					continue;
				}
				object cur = top.Current;
				if (cur is IEnumerator nested && !(cur is CustomYieldInstruction)) { stack.Push(nested); continue; }
				waitingOn = cur ?? NextFrame;
				if (cur is WaitForSeconds w) resumeAt = Time.time + w.seconds;
				return;
			}
		}
	}
}
