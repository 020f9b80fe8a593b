/*
 * Walks from app start through the intro into the room scene and checks its fade-in, back button,
 * ambience, shelf, the dog's drift in mood, session counting and the layout picked from the
 * screen's shape. IntoRoom is the shared entry and returns the room's single GameSystem.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

public class RoomTests : PlayerTest
{
	/// <summary>From the app's start through the intro's Play into the room, as a user gets there.</summary>
	protected static GameSystem IntoRoom()
	{
		Start();
		// The 11 s wait puts the Play press past the point where the intro accepts it, and 3.2 s
		// covers the scene change; the name check catches a press that came too early.
		Run("wait 11", "press Play", "wait 3.2");
		Assert.Contains("Play", SceneManager.GetActiveScene().name);
		return Only<GameSystem>();
	}

	[Fact]
	public void PlayLeadsIntoTheRoomWhereTheExcitedDogIdlesUntilIndifferent()
	{
		GameSystem game = IntoRoom();
		Assert.True(game.fadeIn);
		Assert.InRange(game.fadeAlpha, 0.8f, 1f);
		Assert.False(game.backButtonEnabled);
		Run("wait 1.1");
		Assert.Equal(0f, game.fadeAlpha);
		Assert.True(game.backButtonEnabled);
		SoundSystem sound = Only<SoundSystem>();
		Assert.Same(sound.dayLoopClip, sound.ambienceATrack.clip);
		Assert.True(sound.ambienceATrack.isPlaying);
		Assert.Equal(15, Only<ShelfSystem>().shelfItemList.Count(i => i != null));
		Assert.Equal(EmotionClass.emotion.excited, EmotionClass.currentEmotionType);
		Vector3 start = GameObject.FindWithTag("Player").transform.position;
		// Left alone for 40 s the dog walks more than half a unit and happyMeter falls below 1; 80
		// s later it is indifferent and some animator other than the dog has had a Hint trigger.
		Run("wait 40");
		Assert.True(Vector3.Distance(start, GameObject.FindWithTag("Player").transform.position) > 0.5f);
		Assert.True(EmotionSystem.happyMeter < 1f);
		Run("wait 80");
		Assert.Equal(EmotionClass.emotion.indifferent, EmotionClass.currentEmotionType);
		Assert.Contains(Engine.AllComponents<Animator>(), a => a.tag != "Player" && a.triggerLog.Any(t => t.Contains("Hint")));
	}

	[Fact]
	public void SecondStartOfTheAppMovesSessionsToThreeInTheRoom()
	{
		Start();
		Start();
		Assert.Equal(2, PlayerPrefs.GetInt("Sessions"));
		Run("wait 11", "press Play", "wait 3.2");
		Assert.Equal(3, PlayerPrefs.GetInt("Sessions"));

		// So does the room started on its own the second time, with the DeviceController the starter leaves.
		PlayerPrefs.SetInt("Sessions", 1);
		// With the pref reset to 1 the room still writes 3, so its count comes from the
		// controller's 2 plus one rather than from the stored pref.
		Room();
		Assert.Equal(3, PlayerPrefs.GetInt("Sessions"));
	}

	[Fact]
	public void BackButtonWorksAfterTheFadeInAndLeadsToARepeatIntro()
	{
		foreach (string back in new[] { "tap BackButton", "key Escape" })
		{
			IntoRoom();
			Animator button = GameObject.Find("BackButton").GetComponentInChildren<Animator>();
			// This first tap falls inside the fade-in and leaves the button's animator untouched.
			// After back, ambience and input stop, the play scene holds 1.3 s, then the intro
			// loads in its played form and Play brings the same SoundSystem's ambience back.
			Run("tap BackButton");
			Assert.Empty(button.triggerLog);
			Run("wait 1.1", back);
			SoundSystem sound = Only<SoundSystem>();
			Assert.False(sound.ambienceATrack.isPlaying);
			Assert.False(Only<InputSystem>().inputReady);
			Run("wait 1.3");
			Assert.Contains("Play", SceneManager.GetActiveScene().name);
			Run("wait 0.3");
			Assert.Contains("Intro", SceneManager.GetActiveScene().name);
			Assert.True(Find<Animator>("Dog").GetBool("IntroPlayed"));
			Run("press Play", "wait 3.2");
			Assert.Contains("Play", SceneManager.GetActiveScene().name);
			Assert.True(sound.ambienceATrack.isPlaying);
		}
	}

	[Fact]
	public void ScreenShapeSetsTheFovTheDeviceCollidersAndTheNavMeshArea()
	{
		GameSystem game = IntoRoom();
		Assert.True(Camera.main.fieldOfView > 35f);
		Assert.True(game.ipadDevice);
		Assert.False(game.iphoneColliders.activeSelf);
		Assert.False(game.iphoneInputPlanes.activeSelf);
		Assert.Equal(24, GameObject.FindWithTag("Player").GetComponent<NavMeshAgent>().areaMask);
		// The default screen gets a view over 35 degrees with ipadDevice set; 1334 by 750 gets a
		// narrower view, the iphone colliders and a different NavMesh area mask.
		Screen.width = 1334;
		Screen.height = 750;
		game = IntoRoom();
		Assert.True(Camera.main.fieldOfView < 35f);
		Assert.False(game.ipadDevice);
		Assert.False(game.ipadColliders.activeSelf);
		Assert.False(game.ipadInputPlanes.activeSelf);
		Assert.True(game.iphoneColliders.activeSelf);
		Assert.Equal(16, GameObject.FindWithTag("Player").GetComponent<NavMeshAgent>().areaMask);
	}
}
