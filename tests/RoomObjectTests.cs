using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>Room objects: radio, lamp and cord, light switch, curtain, window, wheel, storm, bed.</summary>
public class RoomObjectTests : PlayerTest
{
	static Animator DogAnimator => GameObject.FindWithTag("Player").GetComponent<Animator>();

	static bool DogIn(string tag) { return DogAnimator.GetCurrentAnimatorStateInfo(0).IsTag(tag); }

	/// <summary>An item thrown at a point, as physics would bring one: the contact raises OnCollisionEnter on what it hits.</summary>
	static void Throw(Vector3 at, Vector3 velocity)
	{
		ItemClass item = UnityEngine.Object.Instantiate(Only<ShelfSystem>().footballPrefab).GetComponent<ItemClass>();
		item.collision.enabled = true;
		item.trigger.enabled = false;
		Rigidbody body = item.GetComponent<Rigidbody>();
		body.isKinematic = body.useGravity = false;
		item.transform.position = at - velocity * 0.1f;
		body.velocity = velocity;
	}

	static float SunUp => Vector3.Dot(Only<GameSystem>().sun.transform.up, Vector3.up);

	/// <summary>Drags the wheel around its rim clockwise (as seen from the camera), a quarter at a time, until the sun is where
	/// it should be (or for a few quarters), and holds it there.</summary>
	static void TurnWheel(Func<float, bool> until, int most = 40)
	{
		string[] rim = { "2 1.7 2.35", "2.3 1.4 2.35", "2 1.1 2.35", "1.7 1.4 2.35" };
		Run("touch " + rim[0], "wait 0.3");
		for (int q = 1; q <= most && !until(SunUp); q++) Run("move " + rim[q % rim.Length] + " 0.3");
	}

	static void OpenWindow() { Run("touch Window", "wait 0.3", "move -1.6 2.6 2.45 0.5", "release", "wait 2"); }

	[Fact]
	public void RadioTapsSwitchItOnAndOffWithAlternatingSongsWhileTheDogDances()
	{
		// Through the intro, whose music goes on in the room.
		Start();
		Run("wait 11", "press Play", "wait 4.3");
		GameSystem game = Only<GameSystem>();
		RoomRadio radio = Only<RoomRadio>();
		AudioSource song = radio.GetComponent<AudioSource>();
		Animator radioAnimator = radio.GetComponent<Animator>();
		SoundSystem sound = Only<SoundSystem>();
		DogMovement dog = Only<DogMovement>();
		Assert.True(sound.musicTrack.isPlaying);

		Run("tap Radio");
		Assert.Same(radio.radioClip02, song.clip);
		Assert.True(song.isPlaying);
		Assert.True(radioAnimator.GetBool("RadioOn"));
		Assert.True(radio.notesParticle.isPlaying);
		Assert.True(game.radioIsOn);
		Assert.False(sound.musicTrack.isPlaying);
		Assert.True(DogIn("Radio"));

		// Within the cooldown a tap changes nothing; the dog dances for as long as the radio plays.
		Run("wait 0.2", "tap Radio", "wait 5");
		Assert.True(game.radioIsOn);
		Assert.True(DogIn("Radio"));

		Run("tap Radio");
		Assert.False(song.isPlaying);
		Assert.False(radioAnimator.GetBool("RadioOn"));
		Assert.False(radio.notesParticle.isPlaying);
		Assert.False(game.radioIsOn);
		Assert.True(sound.musicTrack.isPlaying);
		Run("wait 0.1");
		Assert.False(DogIn("Radio"));
		Assert.True(dog.isIdling);

		// The next song is the first one. A dance cut short by the shelf, which the dog turns to, still ends its reaction.
		Run("wait 0.6", "tap Radio", "wait 1");
		Assert.Same(radio.radioClip01, song.clip);
		Assert.True(DogIn("Radio"));
		Run("tap ShelfToggle", "wait 0.6", "tap Radio", "wait 3");
		Assert.False(dog.isReacting);

		// A song switches itself off when it ends.
		Run("tap Radio");
		Assert.True(game.radioIsOn);
		Run("wait " + (song.clip.length + 0.5f));
		Assert.False(game.radioIsOn);
		Assert.False(radio.radioOn);
		Assert.True(sound.musicTrack.isPlaying);
	}

