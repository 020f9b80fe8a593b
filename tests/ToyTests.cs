/*
 * Xunit tests for the shelf toys. Each test drives the room through text commands passed to Run
 * ("tap", "touch", "move", "rub", "drag", "release", "wait") and then checks component fields,
 * animator parameters, logged lines and the static emotion meters. Every scenario starts from
 * ShelfDown, which clears saved preferences before opening the shelf. Take leaves the finger
 * holding an item, so its callers must later send "release". The meters and the current emotion
 * are static, so each scenario first resets through ShelfDown, or sets them itself through Mood.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The toys from the shelf: airplane, cushion, feather, pillow, towel, water balloon (those used on the dog: ToysOnTheDogTests).</summary>
public class ToyTests : PlayerTest
{
	/// <summary>
	/// Looked up on every read and never cached, so each scenario sees whatever object carries the
	/// Player tag at that moment.
	/// </summary>
	static GameObject dog { get { return GameObject.FindWithTag("Player"); } }

	/// <summary>Starts in the room with the shelf down.</summary>
	static GameSystem ShelfDown()
	{
		// Clears saved preferences so nothing stored by an earlier scenario is read back into this
		// one.
		PlayerPrefs.DeleteAll();
		GameSystem game = Room();
		// The two-second wait after the toggle tap comes before any toy is touched.
		Run("tap ShelfToggle", "wait 2");
		return game;
	}

	/// <summary>
	/// Turns a toy name into its instantiated object's name, so Item("Towel") looks up
	/// "Towel(Clone)".
	/// </summary>
	static ItemClass Item(string name) { return Find<ItemClass>(name + "(Clone)"); }

	[Fact]
	public void WaterBalloonSplashesOnItsFirstContactAndWetsTheDogNearOrHit()
	{
		// Launched from the shelf it splashes on the floor near the dog.
		ShelfDown();
		// A plain tap, with no hold or move, launches the balloon from the shelf.
		Run("tap Waterballoon(Clone)", "wait 1");
		DogMovement move = dog.GetComponent<DogMovement>();
		Assert.True(move.isWet);
		Assert.True(dog.GetComponent<Animator>().GetBool("IsWet"));
		Assert.True(Item("Towel").shelfHinting);
		Assert.True(Logged("SoundEffect(Clone) plays waterSplashAudioClip"));
		Assert.NotNull(GameObject.Find("WaterSplash(Clone)"));
		Assert.Null(GameObject.Find("Waterballoon(Clone)"));
		Assert.True(Logged("Dog: trigger ReactionShakeOffWater"));
		Assert.Equal(1.2f, EmotionSystem.happyMeter, 3);

		// Swung on its spring into the dog, it wets it and leaves the finger.
		ShelfDown();
		// A touch followed by two timed moves swings the held balloon into the dog. The splash
		// happens while it is still held, so the grab is already cleared before "release".
		Run("touch Waterballoon(Clone)", "move -1.5 1.5 -1.8 0.3", "move 0 1 -1.3 0.5");
		move = dog.GetComponent<DogMovement>();
		Assert.True(move.isWet);
		Assert.Null(Only<InputSystem>().grabbedRigidbody);
		// Exactly one splash sound, although the balloon may touch more than once: only its first
		// contact splashes.
		Assert.Equal(1, Count("SoundEffect(Clone) plays waterSplashAudioClip"));
		Run("release", "wait 2");
		Assert.True(Logged("Dog: trigger ReactionHitExcited"));
		Assert.Equal(1.2f, EmotionSystem.happyMeter, 3);

		// A sad dog wetted by it gets sadder.
		ShelfDown();
		// Mood takes happy, tired, sad and angry in that order. The sad meter starts at 1.2 here
		// and must end at 1.7, so wetting a sad dog adds 0.5.
		Mood(0.6f, 0f, 1.2f, 0f);
		Run("tap Waterballoon(Clone)", "wait 2");
		Assert.True(dog.GetComponent<DogMovement>().isWet);
		Assert.Equal(1.7f, EmotionSystem.sadMeter, 3);
	}

	/// <summary>Takes an item from the shelf (down) to the side of the shelf, held.</summary>
	static GameObject Take(string name)
	{
		GameObject item = GameObject.Find(name + "(Clone)");
		// Returns with the item still held; callers end the hold with "release".
		Run("touch " + item.name, "move -1.5 1.2 -1.8 0.3");
		return item;
	}

	/// <summary>A water balloon from the shelf splashes next to the dog.</summary>
	static void WetTheDog()
	{
		// Asserts the wet state, so every caller continues from a wet dog.
		Run("tap Waterballoon(Clone)", "wait 3");
		Assert.True(dog.GetComponent<DogMovement>().isWet);
	}

	[Fact]
	public void TowelRubbedOnAWetDogDriesItAndIsUsedUpADryDogRefuses()
	{
		// Runs the drying scenario twice, once in the default mood and once sad; both must end
		// with the dog excited after the release.
		foreach (bool sad in new[] { false, true })
		{
			ShelfDown();
			WetTheDog();
			// Set after the splash, so the sad emotion checked next comes from this call and not
			// from the wetting.
			if (sad) Mood(1f, 0f, 1.2f, 0f);
			Assert.Equal(sad ? EmotionClass.emotion.sad : EmotionClass.emotion.excited, EmotionClass.currentEmotionType);
			float happy = EmotionSystem.happyMeter;
			Run("tap ShelfToggle", "wait 2");
			// The towel's emission keyword is on once the shelf reopens over a wet dog.
			Assert.True(Item("Towel").itemMaterial.IsKeywordEnabled("_EMISSION"));
			GameObject towel = Take("Towel");
			Run("move Dog 0.5", "rub 5");
			Assert.True(Logged("Dog: trigger InteractTowel"));
			Assert.True(Logged("Dog: enter TowelThanks"));
			Assert.False(dog.GetComponent<DogMovement>().isWet);
			Assert.False(dog.GetComponent<Animator>().GetBool("IsWet"));
			// Unity's overloaded == makes a destroyed towel compare equal to null, which shows
			// that rubbing used it up.
			Assert.True(towel == null);
			Assert.NotNull(GameObject.Find("TowelDestroyEffect(Clone)"));
			Assert.True(Logged("Effects plays Success"));
			// The 0.3 rise in the happy meter is checked only for the dog that was not sad.
			if (!sad) Assert.Equal(happy + 0.3f, EmotionSystem.happyMeter, 3);
			Run("release", "wait 3");
			Assert.Equal(EmotionClass.emotion.excited, EmotionClass.currentEmotionType);
		}

		ShelfDown();
		Take("Towel");
		// On a dry dog, 0.6 s of rubbing is not yet enough for a refusal; the extra second of
		// rubbing that follows triggers it, and the towel interaction never starts.
		Run("move Dog 0.5", "rub 0.6");
		Assert.False(Logged("Dog: trigger ReactionRefuse"));
		Run("rub 1");
		Assert.True(Logged("Dog: trigger ReactionRefuse"));
		Assert.False(Logged("Dog: trigger InteractTowel"));
		Run("release");
	}

	/// <summary>Wiggles the held finger over the side of the dog's head that sticks out of its body.</summary>
	static void WiggleOnHead(int frames)
	{
		Vector3 head = GameObject.Find("DogHead").transform.position;
		// Shifts 0.25 to the side where the head sticks out from the body: with the head at x 1.2
		// and the body at 1.0 the sign is +1, giving x = 1.45.
		float x = head.x + Mathf.Sign(head.x - dog.transform.position.x) * 0.25f;
		// Formats with the invariant culture so the numbers always use a dot as the decimal point,
		// whatever the machine's locale.
		string At(float dx) { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "move {0} {1} {2} 0.02", x + dx, head.y, head.z); }
		// Alternates ±0.03 around that point, one short move per frame, to make the wiggle.
		for (int i = 0; i < frames; i++) Run(At(i % 2 == 0 ? 0.03f : -0.03f));
	}

	[Fact]
	public void FeatherTicklesTheBodyMakesTheHeadSneezeAndIsRefusedBySadOrAngryDogs()
	{
		ShelfDown();
		Assert.True(Item("Feather").itemMaterial.IsKeywordEnabled("_EMISSION"));
		Take("Feather");
		Run("move Dog 0.5", "wait 1.5");
		Assert.False(Logged("Dog: trigger InteractFeather"));
		// Rubbing below the head starts the feather interaction. Happy stays at 1 at first and
		// reaches 1.2 after 2.6 s more of rubbing, with no sneeze yet.
		Run("move 0 0.05 -1 0.2", "rub 0.6"); // rubbed below the head
		Assert.True(Logged("Dog: trigger InteractFeather"));
		Assert.Equal(1f, EmotionSystem.happyMeter, 3);
		Run("rub 2.6");
		Assert.Equal(1.2f, EmotionSystem.happyMeter, 3);
		Assert.False(Logged("Dog: trigger ReactionSneeze"));
		WiggleOnHead(200);
		Assert.True(Logged("Dog: trigger ReactionSneeze"));
		Run("release");

		// Three moods: sad at 1.2, angry at 1.2 and angry at 1.9. Only an angry meter above 1.75
		// expects the very angry bark rather than a refusal.
		foreach (var mood in new[] { new[] { 1f, 0f, 1.2f, 0f }, new[] { 1f, 0f, 0f, 1.2f }, new[] { 1f, 0f, 0f, 1.9f } })
		{
			ShelfDown();
			Mood(mood[0], mood[1], mood[2], mood[3]);
			Take("Feather");
			Run("move Dog 0.5", "rub 3");
			Assert.False(Logged("Dog: trigger InteractFeather"));
			Assert.True(Logged(mood[3] > 1.75f ? "Dog: trigger ReactionBarkVeryAngry" : "Dog: trigger ReactionRefuse"));
			Run("release");
		}
	}

	[Fact]
	public void PillowTappedIsPlayedWithOrTornAndInTheBedSendsATiredDogToSleep()
	{
		ShelfDown();
		ItemClass played = Item("Pillow");
		// Dragged down to the floor, left to settle, then tapped. A dog that is not angry plays
		// with the pillow and does not tear it.
		Run("drag Pillow(Clone) 0.8 0.4 -1.8", "wait 2", "tap Pillow(Clone)", "wait 5");
		Assert.True(Logged("Dog: enter PlayPillow"));
		Assert.False(played.isTorn);
		Assert.InRange(played.transform.position.y, 0f, 0.3f); // played with, it lies on the floor

		ShelfDown();
		Mood(1f, 0f, 0f, 1.2f);
		Assert.Equal(EmotionClass.emotion.angry, EmotionClass.currentEmotionType);
		Run("drag Pillow(Clone) 0.8 0.4 -1.8", "wait 2", "tap Pillow(Clone)", "wait 7");
		Assert.True(Logged("Dog: enter PlayPillowTrash"));
		Assert.True(Item("Pillow").isTorn);
		// Tearing the pillow leaves all four meters at zero.
		Assert.Equal(new[] { 0f, 0f, 0f, 0f }, new[] { EmotionSystem.happyMeter, EmotionSystem.tiredMeter, EmotionSystem.sadMeter, EmotionSystem.angryMeter });

		ShelfDown();
		Run("drag Pillow(Clone) Bed", "wait 2");
		ItemPillow pillow = (ItemPillow)Item("Pillow");
		Assert.True(pillow.inBed);
		// A pillow dropped on the bed snaps exactly to the PillowPlacement position.
		Assert.Equal(GameObject.Find("PillowPlacement").transform.position, pillow.transform.position);
		Mood(0.5f, 1.9f, 0f, 0f);
		Assert.Equal(EmotionClass.emotion.tired, EmotionClass.currentEmotionType);
		Run("tap Pillow(Clone)", "wait 0.5");
		Assert.True(dog.GetComponent<DogMovement>().isGoingToBed);
	}

	[Fact]
	public void ToysFlickedDraggedOrLetGoOverNothingClickableAreTakenFollowTheFingerAndAreLetGo()
	{
		// The pillow flicked off the shelf before its gesture is decided, then let go there.
		ShelfDown();
		NothingClickableBehindTheRearWall();
		InputSystem input = Only<InputSystem>();
		// Moved only 0.3 s after the touch, before its gesture is decided, the pillow must still
		// count as grabbed.
		Run("touch Pillow(Clone)", "wait 0.3", "move 1.2 1 2.5 0.02");
		Assert.Same(Item("Pillow"), input.grabbedItemClass);
		Run("release");
		Assert.Null(input.grabbedRigidbody);
		// The release must raise no exception through the engine.
		Assert.Empty(Engine.Exceptions);

		// The feather used on the dog, dragged there.
		ShelfDown();
		NothingClickableBehindTheRearWall();
		GameObject feather = Take("Feather");
		Run("move 1.2 1 2.5 0.5");
		// A held feather dragged away from the shelf must follow the finger toward positive x.
		Assert.True(feather.transform.position.x > -1f);
		Run("release");
		Assert.Null(Only<InputSystem>().grabbedRigidbody);
	}

	[Fact]
	public void CushionTappedFartsAndTheDogLaughsAnExcitedDogPlaysWithItAndTheFunnelShrinksItGradually()
	{
		ShelfDown();
		// Set down in front of the dog, so that playing with it the dog faces the camera.
		Run("touch Cushion(Clone)", "move 0.6 0.4 -2.3 1", "move 0.6 0.4 -2.3 0.5", "release", "wait 2", "tap Cushion(Clone)", "wait 0.5");
		Assert.True(Logged("CushionArt: trigger Deflate"));
		Assert.True(Logged("cushionAudioSource plays cushionFart"));
		Assert.True(Logged("Dog: trigger ReactionLaugh"));
		Assert.False(Logged("Dog: enter PlayCushion"));
		Run("wait 15");
		Assert.True(Logged("Dog: enter PlayCushion"));
		// During the 15 s of play the cushion farts at least once more.
		Assert.True(Count("cushionAudioSource plays cushionFart") >= 2);
		Assert.True(Logged("Dog: trigger ReactionGiggle"));

		// Into the sausage machine's funnel: the cushion eases from its size down to the funnel's.
		ItemClass cushion = Item("Cushion");
		// Calls the trigger handler directly with the funnel's collider, without moving the
		// cushion there.
		cushion.SendMessage("OnTriggerEnter", GameObject.FindWithTag("Funnel").GetComponent<Collider>());
		var scales = new System.Collections.Generic.List<float>();
		// Samples the scale every 0.02 s for up to 200 steps (4 s). The inner null check is needed
		// because the cushion can be destroyed during the wait itself.
		for (int i = 0; i < 200 && cushion != null; i++) { Run("wait 0.02"); if (cushion != null) scales.Add(cushion.transform.localScale.x); }
		Assert.True(cushion == null);
		Assert.Contains(scales, x => x > 0.5f && x < 1f);
		// Requires at least one size between 0.5 and 1, and that no sample is larger than the one
		// before it.
		Assert.True(scales.Zip(scales.Skip(1), (a, b) => b <= a).All(d => d));
	}

	[Fact]
	public void CushionFlungAtTheRearWallAndThrownByTheDogStaysInTheRoom()
	{
		ShelfDown();
		Run("touch Cushion(Clone)", "wait 0.3", "move -1.5 1.6 -1 0.3", "move -1 1.8 0 0.3", "move 0.3 2.8 0.5 0.05", "release", "wait 2");
		Transform cushion = Item("Cushion").transform;
		// The room's bounds as the test sets them; the z limit is the rear wall side.
		bool InRoom() { Vector3 p = cushion.position; return p.x > -3.7f && p.x < 4.2f && p.y > -0.1f && p.y < 3.4f && p.z < 2.5f; }
		Assert.True(InRoom());
		Run("tap Cushion(Clone)", "wait 20");
		Assert.True(Logged("Dog: enter PlayCushion"));
		// After 20 s the dog has played with the cushion and left that animator state.
		Assert.False(dog.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("PlayCushion"));
		Assert.True(cushion != null && InRoom());
	}

	[Fact]
	public void AirplaneFlungFliesItsLoopWithTheDogFollowingATapSpinsItAndRestartsItsTimeAHardHitStopsIt()
	{
		ShelfDown();
		ItemAirplane plane = (ItemAirplane)Item("Airplane");
		Vector3 dogAt = dog.transform.position;
		Run("touch Airplane(Clone)", "move 0 1.5 2.2 1", "move 1 1.5 2.2 0.2", "release");
		Assert.True(plane.airplaneAnimator.GetBool("IsFlying"));
		// The waypoints it heads for, in turn.
		var next = new System.Collections.Generic.List<int>();
		// Fly(s) runs s×10 steps of 0.1 s and records each new waypoint number; for example
		// Fly(4.5) is 45 steps.
		void Fly(float s) { for (int i = 0; i < s * 10; i++) { Run("wait 0.1"); if (next.LastOrDefault() != plane.nextWaypointNumber) next.Add(plane.nextWaypointNumber); } }
		Fly(2);
		Assert.True(plane.isFlying);
		Assert.True(Logged("airplaneAudioSource plays airplaneLoopClip"));
		DogMovement move = dog.GetComponent<DogMovement>();
		Assert.True(move.isFollowing && move.followTransform == plane.transform);
		Assert.True(Vector3.Distance(dogAt, dog.transform.position) > 0.5f);

		// A tap in flight spins it (the spin sound at a random pitch) and restarts its air time.
		Run("tap Airplane(Clone)");
		Assert.True(Logged("airplaneAnimator: trigger Spin"));
		Assert.True(Logged("Spin plays AirplaneSpin"));
		// The spin pitch is random in 0.9 to 1.1 but must differ from the default of 1.
		Assert.NotEqual(1f, plane.airplaneSpinAudioSource.pitch);
		Assert.InRange(plane.airplaneSpinAudioSource.pitch, 0.9f, 1.1f);
		Fly(4.5f);
		Assert.True(plane.isFlying);
		Fly(1);
		Assert.Equal(new[] { 1, 2, 3 }, next.Take(3));
		Assert.False(plane.isFlying);
		Assert.False(plane.airplaneAnimator.GetBool("IsFlying"));
		Assert.True(Logged("airplaneAudioSource plays airplaneEndClip"));
		Assert.False(move.isFollowing);
		Run("wait 3");
		Assert.True(plane.transform.position.y < 0.3f);

		// Flung hard, it stops on hitting the wall.
		ShelfDown();
		plane = (ItemAirplane)Item("Airplane");
		// A fast drag flings the plane into the wall. It starts, hits and stops, and it is not
		// destroyed.
		Run("drag Airplane(Clone) 0 1.2 -1.8 0.3", "wait 0.5");
		Assert.True(Logged("airplaneAudioSource plays airplaneStartClip"));
		Assert.True(Logged("Impact plays AirplaneImpact"));
		Assert.True(plane != null);
		Assert.False(plane.isFlying);
	}

	[Fact]
	public void HintFlashesEndOnBlackAtThirtyFramesASecond()
	{
		// A frame of 1/30 s steps past the 0.02 s around the flash's one-second end.
		ShelfDown();
		// Includes the bandaid, a toy that is used on the dog.
		ItemClass[] toys = new[] { "Airplane", "Bandaid", "Pillow", "Towel" }.Select(Item).ToArray();
		float step = Engine.FrameStep;
		// Changes the engine's shared frame step; the finally block restores it even when an
		// assertion fails.
		Engine.FrameStep = 1f / 30f;
		try
		{
			foreach (ItemClass toy in toys) toy.PlayHint();
			Run("wait 1.2");
			// After 1.2 s, every later frame over the next 0.5 s must show a black emission color
			// on every toy.
			for (int i = 0; i < 10; i++) { Run("wait 0.05"); Assert.All(toys, t => Assert.Equal(Color.black, t.itemMaterial.GetColor("_EmissionColor"))); }
		}
		finally { Engine.FrameStep = step; }
	}
}
