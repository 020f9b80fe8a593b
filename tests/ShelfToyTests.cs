using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The shelf and the toys thrown in the room: each job run with touches in the play room.</summary>
public class ShelfToyTests : PlayerTest
{
	static Transform Dog => GameObject.FindWithTag("Player").transform;
	static DogMovement Move => Only<DogMovement>();

	/// <summary>Sets the mood and waits until its change has ended.</summary>
	static new void Mood(float happy, float tired, float sad, float angry)
	{
		PlayerTest.Mood(happy, tired, sad, angry);
		Until(() => !Move.hasEmotionChange, 3f);
	}

	static Vector2 Screen(Vector3 world) { return Player.ToScreen(world); }

	/// <summary>Runs the game in steps of 0.1 s until a condition holds, at most for the given time.</summary>
	static void Until(System.Func<bool> done, float seconds)
	{
		for (float t = 0f; t < seconds && !done(); t += 0.1f) Run("wait 0.1");
	}

	/// <summary>The angle between the dog's facing and a point, on the floor plane.</summary>
	static float Facing(Vector3 point)
	{
		Vector3 to = point - Dog.position;
		to.y = 0f;
		return Vector3.Angle(Dog.forward, to);
	}

	[Fact]
	public void ShelfGoesDownForTheDogOrByTapAndDragShakesRestocksAndTakesItemsBack()
	{
		// The first time, the hint check lets the idle dog lower the shelf after 10 s.
		Room();
		ShelfSystem shelf = Only<ShelfSystem>();
		Animator shelfAnimator = shelf.GetComponent<Animator>();
		Run("wait 8.5");
		Assert.False(shelf.shelfFirstTimeGoDown);
		Run("wait 1");
		Assert.True(shelf.shelfFirstTimeGoDown);
		Run("wait 8");
		Assert.Contains("ShelfGoDown", shelfAnimator.triggerLog);
		Assert.False(shelf.shelfUp);
		Assert.False(shelf.shelfFirstTimeGoDown);

		PlayerPrefs.DeleteAll(); // a first session again
		Room();
		shelf = Only<ShelfSystem>();
		shelfAnimator = shelf.GetComponent<Animator>();
		InputSystem input = Only<InputSystem>();
		Animator cover = Find<Animator>("Cover");

		// Dragging the shelf down moves ShelfPosition with the finger; released, it comes down.
		Run("touch ShelfToggle", "move -2.7 2 -1.6 0.3");
		Assert.InRange(shelfAnimator.GetFloat("ShelfPosition"), 0.05f, 0.95f);
		Run("release", "wait 2.5");
		Assert.Contains("ShelfGoDown", shelfAnimator.triggerLog);
		Assert.False(shelf.shelfUp);
		Assert.True(input.shelfInputReady);
		Assert.True(cover.GetBool("CoverUp"));
		Assert.InRange(Facing(shelf.shelfFloor.position), 0f, 20f);
		// Dragged up, it goes up.
		Run("touch ShelfToggle", "move -2.7 3.5 -1.6 0.3", "release", "wait 2.5");
		Assert.Equal("ShelfGoUp", shelfAnimator.triggerLog.Last());
		Assert.True(shelf.shelfUp);
		Assert.False(cover.GetBool("CoverUp"));

		// A tap lowers it, a second tap raises it.
		Run("tap ShelfToggle", "wait 2.5");
		Assert.False(shelf.shelfUp);
		Assert.True(input.shelfInputReady);
		Assert.True(cover.GetBool("CoverUp"));
		string stickSpot = At(shelf.shelfItemList[6]);
		Run("tap ShelfToggle", "wait 2.5");
		Assert.True(shelf.shelfUp);
		// Raised, its items are out of reach: a tap where the stick was takes nothing.
		Run("tap " + stickSpot, "wait 0.1");
		Assert.True(shelf.shelfUp);
		Assert.True(shelf.shelfItemList[6].GetComponent<ItemClass>().onShelf);
		Run("tap ShelfToggle", "wait 2.5");

		// Swiping a plane shakes the planes.
		Animator[] planes = shelf.shelfPlanesAnimators;
		foreach (Animator plane in planes) plane.triggerLog.Clear();
		Run("touch ShelfPlane1", "move ShelfPlane3 0.1", "release", "wait 2");
		Assert.All(planes, plane => Assert.NotEmpty(plane.triggerLog));

		// Taking an item raises the shelf and its slot is restocked within 5 s.
		GameObject stick = shelf.shelfItemList[6];
		Run("tap Stick(Clone)", "wait 0.1");
		Assert.Equal("ShelfGoUp", shelfAnimator.triggerLog.Last());
		Assert.Null(shelf.shelfItemList[6]);
		Run("wait 5");
		Assert.NotNull(shelf.shelfItemList[6]);
		Assert.NotSame(stick, shelf.shelfItemList[6]);

		// A football taken by hold and drag, held up at the shelf, lowers it again; dropped on its return zone it
		// flies back to the shelf and is gone there.
		Run("tap ShelfToggle", "wait 2.5");
		GameObject ball = shelf.shelfItemList[11];
		Run("touch Football(Clone)", "move -1.5 1.3 -1.6 0.2", "wait 0.5");
		Assert.Same(ball, input.grabbedRigidbody.gameObject);
		Assert.True(shelf.shelfUp);
		Run("move -2.7 2.6 -1.6 0.3", "wait 2.5");
		Assert.False(shelf.shelfUp);
		Run("release", "wait 0.1");
		Assert.True(ball != null);
		Run("wait 1.5");
		Assert.True(ball == null);
		Assert.True(Logged("returnEffectParticle play"));
	}

