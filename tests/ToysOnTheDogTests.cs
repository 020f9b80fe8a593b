using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The toys used on the dog: bandaid, hair dryer, helmet and pirate hat.</summary>
public class ToysOnTheDogTests : PlayerTest
{
	static GameObject dog { get { return GameObject.FindWithTag("Player"); } }

	static Animator animator { get { return dog.GetComponent<Animator>(); } }

	static DogMovement move { get { return dog.GetComponent<DogMovement>(); } }

	static bool Triggered(string trigger) { return animator.triggerLog.Any(t => t == trigger); }

	/// <summary>Starts in the room with the dog in the mood its meters give.</summary>
	static GameSystem RoomIn(float happy, float tired = 0f, float sad = 0f, float angry = 0f)
	{
		PlayerPrefs.DeleteAll();
		GameSystem game = Room();
		Mood(happy, tired, sad, angry);
		return game;
	}

	/// <summary>A very happy dog hopping after the football stumbles and lies injured.</summary>
	static void Injure()
	{
		RoomIn(2f);
		Run("tap ShelfToggle", "wait 2.5", "touch Football(Clone)", "wait 0.3", "move 0 0.8 -2.5 0.5");
		for (int k = 0; k < 20 && !Logged("animator Dog: enter GetInjured"); k++) Run("move 1.2 1 -1.5 0.6", "move -1.2 1 -1.5 0.6");
		Run("release");
		for (int k = 0; k < 20 && !Logged("animator Dog: enter InjuredLoop"); k++) Run("wait 0.25");
		Assert.True(move.isHurt);
	}

	/// <summary>Takes an item off the lowered shelf to the side of the shelf, held.</summary>
	static GameObject Take(string name)
	{
		Run("tap ShelfToggle", "wait 2");
		GameObject item = GameObject.Find(name + "(Clone)");
		Run("touch " + item.name, "move -1.5 1.2 -1.8 0.3");
		return item;
	}

	[Fact]
	public void BandaidDroppedOnAnInjuredDogSticksOnTheBumpAndHealsItADogNotHurtRefusesIt()
	{
		Injure();
		DogEffects effects = dog.GetComponent<DogEffects>();
		Assert.True(effects.dogBumpA.activeSelf || effects.dogBumpB.activeSelf || effects.dogBumpC.activeSelf);
		GameObject bandaid = Take("Bandaid");
		Run("move Dog 0.5", "wait 1.5", "release", "wait 1");
		Assert.False(effects.dogBumpA.activeSelf || effects.dogBumpB.activeSelf || effects.dogBumpC.activeSelf);
		Assert.True(move.isHurt);
		Run("wait 4");
		Assert.True(Triggered("InteractBandaid"));
		Assert.False(move.isHurt);
		Assert.False(animator.GetBool("IsHurt"));
		Assert.StartsWith("BandaidPosition", bandaid.transform.parent.name);
		Assert.True(Logged("bandaidAudioSource plays bandaidSuccessClip"));

		// A dog that is not hurt refuses it, and it falls.
		RoomIn(1f);
		bandaid = Take("Bandaid");
		Run("move Dog 0.5", "wait 1.5", "release", "wait 2");
		Assert.True(Triggered("ReactionRefuse"));
		Assert.Null(bandaid.transform.parent);
		Assert.False(bandaid.GetComponent<Rigidbody>().isKinematic);
		Assert.True(bandaid.transform.position.y < 0.3f);
	}

	[Fact]
	public void HairDryerPluggedInScaresTheDogUntilItUnplugsItselfDriesAWetDogWhenHeldAndUnplugsWhenPulledAway()
	{
		GameSystem game = RoomIn(1f);
		Run("tap ShelfToggle", "wait 2", "tap Waterballoon(Clone)", "wait 3");
		Assert.True(move.isWet);
		Run("tap ShelfToggle", "wait 2", "touch HairDryerHead", "move 1 1 -1.5 0.5", "release", "wait 2");
		ItemHairDryerHead head = Find<ItemHairDryerHead>("HairDryerHead");
		Animator dryer = head.GetComponent<Animator>();
		Vector3 socket = GameObject.Find("Socket").transform.position;

		// The plug dragged just above the socket snaps in; left alone, the head scares the dog near it away.
		dog.transform.position = new Vector3(0.8f, 0f, -1.2f);
		Run("touch HairDryerPlug", "move 0.4 0.6 2.2 1");
		Assert.True(game.hairDryerPluggedIn);
		Assert.Equal(socket, GameObject.Find("HairDryerPlug").transform.position);
		Assert.True(dryer.GetBool("HairdryerOn"));
		Run("release", "wait 2.5");
		Assert.True(Logged("hairDryerMainAudio plays audioLoop"));
		Assert.True(Logged("dogAudio plays dogSurprised03"));
		Assert.True(move.isScared);
		Assert.True(animator.GetBool("IsScared"));
		Assert.True(Vector3.Distance(GameObject.Find("ScaredPosition").transform.position, dog.transform.position) < 0.3f);
		Run("wait 1.5");
		Assert.True(Only<HintSystem>().hairdryerIsHinting);
		Run("wait 2");
		Assert.False(head.pluggedIn);
		Assert.False(Only<HintSystem>().hairdryerIsHinting);
		Assert.False(game.hairDryerPluggedIn);
		Assert.False(dryer.GetBool("HairdryerOn"));
		Assert.True(Logged("hairDryerMainAudio plays audioEnd"));
		Assert.False(move.isScared);

		// Plugged in again and held over the wet dog, it dries it.
		Run("touch HairDryerPlug", "move 0.4 0.6 2.2 1", "release", "wait 0.5", "touch HairDryerHead", "wait 1");
		Assert.True(head.pluggedIn);
		Run("move Dog 0.5", "wait 3", "move Dog 0.3", "rub 4");
		Assert.True(Triggered("InteractHairdryer"));
		Assert.True(Logged("Dog: enter HairdryerThanks"));
		Assert.False(move.isWet);
		Assert.True(head.pluggedIn);

		// Pulled away to the left, it unplugs and the drying stops.
		Run("move -2 1 -1.5 0.5");
		Assert.False(head.pluggedIn);
		Assert.False(game.hairDryerPluggedIn);
		Assert.False(Only<InputSystem>().holdItemInteraction);
		Assert.False(Only<InputSystem>().isInteracting);
		Run("release");
	}

