using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>More toys from the shelf: bandaid, hair dryer, helmet and pirate hat, airplane.</summary>
public class ToyTests2 : PlayerTest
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
		EmotionSystem.happyMeter = happy;
		EmotionSystem.tiredMeter = tired;
		EmotionSystem.sadMeter = sad;
		EmotionSystem.angryMeter = angry;
		Only<EmotionSystem>().CheckForEmotionChange();
		Run("wait 3");
		return game;
	}

	/// <summary>A very happy dog hopping after the football stumbles and lies injured.</summary>
	static void Injure()
	{
		RoomIn(2f);
		Run("touch Football(Clone)", "wait 0.3", "move 0 0.8 -2.5 0.5");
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

		// The plug dragged just above the socket snaps in; left alone, the head scares the dog away.
		Run("touch HairDryerPlug", "move 0.4 0.6 2.2 1");
		Assert.True(game.hairDryerPluggedIn);
		Assert.Equal(socket, GameObject.Find("HairDryerPlug").transform.position);
		Assert.True(dryer.GetBool("HairdryerOn"));
		Run("release", "wait 2.5");
		Assert.True(Logged("hairDryerMainAudio plays audioLoop"));
		Assert.True(move.isScared);
		Assert.True(animator.GetBool("IsScared"));
		Assert.True(Vector3.Distance(GameObject.Find("ScaredPosition").transform.position, dog.transform.position) < 0.3f);
		Run("wait 3.5");
		Assert.False(head.pluggedIn);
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
}
