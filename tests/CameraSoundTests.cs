using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class CameraSoundTests : PlayerTest
{

	/// <summary>What each of the random hint loop's nine room objects shows when it plays its hint.</summary>
	static readonly string[] roomHints = { "Curtain plays CurtainSlide", "Lamp: trigger LampHint", "Propeller plays PropellerPush", "Radio: trigger RadioHint",
		"SausageMachine: trigger Hint", "Wheel: trigger WheelHint", "Window: trigger WindowHint", "Balloons plays", "WaterTap: trigger Hint" };

	/// <summary>Waits in quarter seconds until the condition holds (at most the given time), noting when each room hint showed.</summary>
	static List<(float time, string hint)> WaitNoting(Func<bool> until, float most)
	{
		var hints = new List<(float, string)>();
		int seen = Engine.Lines.Count;
		for (float end = Time.time + most; !until() && Time.time < end;)
		{
			Run("wait 0.25");
			for (; seen < Engine.Lines.Count; seen++)
				foreach (string h in roomHints.Where(h => Engine.Lines[seen].Contains(h))) hints.Add((Time.time, h));
		}
		Assert.True(until());
		return hints;
	}

	static float Aim(Transform camera, Vector3 target) { return Vector3.Angle(camera.forward, target - camera.position); }

	[Fact]
	public void OpenWindowHasRandomRoomHintsUntilAStormTurnsTheCameraToItWithThunderWindAndWindowHints()
	{
		GameSystem game = Room();
		HintSystem hints = Only<HintSystem>();
		CameraSystem cameraSystem = Only<CameraSystem>();
		SoundSystem sound = Only<SoundSystem>();
		Run("drag Window -1.6 2.6 2.45 1", "wait 1");
		Assert.True(game.windowIsOpen);

		// Random hints: one of the nine room objects every hintTimeMin..hintTimeMax (+2) seconds.
		var before = WaitNoting(() => game.thunderstorm, 150f);
		Assert.True(before.Count >= 4);
		Assert.True(before.Select(h => h.hint).Distinct().Count() >= 3);
		for (int i = 1; i < before.Count; i++) Assert.InRange(before[i].time - before[i - 1].time, hints.hintTimeMin + 2f - 0.3f, hints.hintTimeMax + 2f + 0.3f);

		// The storm: the window camera, thunder and wind with the music down, the cloud king's sound and particle events.
		Run("wait 4");
		Assert.True(cameraSystem.specialCamera);
		Assert.Equal(cameraSystem.zoomWindowFov, Camera.main.fieldOfView);
		Assert.True(Aim(cameraSystem.transform, cameraSystem.cameraWindowNormal.position) < 0.5f);
		Assert.Same(sound.thunderstormClip, sound.ambienceATrack.clip);
		Assert.Same(sound.windClip, sound.ambienceBTrack.clip);
		Assert.True(sound.ambienceATrack.isPlaying && sound.ambienceBTrack.isPlaying);
		Assert.Equal(1f, sound.ambienceATrack.volume);
		Assert.Equal(0.3f, sound.ambienceBTrack.volume);
		Assert.Equal(0.02f, sound.musicTrack.volume);
		Assert.True(Logged("sound: CloudKing plays CloudKingEnter") && Logged("particles: CloudKingPuffIn play"));

		// Only the window hints during the storm, every 3-4 seconds with the hint sound.
		Assert.False(hints.isHinting);
		int hintSounds = Count("Effects plays Hint");
		var during = WaitNoting(() => !game.thunderstorm, 40f);
		Assert.All(during, h => Assert.Equal("Window: trigger WindowHint", h.hint));
		Assert.InRange(during.Count, 3, 7);
		Assert.Equal(during.Count, Count("Effects plays Hint") - hintSounds);

		// After it: the camera and the music come back, the storm's ambience fades out, the day ambience and random hints return.
		Run("wait 3");
		Assert.False(cameraSystem.specialCamera);
		Assert.Equal(cameraSystem.transform.rotation, Quaternion.identity);
		Assert.Equal(cameraSystem.myDesiredHorizontalFov * 768f / 1024f, Camera.main.fieldOfView, 3);
		Assert.Equal(sound.musicVolume, sound.musicTrack.volume);
		Assert.True(Logged("sound: CloudKing plays CloudKingExit") && Logged("particles: CloudKingPuffOut play"));
		Assert.False(hints.windowIsHinting);
		Assert.True(hints.isHinting);
		Run("wait 3");
		Assert.Same(sound.dayLoopClip, sound.ambienceATrack.clip);
		Assert.Equal(sound.ambienceVolume, sound.ambienceATrack.volume);
		Assert.Null(sound.ambienceBTrack.clip);
		float until = Time.time + 20f;
		Assert.NotEmpty(WaitNoting(() => Time.time >= until, 21f));
	}

	[Fact]
	public void TiredDogHasTheBedHintAndGoesToBedUnderTheBedCameraWithSleepyMusic()
	{
		GameSystem game = Room();
		HintSystem hints = Only<HintSystem>();
		CameraSystem cameraSystem = Only<CameraSystem>();
		SoundSystem sound = Only<SoundSystem>();
		Animator bed = Find<Animator>("Bed");
		// Each refused tap on the bed tires the happy dog a little; tired, it is sleepy time: night, and only the bed hint loop.
		for (int i = 0; i < 19; i++) Run("tap Bed", "wait 1.1");
		Assert.Equal(EmotionClass.emotion.tired, EmotionClass.currentEmotionType);
		Assert.False(game.dayTime);
		Assert.False(hints.isHinting);
		Assert.True(hints.bedIsHinting);
		// The window opened at night brings the night ambience in for the day's.
		Run("wait 3", "drag Window -1.6 2.6 2.45 1", "wait 2");
		Assert.Same(sound.nightLoopClip, sound.ambienceBTrack.clip);
		Assert.Equal(sound.ambienceVolume, sound.ambienceBTrack.volume);
		Assert.False(sound.ambienceATrack.isPlaying);
		Assert.Equal(0f, sound.ambienceATrack.volume);
		int bedHints = bed.triggerLog.Count(t => t.Contains("BedHint")), hintSounds = Count("Effects plays Hint");
		Run("wait 10");
		Assert.True(bed.triggerLog.Count(t => t.Contains("BedHint")) > bedHints);
		Assert.True(Count("Effects plays Hint") > hintSounds);

		// To bed: the bed camera and the sleepy music over the quieter night; no hints while it sleeps.
		Run("tap Bed");
		float start = Time.time;
		while (!cameraSystem.specialCamera && Time.time < start + 15f) Run("wait 0.25");
		Run("wait 3");
		Assert.Equal(cameraSystem.zoomBedFov, Camera.main.fieldOfView);
		Assert.True(Aim(cameraSystem.transform, cameraSystem.cameraBed.position) < 0.5f);
		Assert.Same(sound.sleepyMusicClip, sound.musicTrack.clip);
		Assert.True(sound.musicTrack.isPlaying);
		Assert.Equal(sound.sleepyMusicVolume, sound.musicTrack.volume);
		Assert.Equal(0.2f, sound.ambienceBTrack.volume);
		Assert.False(hints.isHinting || hints.bedIsHinting);
		bedHints = bed.triggerLog.Count(t => t.Contains("BedHint"));
		Assert.Empty(WaitNoting(() => !cameraSystem.specialCamera, 30f));
		Assert.Equal(bedHints, bed.triggerLog.Count(t => t.Contains("BedHint")));

		// Morning: the camera turns back, then the game music and the random hints return.
		Run("wait 5");
		Assert.Equal(Quaternion.identity, cameraSystem.transform.rotation);
		Assert.Equal(cameraSystem.myDesiredHorizontalFov * 768f / 1024f, Camera.main.fieldOfView, 3);
		Assert.Same(sound.gameMusicClip, sound.musicTrack.clip);
		Assert.Equal(sound.musicVolume, sound.musicTrack.volume);
		Assert.True(hints.isHinting);
	}

	[Fact]
	public void StrokingTheDogOverASecondZoomsTheInteractionCameraOnItUntilTheStrokeFades()
	{
		Room();
		CameraSystem cameraSystem = Only<CameraSystem>();
		Transform dog = GameObject.FindWithTag("Player").transform;
		float fov = Camera.main.fieldOfView;
		// The rub goes right and back in each fifth of a second.
		Run("touch Dog", "rub 0.2");
		Assert.False(cameraSystem.interactionCamera);
		for (int i = 0; i < 7; i++) Run("rub 0.2");
		Assert.True(cameraSystem.interactionCamera);
		Assert.InRange(Camera.main.fieldOfView, cameraSystem.zoomCameraFov, cameraSystem.zoomCameraFov + 1f);
		Vector3 focus = cameraSystem.zoomOffset * dog.position + new Vector3(0f, 1.5f, 0f);
		Assert.True(Aim(cameraSystem.transform, focus) < 1f);
		Assert.True(Aim(cameraSystem.transform, Vector3.forward * 10f + cameraSystem.transform.position) > 1f);
		Run("release", "wait 0.1");
		Assert.True(cameraSystem.interactionCamera);
		Run("wait 2");
		Assert.False(cameraSystem.interactionCamera);
		Assert.Equal(fov, Camera.main.fieldOfView);
		Assert.Equal(Quaternion.identity, cameraSystem.transform.rotation);
	}

	[Fact]
	public void IntroCameraFitsItsFovToTheScreenAndAPinchChangesIt()
	{
		Screen.width = 1334;
		Screen.height = 750;
		Start("intro");
		Assert.Equal(90f * 750f / 1334f, Camera.main.fieldOfView, 3);
		Screen.width = 1024;
		Screen.height = 768;
		Settings.debug = "emotions";
		Start("intro");
		Assert.Equal(67.5f, Camera.main.fieldOfView, 3);

		// --debug puts CameraZoom on the intro camera: fingers 200 px apart pinched to 100 widen the view by 50 * 0.5,
		// spread to 250 narrow it by 75; three fingers don't zoom; it stops at 179.9.
		Run("touch 412 384", "touch 612 384", "move 512 384");
		Assert.Equal(67.5f + 50f, Camera.main.fieldOfView, 3);
		Run("move 362 384", "release");
		Assert.Equal(117.5f - 150f * 0.5f, Camera.main.fieldOfView, 3);
		Run("touch 412 384", "touch 612 384", "touch 512 500", "move 512 384", "release");
		Assert.Equal(42.5f, Camera.main.fieldOfView, 3);
		Run("touch 12 384", "touch 1012 384", "move 1000 384", "release");
		Assert.Equal(179.9f, Camera.main.fieldOfView, 3);
	}

	[Fact]
	public void MusicCarriesFromTheIntroThroughTheRoomAndBackTheRadioPausesItAndAHeldToyHasItsSound()
	{
		Start();
		Run("wait 1");
		SoundSystem sound = Only<SoundSystem>();
		Assert.Same(sound.introMusicClip, sound.musicTrack.clip);
		Assert.True(sound.musicTrack.isPlaying);
		Assert.Equal(sound.introVolume, sound.musicTrack.volume);
		Run("wait 10", "press Play", "wait 3.2");
		Assert.Contains("Play", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.Same(sound, Only<SoundSystem>());
		Assert.Same(sound.introMusicClip, sound.musicTrack.clip);
		Assert.True(sound.musicTrack.isPlaying);

		// The intro music's end brings the looping game music in.
		Run("wait 48");
		Assert.Same(sound.gameMusicClip, sound.musicTrack.clip);
		Assert.True(sound.musicTrack.loop && sound.musicTrack.isPlaying);
		Assert.Equal(sound.musicVolume, sound.musicTrack.volume);

		// The radio pauses the music, turned off it resumes where it was.
		Run("tap Radio");
		Assert.False(sound.musicTrack.isPlaying);
		float at = sound.musicTrack.time;
		Run("wait 2", "tap Radio");
		Assert.True(sound.musicTrack.isPlaying);
		Assert.Same(sound.gameMusicClip, sound.musicTrack.clip);
		Assert.InRange(sound.musicTrack.time, at, at + 0.1f);
		// Holding a toy plays the input sound, its pitch a little off.
		Run("tap ShelfToggle", "wait 3", "touch Stick(Clone)", "move 0 1 -1.5");
		Assert.Same(sound.inputHoldClip, sound.inputTrack.clip);
		Assert.True(sound.inputTrack.isPlaying);
		Assert.InRange(sound.inputTrack.pitch, 0.95f, 1.05f);
		Assert.NotEqual(1f, sound.inputTrack.pitch);
		Run("release");

		// Back to the intro: the same music goes on.
		Run("wait 1", "key Escape", "wait 2");
		Assert.Contains("Intro", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.Same(sound, Only<SoundSystem>());
		Assert.Same(sound.gameMusicClip, sound.musicTrack.clip);
		Assert.True(sound.musicTrack.isPlaying);
		Assert.True(sound.musicTrack.time > at + 3f);
	}

	[Fact]
	public void SplashAndTouchEffectsRemoveThemselvesAndTheMillTurns()
	{
		Room();
		// The mill outside turns at its speed about its forward axis.
		Transform mill = GameObject.Find("Mill").transform;
		float z = mill.rotation.eulerAngles.z;
		Run("wait 2");
		Assert.Equal((z + 2f * mill.GetComponent<MillScript>().speed) % 360f, mill.rotation.eulerAngles.z, 1);

		// A tap on the floor leaves its effect for the particle's duration.
		Run("tap Floor", "wait 0.8");
		Assert.NotNull(GameObject.Find("ClickFloorEffect(Clone)"));
		Run("wait 0.3");
		Assert.Null(GameObject.Find("ClickFloorEffect(Clone)"));

		// A water balloon dropped from the shelf splashes: its sound plays the clip, the pitch jittered, and goes after it.
		Run("tap ShelfToggle", "wait 3", "touch Waterballoon(Clone)", "move 0 1.5 -2", "release");
		GameObject splash = null;
		for (int i = 0; i < 20 && splash == null; i++) { Run("wait 0.05"); splash = GameObject.Find("SoundEffect(Clone)"); }
		AudioSource source = splash.GetComponent<AudioSource>();
		Assert.Same(Only<ShelfSystem>().waterballoonPrefab.GetComponent<ItemWaterballoon>().waterSplashAudioClip, source.clip);
		Assert.True(source.isPlaying);
		Assert.InRange(source.pitch, 0.9f, 1.1f);
		Assert.NotEqual(1f, source.pitch);
		Run("wait " + (source.clip.length - source.time - 0.1f).ToString(System.Globalization.CultureInfo.InvariantCulture));
		Assert.NotNull(GameObject.Find("SoundEffect(Clone)"));
		Run("wait 0.2");
		Assert.Null(GameObject.Find("SoundEffect(Clone)"));
	}

	[Fact]
	public void TheUnlitLampAndTheUnpluggedHairDryerRunTheirHintLoops()
	{
		Room();
		HintSystem hints = Only<HintSystem>();
		RoomLamp lamp = Only<RoomLamp>();
		// The lamp goes out as the room starts; pulled on and off again, its hint loop runs.
		Run("tap LampToggle");
		Assert.True(lamp.lampPointLight.enabled);
		Run("wait 1", "tap LampToggle");
		float off = Time.time;
		Assert.False(lamp.lampPointLight.enabled);
		Assert.True(hints.lampIsHinting);

		// Held, the hair dryer looks for its socket, which hints every 2-3 seconds until it is let go.
		Run("tap ShelfToggle", "wait 3", "touch HairDryerHead", "move 0 0.8 -1.5");
		Assert.True(hints.socketIsHinting);
		int sounds = Count("Effects plays Hint");
		Run("wait 10");
		Assert.InRange(Count("Effects plays Hint") - sounds, 3, 5);
		Run("release");
		Assert.False(hints.socketIsHinting);
		sounds = Count("Effects plays Hint");
		Run("wait 5");
		Assert.Equal(sounds, Count("Effects plays Hint"));

		// The lamp hints 30-40 seconds after it went out; lit again, its loop stops.
		var lampHints = WaitNoting(() => Time.time > off + 40.5f, 30f).Where(h => h.hint.StartsWith("Lamp")).Select(h => h.time - off);
		Assert.Contains(lampHints, t => t >= 30f && t <= 40.5f);
		Run("tap LampToggle");
		Assert.True(lamp.lampPointLight.enabled);
		Assert.False(hints.lampIsHinting);
	}

	[Fact]
	public void DebugOverlaysShowTheFirstPanelSwitchedOnAndTheFrameRate()
	{
		// --debug puts TempUI (showing the panel it names) and FPS on an overlay over the room; `show` prints what they draw.
		Settings.debug = "emotions";
		Start("play");
		TempUI ui = Only<TempUI>();
		ui.shelf = true;
		string now = "FPS " + 1f / Engine.FrameStep;
		Run("show", "wait 1.1", "show");
		Assert.StartsWith("\nCurrentEmotion excited\nhappyMeter 1", ui.text.text);
		Assert.True(Logged("texts: DebugOverlay \"CurrentEmotion excited; happyMeter 1; "));
		// FPS: the current rate each frame, the average of the last whole second's frames.
		Assert.Contains("  gui: \"AvgFPS 0\", \"" + now + "\"", Engine.Lines);
		Assert.Contains("  gui: \"AvgFPS " + (int)(1f / Engine.FrameStep) + "\", \"" + now + "\"", Engine.Lines);
		ui.emotions = false;
		Run("wait 0.1");
		Assert.Contains("\nshelfUp True", ui.text.text);
		Run("tap ShelfToggle", "wait 2");
		Assert.Contains("\nshelfUp False", ui.text.text);
		ui.shelf = false;
		ui.animator = true;
		Run("wait 0.1");
		Assert.StartsWith("faceEyesWeight ", ui.text.text);
		ui.animator = false;
		ui.build = true;
		Run("wait 0.1");
		Assert.StartsWith("faceEyesWeight ", ui.text.text);
		ui.build = false;
		Run("wait 0.1");
		Assert.Equal("", ui.text.text);
	}

	[Fact]
	public void VirtualTouchHandsItsTouchesToTheHandlersAddedUntilRemoved()
	{
		Start("intro");
		var tests = new List<string>();
		var touches = new List<string>();
		VirtualTouch.VirtualTouchInput test = t => tests.Add(t.TouchIndex + " " + t.Phase);
		VirtualTouch.VirtualTouchInput callback = t => touches.Add(t.TouchIndex + " " + t.Phase + " " + t.Position.x + " " + t.DeltaPosition.x);
		VirtualTouch.AddDelegates(test, callback);
		try
		{
			// From the device's touches on Android.
			Application.platform = RuntimePlatform.Android;
			Run("touch 300 100", "move 340 100", "release");
			Assert.Equal("0 Began 300 0", touches.First());
			Assert.Equal("0 Ended 340 0", touches.Last());
			Assert.All(touches.Skip(1).Take(touches.Count - 2), t => Assert.StartsWith("0 Moved ", t));
			Assert.StartsWith("0 Moved 340 1.", touches[touches.Count - 2]);
			Run("wait 0.1");
			Application.platform = RuntimePlatform.LinuxPlayer;

			// From the mouse: the left button is touch 0, the right one touch 1 at the same point; test handlers see a frame's touches first.
			tests.Clear();
			touches.Clear();
			Run("touch 100 100");
			Assert.Equal(new[] { "0 Began", "1 Moved" }, tests);
			Assert.Equal(new[] { "0 Began 100 100", "1 Moved 100 100" }, touches);
			tests.Clear();
			touches.Clear();
			Run("move 200 100", "release");
			Assert.Contains("0 Moved 200 4", touches);
			Assert.Equal(new[] { "0 Ended 200 0", "1 Stationary 200 0" }, touches.Skip(touches.Count - 2));
			Assert.Equal(tests.Count, touches.Count);

			VirtualTouch.RemoveDelegates(test, callback);
			touches.Clear();
			Run("tap 300 100");
			Assert.Empty(touches);
		}
		finally
		{
			Application.platform = RuntimePlatform.LinuxPlayer;
			VirtualTouch.ClearDelegates();
		}
	}
}
