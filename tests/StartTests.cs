/*
 * Checks start-up and the intro: session counting, quality and frame rate, pref wiping, the store
 * setting on the starter, direct scene starts, first-visit timing and the shorter repeat visit.
 * Settings and prefs are set before Start so start-up reads them, and timings are checked by
 * waiting and reading the log.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

public class StartTests : PlayerTest
{
	[Fact]
	public void AppStartCountsSessionsSetsQualityAndLoadsTheIntro()
	{
		// Quality is forced to 0 first, so the 3 read after Start must come from start-up.
		QualitySettings.SetQualityLevel(0, false);
		Start();
		Assert.Contains("Intro", SceneManager.GetActiveScene().name);
		Assert.Equal(1, PlayerPrefs.GetInt("Sessions"));
		Assert.Equal(3, QualitySettings.GetQualityLevel());
		Assert.Equal(60, Application.targetFrameRate);
		Start();
		Assert.Equal(2, PlayerPrefs.GetInt("Sessions"));
	}

	[Fact]
	public void DeletePrefsWipesThemBeforeTheLoad()
	{
		PlayerPrefs.SetInt("moreAppsOFF", 1);
		// deletePrefs acts during Start, so the key set just above is gone by the time the intro
		// loads.
		Settings.deletePrefs = true;
		Start();
		Assert.Contains("Intro", SceneManager.GetActiveScene().name);
		Assert.False(PlayerPrefs.HasKey("moreAppsOFF"));
	}

	[Fact]
	public void GoogleStarterWithoutDebugStaysOnTheStarter()
	{
		Settings.store = DeviceSystem.storeEnum.google;
		Start();
		Run("wait 1");
		Assert.Equal("Starter", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void SceneOptionStartsAtTheScenesTheGameLoads()
	{
		foreach (string[] scene in new[] { new[] { "intro", "ReggyIntro" }, new[] { "play", "ReggysPlaydate" }, new[] { "credits", "CreditsScene" } })
		{
			Start(scene[0]);
			Assert.Equal(scene[1], SceneManager.GetActiveScene().name);
		}
	}

	[Fact]
	public void FirstVisitPlaysIntroMusicAndPlayWorksAfterTenAndAHalfSeconds()
	{
		Start();
		SoundSystem sound = Only<SoundSystem>();
		Assert.True(sound.musicTrack.isPlaying);
		Assert.Same(sound.introMusicClip, sound.musicTrack.clip);
		// Play at 5 s is ignored, with no End logged; by 11 s introPlayed is set and Play sends
		// End to three animators.
		Run("wait 5", "press Play");
		Assert.False(Logged("trigger End"));
		Run("wait 6");
		Assert.True(DeviceSystem.DS.introPlayed);
		Run("press Play");
		foreach (string animator in new[] { "Dog", "Balloons", "Camera" })
			Assert.Contains("End", Find<Animator>(animator).triggerLog);
		Assert.True(Find<IntroScene>("Intro").effectAudioSource.isPlaying);
		// LoadNextLvl comes between 1.9 and 3.2 s after that press.
		Run("wait 1.9");
		Assert.False(Logged("LoadNextLvl"));
		Run("wait 1.3");
		Assert.True(Logged("LoadNextLvl"));
	}

	[Fact]
	public void FirstVisitStartsLoadingThePlaySceneAtFourteenSecondsAndPlayEntersIt()
	{
		Start();
		// Left alone, the play scene starts loading between 13.7 and 14.1 s.
		Run("wait 13.7");
		Assert.False(Logged("LoadNextLvl"));
		Run("wait 0.4");
		Assert.True(Logged("LoadNextLvl"));
		Run("press Play", "wait 3.2");
		Assert.Equal("ReggysPlaydate", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void RepeatVisitSkipsToTheEndPoseAndMakesNoSecondControllers()
	{
		Start();
		Run("wait 11");
		SoundSystem sound = Only<SoundSystem>();
		sound.musicTrack.Stop();
		// Reloading the intro after the first visit takes the repeat path: every animator but
		// Camera starts with IntroPlayed set, ten in all, the music plays again and the
		// controllers stay single.
		Engine.LoadScene("intro");
		Run("wait 0.1");
		foreach (Animator animator in Engine.AllComponents<Animator>().Where(a => a.name != "Camera"))
			Assert.True(animator.GetBool("IntroPlayed"), animator.name);
		Assert.Equal(10, Engine.AllComponents<Animator>().Count(a => a.GetBool("IntroPlayed")));
		Assert.True(sound.musicTrack.isPlaying);
		Assert.Single(GameObject.FindGameObjectsWithTag("DeviceController"));
		Assert.Single(GameObject.FindGameObjectsWithTag("SoundController"));
		Run("press Play");
		Assert.Contains("End", Find<Animator>("Dog").triggerLog);
	}
}