	[Fact]
	public void LampAndCordToggleTheLightByTapOrPullAndTheLampSpinsAndFlickers()
	{
		Room();
		RoomLamp lamp = Only<RoomLamp>();
		Animator lampAnimator = lamp.lampAnimator;
		Assert.False(lamp.isLit);
		Assert.False(lamp.lampPointLight.enabled);

		Run("tap Lamp");
		Assert.True(lamp.isLit);
		Assert.True(lamp.lampPointLight.enabled);
		Assert.Contains("LampHint", lampAnimator.triggerLog);

		// Off by the cord: the lamp hint comes back every 30-40 s (the random room hints stopped, as in a storm).
		Only<HintSystem>().StopHintCheck();
		Run("wait 1.5", "tap LampToggle");
		Assert.False(lamp.isLit);
		Assert.False(lamp.lampPointLight.enabled);
		int hints = lampAnimator.triggerLog.Count;
		Run("wait 29");
		Assert.Equal(hints, lampAnimator.triggerLog.Count);
		Run("wait 12");
		Assert.Equal(hints + 1, lampAnimator.triggerLog.Count);

		// Pulling the cord down and away toggles the lamp once and lets go of the cord.
		InputSystem input = Only<InputSystem>();
		Run("touch LampToggle", "wait 0.3", "move 0.15 1 0.5 0.5");
		Assert.True(lamp.isLit);
		Assert.Null(input.grabbedRoomRigidbody);
		Run("release", "wait 2");
		Assert.True(lamp.isLit);

		// Dragging the lamp sideways spins it, still a second after the release.
		Rigidbody body = lamp.GetComponent<Rigidbody>();
		Run("touch Lamp", "wait 0.3", "move 1 2.6 0.5 0.3");
		Assert.True(body.angularVelocity.y < -1f);
		Run("release", "wait 1");
		Assert.True(body.angularVelocity.y < -0.5f);
		Run("wait 2");

		// An item hitting the lit lamp makes it flicker.
		Throw(lamp.roomCollider.bounds.center, new Vector3(0f, 5f, 0f));
		bool dark = false;
		for (int i = 0; i < 10; i++)
		{
			Run("wait 0.02");
			dark |= !lamp.lampPointLight.enabled;
		}
		Assert.True(dark);
		Assert.True(lamp.lampAudioSource.isPlaying);
		Run("wait 0.5");
		Assert.True(lamp.lampPointLight.enabled);
		Assert.True(lamp.isLit);
	}

	[Fact]
	public void LightSwitchTapsPutTheLampInRobotModeAndOutUnlessTheDogGoesToBed()
	{
		Room();
		RoomLightSwitch lightSwitch = Only<RoomLightSwitch>();
		RoomLamp lamp = Only<RoomLamp>();
		Animator button = lightSwitch.GetComponent<Animator>();
		Assert.False(lamp.isLit);

		Run("tap LightSwitch");
		Assert.Contains("ButtonPress", button.triggerLog);
		Assert.True(lightSwitch.robotOn);
		Assert.True(lamp.robotButton);
		Assert.True(lamp.isLit);
		Assert.True(lamp.lampPointLight.enabled);
		Assert.Equal(lamp.robotLampIntensity, lamp.lampPointLight.intensity);
		Assert.Same(lightSwitch.robotOnClip, lightSwitch.lightSwitchAudioSource.clip);
		Assert.True(lightSwitch.lightSwitchAudioSource.isPlaying);
		float red = 0f, blue = 0f;
		for (int i = 0; i < 12; i++)
		{
			Run("wait 0.1");
			red = Mathf.Max(red, lamp.lampPointLight.color.r);
			blue = Mathf.Max(blue, lamp.lampPointLight.color.b);
		}
		Assert.True(red > 0.9f && blue > 0.9f);

		Run("wait 1", "tap LightSwitch");
		Assert.False(lightSwitch.robotOn);
		Assert.False(lamp.robotButton);
		Assert.Equal(lamp.lampDefaultColor, lamp.lampPointLight.color);
		Assert.Equal(lamp.lampDefaultIntensity, lamp.lampPointLight.intensity);
		Assert.Same(lightSwitch.robotOffClip, lightSwitch.lightSwitchAudioSource.clip);
		Assert.True(lamp.isLit);

		// While the dog goes to bed an item hitting the switch presses nothing.
		Only<DogMovement>().isGoingToBed = true;
		int presses = button.triggerLog.Count;
		Throw(lightSwitch.roomCollider.bounds.center, new Vector3(0f, 0f, 5f));
		Run("wait 0.2");
		Assert.Equal(presses, button.triggerLog.Count);
		Assert.False(lamp.robotButton);
	}

