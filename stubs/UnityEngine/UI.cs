// Stand-in for Unity's UI and events: stored values, listeners, and Button.Press() for the player host.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
		public void Invoke() { foreach (UnityAction call in listeners.ToArray()) call(); }
	}

	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0); }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic { }

	public class Selectable : Behaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		// Listeners added in code are not copied by Instantiate.
		internal override void OnInstantiated() { onClick = new ButtonClickedEvent(); }

		// Host: a press as the player would make it; ignored when the button is hidden, disabled or not interactable.
		public bool Press()
		{
			if (!gameObject.activeInHierarchy || !enabled || !interactable)
			{
				Engine.Log("button " + name + " ignored");
				return false;
			}
			Engine.Log("button " + name + " pressed");
			onClick.Invoke();
			return true;
		}
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool> { }

		public ToggleEvent onValueChanged = new ToggleEvent();
		bool on;

		public bool isOn
		{
			get { return on; }
			set
			{
				if (on == value) return;
				on = value;
				onValueChanged.Invoke(value);
			}
		}

		public void SetIsOnWithoutNotify(bool value) { on = value; }

		internal override void OnInstantiated() { onValueChanged = new ToggleEvent(); }
	}

	public class ScrollRect : Behaviour
	{
		public Vector2 velocity;
		public float verticalNormalizedPosition;

		// Inertia as Unity's: the velocity falls by decelerationRate (0.135) per second and stops below 1; content moving up
		// lowers verticalNormalizedPosition.
		internal override void EngineFrame()
		{
			Vector2 v = velocity * (float)Math.Pow(0.135, Time.deltaTime);
			velocity = new Vector2(Math.Abs(v.x) < 1f ? 0f : v.x, Math.Abs(v.y) < 1f ? 0f : v.y);
			verticalNormalizedPosition = Math.Clamp(verticalNormalizedPosition - velocity.y * Time.deltaTime * 0.001f, 0f, 1f);
		}
	}
}
