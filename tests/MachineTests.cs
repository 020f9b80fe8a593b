using System.Linq;
using UnityEngine;
using Xunit;

public class MachineTests : PlayerTest
{
	static Animator DogAnimator() { return GameObject.FindWithTag("Player").GetComponent<Animator>(); }

	/// <summary>Turns the dog to face a point, as its turning on the spot would leave it.</summary>
	static void Face(Vector3 point)
	{
		Transform dog = GameObject.FindWithTag("Player").transform;
		Vector3 to = point - dog.position;
		to.y = 0f;
		dog.rotation = Quaternion.LookRotation(to);
	}

	/// <summary>The room, with the bandaid (which the dog leaves alone) tapped off the shelf and landed.</summary>
	static void RoomWithBandaidOut()
	{
		Room();
		Run("tap Bandaid(Clone)", "wait 2");
	}

	/// <summary>Sends the bandaid from a point at a velocity, as a throw would.</summary>
	static Rigidbody Throw(Vector3 from, Vector3 velocity)
	{
		Rigidbody item = GameObject.Find("Bandaid(Clone)").GetComponent<Rigidbody>();
		item.transform.position = from;
		item.transform.rotation = Quaternion.identity;
		item.velocity = velocity;
		return item;
	}

	[Fact]
	public void BalloonsAreKickedByATapADragAndAnItemHitSqueakingOnceAtATime()
	{
		RoomWithBandaidOut();
		RoomBalloons balloons = Find<RoomBalloons>("Balloons");
		Rigidbody[] bodies = { balloons.balloonLeftRigidbody, balloons.balloonMiddleRigidbody, balloons.balloonRightRigidbody };
		void KickedFromRest(params string[] commands)
		{
			Assert.All(bodies, b => Assert.True(b.velocity.magnitude < 0.05f));
			Run(commands);
			Assert.All(bodies, b => Assert.True(b.velocity.magnitude > 0.01f));
		}
		KickedFromRest("tap Balloons", "wait 0.04");
		Assert.Equal(bodies[0].position, balloons.ballonLeftString.positions[1]);
		Assert.Equal(bodies[2].position, balloons.ballonRightString.positions[1]);
		Run("tap Balloons");
		Assert.Equal(1, Count("plays BalloonBump"));
		Run("wait 8");
		KickedFromRest("drag Balloons 1.0 2.6 1.6 0.3", "wait 0.04");
		Assert.Equal(2, Count("plays BalloonBump"));
		Run("wait 8");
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
		float resting = frame.angularVelocity.z;
		Run("drag Frame 1.0 2 2.35 0.3", "wait 0.04");
		Assert.True(frame.angularVelocity.z > resting + 0.01f);
		Run("wait 8");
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
		Assert.True(pot.transform.position.y > pot.spawnPosition.y + 0.05f);
		Run("wait 2");
		// Knocked off the front of the sill, it falls to the floor and is put back.
		pot.transform.position += new Vector3(0f, 0f, -0.4f);
		Run("wait 0.3");
		Assert.True(pot.transform.position.y < pot.spawnPosition.y - 0.2f);
		Run("wait 1");
		Assert.True(Vector3.Distance(pot.spawnPosition, pot.transform.position) < 0.05f);

		// Knocked onto its side and tapped, it is due back in 5 s; out of the open window it waits 10 s instead.
		Run("drag Window -1.6 2.8 2.45 0.5", "wait 2");
		Assert.True(Only<GameSystem>().windowIsOpen);
		pot.transform.rotation = Quaternion.Euler(0f, 0f, 10f);
		Run("tap Pot", "wait 1.5");
		Face(Only<GameSystem>().thunderStormAim.position);
		Throw(pot.roomCollider.bounds.center + new Vector3(0f, 0f, -0.4f), new Vector3(0f, 0f, 5f));
		Run("wait 1");
		Assert.True(body.isKinematic);
		Assert.Contains(DogAnimator().triggerLog, t => t.StartsWith("ReactionLaugh"));
		Run("wait 8");
		Assert.True(body.isKinematic);
		Assert.True(pot.transform.position.z > 2.7f);
		Run("wait 1.5");
		Assert.False(body.isKinematic);
		Assert.True(Vector3.Distance(pot.spawnPosition, pot.transform.position) < 0.3f);
	}
}