	[Fact]
	public void HeldItemFollowsTheFingerThrownItFliesLandsSleepsAndIsGoneAfterItsIdleTime()
	{
		Room();
		Mood(0.6f, 2f, 0f, 0f);
		Assert.Equal(EmotionClass.emotion.tired, EmotionClass.currentEmotionType);
		InputSystem input = Only<InputSystem>();
		Run("tap ShelfToggle", "wait 2.5");
		ItemFootball ball = Find<ItemFootball>("Football(Clone)");
		Run("touch Football(Clone)", "move 0.6 0.5 -2 0.5", "wait 1");
		Assert.Same(ball.gameObject, input.grabbedRigidbody.gameObject);
		Assert.InRange(Vector2.Distance(Screen(ball.transform.position), Screen(new Vector3(0.6f, 0.5f, -2f))), 0f, 20f);
		Run("move 1.2 0.5 -2 0.5", "wait 1");
		Assert.InRange(Vector2.Distance(Screen(ball.transform.position), Screen(new Vector3(1.2f, 0.5f, -2f))), 0f, 20f);
		Rigidbody body = ball.GetComponent<Rigidbody>();
		Run("release", "wait 0.02");
		Assert.Null(input.grabbedRigidbody);
		Assert.True(body.velocity.y > 2f && body.velocity.z < -0.5f);
		Run("wait 4");
		Assert.InRange(ball.transform.position.y, 0f, 0.2f);
		Assert.True(body.IsSleeping());
		Assert.True(ball.isIdle);
		Run("wait " + (ball.idleTime - 4f));
		Assert.True(ball != null);
		Run("wait 4");
		Assert.True(ball == null);
	}