	[Fact]
	public void CurtainDragsSidewaysWithinItsRangeAndATapSwingsIt()
	{
		Room();
		RoomCurtain curtain = Only<RoomCurtain>();
		Animator animator = curtain.curtainAnimator;
		Assert.Equal(-0.8f, animator.GetFloat("MoveCurtain"), 3);

		Run("touch Curtain", "wait 0.3", "move -2.4 2 2.3 0.06");
		float moved = animator.GetFloat("MoveCurtain");
		Assert.True(moved > -0.7f);
		Assert.True(curtain.curtainAudioSource.isPlaying);
		Run("move 0 2 2.3 0.3", "wait 0.5");
		Assert.Equal(0.5f, animator.GetFloat("MoveCurtain"), 2);
		Run("move -6 2 2.3 0.3", "wait 0.5", "release");
		Assert.Equal(-1f, animator.GetFloat("MoveCurtain"), 2);

		Run("wait 1", "tap Curtain");
		float high = -1f;
		for (int i = 0; i < 20; i++)
		{
			Run("wait 0.05");
			high = Mathf.Max(high, animator.GetFloat("MoveCurtain"));
		}
		Assert.True(high > -0.8f);
		Run("wait 3");
		Assert.Equal(-1f, animator.GetFloat("MoveCurtain"), 1);
	}

	[Fact]
	public void WindowStaysOpenPastItsMiddleHintsOnATapAndFallsShutWhenPushedDown()
	{
		GameSystem game = Room();
		RoomWindow window = Only<RoomWindow>();
		SoundSystem sound = Only<SoundSystem>();

		// Taps and drags over the window's opening and its sill reach the backdrop and the sill.
		Run("tap -1.6 2.5 2.6", "tap -1.6 0.955 2.3", "drag -2.2 2.5 2.6 -1 2.5 2.6 0.5", "wait 0.5");

		// Lifted only a little it falls back shut.
		Run("touch Window", "wait 0.3", "move -1.6 1.2 2.45 0.3", "release", "wait 2");
		Assert.False(game.windowIsOpen);
		Assert.Equal(0.98f, window.transform.position.y, 2);

		OpenWindow();
		Assert.True(window.isOpen);
		Assert.True(game.windowIsOpen);
		Assert.True(window.transform.position.y >= 1.9f);
		Assert.False(window.closedWindowCollider.enabled);
		Assert.True(sound.playingDayLoop);
		Assert.True(sound.ambienceATrack.isPlaying);
		Assert.True(game.dandelions);
		Assert.True(game.thunderstormIdle);

		Run("tap Window");
		Assert.Contains("WindowHint", window.windowAnimator.triggerLog);
		Assert.True(window.isOpen);

		Run("wait 1", "touch -1.6 2.5 2.45", "wait 0.3", "move -1.6 0.8 2.45 0.5", "release", "wait 3");
		Assert.False(window.isOpen);
		Assert.False(game.windowIsOpen);
		Assert.Equal(0.98f, window.transform.position.y, 2);
		Assert.True(window.closedWindowCollider.enabled);
		Assert.False(sound.playingDayLoop);
		Assert.False(game.thunderstormIdle);
		Run("wait 1");
		Assert.False(sound.ambienceATrack.isPlaying);
	}

