// Stand-in for Unity's audio: clips with a name and length, sources that "play" them in game time (no sound output).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		float clipLength;

		public float length => clipLength;

		/// <summary>Host: makes a clip of the given name and length in seconds.</summary>
		public static AudioClip Create(string name, float length)
		{
			return new AudioClip { name = name, clipLength = length };
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float pitch = 1f;
		public float volume = 1f;
		public float time;
		bool playing;
		bool paused;

		public bool isPlaying => playing;

		public void Play()
		{
			if (clip == null) return;
			time = 0f;
			playing = true;
			paused = false;
			StandIn.Engine.Log("sound: " + gameObject.name + " plays " + clip.name);
		}

		public void Stop()
		{
			playing = false;
			paused = false;
			time = 0f;
		}

		public void Pause()
		{
			if (!playing) return;
			playing = false;
			paused = true;
		}

		public void UnPause()
		{
			if (!paused) return;
			paused = false;
			playing = true;
		}

		internal override void EngineFrame()
		{
			if (!playing) return;
			if (clip == null) { Stop(); return; }
			time += Time.deltaTime;
			if (time < clip.length) return;
			if (loop && clip.length > 0f) time %= clip.length;
			else Stop();
		}
	}
}