	[Fact]
	public void BouncingBallIsFollowedByAHappyDogThatGivesUpBouncesWithStarsAndComesBackThroughTheWindow()
	{
		// An indifferent dog cheers up at a ball tapped on the shelf and follows it, then gives up after 6 s.
		Room();
		Mood(0.2f, 0f, 0f, 0f);
		Assert.Equal(EmotionClass.emotion.indifferent, EmotionClass.currentEmotionType);
		GameSystem game = Only<GameSystem>();
		Run("tap ShelfToggle", "wait 2.5");
		ItemBouncingBall ball = Find<ItemBouncingBall>("BouncingBall(Clone)");
		Animator art = ball.bouncingBallAnimator;
		Run("tap BouncingBall(Clone)", "wait 0.5");
		Assert.True(Move.isFollowing);
		Assert.Same(ball.transform, Move.followTransform);
		Assert.Same(ball.gameObject, game.currentActivity);
		Run("wait 2.5");
		Assert.Equal(EmotionClass.emotion.excited, EmotionClass.currentEmotionType);
		Assert.Contains("ImpactDown", art.triggerLog);
		Assert.True(Logged("starsParticle play"));
		Run("wait 2");
		Assert.True(Move.isFollowing);
		Run("wait 3.5");
		Assert.False(Move.isFollowing);
		Assert.Null(game.currentActivity);
		Assert.True(art.GetBool("Sleeping"));

		// Tapped on the floor it bounces up again (Velocity) and the dog follows it.
		Run("tap BouncingBall(Clone)", "wait 0.1");
		Assert.False(art.GetBool("Sleeping"));
		Assert.True(art.GetFloat("Velocity") > 0f);
		Assert.Same(ball.transform, Move.followTransform);
		Run("wait 7");

		// Thrown out of the open window, the followed ball takes the dog out after it, and the dog brings it back.
		Run("drag Window -1.6 2.3 2.45 1", "wait 1");
		Assert.True(game.windowIsOpen);
		Run("tap ShelfToggle", "wait 2.5");
		ball = Only<ShelfSystem>().shelfItemList[4].GetComponent<ItemBouncingBall>();
		Run("touch " + At(ball.gameObject), "move -1.6 0.45 0 0.5", "wait 1.5", "move -1.6 1.5 2.2 0.06", "release", "wait 1");
		Assert.True(Move.isJumpingOutWindow);
		Run("wait 5");
		Animator dog = Dog.GetComponent<Animator>();
		Assert.Contains("PlayWindowJumpOut", dog.triggerLog);
		CameraSystem view = Only<CameraSystem>();
		Assert.True(view.specialCamera); // the window camera
		Assert.Equal(view.zoomWindowFov, Camera.main.fieldOfView, 1);
		Run("wait 6");
		Assert.False(Move.isJumpingOutWindow);
		Assert.False(view.specialCamera);
		Assert.True(ball != null && ball.transform.position.z < 2.4f);
		// Thrown back in from the room's right side, it comes to rest in the room, where a tap sends the dog after it.
		Run("wait 4");
		Assert.True(ball != null && ball.transform.position.y > -0.1f && ball.transform.position.y < 1f);
		// It lies behind the radio, so it is rolled into view first.
		ball.transform.position = new Vector3(1.5f, ball.transform.position.y, -1f);
		Run("tap " + At(ball.gameObject), "wait 0.5");
		Assert.Same(ball.transform, Move.followTransform);
	}

	[Fact]
	public void FootballIsPlayedHeadedTrashedByAnAngryDogAndRefusedByTiredAndSadOnes()
	{
		Room();
		ShelfSystem shelf = Only<ShelfSystem>();
		GameSystem game = Only<GameSystem>();
		Animator dog = Dog.GetComponent<Animator>();
		// Thrown from the shelf, it rolls; the dog goes to it and plays, and the play's end applies its values.
		Run("tap ShelfToggle", "wait 2.5");
		ItemFootball ball = Find<ItemFootball>("Football(Clone)");
		Run("tap Football(Clone)", "wait 1");
		Assert.Same(ball.gameObject, game.currentActivity);
		Run("wait 6");
		Assert.Contains("PlayFootball", dog.triggerLog);
		Assert.Null(game.currentActivity);
		Assert.InRange(EmotionSystem.happyMeter, 1.39f, 1.41f);
		Assert.InRange(EmotionSystem.tiredMeter, 0.2f, 0.3f);

		// A ball falling high by the followed dog is headed.
		Run("tap ShelfToggle", "wait 2.5");
		ItemFootball second = shelf.shelfItemList[11].GetComponent<ItemFootball>();
		Run("tap " + At(second.gameObject), "wait 0.2");
		Vector3 catchZone = GameObject.FindWithTag("DogCatch").transform.position;
		second.transform.position = catchZone + new Vector3(0f, 0.8f, 0f);
		second.GetComponent<Rigidbody>().velocity = Vector3.zero;
		Run("wait 0.5");
		Assert.Contains("PlayFootballHead", dog.triggerLog);
		Run("wait 4");

		// Tapped on the floor, it is refused by tired and sad dogs and trashed by an angry one, which calms down.
		foreach (float[] mood in new[] { new[] { 0.6f, 2f, 0f, 0f }, new[] { 0.6f, 0f, 1.2f, 0f } })
		{
			Mood(mood[0], mood[1], mood[2], mood[3]);
			dog.triggerLog.Clear();
			Run("tap " + At(ball.gameObject), "wait 0.5");
			Assert.Contains(dog.triggerLog, t => t.StartsWith("ReactionRefuse"));
			Assert.Null(game.currentActivity);
		}
		Mood(0.6f, 0f, 0f, 1.2f);
		Assert.Equal(EmotionClass.emotion.angry, EmotionClass.currentEmotionType);
		Run("tap " + At(ball.gameObject), "wait 6");
		Assert.Contains("PlayFootballTrash", dog.triggerLog);
		Assert.Equal(new[] { 0f, 0f, 0f, 0f }, new[] { EmotionSystem.happyMeter, EmotionSystem.tiredMeter, EmotionSystem.sadMeter, EmotionSystem.angryMeter });

		// Held and swept along the rear wall, a ball is chased by the hopping dog, which stays on the floor (z up to 2.2).
		Mood(1f, 0f, 0f, 0f);
		Move.canStumble = false; // left on since the dog was very happy; a stumble would end the chase
		Run("touch " + At(second.gameObject), "wait 0.3", "move 0 0.8 -2 0.5");
		float rear = -9f;
		for (int k = 0; k < 40; k++)
		{
			Run(k % 10 > 0 ? "wait 0.1" : k % 20 == 0 ? "move 2.5 1 1.8 0.6" : "move -2.5 1 1.8 0.6");
			rear = Mathf.Max(rear, Dog.position.z);
		}
		Run("release");
		Assert.InRange(rear, 1.5f, 2.2f);
	}