	[Fact]
	public void WheelTurnsTheSunThroughTheLightBandsAndSettlesDayOrNightUnlessTheDogIsTired()
	{
		GameSystem game = Room();
		RoomWheel wheel = Only<RoomWheel>();
		RoomLamp lamp = Only<RoomLamp>();
		SoundSystem sound = Only<SoundSystem>();
		OpenWindow();

		// Turned to dusk and held there.
		TurnWheel(up => up < 0.6f);
		Run("wait 1");
		float dusk = Vector3.Dot(game.sun.transform.up, Vector3.up);
		Assert.InRange(dusk, -0.2f, 0.7f);
		Assert.Equal(0.8f, RenderSettings.ambientIntensity, 1);
		Assert.Equal(1.5f, game.sunLight.intensity, 1);
		Assert.False(game.sunDust);

		// On to night and let go.
		Run("release");
		TurnWheel(up => up < -0.6f);
		Run("wait 1", "release", "wait 0.5");
		Assert.True(Vector3.Dot(game.sun.transform.up, Vector3.up) < -0.2f);
		Assert.False(game.dayTime);
		Assert.Equal(0.6f, RenderSettings.ambientIntensity, 1);
		Assert.Equal(0f, game.sunLight.intensity, 1);
		Assert.True(game.moonDust);
		Assert.Equal(4f, lamp.lampDefaultIntensity);
		Assert.Equal(6f, lamp.lampDefaultRange);
		Assert.True(game.skyboxMaterial.GetColor("_SkyTint").g < 0.2f);
		Assert.False(game.butterflies);
		Assert.True(sound.playingNightLoop);

		// Round again to day.
		TurnWheel(up => up > 0.9f);
		Run("wait 1", "release", "wait 0.5");
		Assert.True(Vector3.Dot(game.sun.transform.up, Vector3.up) > 0.7f);
		Assert.True(game.dayTime);
		Assert.Equal(1f, RenderSettings.ambientIntensity, 1);
		Assert.Equal(2f, game.sunLight.intensity, 1);
		Assert.True(game.sunDust);
		Assert.Equal(2f, lamp.lampDefaultIntensity);
		Assert.True(game.skyboxMaterial.GetColor("_SkyTint").g > 0.8f);
		Assert.True(game.butterflies);
		Assert.True(sound.playingDayLoop);

		// A tired dog makes the wheel refuse.
		EmotionSystem.tiredMeter = 2f;
		Only<EmotionSystem>().CheckForEmotionChange();
		Run("wait 3");
		Assert.Equal(EmotionClass.emotion.tired, EmotionClass.currentEmotionType);
		int refusals = DogAnimator.triggerLog.Count(t => t.StartsWith("ReactionRefuse"));
		TurnWheel(up => false, 2);
		Run("release");
		Assert.Null(Only<InputSystem>().grabbedRoomRigidbody);
		Assert.True(DogAnimator.triggerLog.Count(t => t.StartsWith("ReactionRefuse")) > refusals);
		Assert.Contains("WheelHint", wheel.wheelAnimator.triggerLog);

		// So does a sad dog that is sleepy too.
		Meters(1f, 1.8f, 1.2f, 0f);
		Run("wait 6");
		Assert.Equal(EmotionClass.emotion.sad, EmotionClass.currentEmotionType);
		TurnWheel(up => false, 2);
		Run("release");
		Assert.Null(Only<InputSystem>().grabbedRoomRigidbody);
		Assert.Contains("ReactionRefuseSad", DogAnimator.triggerLog);
	}

	[Fact]
	public void ThunderstormComesThroughTheOpenWindowToTheIdleDogAndEndsInOrder()
	{
		GameSystem game = Room();
		SoundSystem sound = Only<SoundSystem>();
		RoomRadio radio = Only<RoomRadio>();
		RoomWindow window = Only<RoomWindow>();
		DogMovement dog = Only<DogMovement>();
		CameraSystem camera = Only<CameraSystem>();
		Animator king = game.cloudKing.GetComponent<Animator>();
		ParticleSystem rainLeft = game.rainLeftWindow.GetComponent<ParticleSystem>(), rainRight = game.rainRightWindow.GetComponent<ParticleSystem>();
		OpenWindow();
		Assert.True(game.thunderstormIdle);

		// The countdown runs out; the radio goes on as the dog walks off (it turns round instead of dancing),
		// and the idle dog starts the storm, which switches the radio off.
		for (int i = 0; i < 400 && !game.startThunderstorm; i++) Run("wait 0.5");
		Run("tap 0 0 1.5", "wait 0.5", "tap Radio");
		Assert.True(game.radioIsOn);
		for (int i = 0; i < 20 && !game.thunderstorm; i++) Run("wait 0.5");
		Assert.True(game.thunderstorm);
		Assert.False(game.radioIsOn);
		Assert.False(radio.GetComponent<Animator>().GetBool("RadioOn"));
		Assert.Same(sound.thunderstormClip, sound.ambienceATrack.clip);
		Assert.Same(sound.windClip, sound.ambienceBTrack.clip);
		Assert.True(camera.specialCamera);
		Run("wait 2.2");
		Assert.True(sound.musicTrack.volume < 0.2f);
		Assert.True(rainLeft.isPlaying && rainRight.isPlaying);
		Assert.Contains("CloudKingEnter", king.triggerLog);
		Assert.True(game.sunLight.intensity < 2f);

		// During the storm the radio only hints and the wheel refuses.
		Run("wait 1.5", "tap Radio");
		Assert.True(dog.isScared);
		Assert.False(game.radioIsOn);
		Assert.Contains("RadioHint", radio.GetComponent<Animator>().triggerLog);
		TurnWheel(up => false, 1);
		Assert.Null(Only<InputSystem>().grabbedRoomRigidbody);
		Run("release");

		// After its duration it ends in order: the rain stops, light and sky come back, the king leaves, the dog calms.
		int from = Engine.Lines.Count;
		Run("wait " + (game.thunderstormDuration + 3f));
		Assert.True(Logged("particles: Lightning play"));
		Assert.False(game.thunderstorm);
		Assert.False(camera.specialCamera);
		Run("wait 8");
		Assert.False(rainLeft.isPlaying || rainRight.isPlaying);
		Assert.Equal(game.sunDefaultIntensity, game.sunLight.intensity);
		Assert.Equal(game.skyboxDefaultExposure, game.skyboxMaterial.GetFloat("_Exposure"), 2);
		Assert.Contains("CloudKingExit", king.triggerLog);
		Assert.False(dog.isScared);
		Assert.True(game.dayTime);
		string[] after = Engine.Lines.Skip(from).ToArray();
		int kingLeaves = Array.FindIndex(after, l => l.Contains("CloudKing: enter CloudKingExit")), calm = Array.FindIndex(after, l => l.Contains("Dog: enter ScaredEnd"));
		Assert.True(kingLeaves >= 0 && calm > kingLeaves);
		Assert.False(game.thunderstormIdle);
		Run("wait 30");
		Assert.True(game.thunderstormIdle);

		// The next storm ends as soon as a tap drops the open window shut.
		for (int i = 0; i < 130 && !game.thunderstorm; i++) Run("wait 1");
		Assert.True(game.thunderstorm);
		Run("wait 3", "tap Window", "wait 2");
		Assert.False(window.isOpen);
		Assert.False(game.windowIsOpen);
		Assert.False(game.thunderstorm);
		Run("wait 5");
		Assert.False(dog.isScared);
		// Behind the closed window no new countdown starts when the calm after the storm is over.
		Run("wait 29");
		Assert.False(game.thunderstormIdle);
	}

