/*
 * Tests that drive the room's machines (balloons, frame, pot, water basin, propeller, sausage
 * machine, socket and water tap) through the player's text commands, such as tap, drag, touch,
 * move, release and wait, and then check physics bodies, animator triggers and bools, particle
 * state and engine log lines. Each test starts from Room() and builds its state by running
 * commands, which advance the simulation by the waited time. The static helpers set up the scene
 * directly instead of through input: RoomWithBandaidOut makes an item exist to throw, Throw places
 * it and sets its speed, and Face turns the dog. TapWhereVisible searches for a point on a
 * collider that a ray from the main camera reaches.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class MachineTests : PlayerTest
{
	static Animator DogAnimator() { return GameObject.FindWithTag("Player").GetComponent<Animator>(); }

	/// <summary>Turns the dog to face a point, as its turning on the spot would leave it.</summary>
	static void Face(Vector3 point)
	{
		Transform dog = GameObject.FindWithTag("Player").transform;
		Vector3 to = point - dog.position;
		// Dropping the height keeps the dog upright, since LookRotation of a vector that points up
		// or down would pitch it.
		to.y = 0f;
		dog.rotation = Quaternion.LookRotation(to);
	}

	/// <summary>The room, with the bandaid (which the dog leaves alone) tapped off the shelf and landed.</summary>
	static void RoomWithBandaidOut()
	{
		Room();
		// The first wait gives the shelf time to open before its item is tapped.
		Run("tap ShelfToggle", "wait 2.5", "tap Bandaid(Clone)", "wait 2");
	}

	/// <summary>Sends the bandaid from a point at a velocity, as a throw would.</summary>
	static Rigidbody Throw(Vector3 from, Vector3 velocity)
	{
		Rigidbody item = GameObject.Find("Bandaid(Clone)").GetComponent<Rigidbody>();
		item.transform.position = from;
		// Resetting the rotation and setting the velocity directly means every throw starts the
		// same way and moves at exactly the given speed, whatever the item was doing before.
		item.transform.rotation = Quaternion.identity;
		item.velocity = velocity;
		return item;
	}

	/// <summary>Taps a collider at its centre or, when the dog is in front of that, at its left or right end, waiting
	/// (up to 10 s) while the dog hides all of it.</summary>
	static void TapWhereVisible(Collider target)
	{
		// The wait runs in the loop's iterator, so it follows each round that finds no visible
		// point: 20 rounds of 0.5 s make the 10 s limit.
		for (int wait = 0; wait < 20; wait++, Run("wait 0.5"))
		{
			Bounds b = target.bounds;
			foreach (float dx in new[] { 0f, -0.8f, 0.8f })
			{
				// dx scales the half-width along world x, so 0 is the centre and ±0.8 is 80% of
				// the way to either end; with extents.x 0.5 the points are 0.4 to the left and
				// right.
				Vector3 p = b.center + new Vector3(b.extents.x * dx, 0f, 0f);
				// The mask 1 << 8 casts against layer 8 only, and the hit must be the target
				// itself, so a nearer layer-8 collider hides that point and the next one is tried.
				if (Physics.Raycast(Camera.main.ScreenPointToRay(Player.ToScreen(p)), out RaycastHit hit, 100f, 1 << 8) && hit.collider == target)
				{
					// Invariant formatting keeps a dot as the decimal point, so the command parses
					// the same under any culture.
					Run(FormattableString.Invariant($"tap {p.x} {p.y} {p.z}"));
					return;
				}
			}
		}
		// Reached only after all 20 rounds have found every point hidden.
		Assert.Fail("the dog hides " + target.name);
	}

	[Fact]
	public void BalloonsAreKickedByATapADragAndAnItemHitSqueakingOnceAtATime()
	{
		RoomWithBandaidOut();
		RoomBalloons balloons = Find<RoomBalloons>("Balloons");
		Rigidbody[] bodies = { balloons.balloonLeftRigidbody, balloons.balloonMiddleRigidbody, balloons.balloonRightRigidbody };
		// A balloon counts as at rest below 0.05 and as kicked above 0.01, and all three must
		// move, so one kick must reach the whole group.
		void KickedFromRest(params string[] commands)
		{
			Assert.All(bodies, b => Assert.True(b.velocity.magnitude < 0.05f));
			Run(commands);
			Assert.All(bodies, b => Assert.True(b.velocity.magnitude > 0.01f));
		}
		KickedFromRest("tap Balloons", "wait 0.04");
		// Point 1 of each string follows its balloon's body, so the strings are checked to move
		// with the balloons.
		Assert.Equal(bodies[0].position, balloons.ballonLeftString.positions[1]);
		Assert.Equal(bodies[2].position, balloons.ballonRightString.positions[1]);
		// A second tap right after the first adds no BalloonBump, because a squeak plays only once
		// at a time.
		Run("tap Balloons");
		Assert.Equal(1, Count("plays BalloonBump"));
		// Eight seconds let the balloons come back to rest, so the next KickedFromRest check
		// starts from still bodies.
		Run("wait 8");
		KickedFromRest("drag Balloons 1.0 2.6 1.6 0.3", "wait 0.04");
		Assert.Equal(2, Count("plays BalloonBump"));
		Run("wait 8");
		// At 6 units per second, the 0.1 s wait carries the item 0.6 units along z, from 0.9 to
		// about 1.5, into the balloons.
		Throw(new Vector3(1.6f, 2.6f, 0.9f), new Vector3(0f, 0f, 6f));
		KickedFromRest("wait 0.1");
		Assert.Equal(3, Count("plays BalloonBump"));
	}

	[Fact]
	public void FrameSwingsOnATapOrAReleaseAndAHardItemHitMakesTheFacingDogLaugh()
	{
		RoomWithBandaidOut();
		Rigidbody frame = Find<Rigidbody>("Frame");
		Run("tap Frame", "wait 0.04");
		Assert.True(frame.angularVelocity.z > 0.01f);
		Run("wait 8");
		// The rest value is recorded because the frame may not be fully still after 8 s, so the
		// drag must add 0.01 to it.
		float resting = frame.angularVelocity.z;
		Run("drag Frame 1.0 2 2.35 0.3", "wait 0.04");
		Assert.True(frame.angularVelocity.z > resting + 0.01f);
		Run("wait 8");
		// The dog is turned to the frame first, since only a dog facing it laughs; the item starts
		// 0.5 in front of and 0.1 below the frame and at 6 per second reaches it in about 0.08 s.
		Face(frame.position);
		Throw(frame.position + new Vector3(0f, -0.1f, -0.5f), new Vector3(0f, 0f, 6f));
		Run("wait 0.3");
		Assert.Contains(DogAnimator().triggerLog, t => t.StartsWith("ReactionLaugh"));
		Assert.True(Logged("Frame plays FrameImpact"));
	}

	[Fact]
	public void PotHopsOnATapAndComesBackFromTheFloorAndTenSecondsAfterLeavingByTheOpenWindow()
	{
		RoomWithBandaidOut();
		RoomPot pot = Find<RoomPot>("Pot");
		Rigidbody body = pot.GetComponent<Rigidbody>();
		Run("tap Pot", "wait 0.1");
		// A tap must lift the pot more than 0.05 above its spawn point within 0.1 s.
		Assert.True(pot.transform.position.y > pot.spawnPosition.y + 0.05f);
		Run("wait 2");
		// Knocked off the front of the sill, it falls to the floor and is put back.
		pot.transform.position += new Vector3(0f, 0f, -0.4f);
		Run("wait 0.3");
		// More than 0.2 below the spawn height means it fell off the sill, and a second later it
		// must be back within 0.05 of that point.
		Assert.True(pot.transform.position.y < pot.spawnPosition.y - 0.2f);
		Run("wait 1");
		Assert.True(Vector3.Distance(pot.spawnPosition, pot.transform.position) < 0.05f);

		// Knocked onto its side and tapped, it is due back in 5 s; out of the open window it waits 10 s instead.
		Run("drag Window -1.6 2.8 2.45 0.5", "wait 2");
		// The drag must have left the window open, or the pot thrown below would not leave the
		// room.
		Assert.True(Only<GameSystem>().windowIsOpen);
		pot.transform.rotation = Quaternion.Euler(0f, 0f, 10f);
		Run("tap Pot", "wait 1.5");
		Face(Only<GameSystem>().thunderStormAim.position);
		// Thrown from 0.4 in front of the pot toward +z at 5 per second, the pot is knocked out
		// through the window.
		Throw(pot.roomCollider.bounds.center + new Vector3(0f, 0f, -0.4f), new Vector3(0f, 0f, 5f));
		Run("wait 1");
		Assert.True(body.isKinematic);
		Assert.Contains(DogAnimator().triggerLog, t => t.StartsWith("ReactionLaugh"));
		// By 9 s after the throw the pot is still kinematic and outside (z beyond 2.7); by 10.5 s
		// it has been put back and is physical again, so the return comes at 10 s and not at the 5
		// s it was due after the tap.
		Run("wait 8");
		Assert.True(body.isKinematic);
		Assert.True(pot.transform.position.z > 2.7f);
		Run("wait 1.5");
		Assert.False(body.isKinematic);
		Assert.True(Vector3.Distance(pot.spawnPosition, pot.transform.position) < 0.3f);
		// Ten seconds more show that it stays at its spawn point once back.
		Run("wait 10");
		Assert.True(Vector3.Distance(pot.spawnPosition, pot.transform.position) < 0.3f);
	}

	[Fact]
	public void BasinWaterSettlesAtTheLowerLevelWhenAnItemSplashesWhileItRises()
	{
		RoomWithBandaidOut();
		RoomWaterbasin basin = Find<RoomWaterbasin>("WaterBasin");
		Run("tap WaterTap");
		// Polls in 0.02 s steps, for at most 3 s, until the level reaches 1, so the splash below
		// lands while the water is still rising.
		for (int i = 0; i < 150 && basin.waterLevel < 1; i++) Run("wait 0.02");
		// Dropped at 4 per second from just above the basin, the item splashes into the water.
		Throw(new Vector3(-0.6f, 0.6f, 2f), new Vector3(0f, -4f, 0f));
		Run("wait 1");
		// After the splash the basin is back at level 0, with the water mesh at its lower local
		// height of -0.021.
		Assert.Equal(0, basin.waterLevel);
		Assert.Equal(-0.021f, basin.water.localPosition.y);
	}

	[Fact]
	public void PropellerSpunPastFifteenRunsFiveSecondsAndCallsTheDogWhichPlaysAndDries()
	{
		Room();
		RoomPropeller propeller = Find<RoomPropeller>("Propeller");
		Animator stand = propeller.propellerAnimator;
		// The dog is made wet first, so that playing by the propeller can be seen to dry it.
		Only<DogEffects>().ToggleWetParticle(true);
		Run("drag Propeller 2.4 0.85 1 0.3", "wait 0.1");
		Assert.True(propeller.isOn);
		Assert.True(stand.GetBool("Running"));
		Assert.True(propeller.propellerAirParticle.isPlaying);
		Assert.True(Logged("Propeller plays PropellerStart"));
		Run("wait 0.5");
		// Half a second after the start sound, the source has moved on to the looping clip.
		Assert.Same(propeller.loopClip, propeller.propellerAudioSource.clip);
		Assert.True(propeller.propellerAudioSource.loop);

		Run("tap Propeller", "wait 2.5");
		Assert.Equal(ActivityClass.roomActivityType.propeller, Only<GameSystem>().currentRoomActivityType);
		Assert.Contains("PlayPropeller", DogAnimator().triggerLog);
		Assert.True(DogAnimator().GetBool("PlayPropellerIsOn"));
		// By now 6.1 s have passed since the drag (0.1 + 0.5 + 2.5 + 3), past the five seconds the
		// propeller runs, so it has stopped.
		Run("wait 3");
		Assert.False(propeller.isOn);
		Assert.False(stand.GetBool("Running"));
		Assert.False(propeller.propellerAirParticle.isPlaying);
		Assert.Same(propeller.stopClip, propeller.propellerAudioSource.clip);
		Assert.False(Only<DogMovement>().isWet);
		Assert.Contains("ReactionShakeOffWater", DogAnimator().triggerLog);
		Assert.Equal(ActivityClass.roomActivityType.none, Only<GameSystem>().currentRoomActivityType);
	}

	[Fact]
	public void SausageMachineFiresOnATapReloadsFromTheDropperAndFiresAnItemFedIntoTheFunnel()
	{
		Room();
		Run("tap SausageMachine", "wait 0.5");
		Assert.True(Logged("animator SausageMachine: enter FireRight"));
		Assert.True(Logged("particles: FireRightParticle play"));
		Assert.True(Logged("SausageMachine plays MachineFire"));
		// Exactly one sausage exists after the first shot.
		Assert.Single(Engine.AllComponents<ItemSausage>());
		Run("wait 3");
		// Within 3 s the dog has gone for the fired sausage and eaten it.
		Assert.Contains(DogAnimator().triggerLog, t => t.StartsWith("PlayEat"));

		// The dropper reloads the machine, which then fires from its left side.
		Run("tap SausageDropper", "wait 2.5");
		Assert.True(Logged("animator SausageMachine: enter Reload"));
		Assert.True(Logged("animator SausageMachine: enter FireLeft"));
		Assert.True(Logged("particles: FireLeftParticle play"));

		// A squeaky toy held over the funnel stays in the hand; released, it drops in and is fired once into the room.
		Run("tap ShelfToggle", "wait 2.5", "touch SqueakyToy(Clone)", "move 0 2.9 2.2", "move 3 2.9 2.2", "move 3 2.6 2.2", "wait 1");
		// FunnelSuck must not be logged while the toy is still held over the funnel.
		Assert.False(Logged("SausageMachine plays FunnelSuck"));
		Run("release", "wait 3");
		Assert.True(Logged("SausageMachine plays FunnelSuck"));
		// Three effects are counted: the right and left shots above and the shot that fires the
		// toy.
		Assert.Equal(3, Count("SausageMachine plays MachineFireEffect"));
		// The fired toy has left the shelf and lies in the room, past x 2.5 and in front of z 1.
		Assert.Contains(Engine.AllComponents<ItemSqueakyToy>(), t => !t.onShelf && t.transform.position.x > 2.5f && t.transform.position.z < 1f);
		Run("wait 2");
		// Two seconds later there is still one FunnelSuck, so the toy went through the funnel only
		// once.
		Assert.Equal(1, Count("SausageMachine plays FunnelSuck"));
	}

	[Fact]
	public void SocketTapMakesTheDogFacingTheCameraRefuseAndItHintsWhileTheHairDryerLooksForIt()
	{
		Room();
		// A dog facing world forward does not refuse the socket tap; one facing the camera does.
		Face(GameObject.FindWithTag("Player").transform.position + Vector3.forward);
		Run("tap Socket", "wait 0.1");
		Assert.DoesNotContain("ReactionRefuse", DogAnimator().triggerLog);
		Face(Camera.main.transform.position);
		Run("tap Socket", "wait 0.1");
		Assert.Contains("ReactionRefuse", DogAnimator().triggerLog);

		SoundSystem sound = Only<SoundSystem>();
		Run("tap ShelfToggle", "wait 2.5", "touch HairDryerHead", "move 0 1.5 2.2");
		// Clearing the log means Logged below sees only lines written while the hair dryer waits.
		Engine.Lines.Clear();
		Run("wait 3.1");
		// After 3.1 s with the dryer held near the socket, the hint clip is on the effect track.
		Assert.Same(sound.hintClip, sound.effectTrack.clip);
		Assert.True(Logged("Effects plays Hint"));
	}

	[Fact]
	public void WaterTapFillsTheBasinFromWhichAThirstyDogDrinksAndAtWhichItBarksWhenEmpty()
	{
		Room();
		RoomWaterTap tap = Find<RoomWaterTap>("WaterTap");
		RoomWaterbasin basin = Find<RoomWaterbasin>("WaterBasin");
		DogMovement dog = Only<DogMovement>();
		Run("tap WaterBasin", "wait 0.1");
		// Tapping the basin while it is empty makes the dog refuse.
		Assert.Contains("ReactionRefuse", DogAnimator().triggerLog);

		// Feeding the dog here is what sets it going to the basin below; its thirstyCount is back
		// to 0 after it drinks.
		dog.EatCount();
		// The dog walks up to the empty basin, turns to the tap and barks at it.
		Run("wait 2");
		TapWhereVisible(basin.roomCollider);
		Run("wait 4");
		TapWhereVisible(basin.roomCollider);
		Run("wait 2");
		TapWhereVisible(basin.roomCollider);
		Run("wait 0.1");
		Assert.Contains(DogAnimator().triggerLog, t => t.StartsWith("ReactionBark"));

		Run("wait 2", "drag WaterTap -0.6 1.2 2.35 0.3");
		// Dragging the tap opens it, which sets the animator's Open bool and shows the flowing
		// water.
		Assert.True(tap.tapOpen);
		Assert.True(Find<Animator>("WaterTap").GetBool("Open"));
		Assert.True(tap.waterFlowing.activeSelf);
		Run("wait 4.1");
		// After 4.1 s open, the basin has reached level 2; closing the tap leaves it there.
		Assert.Equal(2, basin.waterLevel);
		Run("drag WaterTap -0.6 0.4 2.35 0.3", "wait 3");
		Assert.False(tap.tapOpen);
		Assert.False(tap.waterFlowing.activeSelf);
		Assert.Equal(2, basin.waterLevel);
		// A tap alone fills the basin from level 2 to 5 within 6.2 s, and the tap shuts itself
		// within 2 s more.
		Run("tap WaterTap", "wait 6.2");
		Assert.Equal(5, basin.waterLevel);
		Run("wait 2");
		Assert.False(tap.tapOpen);

		// From across the room, the fed dog walks to the filled basin and drinks.
		Run("tap 1.5 0 -1.5", "wait 4");
		TapWhereVisible(basin.roomCollider);
		Run("wait 6");
		Assert.Contains("PlayDrinkWater", DogAnimator().triggerLog);
		// One drink takes the level from 5 down to 4.
		Assert.Equal(4, basin.waterLevel);
		Assert.Equal(0, dog.thirstyCount);

		// Fed again, a sad, tired, angry or very sad dog refuses the drink.
		dog.EatCount();
		// Each case gives the tired, sad and angry values for Meters, with the refusal that the
		// trigger name must end with.
		foreach (var (tired, sad, angry, refusal) in new[] { (0f, 1.2f, 0f, "Sad"), (2f, 0f, 0f, "Indifferent"), (0f, 0f, 1.2f, "Angry"), (0f, 2f, 0f, "VerySad") })
		{
			Meters(1f, tired, sad, angry);
			Run("wait 4");
			// Polls in 0.5 s steps, for at most 20 s, until the dog takes input again after the
			// previous case.
			for (int i = 0; i < 40 && !Only<InputSystem>().dogInputReady; i++) Run("wait 0.5");
			TapWhereVisible(basin.roomCollider);
			Run("wait 0.1");
			Assert.Contains("ReactionRefuse" + refusal, DogAnimator().triggerLog);
			// The level stays at 4, so a refused drink takes no water.
			Assert.Equal(4, basin.waterLevel);
		}
	}
}