	[Fact]
	public void AStickTakenWhileItsTwinIsFetchedKeepsItsSlotWhenTheFetchedOneIsGone()
	{
		// The fetched stick is parked in slot 0 and is gone when the fetch ends; the second keeps slot 6.
		Room();
		ShelfSystem shelf = Only<ShelfSystem>();
		ItemManagementSystem items = Only<ItemManagementSystem>();
		Run("tap ShelfToggle", "wait 2.5");
		GameObject first = shelf.shelfItemList[6];
		Run("touch Stick(Clone)", "move 0.8 0.45 0.3 0.5", "wait 1.5", "release", "wait 0.5", "tap ShelfToggle", "wait 2.5");
		Until(() => Move.hasStick, 10f);
		Assert.Same(first, Only<GameSystem>().currentActivity);
		GameObject second = shelf.shelfItemList[6];
		Run("touch " + At(second), "move -0.8 0.45 -1.5 0.5", "wait 0.5", "release");
		Assert.Same(first, items.singleItemList[0]);
		Until(() => first == null, 10f);
		Assert.Same(second, items.singleItemList[6]);
		Assert.Null(items.singleItemList[0]); // not the gone stick
	}

	[Fact]
	public void AFootballTakenWhileItsTwinIsPlayedKeepsItsSlotWhenThePlayedOneIsGone()
	{
		// Footballs take slots 1, 2, 3 in turn: the fourth replaces the first while the dog plays with it.
		Room();
		ShelfSystem shelf = Only<ShelfSystem>();
		GameSystem game = Only<GameSystem>();
		ItemManagementSystem items = Only<ItemManagementSystem>();
		GameObject[] balls = new GameObject[4];
		for (int k = 0; k < 4; k++)
		{
			Until(() => game.currentActivity == null && !Move.hasEmotionChange && shelf.shelfUp && shelf.shelfItemList[11] != null, 10f);
			if (k == 3) Run("tap " + At(balls[0]), "wait 0.5"); // the dog goes to play with the first
			balls[k] = shelf.shelfItemList[11];
			Run("tap ShelfToggle", "wait 2.5");
			Run("touch " + At(balls[k]), "move " + (k * 0.5f) + " 0.45 0.3 0.5", "wait 0.5", "release");
		}
		Assert.Same(balls[0], game.currentActivity);
		Assert.Same(balls[0], items.footballList[0]);
		Until(() => balls[0] == null, 10f);
		Assert.Same(balls[3], items.footballList[1]);
		Assert.Null(items.footballList[0]);
	}