	[Fact]
	public void BedTakesTheDogToSleepAtNightAndItWakesRestedInTheMorning()
	{
		GameSystem game = Room();
		RoomBed bed = Only<RoomBed>();
		DogMovement dog = Only<DogMovement>();
		InputSystem input = Only<InputSystem>();
		CameraSystem camera = Only<CameraSystem>();
		SoundSystem sound = Only<SoundSystem>();

		// By day an excited dog only gets tired, at most 0.1 a second.
		Run("tap Bed", "wait 0.3", "tap Bed");
		Assert.Equal(0.1f, EmotionSystem.tiredMeter, 3);
		Assert.False(dog.isGoingToBed);
		Run("wait 1", "tap Bed");
		Assert.Equal(0.2f, EmotionSystem.tiredMeter, 3);

		// At night an angry, a very angry and a very sad dog refuse.
		Run("wait 2");
		TurnWheel(up => up < -0.6f);
		Run("wait 1", "release", "wait 1");
		Assert.False(game.dayTime);
		foreach (var (sad, angry, refusal) in new[] { (0f, 1.2f, "Angry"), (0f, 2f, "VeryAngry"), (2f, 0f, "VerySad") })
		{
			Meters(EmotionSystem.happyMeter, 0.2f, sad, angry);
			Run("wait 4");
			for (int i = 0; i < 40 && !input.dogInputReady; i++) Run("wait 0.5");
			Run("tap Bed");
			Assert.False(dog.isGoingToBed);
			Assert.Contains("ReactionRefuse" + refusal, DogAnimator.triggerLog);
		}
		Run("wait 2", "touch Dog", "rub 3", "release", "wait 1");
		Assert.False(dog.isVerySad);
		dog.eatCount = 2;
		Meters(EmotionSystem.happyMeter, 0.2f, 0f, 0f);
		Run("wait 6");

		// Tapped while the dog reacts to a poke, the bed still takes it there.
		Run("tap Dog", "wait 0.3", "tap Bed");
		Assert.True(dog.isGoingToBed);
		Assert.False(input.inputReady);
		bool bedCamera = false, hugged = false, snored = false, sleepy = false;
		for (int i = 0; i < 400 && dog.isGoingToBed; i++)
		{
			Run("wait 0.1");
			bedCamera |= camera.specialCamera;
			hugged |= bed.bedHug;
			snored |= Logged("particles: dogSnoreParticle play");
			sleepy |= Only<RoomWheel>().sleepyTime && Only<RoomLamp>().sleepyTime;
		}
		Assert.False(dog.isGoingToBed);
		Assert.True(bedCamera && hugged && snored && sleepy);
		Assert.True(game.dayTime);
		Assert.Equal(1f, EmotionSystem.happyMeter, 2);
		Assert.Equal(0f, EmotionSystem.tiredMeter);
		Assert.Equal(0f, EmotionSystem.sadMeter);
		Assert.Equal(0f, EmotionSystem.angryMeter);
		Assert.False(dog.isThirsty);
		Assert.Equal(0, dog.eatCount);
		Assert.True(input.inputReady);
		Assert.Same(sound.gameMusicClip, sound.musicTrack.clip);
		Assert.True(sound.musicTrack.isPlaying);
	}
}
