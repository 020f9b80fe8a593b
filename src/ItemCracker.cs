/*
 * Controls a throwable cracker that a dog character can chase, catch in the air, play with or
 * refuse, depending on its emotion and state flags. Awake parks it kinematic on the shelf and
 * picks a texture variant. The shelf, hold, release and sausage-machine entry points turn physics
 * on and may make the cracker the current activity that the dog follows. Update then watches for
 * the cracker coming to rest and either activates it or idles it. Collision and trigger callbacks
 * handle hits, catches, windows, the funnel and recycling, and the flags canHitDog, checkSleeping,
 * holdingCracker and hasCatched carry state between these paths.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemCracker : ItemClass
{
	/// <summary>
	/// Found by name in Awake; ToggleMouth parents the cracker here, so an object named
	/// FoodMouthPosition must exist when Awake runs.
	/// </summary>
	public Transform dogMouth;
	/// <summary>
	/// Distance threshold in ActivateItem: closer than this the dog plays in place, farther away it
	/// walks to a point this far from the cracker.
	/// </summary>
	public float dogOffset;
	/// <summary>
	/// Set by a catch in OnTriggerEnter so the same cracker cannot be caught twice; cleared again
	/// by FromShelf and FireFromSausageMachine.
	/// </summary>
	public bool hasCatched;
	/// <summary>
	/// True from HoldItem until the next release; a catch while it is set forces the input system
	/// to let go first.
	/// </summary>
	public bool holdingCracker;
	/// <summary>
	/// Value of the shared crackerCount when this instance woke, used as the key for adding to and
	/// removing from the cracker list.
	/// </summary>
	public int crackerSlot;
	public AudioSource crackerAudioSource;
	/// <summary>
	/// Reparented to effectsFolder in Awake so it does not follow the cracker, which is why
	/// DestroyItem must destroy it separately.
	/// </summary>
	public ParticleSystem impactParticle;

	protected override void Awake()
	{
		base.Awake();

		thisItemType = ActivityClass.activityType.cracker;

		itemRigidbody = gameObject.GetComponent<Rigidbody>();
		// Starts frozen in place on the shelf; FromShelf or ActivatePhysics later turns gravity
		// and simulation on.
		itemRigidbody.isKinematic = true;
		itemRigidbody.useGravity = false;

		dogMouth = GameObject.Find("FoodMouthPosition").transform;
		impactAudioSource.clip = impactClip;
		impactParticle.transform.parent = effectsFolder;

		onShelf = true;
		// Captured before the count is advanced below, so a count of 2 gives this cracker slot 2
		// and leaves the count at 3.
		crackerSlot = itemManagementSystem.crackerCount;
		itemMaterial = gameObject.GetComponentInChildren<MeshRenderer>().material;
		itemMaterial.globalIlluminationFlags = MaterialGlobalIlluminationFlags.None;
		itemMaterial.EnableKeyword("_EMISSION");
		// A scale of 0.125 shows one eighth of the texture per axis, and the offsets below pick
		// the cell; offset (0.5, 0.625) starts at column 4, row 5 counting from zero.
		itemMaterial.mainTextureScale = new Vector2(0.125f, 0.125f);

		// The shared count cycles 1 to 2 to 3 and back to 1, so consecutive crackers get different
		// cells; any other count leaves the offset alone and does not advance.
		if (itemManagementSystem.crackerCount == 1) {
			itemMaterial.mainTextureOffset = new Vector2(0.5f, 0.625f);
			itemManagementSystem.crackerCount = 2;
		}
		else if (itemManagementSystem.crackerCount == 2) {
			itemMaterial.mainTextureOffset = new Vector2(0.25f, 0.5f);
			itemManagementSystem.crackerCount = 3;
		}
		else if (itemManagementSystem.crackerCount == 3) {
			itemMaterial.mainTextureOffset = new Vector2(0.125f, 0.5f);
			itemManagementSystem.crackerCount = 1;
		}

	}

	void Update()
	{
		// Only polls after a throw, release, launch or reset has set checkSleeping; holding or
		// activating clears it.
		if (checkSleeping) {
			if (gameSystem.currentActivity == gameObject) {
				// A cracker that is the current activity and is creeping along the floor (speed
				// between 0.05 and 0.1, height under 0.3) is treated as landed without waiting for
				// the rigidbody to sleep.
				if (itemRigidbody.velocity.magnitude > 0.05f) {
					if (itemRigidbody.velocity.magnitude < 0.1f) {
						if (transform.position.y < 0.3f) {
							dogMovement.ClearFollowSomething();
							checkSleeping = false;
							// Passing false skips the click flash in ActivateItem.
							ActivateItem(false);
						}
					}
				}
			}
			// The checkSleeping test is repeated because the block above may have cleared it in
			// this same frame.
			if (itemRigidbody.IsSleeping() && checkSleeping) {
				// When WindowPaneCheck succeeds the cracker stops being the current activity, so
				// the activation test below fails and it falls through to idling.
				if (WindowPaneCheck()) {
					gameSystem.ResetCurrentActivity(gameObject);
					idleTime = 2.0f;
				}
				// A resting cracker that is still the current activity and is on the floor is
				// handed to the dog, and the return skips the idle start.
				if (gameSystem.currentActivity == gameObject) {
					if (transform.position.y < 0.3f) {
						dogMovement.ClearFollowSomething();
						checkSleeping = false;
						ActivateItem(false);
						return;
					}
				}
				// Otherwise the throw is over: no more dog-hit reactions, and the idle behaviour
				// begins.
				canHitDog = false;
				checkSleeping = false;
				StartItemIdle();
			}
		}
	}

	/// <summary>
	/// Detaches from the shelf and switches physics on, but applies no force; callers add the push
	/// and the dog reaction.
	/// </summary>
	public override void FromShelf()
	{
		transform.parent = null;
		transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		collision.enabled = true;
		itemRigidbody.isKinematic = false;
		itemRigidbody.useGravity = true;
		onShelf = false;
		hasCatched = false;
		shelfSystem.crackerOnShelf = false;
		// The hint is switched off only if this item was showing one.
		if (shelfHinting) {
			shelfSystem.ShelfItemHinting(false, itemSlot);
		}
		shelfSystem.RemoveFromShelfItemList(gameObject, itemSlot);
		// Registered under the slot chosen in Awake; DestroyItem removes the same pair.
		itemManagementSystem.AddToCrackerList(gameObject, crackerSlot);
		lookAtSystem.AddToLookAtList(gameObject.transform);
		dogLookAt.AddToLookAtList(gameObject.transform);
	}

	/// <summary>
	/// A click throws the cracker off the shelf with shelfForce and releaseTorque and runs the same
	/// dog reaction as ReleaseItem, except that a running reaction is not cancelled.
	/// </summary>
	public override void OnShelfClick()
	{
		FromShelf();
		shelfSystem.ToggleShelf();
		itemRigidbody.AddForce(shelfForce);
		itemRigidbody.AddTorque(releaseTorque);
		canHitDog = true;
		holdingCracker = false;
		// Lets Update notice when the thrown cracker settles.
		checkSleeping = true;

		if (inputSystem.dogInputReady) {
			// The dog reacts only when it is free of every listed blocking state.
			if (dogMovement.hasEmotionChange == false && dogMovement.isVerySad == false && dogMovement.isScared == false && dogMovement.isHurt == false && dogMovement.isGoingToBed == false && dogMovement.isJumpingOutWindow == false && dogMovement.hasStick == false) {
				if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || EmotionClass.currentEmotionType == EmotionClass.emotion.happy) {
					gameSystem.SetCurrentActivity(gameObject);
					dogLookAt.AddToLookAtList(gameObject.transform);
					dogLookAt.SetNewLookAtTarget(gameObject.transform);
					// A merely happy dog is pushed to full happiness with sadness and anger
					// cleared, then the emotion system re-evaluates before the dog starts
					// following.
					if (EmotionClass.currentEmotionType == EmotionClass.emotion.happy) {
						dogMovement.StopMoving();
						EmotionSystem.happyMeter = 1.0f;
						EmotionSystem.sadMeter = 0.0f;
						EmotionSystem.angryMeter = 0.0f;
						dogAnimation.SetAnimatorEmotionValues();
						emotionSystem.CheckForEmotionChange();
					}
					// Makes the dog follow this cracker's transform using the offsets inherited
					// from the item base.
					dogMovement.isFollowing = true;
					dogMovement.followOffset = followOffset;
					dogMovement.followMoveOffset = followMoveOffset;
					dogMovement.followTransform = gameObject.transform;
				}
				else if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired) {
					dogLookAt.AddToLookAtList(gameObject.transform);
					dogLookAt.SetNewLookAtTarget(gameObject.transform);
				}
			}
		}
	}

	/// <summary>
	/// Pressing and holding on the shelf frees the cracker without pushing it; only an excited or
	/// very happy dog gets ready, turning toward the cracker's floor position if CheckAngle reports
	/// it must turn, otherwise playing a ready reaction.
	/// </summary>
	public override void OnShelfHold()
	{
		FromShelf();
		shelfSystem.ToggleShelf();

		if (inputSystem.dogInputReady) {
			if (dogMovement.hasEmotionChange == false && dogMovement.isVerySad == false && dogMovement.isScared == false && dogMovement.isHurt == false && dogMovement.isGoingToBed == false && dogMovement.isJumpingOutWindow == false && dogMovement.hasStick == false) {
				if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy) {
					dogMovement.ResetDog();
					dogMovement.StopMoving();
					bool needToTurn = dogMovement.CheckAngle(gameObject.transform.position, 90.0f);
					if (needToTurn) {
						Vector3 turnPositon = gameObject.transform.position;
						// The turn target is flattened to floor height so the dog turns without
						// looking up.
						turnPositon.y = 0.0f;
						dogMovement.TurnTowards(turnPositon);
					}
					else {
						dogAnimation.ReactionReadyRandom();
					}
				}
			}
		}
	}

	/// <summary>
	/// While held, canHitDog and checkSleeping stay off, so carrying the cracker into the dog gives
	/// no hit reaction and Update neither idles nor activates it.
	/// </summary>
	public override void HoldItem()
	{
		inputSystem.mouseOffset = mouseOffset;
		inputSystem.holdItemInteraction = false;
		canHitDog = false;
		holdingCracker = true;
		checkSleeping = false;
		ActivatePhysics();
		StopItemIdle();
		if (inputSystem.dogInputReady) {
			if (dogMovement.hasEmotionChange == false && dogMovement.isVerySad == false && dogMovement.isScared == false && dogMovement.isHurt == false && dogMovement.isGoingToBed == false && dogMovement.isJumpingOutWindow == false && dogMovement.hasStick == false) {
				if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || EmotionClass.currentEmotionType == EmotionClass.emotion.happy) {
					gameSystem.SetCurrentActivity(gameObject);
					dogLookAt.AddToLookAtList(gameObject.transform);
					dogLookAt.SetNewLookAtTarget(gameObject.transform);
					if (EmotionClass.currentEmotionType == EmotionClass.emotion.happy) {
						dogMovement.StopMoving();
						EmotionSystem.happyMeter = 1.0f;
						EmotionSystem.sadMeter = 0.0f;
						EmotionSystem.angryMeter = 0.0f;
						dogAnimation.SetAnimatorEmotionValues();
						emotionSystem.CheckForEmotionChange();
					}
					else {
						dogMovement.StopMoving();
						bool needToTurnCam = dogMovement.CheckAngle(Camera.main.transform.position, 90.0f);
						if (!needToTurnCam) {
							dogAnimation.ReactionReadyRandom();
						}
					}
					dogMovement.isFollowing = true;
					dogMovement.followOffset = followOffset;
					dogMovement.followMoveOffset = followMoveOffset;
					dogMovement.followTransform = gameObject.transform;
				}
				else if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired) {
					dogLookAt.AddToLookAtList(gameObject.transform);
					dogLookAt.SetNewLookAtTarget(gameObject.transform);
				}
			}
		}
	}

	/// <summary>
	/// Entered from Update when the cracker settles on the floor, and with clicked true for a
	/// direct click.
	/// </summary>
	public override void ActivateItem(bool clicked)
	{
		if (inputSystem.dogInputReady) {
			if (dogMovement.hasEmotionChange == false && dogMovement.isGoingToBed == false && dogMovement.isJumpingOutWindow == false && dogMovement.hasStick == false) {
				if (clicked) {
					ActivateFlash();
				}
				// When WindowPaneCheck succeeds the dog does not fetch; an excited dog that need
				// not turn toward the camera barks, and the cracker is reset to physics.
				if (WindowPaneCheck()) {
					if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy) {
						bool needToTurnCam = dogMovement.CheckAngle(Camera.main.transform.position, 90.0f);
						if (!needToTurnCam) {
							dogMovement.ResetDog();
							dogMovement.StopMoving();
							dogAnimation.ReactionBarkRandom();
						}
					}
					ResetItem();
				}
				else if (dogMovement.isVerySad == false && dogMovement.isScared == false && dogMovement.isHurt == false) {
					if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || EmotionClass.currentEmotionType == EmotionClass.emotion.happy) {
						// A running reaction is cancelled so the dog can switch to this cracker.
						if (dogMovement.isReacting) {
							dogAnimation.CancelReaction();
						}
						gameSystem.SetCurrentActivity(gameObject);
						dogLookAt.AddToLookAtList(gameObject.transform);
						dogLookAt.SetNewLookAtTarget(gameObject.transform);

						if (EmotionClass.currentEmotionType == EmotionClass.emotion.happy) {
							dogMovement.StopMoving();
							EmotionSystem.happyMeter = 1.0f;
							EmotionSystem.sadMeter = 0.0f;
							EmotionSystem.angryMeter = 0.0f;
							dogAnimation.SetAnimatorEmotionValues();
							emotionSystem.CheckForEmotionChange();
						}

						// Stops Update from activating the cracker again while the dog heads for
						// it.
						checkSleeping = false;
						StopItemIdle();

						// A cracker still airborne above 0.3 after a throw is snapped to the floor
						// at height 0.05, frozen and made upright so the dog goes to a reachable
						// spot.
						if (canHitDog) {
							if (transform.position.y > 0.3f) {
								itemRigidbody.isKinematic = true;
								itemRigidbody.useGravity = false;
								transform.position = new Vector3(transform.position.x, 0.05f, transform.position.z);
								transform.localRotation = Quaternion.identity;
								canHitDog = false;
							}
						}

						float itemDistance = Vector3.Distance(gameObject.transform.position, dog.transform.position);

						// Within dogOffset the dog either turns on the spot (if more than the
						// 45-degree check requires it) or plays with the cracker at once.
						if (itemDistance < dogOffset) {
							bool needToTurn = dogMovement.CheckAngle(gameObject.transform.position, 45.0f);
							if (needToTurn) {
								Vector3 turnPosition = gameObject.transform.position;
								turnPosition.y = 0.0f;
								dogMovement.TurnOnSpot(turnPosition);
							}
							else {
								dogAnimation.PlayWithItem();
							}
						}
						else {
							Vector3 offset = (gameObject.transform.position - dog.transform.position);
							// The destination stops dogOffset short of the cracker along the line
							// from the dog: cracker at (5,0,0), dog at the origin and dogOffset 1
							// give offset (5,0,0), clamped to (1,0,0), so the destination is
							// (4,0,0).
							Vector3 newDestination = gameObject.transform.position - Vector3.ClampMagnitude(offset, dogOffset);
							newDestination.y = 0.0f;
							dogMovement.NewDestination(newDestination);
							// Stored at floor height together with the offset so the dog's
							// movement code knows what it is walking to.
							dogMovement.activatedItemPosition = gameObject.transform.position;
							dogMovement.activatedItemPosition.y = 0.0f;
							dogMovement.activatedItemOffset = dogOffset;
						}
					}
					else {
						// Non-happy emotions reset the cracker to physics and make the dog stop
						// and refuse; an angry dog with no activity returns straight after.
						if (EmotionClass.currentEmotionType == EmotionClass.emotion.angry || EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry) {
							if (dogMovement.hasActivity == false) {
								ResetItem();
								dogMovement.ResetDog();
								dogMovement.StopMoving();
								dogAnimation.ReactionRefuse();
								return;
							}
						}
						ResetItem();
						dogMovement.ResetDog();
						dogMovement.StopMoving();
						dogAnimation.ReactionRefuse();
					}
				}
				else {
					// Sad, scared or hurt dogs refuse in the same way.
					ResetItem();
					dogMovement.ResetDog();
					dogMovement.StopMoving();
					dogAnimation.ReactionRefuse();
				}
			}
			else {
				// Busy dog states or input not ready only put the cracker back into physics, with
				// no dog reaction.
				ResetItem();
			}
		}
		else {
			ResetItem();
		}
	}

	public override void ReleaseItem()
	{
		// The throw force is releaseForce scaled by the value returned from MyInputPressure.
		float releaseValue = inputSystem.MyInputPressure(1.0f, 1.0f, 4.0f);
		itemRigidbody.AddForce(releaseForce * releaseValue);
		// Each torque axis is random within plus or minus the matching releaseTorque component, so
		// every throw spins differently.
		itemRigidbody.AddRelativeTorque(Random.Range(-releaseTorque.x,releaseTorque.x), Random.Range(-releaseTorque.y, releaseTorque.y), Random.Range(-releaseTorque.z, releaseTorque.z));
		canHitDog = true;
		holdingCracker = false;
		// Re-arms the hit reaction and the rest check that HoldItem turned off.
		checkSleeping = true;

		if (inputSystem.dogInputReady) {
			if (dogMovement.hasEmotionChange == false && dogMovement.isVerySad == false && dogMovement.isScared == false && dogMovement.isHurt == false && dogMovement.isGoingToBed == false && dogMovement.isJumpingOutWindow == false && dogMovement.hasStick == false) {

				if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || EmotionClass.currentEmotionType == EmotionClass.emotion.happy) {

					if (dogMovement.isReacting) {
						dogAnimation.CancelReaction();
					}

					gameSystem.SetCurrentActivity(gameObject);
					dogLookAt.AddToLookAtList(gameObject.transform);
					dogLookAt.SetNewLookAtTarget(gameObject.transform);
					if (EmotionClass.currentEmotionType == EmotionClass.emotion.happy) {
						dogMovement.StopMoving();
						EmotionSystem.happyMeter = 1.0f;
						EmotionSystem.sadMeter = 0.0f;
						EmotionSystem.angryMeter = 0.0f;
						dogAnimation.SetAnimatorEmotionValues();
						emotionSystem.CheckForEmotionChange();
					}
					dogMovement.isFollowing = true;
					dogMovement.followOffset = followOffset;
					dogMovement.followMoveOffset = followMoveOffset;
					dogMovement.followTransform = gameObject.transform;
				}
				else if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired) {
					dogLookAt.AddToLookAtList(gameObject.transform);
					dogLookAt.SetNewLookAtTarget(gameObject.transform);
				}
			}
		}
	}

	/// <summary>
	/// Puts the cracker in the dog's mouth: physics frozen, layer 0, mouth-local origin and
	/// rotation, scaled to 0.9, and the dog's look target cleared.
	/// </summary>
	public override void ToggleMouth()
	{
		itemRigidbody.isKinematic = true;
		itemRigidbody.useGravity = false;
		gameObject.layer = 0;
		transform.parent = dogMouth;
		transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		transform.localRotation = Quaternion.identity;
		transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
		dogLookAt.ResetLookAtTarget();
	}

	public override void ReturnToShelf()
	{
		// Dog following is stopped only when it is following this cracker, so other activities are
		// left alone.
		if (dogMovement.isFollowing && dogMovement.followTransform == gameObject.transform) {
			dogMovement.StopMoving();
			dogMovement.ClearFollowSomething();
		}
		gameSystem.ResetCurrentActivity(gameObject);
		// Colliders are off and the body frozen before ReturningToShelf runs, so nothing bumps the
		// cracker on its way back; the string must match that coroutine's method name.
		collision.enabled = false;
		trigger.enabled = false;
		itemRigidbody.isKinematic = true;
		itemRigidbody.useGravity = false;
		StartCoroutine("ReturningToShelf");
	}

	public override void ActivatePhysics()
	{
		itemRigidbody.isKinematic = false;
		itemRigidbody.useGravity = true;
	}

	public override void FunnelEnter()
	{
		// Base setup runs first, then the movement coroutine starts.
		base.FunnelEnter();
		StartCoroutine("EnterFunnel");
	}

	/// <summary>
	/// Draws the cracker in two stages, first to within 0.2 of funnelTop, then to within 0.05 of
	/// funnel, then destroys it.
	/// </summary>
	IEnumerator EnterFunnel()
	{
		while (Vector3.Distance(transform.position, funnelTop.position) > 0.2f) {
			// Speed grows every frame, so the pull accelerates.
			funnelSpeed += 0.1f;
			// Elapsed time since funnelStartTime times speed, divided by distance, is used as the
			// Lerp factor from the current position; speed 1, 0.5 s elapsed and distance 2 give
			// 0.25, a quarter of the remaining gap this frame, and Lerp clamps factors of 1 or
			// more to land on the target.
			float distanceCovered = (Time.time - funnelStartTime) * funnelSpeed;
			float fracJourney = distanceCovered / funnelDistance;
			transform.position = Vector3.Lerp(transform.position, funnelTop.position, fracJourney);
			var direction = transform.position - funnelTop.position;
			// Aligns the local x axis with the vector from the target to the cracker, eased 30%
			// per frame.
			Quaternion funnelRotation = Quaternion.FromToRotation(Vector3.right, direction);
			transform.rotation = Quaternion.Lerp(transform.rotation, funnelRotation, 0.3f);
			funnelScaleSpeed += 0.01f;
			funnelScale = Mathf.Lerp(funnelScale, funnelTargetScale, funnelScaleSpeed);
			// Only x shrinks toward funnelTargetScale; y and z stay at 1.3.
			transform.localScale = new Vector3(funnelScale, 1.3f, 1.3f);
			yield return null;
		}

		// Distance is measured again so the second stage's fraction is relative to the funnel gap.
		funnelDistance = Vector3.Distance(transform.position, funnel.position);

		while (Vector3.Distance(transform.position, funnel.position) > 0.05f) {
			funnelSpeed += 0.05f;
			float distanceCovered = (Time.time - funnelStartTime) * funnelSpeed;
			float fracJourney = distanceCovered / funnelDistance;
			transform.position = Vector3.Lerp(transform.position, funnel.position, fracJourney);
			// The sausage machine reload fires once, after a quarter of the way, and funnelReload
			// is cleared so it cannot repeat.
			if (fracJourney > 0.25f && funnelReload == true) {
				sausageMachineClass.FunnelReloadSpecial(thisItemType);
				funnelReload = false;
			}
			var direction = transform.position - funnel.position;
			Quaternion funnelRotation = Quaternion.FromToRotation(Vector3.right, direction);
			transform.rotation = Quaternion.Lerp(transform.rotation, funnelRotation, 0.3f);
			funnelScaleSpeed += 0.01f;
			funnelScale = Mathf.Lerp(funnelScale, funnelTargetScale, funnelScaleSpeed);
			transform.localScale = new Vector3(funnelScale, 1.3f, 1.3f);
			yield return null;
		}
		DestroyItem();
		yield return null;
	}

	/// <summary>
	/// Launches a cracker from the sausage machine: detach, register, physics on, then a random
	/// push and spin depending on the arm.
	/// </summary>
	public override void FireFromSausageMachine(int arm)
	{
		transform.parent = null;
		transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		itemManagementSystem.AddToCrackerList(gameObject, crackerSlot);
		lookAtSystem.AddToLookAtList(gameObject.transform);
		dogLookAt.AddToLookAtList(gameObject.transform);
		ActivatePhysics();
		collision.enabled = true;
		onShelf = false;
		hasCatched = false;

		// Arms 0 and 1 differ only in sideways force, -2 to -10 against 0 to 5; any other arm
		// value launches with no force.
		if (arm == 0) {
			itemRigidbody.AddForce(UnityEngine.Random.Range(-2.0f, -10.0f), UnityEngine.Random.Range(15.0f, 25.0f), UnityEngine.Random.Range(-20.0f, -30.0f));
			itemRigidbody.AddTorque(Random.Range(-50.0f, 50.0f), Random.Range(-50.0f, 50.0f), Random.Range(-50.0f, 50.0f));
		}
		else if (arm == 1) {
			itemRigidbody.AddForce(UnityEngine.Random.Range(0.0f, 5.0f), UnityEngine.Random.Range(15.0f, 25.0f), UnityEngine.Random.Range(-20.0f, -30.0f));
			itemRigidbody.AddTorque(Random.Range(-50.0f, 50.0f), Random.Range(-50.0f, 50.0f), Random.Range(-50.0f, 50.0f));
		}
		canHitDog = true;
		checkSleeping = true;
		// The dog reacts only when the player is not holding some other rigidbody.
		if (inputSystem.grabbedRigidbody == null) {
			if (inputSystem.dogInputReady) {
				if (dogMovement.hasEmotionChange == false && dogMovement.isVerySad == false && dogMovement.isScared == false && dogMovement.isHurt == false && dogMovement.isGoingToBed == false && dogMovement.isJumpingOutWindow == false && dogMovement.hasStick == false) {
					if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || EmotionClass.currentEmotionType == EmotionClass.emotion.happy) {
						gameSystem.SetCurrentActivity(gameObject);
						dogLookAt.AddToLookAtList(gameObject.transform);
						dogLookAt.SetNewLookAtTarget(gameObject.transform);
						if (EmotionClass.currentEmotionType == EmotionClass.emotion.happy) {
							dogMovement.StopMoving();
							EmotionSystem.happyMeter = 1.0f;
							EmotionSystem.sadMeter = 0.0f;
							EmotionSystem.angryMeter = 0.0f;
							dogAnimation.SetAnimatorEmotionValues();
							emotionSystem.CheckForEmotionChange();
						}
						dogMovement.isFollowing = true;
						dogMovement.followOffset = followOffset;
						dogMovement.followMoveOffset = followMoveOffset;
						dogMovement.followTransform = gameObject.transform;
					}
					else if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired) {
						dogLookAt.AddToLookAtList(gameObject.transform);
						dogLookAt.SetNewLookAtTarget(gameObject.transform);
					}
				}
			}
		}
	}

	public override void ItemEmotionChange()
	{
		// Happy and tired meters are raised by this item's values and clamped to 0..2 (1.5 plus 1
		// gives 2), while sad and angry are overwritten outright.
		EmotionSystem.happyMeter = Mathf.Clamp(EmotionSystem.happyMeter = EmotionSystem.happyMeter + happyValue, 0.0f, 2.0f);
		EmotionSystem.tiredMeter = Mathf.Clamp(EmotionSystem.tiredMeter = EmotionSystem.tiredMeter + tiredValue, 0.0f, 2.0f);
		EmotionSystem.sadMeter = sadValue;
		EmotionSystem.angryMeter = angryValue;
		dogAnimation.SetAnimatorEmotionValues();
	}

	public override void DidntRecieveItem()
	{
		gameSystem.ResetCurrentActivity(gameObject);
		EmotionSystem.happyMeter = 0.0f;
		// Happiness drops to zero and sadness rises by 1, clamped to 0..2.
		EmotionSystem.sadMeter = Mathf.Clamp(EmotionSystem.sadMeter = EmotionSystem.sadMeter + 1.0f, 0.0f, 2.0f);
		dogAnimation.SetAnimatorEmotionValues();
		emotionSystem.CheckForEmotionChange();
	}

	public override void ItemReaction()
	{
		dogAnimation.ReactionBarkRandom();
	}

	/// <summary>
	/// Releases the activity and all list entries before destroying, and destroys the reparented
	/// particle system separately.
	/// </summary>
	public override void DestroyItem()
	{
		gameSystem.ResetCurrentActivity(gameObject);
		RemoveFromLookAtList();
		itemManagementSystem.RemoveFromCrackerList(gameObject, crackerSlot);
		Destroy(impactParticle.gameObject);
		Destroy(gameObject);
	}

	public override void ResetItem()
	{
		// Does nothing once funnel entry has begun, so the funnel coroutine keeps control of the
		// transform.
		if (enterFunnel == false) {
			// Restores layer 8, undoing the layer 0 set by ToggleMouth or a catch, and re-arms the
			// rest check.
			gameObject.layer = 8;
			StopItemIdle();
			ActivatePhysics();
			checkSleeping = true;
		}
	}

	void OnCollisionEnter(Collision other)
	{
		// Only impacts with relative speed above 2 play sound and particles, at the first contact
		// point and facing its normal.
		if (other.relativeVelocity.magnitude > 2.0f) {
			PlayAudioImpact();
			impactParticle.transform.position = other.contacts[0].point;
			impactParticle.transform.rotation = Quaternion.LookRotation(other.contacts[0].normal);
			impactParticle.Play();

			// canHitDog is cleared on the first hit, so one throw triggers at most one hit
			// reaction.
			if (canHitDog) {
				if (other.collider.tag == "Player" || other.collider.tag == "PlayerHead") {
					canHitDog = false;
					dogAnimation.ReactionHit(thisItemType);
				}
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		// A catch needs the dog's catch trigger, a live throw, no earlier catch and ready input;
		// hasStick is not part of this gate.
		if (other.tag == "DogCatch" && hasCatched == false && canHitDog == true && inputSystem.dogInputReady == true) {
			if (dogMovement.hasEmotionChange == false && dogMovement.isVerySad == false && dogMovement.isScared == false && dogMovement.isHurt == false && dogMovement.isGoingToBed == false && dogMovement.isJumpingOutWindow == false) {
				if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || EmotionClass.currentEmotionType == EmotionClass.emotion.happy) {
					if (gameSystem.currentActivity == gameObject) {
						// Only crackers above 0.5 are caught in the air; lower ones are left for
						// the floor activation in Update.
						if (gameObject.transform.position.y > 0.5f) {
							hasCatched = true;
							RemoveFromLookAtList();
							if (holdingCracker) {
								// Forces the input system to drop a cracker that is still being
								// held.
								inputSystem.InputForceReleaseItem();
							}
							gameObject.layer = 0;
							checkSleeping = false;
							dogMovement.ClearFollowSomething();
							dogMovement.StopMoving();
							// The cracker is frozen and its collider disabled so the eat animation
							// can take over.
							itemRigidbody.isKinematic = true;
							itemRigidbody.useGravity = false;
							collision.enabled = false;
							dogAnimation.PlayEatInAir();
						}
					}
				}
			}
		}
		// Any cracker reaching a window is destroyed; if it was the current activity or the dog
		// was free, following stops, and an excited dog facing the storm aim laughs.
		if (other.tag == "Window") {
			if (gameSystem.currentActivity == gameObject || dogMovement.hasActivity == false) {
				if (dogMovement.isFollowing && dogMovement.followTransform == gameObject.transform) {
					dogMovement.ClearFollowSomething();
					dogMovement.StopMoving();
				}
				if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy) {
					if (inputSystem.dogInputReady && dogMovement.hasActivity == false && dogMovement.hasEmotionChange == false && dogMovement.isVerySad == false && dogMovement.isScared == false && dogMovement.isHurt == false && dogMovement.isGoingToBed == false && dogMovement.isJumpingOutWindow == false && dogMovement.hasStick == false) {
						RemoveFromLookAtList();
						bool needToTurn = dogMovement.CheckAngle(gameSystem.thunderStormAim.position, 90.0f);
						if (!needToTurn) {
							dogMovement.StopMoving();
							dogMovement.ResetDog();
							dogAnimation.ReactionLaughRandom();
						}
					}
				}
			}
			DestroyItem();
		}
		// Only the first funnel contact starts entry, because the base FunnelEnter sets the
		// enterFunnel flag checked here.
		if (other.tag == "Funnel" && enterFunnel == false) {
			FunnelEnter();
		}
		// Recycle contact destroys the cracker and clears its registrations.
		if (other.tag == "Recycle") {
			DestroyItem();
		}
	}
}