	[Fact]
	public void SqueakyToyIsChewedAndThrownAwayAndOnTheWindowPaneOnlyReset()
	{
		Room();
		ShelfSystem shelf = Only<ShelfSystem>();
		GameSystem game = Only<GameSystem>();
		Animator dog = Dog.GetComponent<Animator>();
		// Dropped on the floor, the dog goes to it, chews it with a squeak and throws it away; it gets the toy's values.
		Run("tap ShelfToggle", "wait 2.5");
		ItemSqueakyToy toy = shelf.shelfItemList[15].GetComponent<ItemSqueakyToy>();
		Run("touch SqueakyToy(Clone)", "move 0.8 0.45 -2 0.5", "wait 1.5", "release");
		Until(() => dog.triggerLog.Contains("PlaySqueakyToyTrash"), 8f);
		Until(() => game.currentActivity == null, 5f);
		Assert.True(Logged("Squeak plays Squeak"));
		Assert.Null(game.currentActivity);
		Assert.InRange(EmotionSystem.happyMeter, 1.29f, 1.31f);
		Assert.InRange(EmotionSystem.tiredMeter, 0.1f, 0.2f);

		// Tapped on the floor by an angry dog's side, it is trashed too, and the angry dog's meters go to 0.
		PlayerPrefs.DeleteAll(); // a first session again
		Room();
		game = Only<GameSystem>();
		dog = Dog.GetComponent<Animator>();
		Mood(0.6f, 0f, 0f, 1.2f);
		Run("tap ShelfToggle", "wait 2.5");
		toy = Only<ShelfSystem>().shelfItemList[15].GetComponent<ItemSqueakyToy>();
		Run("touch SqueakyToy(Clone)", "move 0.8 0.45 -2 0.5", "wait 1.5", "release", "wait 2");
		if (game.currentActivity == null) Run("tap " + At(toy.gameObject)); // unless the dog already goes to it
		Until(() => dog.triggerLog.Contains("PlaySqueakyToyTrash"), 8f);
		Until(() => game.currentActivity == null, 5f);
		Assert.Contains("PlaySqueakyToyTrash", dog.triggerLog);
		Assert.Equal(new[] { 0f, 0f, 0f, 0f }, new[] { EmotionSystem.happyMeter, EmotionSystem.tiredMeter, EmotionSystem.sadMeter, EmotionSystem.angryMeter });

		// Resting on the closed window, in its pane, a tapped toy is only reset: the excited, happy or angry dog is not
		// sent to it.
		foreach (var (happy, angry, mood) in new[] { (1f, 0f, EmotionClass.emotion.excited), (0.2f, 0f, EmotionClass.emotion.happy),
			(0.6f, 1.2f, EmotionClass.emotion.angry) })
		{
			Mood(0.6f, 2f, 0f, 0f);
			Run("tap ShelfToggle", "wait 2.5");
			toy = Only<ShelfSystem>().shelfItemList[15].GetComponent<ItemSqueakyToy>();
			Run("touch " + At(toy.gameObject), "move 0.8 0.45 -2 0.5", "wait 1.5", "release", "wait 2");
			Assert.False(toy.onShelf);
			Mood(happy, 0f, 0f, angry);
			Assert.Equal(mood, EmotionClass.currentEmotionType);
			toy.transform.rotation = Quaternion.identity;
			toy.transform.position = new Vector3(-1.6f, 1.1f, 2.34f); // on the sill, against the closed sash
			Run("wait 1");
			Assert.True(toy != null);
			Assert.True(toy.WindowPaneCheck(), toy.transform.position.ToString());
			Run("tap " + At(toy.gameObject), "wait 0.1");
			Assert.Null(game.currentActivity);
		}
	}

	[Fact]
	public void StickThrownFarIsFetchedBroughtBackAndDroppedAndRefusedByAngrySadAndTiredDogs()
	{
		Room();
		GameSystem game = Only<GameSystem>();
		Animator dog = Dog.GetComponent<Animator>();
		Run("tap ShelfToggle", "wait 2.5");
		ItemStick stick = Only<ShelfSystem>().shelfItemList[6].GetComponent<ItemStick>();
		Run("touch Stick(Clone)", "move 0.8 0.45 0.3 0.5", "wait 1.5", "release");
		Until(() => Move.hasStick, 10f);
		Assert.Contains("PlayStick", dog.triggerLog);
		Assert.Same(stick.dogMouth, stick.transform.parent);
		Until(() => dog.triggerLog.Any(t => t.StartsWith("PlayReturnStick")), 6f);
		Assert.True(Dog.position.z < -2f);
		Until(() => game.currentActivity == null, 5f);
		Assert.False(Move.hasStick);
		Assert.Null(stick.transform.parent);
		Assert.InRange(EmotionSystem.happyMeter, 1.29f, 1.31f);
		Assert.InRange(EmotionSystem.tiredMeter, 0.1f, 0.2f);

		foreach (float[] mood in new[] { new[] { 0.6f, 0f, 0f, 1.2f }, new[] { 0.6f, 0f, 1.2f, 0f }, new[] { 0.6f, 2f, 0f, 0f } })
		{
			Mood(mood[0], mood[1], mood[2], mood[3]);
			dog.triggerLog.Clear();
			Run("tap " + At(stick.gameObject), "wait 0.5");
			Assert.Contains(dog.triggerLog, t => t.StartsWith("ReactionRefuse"));
			Assert.Null(game.currentActivity);
		}
	}

