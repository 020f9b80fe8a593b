/*
 * Plays music, ambience and short effects from one object kept across scene loads. Music runs the
 * intro, then looped game music, or sleepy music; ambience A holds the day loop or thunder and
 * ambience B the night loop or wind, with two flags recording which loop is active. Volume changes
 * are coroutines that ease a source toward a target each frame, while effect and input sounds set
 * volume directly.
 */
using UnityEngine;
using System.Collections;

public class SoundSystem : MonoBehaviour
{
	public float introVolume;
	public float musicVolume;
	public float sleepyMusicVolume;
	public bool playingDayLoop;
	public bool playingNightLoop;
	public float ambienceVolume;
	
	public AudioSource musicTrack;
	public AudioClip introMusicClip;
	public AudioClip gameMusicClip;
	public AudioClip sleepyMusicClip;	
	public AudioSource ambienceATrack;
	public AudioSource ambienceBTrack;
	public AudioClip dayLoopClip;
	public AudioClip nightLoopClip;
	public AudioClip thunderstormClip;
	public AudioClip windClip;
	public AudioSource effectTrack;
	public AudioClip hintClip;
	public float hintVolume;
	public AudioClip successClip;
	public float successVolume;
	public AudioSource inputTrack;
	public AudioClip inputHoldClip;
	public float inputHoldVolume;
	public AudioClip inputAttachClip;
	public float inputAttachVolume;
	public AudioClip inputRainbowClip;
	public float inputRainbowVolume;
	public AudioClip inputHeartsClip;
	public float inputHeartsVolume;
	
	private void Start()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void PlayIntroMusic()
	{
		musicTrack.volume = introVolume;
		
		musicTrack.clip = introMusicClip;
		musicTrack.Play();
		
		StartCoroutine("QueueMusicLoop");
	}

	/// <summary>
	/// Waits the intro clip's length in scaled seconds, then switches to the looping game music at
	/// musicVolume.
	/// </summary>
	private IEnumerator QueueMusicLoop()
	{
		yield return new WaitForSeconds(introMusicClip.length);
		
		musicTrack.volume = musicVolume;
		
		PlayNormalMusic();
	}

	public void PlayNormalMusic()
	{
		musicTrack.clip = gameMusicClip;
		musicTrack.loop = true;
		musicTrack.Play();
		
		StartCoroutine(ChangeTrackVolume(musicTrack, musicVolume, 0.05f));
	}

	public void PlaySleepyMusic()
	{
		musicTrack.clip = sleepyMusicClip;
		// Sleepy music plays once; with the night loop on, ambience B is eased down to 0.2.
		musicTrack.loop = false;
		musicTrack.Play();
		StartCoroutine(ChangeTrackVolume(musicTrack, sleepyMusicVolume, 0.1f));

		if(playingNightLoop)
		{
			StartCoroutine(ChangeTrackVolume(ambienceBTrack, 0.2f, 0.1f));
		}
	}

	public void ToggleMusic()
	{
		// A paused source reports isPlaying false, so a second call resumes it.
		if(musicTrack.isPlaying)
		{
			musicTrack.Pause();
		}
		else
		{
			musicTrack.UnPause();
		}
	}
	
	public void PlayThunderLoop()
	{
		// Clearing both flags makes the next PlayDayLoop or PlayNightLoop restart its clip, since
		// thunder and wind now hold both ambience sources.
		playingDayLoop = false;
		playingNightLoop = false;
		
		ambienceATrack.clip = thunderstormClip;
		ambienceBTrack.clip = windClip;
		
		ambienceATrack.Play();
		ambienceBTrack.Play();
		
		StartCoroutine(ChangeTrackVolume(musicTrack, 0.02f, 0.02f));
		StartCoroutine(ChangeTrackVolume(ambienceATrack, 1.0f, 0.1f));
		StartCoroutine(ChangeTrackVolume(ambienceBTrack, 0.3f, 0.1f));
	}
	
	/// <summary>
	/// Restores music and fades both ambience sources out; FadeOutTrack then stops them and clears
	/// their clips.
	/// </summary>
	public void StopThunderLoop()
	{
		StartCoroutine(ChangeTrackVolume(musicTrack, musicVolume, 0.05f));

		StartCoroutine(FadeOutTrack(ambienceATrack, 0.05f));
		StartCoroutine(FadeOutTrack(ambienceBTrack, 0.05f));

	}

