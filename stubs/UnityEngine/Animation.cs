// Stand-in for Unity's animation system: Animator parameters and a plain state controller the host fills (no clips, no blending).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class AnimationEvent
	{
		public float floatParameter;
		public int intParameter;
		public string stringParameter = "";
		public Object objectReferenceParameter;
		/// <summary>Host: method the event calls on the animator's object.</summary>
		public string functionName;
		/// <summary>Host: normalized time (0..1) in the state at which the event fires.</summary>
		public float time;
	}

	public struct AnimatorStateInfo
	{
		readonly string stateName;
		readonly string stateTag;

		internal AnimatorStateInfo(string name, string tag, float normalizedTime, float length)
		{
			stateName = name;
			stateTag = tag;
			this.normalizedTime = normalizedTime;
			this.length = length;
		}

		public float normalizedTime { get; }
		public float length { get; }
		/// <summary>
		/// Both hashes come from the bare state name in this stub, whereas in Unity fullPathHash
		/// hashes the layer-qualified path and only shortNameHash the bare name.
		/// </summary>
		public int fullPathHash => Animator.StringToHash(stateName);
		public int shortNameHash => Animator.StringToHash(stateName);
		/// <summary>
		/// Only the bare state name matches here; Unity's IsName also accepts the layer-qualified
		/// "Layer.State" form.
		/// </summary>
		public bool IsName(string name) => name == stateName;
		public bool IsTag(string tag) => tag == stateTag;
	}

	/// <summary>
	/// Derives directly from Object in this stub, unlike Unity, where StateMachineBehaviour is a
	/// ScriptableObject.
	/// </summary>
	public class StateMachineBehaviour : Object
	{
		internal bool awoken;

		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }

		// Awake (found by name, private ones too) runs once before the behaviour's first callback.
		internal void EnsureAwake()
		{
			if (awoken) return;
			awoken = true;
			MethodInfo m = StandIn.Engine.FindMethod(GetType(), "Awake", 0);
			if (m != null) Animator.Call(() => m.Invoke(this, null));
		}

		internal StateMachineBehaviour CloneBehaviour()
		{
			var copy = (StateMachineBehaviour)MemberwiseClone();
			copy.awoken = false;
			return copy;
		}
	}

	/// <summary>Host: one state of an animator's plain controller.</summary>
	public class AnimatorState
	{
		public string name;
		public string tag;
		public float length = 1f;
		public bool loop;
		/// <summary>Degrees per second the state turns the transform around world up.</summary>
		public float turn;
		public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
		public List<AnimationEvent> events = new List<AnimationEvent>();
	}

	public class Animator : Behaviour
	{
		class Param { public float f; public bool b; public bool trigger; }

		class Layer
		{
			public float weight;
			public List<AnimatorState> states = new List<AnimatorState>();
			public List<StateMachineBehaviour> controllerBehaviours = new List<StateMachineBehaviour>();
			public AnimatorState idle;
			public AnimatorState current;
			public float elapsed;
			public bool byBool;

			public AnimatorState Default => states.Count > 0 ? states[0] : idle ??= new AnimatorState { name = "Idle", tag = "Idle", loop = true };
			public IEnumerable<AnimatorState> All => states.Count > 0 ? states : new[] { Default };
		}

		static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();

		Dictionary<int, Param> parameters = new Dictionary<int, Param>();
		List<Layer> layers = new List<Layer>();
		HashSet<int> risen = new HashSet<int>();

		/// <summary>Host: every trigger name set on this animator, in order.</summary>
		public List<string> triggerLog = new List<string>();

		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (char c in name) h = (h ^ c) * 16777619;
			int hash = (int)h;
			lock (hashNames) hashNames[hash] = name;
			return hash;
		}

		static string NameOf(int hash)
		{
			lock (hashNames) return hashNames.TryGetValue(hash, out string n) ? n : hash.ToString();
		}

		// Parameters

		Param Get(int id, bool create)
		{
			if (!parameters.TryGetValue(id, out Param p) && create) parameters[id] = p = new Param();
			return p;
		}

		/// <summary>
		/// A parameter that was never set reads as 0 here (false for GetBool), and any Set creates
		/// it, whereas Unity only knows the controller's declared parameters and logs a warning for
		/// an unknown one.
		/// </summary>
		public float GetFloat(int id) => Get(id, false)?.f ?? 0f;
		public float GetFloat(string name) => GetFloat(StringToHash(name));
		public void SetFloat(int id, float value) => Get(id, true).f = value;
		public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);

		public void SetFloat(int id, float value, float dampTime, float deltaTime)
		{
			Param p = Get(id, true);
			p.f += (value - p.f) * MathF.Min(1f, deltaTime / MathF.Max(dampTime, 1e-4f));
		}

		public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(StringToHash(name), value, dampTime, deltaTime);

		public bool GetBool(int id) => Get(id, false)?.b ?? false;
		public bool GetBool(string name) => GetBool(StringToHash(name));

		public void SetBool(int id, bool value)
		{
			Param p = Get(id, true);
			if (value && !p.b) risen.Add(id);
			p.b = value;
		}

		public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);

		public void SetTrigger(int id)
		{
			Param p = Get(id, true);
			p.trigger = true;
			p.b = true;
			string name = NameOf(id);
			triggerLog.Add(name);
			StandIn.Engine.Log("animator " + gameObject.name + ": trigger " + name);
		}

		public void SetTrigger(string name) => SetTrigger(StringToHash(name));

		public void ResetTrigger(string name)
		{
			Param p = Get(StringToHash(name), false);
			if (p != null && p.trigger) p.b = false;
		}

		// Layers

		Layer GetLayer(int index)
		{
			while (layers.Count <= index) layers.Add(new Layer { weight = layers.Count == 0 ? 1f : 0f });
			return layers[index];
		}

		public float GetLayerWeight(int layerIndex) => layerIndex < layers.Count ? layers[layerIndex].weight : (layerIndex == 0 ? 1f : 0f);
		public void SetLayerWeight(int layerIndex, float weight) => GetLayer(layerIndex).weight = weight;

		/// <summary>
		/// Just the transform's current pose in this stub; in Unity these hold the root motion that
		/// the evaluated animation produces.
		/// </summary>
		public Vector3 rootPosition => transform.position;
		public Quaternion rootRotation => transform.rotation;

		// Host controller

		/// <summary>Host: adds a state to a layer; the first state of a layer is its default state.</summary>
		public AnimatorState AddState(string name, string tag = null, float length = 1f, int layer = 0)
		{
			var s = new AnimatorState { name = name, tag = tag, length = length };
			GetLayer(layer).states.Add(s);
			return s;
		}

		/// <summary>Host: a behaviour on the whole layer, called for every state of it.</summary>
		public void AddBehaviour(StateMachineBehaviour behaviour, int layer = 0) => GetLayer(layer).controllerBehaviours.Add(behaviour);

		/// <summary>Host: enters a state directly.</summary>
		public void Play(string stateName, int layer = 0)
		{
			Layer l = GetLayer(layer);
			foreach (AnimatorState s in l.All)
				if (s.name == stateName) { Enter(layer, s, false); return; }
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			if (layerIndex >= layers.Count) return new AnimatorStateInfo("Idle", "Idle", 0f, 1f);
			return Info(layers[layerIndex]);
		}

		static float Length(AnimatorState s) => MathF.Max(s.length, 1e-4f);

		static AnimatorStateInfo Info(Layer l)
		{
			AnimatorState s = l.current ?? l.Default;
			return new AnimatorStateInfo(s.name, s.tag, l.current == null ? 0f : l.elapsed / Length(s), s.length);
		}

		List<StateMachineBehaviour> Behaviours(Layer l, AnimatorState s)
		{
			var list = new List<StateMachineBehaviour>(s.behaviours);
			list.AddRange(l.controllerBehaviours);
			foreach (StateMachineBehaviour b in list) b.EnsureAwake();
			return list;
		}

		void Enter(int index, AnimatorState next, bool byBool)
		{
			Layer l = layers[index];
			AnimatorState prev = l.current;
			if (prev != null)
			{
				// A state's behaviours stand for its state machine: those the next state lacks hear the machine's exit, as
				// Unity calls it when the exit transition is taken, before the state's exit at the transition's end.
				foreach (StateMachineBehaviour b in prev.behaviours)
					if (!next.behaviours.Contains(b)) Call(() => b.OnStateMachineExit(this, StringToHash(prev.name)));
				AnimatorStateInfo prevInfo = Info(l);
				foreach (StateMachineBehaviour b in Behaviours(l, prev)) Call(() => b.OnStateExit(this, prevInfo, index));
				StandIn.Engine.Log("animator " + gameObject.name + ": enter " + next.name);
			}
			l.current = next;
			l.elapsed = 0f;
			l.byBool = byBool;
			AnimatorStateInfo info = Info(l);
			foreach (StateMachineBehaviour b in Behaviours(l, next)) Call(() => b.OnStateEnter(this, info, index));
		}

		internal override void EngineFrame()
		{
			if (layers.Count == 0) GetLayer(0);
			HashSet<int> rose = risen;
			risen = new HashSet<int>();
			float dt = Time.deltaTime;
			for (int i = 0; i < layers.Count; i++)
			{
				Layer l = layers[i];
				if (l.current == null) { Enter(i, l.Default, false); continue; }
				if (Transition(i, l, rose)) continue;

				AnimatorState s = l.current;
				float before = l.elapsed / Length(s);
				l.elapsed += dt;
				float now = l.elapsed / Length(s);
				if (s.turn != 0f) transform.rotation = Quaternion.AngleAxis(s.turn * dt, Vector3.up) * transform.rotation;
				foreach (AnimationEvent e in s.events)
				{
					bool fire = s.loop
						? MathF.Ceiling(now - e.time) > MathF.Ceiling(before - e.time)
						: e.time >= before && (e.time < now || (now >= 1f && e.time <= 1f));
					if (fire) SendEvent(e);
				}
				AnimatorStateInfo info = Info(l);
				List<StateMachineBehaviour> bs = Behaviours(l, s);
				foreach (StateMachineBehaviour b in bs) Call(() => b.OnStateUpdate(this, info, i));
				foreach (StateMachineBehaviour b in bs) Call(() => b.OnStateMove(this, info, i));
				if (!s.loop && now >= 1f && l.current == s) Enter(i, l.Default, false);
			}
		}

		// A set trigger naming a state enters it (consumed); a bool that became true enters its state;
		// a bool-entered state goes back to the default state when its bool goes false.
		bool Transition(int i, Layer l, HashSet<int> rose)
		{
			// Transitions in this stub come only from parameters named exactly like a state, not
			// from transitions authored in a controller as in Unity; the trigger check runs before
			// the bool checks, so a pending trigger wins.
			foreach (AnimatorState s in l.All)
			{
				Param p = Get(StringToHash(s.name), false);
				if (p != null && p.trigger && p.b)
				{
					p.b = false;
					Enter(i, s, false);
					return true;
				}
			}
			foreach (AnimatorState s in l.All)
			{
				int id = StringToHash(s.name);
				if (s != l.current && rose.Contains(id) && GetBool(id))
				{
					Enter(i, s, true);
					return true;
				}
			}
			if (l.byBool && !GetBool(l.current.name))
			{
				Enter(i, l.Default, false);
				return true;
			}
			return false;
		}

		// Sends the event to the animator's object: the event itself to a receiver taking an AnimationEvent,
		// else the parameter matching the receiver's parameter type (string if set, else float/int).
		void SendEvent(AnimationEvent e)
		{
			object arg = !string.IsNullOrEmpty(e.stringParameter) ? e.stringParameter : e.floatParameter != 0f ? e.floatParameter : (object)e.intParameter;
			foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
			{
				Type p = StandIn.Engine.FindMethod(mb.GetType(), e.functionName, 1)?.GetParameters()[0].ParameterType;
				if (p == null) continue;
				if (p == typeof(AnimationEvent)) arg = e;
				else if (p == typeof(string)) arg = e.stringParameter;
				else if (p == typeof(float)) arg = e.floatParameter;
				else if (p == typeof(int)) arg = e.intParameter;
				else if (p == typeof(Object)) arg = e.objectReferenceParameter;
				break;
			}
			// With no receiver the event is silently dropped here, while Unity logs an error that
			// the AnimationEvent has no receiver.
			gameObject.SendMessage(e.functionName, arg, SendMessageOptions.DontRequireReceiver);
		}

		// A throwing callback is reported and the frame goes on, as in Unity.
		internal static void Call(Action a)
		{
			try { a(); }
			catch (Exception e) { StandIn.Engine.Report(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e); }
		}

		internal override void OnInstantiated()
		{
			var ps = new Dictionary<int, Param>();
			foreach (var kv in parameters) ps[kv.Key] = new Param { f = kv.Value.f, b = kv.Value.b, trigger = kv.Value.trigger };
			parameters = ps;
			risen = new HashSet<int>(risen);
			triggerLog = new List<string>(triggerLog);
			var clones = new Dictionary<StateMachineBehaviour, StateMachineBehaviour>();
			List<StateMachineBehaviour> CloneAll(List<StateMachineBehaviour> list) => list.ConvertAll(b => b == null ? null : clones.TryGetValue(b, out var c) ? c : clones[b] = b.CloneBehaviour());
			var copies = new List<Layer>();
			foreach (Layer l in layers)
			{
				var n = new Layer { weight = l.weight, elapsed = l.elapsed, byBool = l.byBool, controllerBehaviours = CloneAll(l.controllerBehaviours) };
				foreach (AnimatorState s in l.states)
				{
					var c = new AnimatorState { name = s.name, tag = s.tag, length = s.length, loop = s.loop, turn = s.turn, behaviours = CloneAll(s.behaviours), events = new List<AnimationEvent>(s.events) };
					n.states.Add(c);
					if (l.current == s) n.current = c;
				}
				if (l.current != null && l.current == l.idle) n.current = n.Default;
				copies.Add(n);
			}
			layers = copies;
		}
	}
}
