// Stand-in for Unity's rendering types: renderers, materials, lights, particles, camera projection, GUI and its Repaint event, as stored values the game reads back (nothing is drawn).
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public enum MaterialGlobalIlluminationFlags { None = 0, RealtimeEmissive = 1, BakedEmissive = 2, EmissiveIsBlack = 4 }

	public class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, float> floats = new Dictionary<string, float>();
		HashSet<string> keywords = new HashSet<string>();
		public MaterialGlobalIlluminationFlags globalIlluminationFlags = MaterialGlobalIlluminationFlags.EmissiveIsBlack;
		public Vector2 mainTextureOffset;
		public Vector2 mainTextureScale = new Vector2(1f, 1f);

		public Material(string name) { this.name = name; }

		public Material(Material source)
		{
			name = source.name;
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
			keywords = new HashSet<string>(source.keywords);
			globalIlluminationFlags = source.globalIlluminationFlags;
			mainTextureOffset = source.mainTextureOffset;
			mainTextureScale = source.mainTextureScale;
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void EnableKeyword(string keyword) { keywords.Add(keyword); }
		public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
		public bool IsKeywordEnabled(string keyword) { return keywords.Contains(keyword); }
		public Color GetColor(string propertyName) { return colors.TryGetValue(propertyName, out Color c) ? c : Color.black; }
		public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
		public float GetFloat(string propertyName) { return floats.TryGetValue(propertyName, out float f) ? f : 0f; }
		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		Material[] shared = new Material[0];
		bool ownMaterials;

		// Like Unity, reading material(s) first gives this renderer its own copies of the assigned materials.
		public Material material
		{
			get
			{
				if (shared.Length == 0) { shared = new[] { new Material(name) }; ownMaterials = true; }
				return materials[0];
			}
			set
			{
				if (shared.Length == 0) shared = new Material[1];
				shared[0] = value;
			}
		}

		public Material[] materials
		{
			get
			{
				if (!ownMaterials) MakeOwnMaterials();
				return shared;
			}
			set { shared = value ?? new Material[0]; }
		}

		void MakeOwnMaterials()
		{
			Material[] copies = new Material[shared.Length];
			for (int i = 0; i < shared.Length; i++)
				if (shared[i] != null) {
					copies[i] = new Material(shared[i]);
					if (!copies[i].name.EndsWith(" (Instance)")) copies[i].name += " (Instance)";
				}
			shared = copies;
			ownMaterials = true;
		}

		internal override void OnInstantiated() { MakeOwnMaterials(); }
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[2];

		public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }

		internal override void OnInstantiated() { base.OnInstantiated(); positions = (Vector3[])positions.Clone(); }
	}

	public class TrailRenderer : Renderer
	{
		public float startWidth = 1f;
		public float endWidth = 1f;
		public float time = 5f;
	}

	public class Cloth : Component
	{
		public bool enabled { get; set; } = true;
	}

	public enum LightRenderMode { Auto, ForcePixel, ForceVertex }

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f;
		public float range = 10f;
		public LightRenderMode renderMode;
	}

	public class ParticleSystem : Component
	{
		public float duration = 1f;
		public bool loop;
		public float emissionRate = 10f;
		public float startLifetime = 5f;
		public float startSize = 1f;
		public float startSpeed = 5f;
		public bool isPlaying { get; private set; }
		float playedTime;

		public void Play()
		{
			isPlaying = true;
			playedTime = 0f;
			// Play also writes a line to the engine log, which Unity does not do.
			Engine.Log("particles: " + name + " play");
		}

		public void Stop() { isPlaying = false; }
		/// <summary>
		/// Clear does nothing in this stub; Unity removes the system's live particles.
		/// </summary>
		public void Clear() { }

		internal override void EngineFrame()
		{
			// A non-looping system stops counting as playing as soon as duration has passed; Unity
			// keeps isPlaying true until its last particles have died.
			if (!isPlaying || loop) return;
			playedTime += Time.deltaTime;
			if (playedTime >= duration) isPlaying = false;
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		public static Camera main
		{
			get
			{
				foreach (Camera camera in Engine.AllComponents<Camera>())
					if (camera.enabled && camera.CompareTag("MainCamera")) return camera;
				return null;
			}
		}

		// Direction through the screen point whose depth along forward is 1.
		Vector3 ScreenDirection(Vector3 p)
		{
			float tanHalf = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float aspect = (float)pixelWidth / pixelHeight;
			float nx = p.x / pixelWidth * 2f - 1f;
			float ny = p.y / pixelHeight * 2f - 1f;
			Vector3 forward = transform.forward;
			Vector3 up = transform.up;
			Vector3 right = Vector3.Cross(up, forward);
			return forward + right * (nx * tanHalf * aspect) + up * (ny * tanHalf);
		}

		public Ray ScreenPointToRay(Vector3 position) { return new Ray(transform.position, ScreenDirection(position).normalized); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return transform.position + ScreenDirection(position) * position.z; }
	}

	public static class RenderSettings
	{
		public static float ambientIntensity = 1f;
		public static float reflectionIntensity = 1f;
		public static Material skybox = new Material("Skybox");
	}

	public class Texture : Object { }
	public class Texture2D : Texture { }

	public class GUIStyle
	{
		public int fontSize;
	}

	public static class GUI
	{
		public static Color color = Color.white;
		public static string lastLabel; // host: text of the last Label drawn
		public static readonly List<string> labels = new List<string>(); // host: the Labels drawn in the last frame

		/// <summary>
		/// DrawTexture draws nothing in this stub, and Label only records its text and ignores
		/// position and style; Unity's GUI draws both.
		/// </summary>
		public static void DrawTexture(Rect position, Texture image) { }
		public static void Label(Rect position, string text, GUIStyle style) { lastLabel = text; labels.Add(text); }
	}

	public enum EventType { Repaint }

	// The player calls OnGUI once a frame, as the frame's Repaint event (Unity calls it for Layout too).
	public class Event
	{
		public static readonly Event current = new Event();
		public EventType type => EventType.Repaint;
	}
}