	/// <summary>
	/// The night loop fades on source B while the day loop starts on A, so the two overlap; a day
	/// loop already playing is left alone.
	/// </summary>
	public void PlayDayLoop()
	{
		if(playingNightLoop)
		{
			StartCoroutine(FadeOutTrack(ambienceBTrack, 0.2f));
			playingNightLoop = false;
		}
		if(!playingDayLoop)
		{
			ambienceATrack.clip = dayLoopClip;
			ambienceATrack.Play();
			StartCoroutine(ChangeTrackVolume(ambienceATrack, ambienceVolume, 0.1f));
			playingDayLoop = true;
		}
	}
	
	public void PlayNightLoop()
	{
		if(playingDayLoop)
		{
			StartCoroutine(FadeOutTrack(ambienceATrack, 0.2f));
			playingDayLoop = false;
		}
		if(!playingNightLoop)
		{
			ambienceBTrack.clip = nightLoopClip;
			ambienceBTrack.Play();
			StartCoroutine(ChangeTrackVolume(ambienceBTrack, ambienceVolume, 0.1f));
			playingNightLoop = true;
		}
	}
	
	public void StopAmbienceLoops()
	{
		if(playingDayLoop)
		{
			StartCoroutine(FadeOutTrack(ambienceATrack, 0.2f));
			playingDayLoop = false;
		}
		if(playingNightLoop)
		{
			StartCoroutine(FadeOutTrack(ambienceBTrack, 0.2f));
			playingNightLoop = false;
		}
	}

	public void PlayHintSound()
	{
		effectTrack.clip = hintClip;
		effectTrack.volume = hintVolume;
		effectTrack.Play();
	}
	/// <summary>
	/// Plays the attach clip on the effect source only when it is idle, so a hint or success sound
	/// is not cut off.
	/// </summary>
	public void PlayReturnEffectSound()
	{
		if(!effectTrack.isPlaying)
		{
			effectTrack.clip = inputAttachClip;
			effectTrack.volume = inputAttachVolume;
			effectTrack.Play();
		}
	}
	
	public void PlaySuccessSound()
	{
		effectTrack.clip = successClip;
		effectTrack.volume = successVolume;
		effectTrack.Play();
	}
	
	public void PlayInputHoldSound()
	{
		inputTrack.clip = inputHoldClip;
		inputTrack.volume = inputHoldVolume;
		// Pitch varies 0.95 to 1.05 per play; hold and attach interrupt the input source, while
		// rainbow waits until it is idle.
		inputTrack.pitch = 1.0f + Random.Range(-0.05f, 0.05f);
		inputTrack.Play();
	}

	public void PlayInputAttachSound()
	{
		inputTrack.clip = inputAttachClip;
		inputTrack.volume = inputAttachVolume;
		inputTrack.pitch = 1.0f + Random.Range(-0.05f, 0.05f);
		inputTrack.Play();
	}
	
	public void PlayInputRainbowSound()
	{
		if(!inputTrack.isPlaying)
		{
			inputTrack.clip = inputRainbowClip;
			inputTrack.volume = inputRainbowVolume;
			inputTrack.pitch = 1.0f + Random.Range(-0.05f, 0.05f);
			inputTrack.Play();
		}
	}
	
	/// <summary>
	/// Each frame closes fadeTime of the remaining gap (Lerp clamps it to 0–1), then snaps within
	/// 0.05; e.g. 0 to 1 at 0.1 gives 0.1, 0.19, 0.271 and snaps after 29 frames. The pace follows
	/// frame rate, and fadeTime must be above 0 for the gap to close.
	/// </summary>
	public IEnumerator ChangeTrackVolume(AudioSource targetTrack, float targetVolume, float fadeTime)
	{
		while (Mathf.Abs(targetTrack.volume-targetVolume) > 0.05f)
		{
			targetTrack.volume = Mathf.Lerp(targetTrack.volume, targetVolume, fadeTime);
			yield return null;
		}
		targetTrack.volume = targetVolume;
		yield return null;
	}
	
	/// <summary>
	/// Same easing toward 0, then stops the source and clears its clip; e.g. from 0.5 at 0.2 it
	/// takes 11 frames.
	/// </summary>
	public IEnumerator FadeOutTrack(AudioSource targetTrack, float fadeTime)
	{
		while (Mathf.Abs(targetTrack.volume) > 0.05f)
		{
			targetTrack.volume = Mathf.Lerp(targetTrack.volume, 0.0f, fadeTime);
			yield return null;
		}
		targetTrack.volume = 0.0f;
		targetTrack.Stop();
		targetTrack.clip = null;
		yield return null;
	}
}