	[Fact]
	public void HairDryerTakenUpAsItsScareCutsTheWalkToThePropellerEndsBothActivitiesWhenPulledAway()
	{
		GameSystem game = Room();
		Run("tap ShelfToggle", "wait 2", "touch HairDryerHead", "move 1 1 -1.5 0.5", "release", "wait 2");
		// The dog called by the spinning propeller is scared off by the plugged-in hair dryer, which is taken up meanwhile.
		Run("drag Propeller 2.4 0.85 1 0.3", "wait 0.1", "tap Propeller", "wait 0.3");
		Run("touch HairDryerPlug", "move 0.4 0.6 2.2 1", "release", "wait 0.2", "touch HairDryerHead", "wait 0.3");
		Assert.True(move.hasActivity && move.hasRoomActivity);
		Run("move -2 1 -1.5 0.5", "release");
		Assert.False(move.hasRoomActivity);
		Assert.Equal(ActivityClass.roomActivityType.none, game.currentRoomActivityType);
	}

	/// <summary>Takes the item off the shelf, holds it over the dog and lets go there.</summary>
	static GameObject DropOnDog(string name)
	{
		GameObject item = Take(name);
		Run("move Dog 0.5", "wait 1", "release", "wait 3");
		return item;
	}

	[Fact]
	public void HelmetAndPirateHatGoOnAWillingDogsHeadTheHelmetShieldsAndSpinsAndOtherMoodsRefuse()
	{
		RoomIn(1f);
		ItemHelmet helmet = DropOnDog("Helmet").GetComponent<ItemHelmet>();
		Assert.True(Triggered("PlayHelmet"));
		Assert.True(move.hasHelmet);
		Assert.Equal(1f, animator.GetLayerWeight(6));
		Assert.Same(GameObject.FindWithTag("HelmetPosition").transform, helmet.transform.parent);

		// Its propeller spins up as the dog walks.
		Quaternion still = helmet.propeller.transform.localRotation;
		Run("tap 1.5 0 -2", "wait 0.5");
		Assert.True(helmet.helmetPropeller);
		Assert.NotEqual(still, helmet.propeller.transform.localRotation);
		Run("wait 2");
		Assert.False(helmet.helmetPropeller);

		// A ball thrown at the head bounces off without hurting.
		Run("tap ShelfToggle", "wait 2.5", "touch Football(Clone)", "wait 0.3", "move 1 0.8 -2 0.4", "wait 1.3", "release", "wait 0.1");
		Rigidbody ball = Find<Rigidbody>("Football(Clone)");
		Vector3 head = GameObject.FindWithTag("PlayerHead").transform.position;
		ball.position = head + new Vector3(0.9f, 0f, 0f);
		ball.velocity = new Vector3(-8f, 0f, 0f);
		Run("wait 0.3");
		Assert.True(ball.velocity.x > 0f);
		Assert.DoesNotContain(animator.triggerLog, t => t.StartsWith("ReactionHit"));
		Assert.True(move.hasHelmet);

		// Picked up (on its top, above the dog's own box) once the dog is free, it comes off.
		for (int k = 0; k < 30 && (move.isMoving || !Only<InputSystem>().dogInputReady); k++) Run("wait 0.5");
		Vector3 top = helmet.transform.position + new Vector3(0f, 0.1f, 0f);
		Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "touch {0} {1} {2}", top.x, top.y, top.z), "wait 0.3", "move 0 1.2 -1.8 0.3");
		Assert.False(helmet.pluggedIn);
		Assert.False(move.hasHelmet);
		Assert.Equal(0f, animator.GetLayerWeight(6));
		Run("release");

		RoomIn(0.2f);
		Assert.Equal(EmotionClass.emotion.indifferent, EmotionClass.currentEmotionType);
		GameObject hat = DropOnDog("PirateHat");
		Assert.True(Triggered("PlayHelmet"));
		Assert.True(move.hasHat);
		Assert.Equal(1f, animator.GetLayerWeight(8));
		Assert.Same(GameObject.FindWithTag("PirateHatPosition").transform, hat.transform.parent);

		foreach (var (item, sad, tired) in new[] { ("Helmet", 1.2f, 0f), ("PirateHat", 1.9f, 0f), ("Helmet", 0f, 1.9f) })
		{
			RoomIn(0.5f, tired, sad);
			DropOnDog(item);
			Assert.Contains(animator.triggerLog, t => t.StartsWith("ReactionRefuse"));
			Assert.False(move.hasHelmet || move.hasHat);
			Assert.DoesNotContain("PlayHelmet", animator.triggerLog);
		}
	}
}