	[Fact]
	public void FoodIsEatenOnTheFloorOrCaughtInTheAirUntilFullRefusedInBadMoodsAndEatenByTheIdleDog()
	{
		Room();
		ShelfSystem shelf = Only<ShelfSystem>();
		GameSystem game = Only<GameSystem>();
		Animator dog = Dog.GetComponent<Animator>();
		bool AteOnFloor() => dog.triggerLog.Any(t => t.StartsWith("PlayEatOnFloor"));
		// A cracker thrown from the shelf is eaten on the floor; eating counts toward full and thirsty.
		Run("tap ShelfToggle", "wait 2.5", "tap Cracker(Clone)");
		Until(AteOnFloor, 10f);
		Until(() => game.currentActivity == null, 5f);
		Assert.Equal(1, Move.eatCount);
		Assert.Equal(1, Move.thirstyCount);
		// A cracker falling by the dog is caught in the air.
		Run("tap ShelfToggle", "wait 2.5");
		ItemCracker cracker = shelf.shelfItemList[8].GetComponent<ItemCracker>();
		Run("tap " + At(cracker.gameObject), "wait 0.2");
		cracker.transform.position = GameObject.FindWithTag("DogCatch").transform.position + new Vector3(0f, 0.7f, 0f);
		cracker.GetComponent<Rigidbody>().velocity = Vector3.zero;
		Run("wait 0.5");
		Assert.Contains("PlayEatInAir", dog.triggerLog);
		Until(() => game.currentActivity == null, 5f);
		Assert.True(Move.eatCount >= 2);
		// A sausage from the machine is eaten too, and the dog is full; it refuses the next sausage.
		dog.triggerLog.Clear();
		Run("tap SausageMachine");
		Until(AteOnFloor, 10f);
		Until(() => game.currentActivity == null, 5f);
		Assert.Equal(3, Move.eatCount);
		Assert.True(Move.isFull);
		dog.triggerLog.Clear();
		Run("tap SausageMachine", "wait 4");
		Assert.False(AteOnFloor());
		Run("tap " + At(Find<ItemSausage>("Sausage(Clone)").gameObject), "wait 0.5");
		Assert.Contains(dog.triggerLog, t => t.StartsWith("ReactionRefuse"));
		Assert.Null(game.currentActivity);

		// Angry, sad and tired dogs refuse a cracker on the floor; the idle indifferent dog eats it by itself.
		PlayerPrefs.DeleteAll(); // a first session again
		Room();
		game = Only<GameSystem>();
		dog = Dog.GetComponent<Animator>();
		Mood(0.6f, 2f, 0f, 0f);
		Run("tap ShelfToggle", "wait 2.5", "touch Cracker(Clone)", "move 0.8 0.45 -1.5 0.5", "wait 1.5", "release", "wait 4");
		ItemCracker floor = Find<ItemCracker>("Cracker(Clone)");
		Assert.False(floor.onShelf);
		foreach (float[] mood in new[] { new[] { 0.6f, 0f, 0f, 1.2f }, new[] { 0.6f, 0f, 1.2f, 0f }, new[] { 0.6f, 2f, 0f, 0f } })
		{
			Mood(mood[0], mood[1], mood[2], mood[3]);
			dog.triggerLog.Clear();
			Run("tap " + At(floor.gameObject), "wait 0.5");
			Assert.Contains(dog.triggerLog, t => t.StartsWith("ReactionRefuse"));
			Assert.Null(game.currentActivity);
		}
		dog.triggerLog.Clear();
		Mood(0.2f, 0f, 0f, 0f);
		Assert.Equal(EmotionClass.emotion.indifferent, EmotionClass.currentEmotionType);
		Until(() => floor == null, 60f);
		Assert.Contains(dog.triggerLog, t => t.StartsWith("PlayEatOnFloor"));
		Assert.Equal(1, Move.eatCount);
	}
}
