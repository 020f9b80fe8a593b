/*
 * Puts the dog in a chosen mood in the room and drives it with taps, strokes, floor taps, air
 * swipes, thrown shelf items, the storm and a stumble, then checks animator triggers and
 * parameters, emotion meters and input flags. RoomIn wipes prefs, loads the room, fills the static
 * dog, move and input fields and clears the log, so each case starts fresh even inside one test.
 * Throw is the shared item path: pick from the shelf, let go, then set the body's position and
 * velocity so every hit is the same.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.StandIn;
using Xunit;

/// <summary>Touching the dog: taps, strokes, comfort, floor taps, the finger in the air, hits, scares and injuries.</summary>
public class TouchTests : PlayerTest
{
	/// <summary>
	/// Set by each RoomIn call for the room just loaded, and read by the helpers and tests after
	/// it.
	/// </summary>
	static Animator dog;
	static DogMovement move;
	static InputSystem input;

	/// <summary>The room with the dog in a mood set by its meters, after the mood's own animation has played.</summary>
	static GameSystem RoomIn(float happy, float sad = 0f, float angry = 0f, float tired = 0f)
	{
		PlayerPrefs.DeleteAll();
		GameSystem game = Room();
		dog = Find<Animator>("Dog");
		move = Find<DogMovement>("Dog");
		input = Only<InputSystem>();
		// Mood takes happy, tired, sad, angry in that order, unlike RoomIn's happy, sad, angry,
		// tired.
		Mood(happy, tired, sad, angry);
		// Drops the lines logged while the mood was set, so later log checks see only the test's
		// own input.
		Engine.Lines.Clear();
		return game;
	}

	/// <summary>
	/// Exact match; tests use StartsWith where a trigger comes in suffixed variants.
	/// </summary>
	static bool Triggered(string trigger) { return dog.triggerLog.Any(t => t == trigger); }

	/// <summary>
	/// Compared to three decimal places, so 1.2004 passes for 1.2.
	/// </summary>
	static void MetersAre(float happy, float sad, float angry)
	{
		Assert.Equal(happy, EmotionSystem.happyMeter, 3);
		Assert.Equal(sad, EmotionSystem.sadMeter, 3);
		Assert.Equal(angry, EmotionSystem.angryMeter, 3);
	}

	[Fact]
	public void TapPokesTheDogByItsMoodAndAReactionLocksMovementUntilItsEnd()
	{
		// Rows as read: happy 1 and 2 both poke excited, 0.2 indifferent; tired 1.9 wins over
		// happy 1; sad or angry 1.2 give their own pokes; angry 1.9 barks instead.
		var pokes = new (float happy, float sad, float angry, float tired, string poke)[]
		{
			(1f, 0f, 0f, 0f, "ReactionPokeExcited"), (2f, 0f, 0f, 0f, "ReactionPokeExcited"), (0.2f, 0f, 0f, 0f, "ReactionPokeIndifferent"),
			(1f, 0f, 0f, 1.9f, "ReactionPokeTired"), (0f, 1.2f, 0f, 0f, "ReactionPokeSad"), (0f, 0f, 1.2f, 0f, "ReactionPokeAngry"),
			(0f, 0f, 1.9f, 0f, "ReactionBarkVeryAngry"),
		};
		foreach (var p in pokes)
		{
			RoomIn(p.happy, p.sad, p.angry, p.tired);
			Run("tap Dog", "wait 0.1");
			Assert.Contains(dog.triggerLog, t => t.StartsWith(p.poke));
			// Every reaction blocks dog movement until about 1.7 s after the tap.
			Assert.False(input.dogMoveReady);
			Run("wait 1.6");
			Assert.True(input.dogMoveReady);
		}

		// A dog facing away turns to the camera instead.
		RoomIn(1f);
		move.transform.rotation = Quaternion.identity;
		Run("tap Dog", "wait 0.1");
		Assert.True(Triggered("TurnTowards"));
		Assert.DoesNotContain(dog.triggerLog, t => t.StartsWith("ReactionPoke"));
	}

	[Fact]
	public void StrokingTicklesAHappyDogWhileAnAngryOneRefusesAndLettingGoFadesOut()
	{
		// Excited: the interaction rises, the tickle plays, hearts at its end and happy +0.2.
		RoomIn(1f);
		Run("touch Dog", "wait 0.3");
		Assert.True(dog.GetBool("Interacting"));
		// The hitbox grows to the interaction radius while stroking and returns to the default
		// within 0.6 s of release.
		Assert.Equal(input.dogHitboxInteractionRadius, input.dogHitbox.radius);
		Run("rub 1.5");
		Assert.True(dog.GetFloat("InteractAmount") > 3f);
		Assert.True(dog.GetFloat("InteractTime") > 1f);
		Assert.True(Triggered("InteractTickle"));
		Run("rub 1.5");
		Assert.True(Logged("particles: HeartsExplosion play"));
		Run("release");
		Assert.False(dog.GetBool("Interacting"));
		Run("wait 0.6");
		Assert.Equal(0f, dog.GetFloat("InteractAmount"));
		Assert.Equal(input.dogHitboxDefaultRadius, input.dogHitbox.radius);
		Assert.True(move.isIdling);
		Run("wait 2");
		MetersAre(1.2f, 0f, 0f);

		// Indifferent: tickled, it turns excited.
		RoomIn(0.2f);
		Run("touch Dog", "rub 1.5", "release");
		Assert.True(Triggered("InteractTickle"));
		Assert.Equal(EmotionClass.emotion.excited, EmotionClass.currentEmotionType);

		// Angry refuses, very angry barks; either way the finger is let go.
		foreach (var (angry, answer) in new[] { (1.2f, "ReactionRefuseAngry"), (1.9f, "ReactionBarkVeryAngry") })
		{
			RoomIn(0f, 0f, angry);
			Run("touch Dog", "rub 1.5");
			Assert.Contains(dog.triggerLog, t => t.StartsWith(answer));
			Assert.DoesNotContain("InteractTickle", dog.triggerLog);
			// Refusal drops input and interaction while the finger is still down; input returns
			// only on release.
			Assert.False(input.inputReady);
			Assert.False(input.isInteracting);
			Run("release");
			Assert.True(input.inputReady);
		}
	}

	[Fact]
	public void RubbingASadOrVerySadDogInItsIdleComfortsItBackToExcited()
	{
		// Rows are sad meter, wait before the poke, comfort trigger and poke trigger; the very sad
		// dog gets 5 s to reach its idle first.
		foreach (var (sad, idle, comfort, poke) in new[] { (1.2f, 0f, "InteractComfortSad", "ReactionPokeSad"), (1.9f, 5f, "InteractComfortVerySad", "ReactionPokeVerySad") })
		{
			RoomIn(0f, sad);
			Run("wait " + idle);
			Run("tap Dog", "wait 2");
			Assert.True(Triggered(poke));
			Run("touch Dog", "rub 3", "release");
			Assert.True(Triggered(comfort));
			Run("wait 1");
			MetersAre(1f, 0f, 0f);
			Assert.Equal(EmotionClass.emotion.excited, EmotionClass.currentEmotionType);
			Assert.True(Triggered("GetExcited"));
		}
	}

	[Fact]
	public void ASadDogHitDuringItsComfortStaysSadWithItsSadLayers()
	{
		// A cushion dropped on the floor, then thrown at the sad dog early in its comfort.
		RoomIn(0f, 1.2f);
		Run("tap ShelfToggle", "wait 2.5", "touch Cushion(Clone)", "wait 0.3", "move 1 0.8 -2 0.4", "wait 1.3", "release", "wait 2", "tap Dog", "wait 2", "touch Dog");
		// Rubs in 0.2 s steps, at most 40, until the base layer is in ComfortSad, so the hit lands
		// in its first half.
		for (int k = 0; k < 40 && !dog.GetCurrentAnimatorStateInfo(0).IsName("ComfortSad"); k++) Run("rub 0.2");
		Assert.InRange(dog.GetCurrentAnimatorStateInfo(0).normalizedTime, 0f, 0.5f);
		Rigidbody body = Find<Rigidbody>("Cushion(Clone)");
		// The cushion starts 0.9 to the dog's +x side and 0.4 up, moving at 8 toward it, so it
		// covers 0.9 in about 0.11 s, inside the 0.2 s wait.
		body.position = move.transform.position + new Vector3(0.9f, 0.4f, 0f);
		body.velocity = new Vector3(-8f, 0f, 0f);
		Run("wait 0.2", "release", "wait 2");
		Assert.True(Triggered("ReactionHitSad"));
		Assert.Equal(EmotionClass.emotion.sad, EmotionClass.currentEmotionType);
		Assert.Equal(1f, dog.GetLayerWeight(1));
		Assert.Equal(1f, dog.GetLayerWeight(2));
	}

	[Fact]
	public void FloorTapSendsAWillingDogThereAndTheOthersRefuse()
	{
		RoomIn(1f);
		Vector3 point = new Vector3(1.5f, 0f, -2f);
		Run("tap 1.5 0 -2", "wait 0.3");
		// One click effect spawns and the agent's destination lies within 0.05 of the tapped floor
		// point; by 1.6 s the dog stands within 0.3 of it and idles.
		Assert.Equal(1, Engine.Objects.Count(o => o.name == "ClickFloorEffect(Clone)"));
		Assert.True(Vector3.Distance(point, Find<NavMeshAgent>("Dog").destination) < 0.05f);
		Assert.True(dog.GetFloat("Speed") > 0f);
		Assert.True(move.isMoving);
		Run("wait 0.3");
		Transform look = Find<DogLookAt>("Dog").newLookAtTarget;
		Assert.Equal(0f, look.position.y, 2);
		Assert.True(Vector3.Distance(point, look.position) < 1.1f);
		Run("wait 1");
		Assert.False(move.isMoving);
		Assert.True(Vector3.Distance(point, move.transform.position) < 0.3f);
		Assert.True(move.isIdling);

		foreach (var (sad, angry, refuse) in new[] { (1.2f, 0f, "ReactionRefuseSad"), (0f, 1.2f, "ReactionRefuseAngry"), (0f, 1.9f, "ReactionRefuseVeryAngry") })
		{
			RoomIn(0f, sad, angry);
			Vector3 at = move.transform.position;
			Run("tap 1.5 0 -2", "wait 0.3");
			Assert.True(Triggered(refuse));
			// Refusing dogs still get the click effect but stay exactly where they were.
			Assert.Equal(1, Engine.Objects.Count(o => o.name == "ClickFloorEffect(Clone)"));
			Run("wait 1");
			Assert.Equal(at, move.transform.position);
		}
	}

	[Fact]
	public void FingerInTheAirDrawsTheRainbowAndAFastSwipeCheersTheDog()
	{
		RoomIn(1f);
		// The air hold starts at clickTime (0.2 s); the trail 0.3 s later.
		Run("touch 0 2 2.4", "wait 0.45");
		// With 0.2 + 0.3 = 0.5 s, the trail is still off at 0.45 s and on at 0.55 s.
		Assert.False(input.rainbowTrail);
		Run("wait 0.1");
		Assert.True(input.rainbowTrail);
		Assert.True(Logged("particles: FingerTrail play"));
		Run("wait 1");
		Assert.DoesNotContain(dog.triggerLog, t => t.StartsWith("ReactionBark"));
		// The fast move then release brings the bark and ends the trail; from 0.2 the same swipe
		// sets excited and happy 1.
		Run("move 300 600 0.3", "release");
		Assert.Contains(dog.triggerLog, t => t.StartsWith("ReactionBark"));
		Assert.False(input.rainbowTrail);

		RoomIn(0.2f);
		Run("touch 0 2 2.4", "wait 1.4", "move 300 600 0.3", "release");
		Assert.Equal(EmotionClass.emotion.excited, EmotionClass.currentEmotionType);
		MetersAre(1f, 0f, 0f);
	}

	[Fact]
	public void ATouchOverNothingClickableIsATouchInTheAir()
	{
		RoomIn(1f);
		NothingClickableBehindTheRearWall();
		Run("tap 1.2 1 2.5", "touch 1.2 1 2.5", "wait 0.6");
		Assert.True(input.rainbowTrail);
		// The finger slides off the dog it strokes onto nothing clickable.
		Run("release", "touch Dog", "wait 0.3", "move 1.2 1 2.5 0.3", "wait 0.3");
		// Sliding off the dog ends the stroke, and the same finger carries on as an air touch.
		Assert.False(input.isInteracting);
		Assert.True(input.rainbowTrail);
		Run("release");
	}

	[Fact]
	public void TheMouseTouchEndsWhenTheLeftButtonAloneIsReleased()
	{
		Start("intro");
		var phases = new System.Collections.Generic.List<TouchPhase>();
		// Only the second delegate records phases; one mouse tap yields Ended and nothing follows
		// in the next 0.1 s, so the touch is not left open.
		VirtualTouch.AddDelegates(t => { }, t => phases.Add(t.Phase));
		Run("tap 500 300");
		Assert.Contains(TouchPhase.Ended, phases);
		phases.Clear();
		Run("wait 0.1");
		Assert.Empty(phases);
	}

	/// <summary>Picks the item off the shelf, lets go of it and sends it at the dog's side as a throw would.</summary>
	static void Throw(string item)
	{
		Run("tap ShelfToggle", "wait 2.5", "touch " + item + "(Clone)", "wait 0.3", "move 1 0.8 -2 0.4", "wait 1.3");
		Rigidbody body = Find<Rigidbody>(item + "(Clone)");
		// Assert.Same proves the item was grabbed before release; position and velocity are then
		// set directly, overriding where the drop left it.
		Assert.Same(body, input.grabbedRigidbody);
		Run("release");
		body.position = move.transform.position + new Vector3(0.9f, 0.4f, 0f);
		body.velocity = new Vector3(-8f, 0f, 0f);
		Run("wait 0.2");
	}

	[Fact]
	public void ThrownItemsHitTheDogByMoodAndAHardOneAngersItAtTheHitsEnd()
	{
		// A hard item angers an excited dog.
		RoomIn(1f);
		Throw("Stick");
		// Stick: sound dogHit01 and angry meter 1 by 2.5 s. Cushion: dogHit02, a bark within 1.5
		// s, angry 0. A very angry dog hit by the cushion plays its own hit and dogHit03.
		Assert.True(Triggered("ReactionHitExcited"));
		Assert.True(Logged("plays dogHit01"));
		Run("wait 2.5");
		Assert.Equal(1f, EmotionSystem.angryMeter, 3);
		Assert.Equal(EmotionClass.emotion.angry, EmotionClass.currentEmotionType);

		// A soft one only teases it: its own hit sound, then a bark.
		RoomIn(1f);
		Throw("Cushion");
		Assert.True(Triggered("ReactionHitExcited"));
		Assert.True(Logged("plays dogHit02"));
		Run("wait 1.5");
		Assert.Contains(dog.triggerLog, t => t.StartsWith("ReactionBark"));
		Assert.Equal(0f, EmotionSystem.angryMeter);

		// A very angry dog plays its own hit, with the angry hit sound for a soft item.
		RoomIn(0f, 0f, 1.9f);
		Throw("Cushion");
		Assert.True(Triggered("ReactionHitVeryAngry"));
		Assert.False(Triggered("ReactionHitIndifferent"));
		Assert.True(Logged("plays dogHit03"));
	}

	[Fact]
	public void TheStormScaresTheDogUntilItEndsAndAScaredDogIsPokedAndComforted()
	{
		GameSystem game = RoomIn(1f);
		Run("touch Window", "wait 0.3", "move -1.6 2.6 2.45 0.3", "release");
		for (int k = 0; k < 40 && !game.windowIsOpen; k++) Run("wait 0.25");
		Assert.True(game.windowIsOpen);
		// The storm is shortened to 8 s, and the idle timer is stopped then restarted with both
		// limits at 0.5 s so a strike comes soon; the loops poll every 0.25 s, up to 10 s.
		game.thunderstormDuration = 8f;
		game.StopThunderStormIdle();
		game.thunderstormIdleMin = game.thunderstormIdleMax = 0.5f;
		game.StartThunderStormIdle();
		for (int k = 0; k < 40 && !Triggered("GetScared"); k++) Run("wait 0.25");
		Assert.True(dog.GetBool("IsScared"));
		Assert.True(move.isScared);
		Assert.False(input.dogMoveReady);
		Assert.Equal(game.thunderStorm.transform.position, Find<DogLookAt>("Dog").newLookAtTarget.position);
		Run("wait 1.6");
		// JawType is 2 while scared and back to 0 after ScaredEnd; comfort alone does not end the
		// fear, since isScared stays set.
		Assert.Equal(2f, dog.GetFloat("JawType"));

		Run("tap Dog", "wait 1.6");
		Assert.True(Triggered("ReactionPokeScared"));
		Run("touch Dog", "rub 3", "release");
		Assert.True(Triggered("InteractComfortScared"));
		Assert.False(input.isInteracting);
		Assert.True(move.isScared);

		for (int k = 0; k < 60 && !Logged("animator Dog: enter ScaredEnd"); k++) Run("wait 0.25");
		Assert.False(dog.GetBool("IsScared"));
		Assert.Equal(0f, dog.GetFloat("JawType"));
		Assert.Equal(EmotionClass.emotion.excited, EmotionClass.currentEmotionType);
		Run("wait 1.6");
		Assert.True(input.dogMoveReady);
	}

	[Fact]
	public void AVeryHappyDogHoppingAfterAnItemCanStumbleAndComfortHealsItsInjury()
	{
		RoomIn(2f);
		Run("tap ShelfToggle", "wait 2.5", "touch Football(Clone)", "wait 0.3", "move 0 0.8 -2.5 0.5");
		// Happy 2 is the very happy case; the ball swings between two points 2.4 apart, 0.6 s per
		// move, up to 20 rounds, until GetInjured is entered.
		for (int k = 0; k < 20 && !Logged("animator Dog: enter GetInjured"); k++) Run("move 1.2 1 -1.5 0.6", "move -1.2 1 -1.5 0.6");
		Run("release");
		Assert.True(Logged("animator Dog: enter Stumble"));
		Assert.True(move.isHurt);
		Assert.True(dog.GetBool("IsHurt"));
		DogEffects effects = Find<DogEffects>("Dog");
		Assert.True(effects.dogBumpA.activeSelf || effects.dogBumpB.activeSelf || effects.dogBumpC.activeSelf);
		for (int k = 0; k < 20 && !Logged("animator Dog: enter InjuredLoop"); k++) Run("wait 0.25");

		Run("tap Dog", "wait 1.6");
		Assert.True(Triggered("ReactionPokeInjured"));
		// Comfort clears both hurt flags, hides all three bumps and frees dog input; two seconds
		// later happy has gone from 2 to 1.
		Run("touch Dog", "rub 3", "release", "wait 1");
		Assert.True(Triggered("InteractComfortInjured"));
		Assert.False(move.isHurt);
		Assert.False(dog.GetBool("IsHurt"));
		Assert.False(effects.dogBumpA.activeSelf || effects.dogBumpB.activeSelf || effects.dogBumpC.activeSelf);
		Assert.True(input.dogInputReady);
		Run("wait 2");
		MetersAre(1f, 0f, 0f);
	}
}
