/*
 * Runs a feather item that starts on the shelf, kinematic and with no gravity, until FromShelf
 * turns on its physics and colliders and registers it with the item and look-at lists. After that
 * the player can throw it (OnShelfClick), hold it (OnShelfHold, HoldItem) or release it
 * (ReleaseItem). While isHolding is true, FixedUpdate scales two trail particle systems by input
 * pressure and passes the rigidbody speed to the animator. Most interactions first check
 * inputSystem.dogInputReady and a set of dogMovement flags, then pick a dog reaction from
 * EmotionClass.currentEmotionType. ReturnToShelf and DestroyItem, the second reached through
 * window or recycle triggers, take the feather back out of play.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemFeather : ItemClass
{
	/// <summary>
	/// Set true by HoldItem and cleared by ReleaseItem and OnShelfClick; gates the per-step
	/// animator and trail updates in FixedUpdate.
	/// </summary>
	public bool isHolding;
	public Animator featherAnimator;
	/// <summary>
	/// Extra colliders that are enabled, disabled and excluded from front-collider contact together
	/// with the inherited collision collider.
	/// </summary>
	public Collider featherColliderA;
	public Collider featherColliderB;

	public ParticleSystem featherTrailA;
	/// <summary>
	/// Base values for trail A; FixedUpdate always multiplies these stored values, so scaling never
	/// compounds from one step to the next.
	/// </summary>
	public float emissionRateA;
	public float startSpeedA;
	public float startLifetimeA;

	public ParticleSystem featherTrailB;
	/// <summary>
	/// Base values for trail B, scaled the same way as trail A.
	/// </summary>
	public float emissionRateB;
	public float startSpeedB;
	public float startLifetimeB;

	protected override void Awake()
	{
		base.Awake();
		thisItemType = ActivityClass.activityType.feather;

		//	Components
		itemRigidbody = gameObject.GetComponent<Rigidbody>();
		{
			// FromShelf and ActivatePhysics turn both settings back on.
			itemRigidbody.isKinematic = true;
			itemRigidbody.useGravity = false;
		}

		//	Material
		itemMaterial = gameObject.GetComponentInChildren<SkinnedMeshRenderer>().material;
		{
			// In Unity, reading .material gives this renderer its own material instance, so
			// enabling _EMISSION changes only this feather.
			itemMaterial.EnableKeyword("_EMISSION");
		}

		//	Others
		onShelf = true;
	}

	void FixedUpdate()
	{
		//	Sleeping
		if(checkSleeping && itemRigidbody.IsSleeping())
		{
			// One-shot: cleared on the first sleeping step, so StartItemIdle runs once until a
			// release or reset sets checkSleeping again.
			checkSleeping = false;

			StartItemIdle();
		}

		//	Holding
		if(isHolding)
		{
			// The 0.05 s damp time smooths the Speed parameter; inside FixedUpdate, Time.deltaTime
			// returns the fixed step.
			featherAnimator.SetFloat("Speed", itemRigidbody.velocity.magnitude, 0.05f, Time.deltaTime);

			// One pressure value scales all six trail settings; for example emissionRateA 10 and
			// pressure 2 give 20, and the next step starts again from 10.
			float inputPressure = inputSystem.MyInputPressure(1, 1, 4);
			featherTrailA.emissionRate = emissionRateA * inputPressure;
			featherTrailA.startSpeed = startSpeedA * inputPressure;
			featherTrailA.startLifetime = startLifetimeA * inputPressure;
			featherTrailB.emissionRate = emissionRateB * inputPressure;
			featherTrailB.startSpeed = startSpeedB * inputPressure;
			featherTrailB.startLifetime = startLifetimeB * inputPressure;
		}
	}

	public override void FromShelf()
	{
        //  Transform
		transform.parent = null;
        // Physics must be active before OnShelfClick adds shelfForce, because AddForce does
        // nothing to a kinematic body.
        itemRigidbody.isKinematic = false;
        itemRigidbody.useGravity = true;
        collision.enabled = true;
        featherColliderA.enabled = true;
        featherColliderB.enabled = true;

        //  Booleans
		onShelf = false;
		shelfSystem.featherOnShelf = false;

        //  Item Colliders
        if(gameSystem.ipadDevice)
        {
            // Eighteen ignore pairs in each branch: every one of the three feather colliders
            // against each of the six front colliders in the set chosen by ipadDevice.
            Physics.IgnoreCollision(collision, gameSystem.ipadColliderFrontCenter);
            Physics.IgnoreCollision(collision, gameSystem.ipadColliderFrontLeft);
            Physics.IgnoreCollision(collision, gameSystem.ipadColliderFrontLeftB);
            Physics.IgnoreCollision(collision, gameSystem.ipadColliderFrontRight);
            Physics.IgnoreCollision(collision, gameSystem.ipadColliderFrontRightB);
            Physics.IgnoreCollision(collision, gameSystem.ipadColliderFrontRightC);

            Physics.IgnoreCollision(featherColliderA, gameSystem.ipadColliderFrontCenter);
            Physics.IgnoreCollision(featherColliderA, gameSystem.ipadColliderFrontLeft);
            Physics.IgnoreCollision(featherColliderA, gameSystem.ipadColliderFrontLeftB);
            Physics.IgnoreCollision(featherColliderA, gameSystem.ipadColliderFrontRight);
            Physics.IgnoreCollision(featherColliderA, gameSystem.ipadColliderFrontRightB);
            Physics.IgnoreCollision(featherColliderA, gameSystem.ipadColliderFrontRightC);

            Physics.IgnoreCollision(featherColliderB, gameSystem.ipadColliderFrontCenter);
            Physics.IgnoreCollision(featherColliderB, gameSystem.ipadColliderFrontLeft);
            Physics.IgnoreCollision(featherColliderB, gameSystem.ipadColliderFrontLeftB);
            Physics.IgnoreCollision(featherColliderB, gameSystem.ipadColliderFrontRight);
            Physics.IgnoreCollision(featherColliderB, gameSystem.ipadColliderFrontRightB);
            Physics.IgnoreCollision(featherColliderB, gameSystem.ipadColliderFrontRightC);
        }
        else
        {
            Physics.IgnoreCollision(collision, gameSystem.iphoneColliderFrontCenter);
            Physics.IgnoreCollision(collision, gameSystem.iphoneColliderFrontLeft);
            Physics.IgnoreCollision(collision, gameSystem.iphoneColliderFrontLeftB);
            Physics.IgnoreCollision(collision, gameSystem.iphoneColliderFrontRight);
            Physics.IgnoreCollision(collision, gameSystem.iphoneColliderFrontRightB);
            Physics.IgnoreCollision(collision, gameSystem.iphoneColliderFrontRightC);

            Physics.IgnoreCollision(featherColliderA, gameSystem.iphoneColliderFrontCenter);
            Physics.IgnoreCollision(featherColliderA, gameSystem.iphoneColliderFrontLeft);
            Physics.IgnoreCollision(featherColliderA, gameSystem.iphoneColliderFrontLeftB);
            Physics.IgnoreCollision(featherColliderA, gameSystem.iphoneColliderFrontRight);
            Physics.IgnoreCollision(featherColliderA, gameSystem.iphoneColliderFrontRightB);
            Physics.IgnoreCollision(featherColliderA, gameSystem.iphoneColliderFrontRightC);

            Physics.IgnoreCollision(featherColliderB, gameSystem.iphoneColliderFrontCenter);
            Physics.IgnoreCollision(featherColliderB, gameSystem.iphoneColliderFrontLeft);
            Physics.IgnoreCollision(featherColliderB, gameSystem.iphoneColliderFrontLeftB);
            Physics.IgnoreCollision(featherColliderB, gameSystem.iphoneColliderFrontRight);
            Physics.IgnoreCollision(featherColliderB, gameSystem.iphoneColliderFrontRightB);
            Physics.IgnoreCollision(featherColliderB, gameSystem.iphoneColliderFrontRightC);
        }

        //  Shelf Item List
		if(shelfHinting)
		{
			// The slot's hint is switched off before the item leaves the shelf list.
			shelfSystem.ShelfItemHinting(false, itemSlot);
		}
		shelfSystem.RemoveFromShelfItemList(gameObject, itemSlot);
		itemManagementSystem.AddToSingleItemList(gameObject, itemSlot);

        //  LookAt List
		lookAtSystem.AddToLookAtList(gameObject.transform);
        // The feather is added to both the general and the dog look-at lists.
        dogLookAt.AddToLookAtList(gameObject.transform);

        //  Particle - Trail
		featherTrailA.gameObject.SetActive(true);
		// The trail objects become active here, but they only start emitting when HoldItem calls
		// Play.
		featherTrailB.gameObject.SetActive(true);
	}

	public override void OnShelfClick()
	{
		FromShelf();
		// shelfForce is added after FromShelf has made the body non-kinematic.
		shelfSystem.ToggleShelf();

		//	Throw
		itemRigidbody.AddForce(shelfForce);

		//	Reset
		checkSleeping = true;
		// Arms checkSleeping so idle starts once the thrown feather settles, and clears the hold
		// state, animator speed and trails.
		isHolding = false;
		featherAnimator.SetFloat("Speed", 0f);
		featherTrailA.Stop();
		featherTrailB.Stop();
	}

	public override void OnShelfHold()
	{
		// Unlike OnShelfClick, adds no force and leaves isHolding and checkSleeping unchanged.
		FromShelf();
		shelfSystem.ToggleShelf();

		//	Interaction
		if(inputSystem.dogInputReady && 
		   !dogMovement.hasEmotionChange &&
		   !dogMovement.isVerySad &&
		   !dogMovement.isScared &&
		   !dogMovement.isHurt &&
		   !dogMovement.isGoingToBed &&
		   !dogMovement.isJumpingOutWindow &&
		   !dogMovement.hasStick)
		{
			if(EmotionClass.currentEmotionType == EmotionClass.emotion.excited ||
			   EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy)
			{
				//	Emotion - Excited / Very Happy
				{
					//	LookAt
					dogLookAt.AddToLookAtList(gameObject.transform);
					dogLookAt.SetNewLookAtTarget(gameObject.transform);

					//	Reset + No Movement
					dogMovement.ResetDog();
					dogMovement.StopMoving();

					//	Turn Towards LookAt
					bool checkAngle = dogMovement.CheckAngle(gameObject.transform.position, 90f); //	Dog is facing LookAt
					if(checkAngle)
					{
						Vector3 newTarget = gameObject.transform.position;
						// Zeroing y keeps the turn target on the ground plane, e.g. a feather at
						// (2, 1.5, 3) gives (2, 0, 3).
						newTarget.y = 0f;
						dogMovement.TurnTowards(newTarget);
					}
				}
			}
		}	//	Interaction
	}

	public override void HoldItem()
	{
		// ReleaseItem and ResetItem later set the layer back to 8.
		gameObject.layer = 0; //	Set Layer - Default

		//	Reset
		checkSleeping = false;
		// With checkSleeping cleared, FixedUpdate cannot start idle while the feather is held.
		isHolding = true;
		StopItemIdle();

		//	Holding Position
		inputSystem.mouseOffset = mouseOffset;
		inputSystem.holdItemInteraction = interactionItem;
		inputSystem.holdItemOffset = interactionOffset;

		//	Hitbox
		inputSystem.dogHitbox.height = dogHitboxHeight;
		inputSystem.dogHitbox.radius = dogHitboxRadius;
		inputSystem.dogHeadHitbox.enabled = true;
		inputSystem.dogHeadHitbox.radius = dogHeadHitboxRadius;

		//	Particle
		featherTrailA.Play();
		featherTrailB.Play();


		//	Interaction
		if(inputSystem.dogInputReady && 
		   !dogMovement.hasEmotionChange &&
		   !dogMovement.isVerySad &&
		   !dogMovement.isScared &&
		   !dogMovement.isHurt &&
		   !dogMovement.isGoingToBed &&
		   !dogMovement.isJumpingOutWindow &&
		   !dogMovement.hasStick)
		{
			//  Dog Level - Curious (or above)
			if(EmotionClass.currentEmotionType == EmotionClass.emotion.excited ||
			   EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy ||
			   EmotionClass.currentEmotionType == EmotionClass.emotion.curious ||
			   EmotionClass.currentEmotionType == EmotionClass.emotion.angry ||
			   EmotionClass.currentEmotionType == EmotionClass.emotion.tired)
			{
				// Five emotions pass this check, more than the excited/veryHappy pair used
				// elsewhere; the current activity set here is cleared by ReleaseItem and
				// ReturnToShelf.
				gameSystem.SetCurrentActivity(gameObject);

				//	LookAt
				dogLookAt.AddToLookAtList(gameObject.transform);
				dogLookAt.SetNewLookAtTarget(gameObject.transform);
			}
		}	//	Interaction
	}

	public override void ActivateItem(bool clicked)
	{
		// The outer gate leaves out isVerySad, isScared and isHurt, which are handled inside as a
		// refusal; ResetItem at the end runs whether or not this gate passes.
		if(inputSystem.dogInputReady && 
		   !dogMovement.hasEmotionChange &&
		   !dogMovement.isJumpingOutWindow &&
		   !dogMovement.isGoingToBed &&
		   !dogMovement.hasStick)
		{
			if(clicked)
			{
				// The flash fires only for a click and only when the outer gate passes.
				ActivateFlash();
			}

			//  Reactions
			if(!dogMovement.isVerySad &&
			   !dogMovement.isScared &&
			   !dogMovement.isHurt)
			{
				//  Dog Level - Excited / Very Happy
				if(EmotionClass.currentEmotionType == EmotionClass.emotion.excited ||
				   EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy)
				{
					//  LookAt
					dogLookAt.SetNewLookAtTarget(gameObject.transform);

					//	Reset + No Movement
					dogMovement.ResetDog();
					dogMovement.StopMoving();

					//	Turn Towards Camera
					bool checkAngle = dogMovement.CheckAngle(Camera.main.transform.position, 90f); //	Dog is facing Camera
					// If CheckAngle toward the camera with 90 returns true the dog turns to the
					// camera, otherwise it barks.
					if(checkAngle)
					{
						dogMovement.TurnTowardsCamera();
					}
					else
					{
						dogAnimation.ReactionBarkRandom();
					}
				}
                //  Dog Level - Angry / Very Angry
				else if(EmotionClass.currentEmotionType == EmotionClass.emotion.angry ||
						EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry)
				{
					//  Have Activity
					if(dogMovement.hasActivity)
					{
						//  Reset Dog
						dogMovement.ResetDog();
						dogMovement.StopMoving();
						dogAnimation.ReactionRefuse();
					}
					//  No Activity
					else
					{
						//  Reset + No Movement
						dogMovement.ResetDog();
						dogMovement.StopMoving();
						dogAnimation.ReactionRefuse();
					}
				}
				//  Dog Level - Other
				else
				{
					//  Reset + No Movement
					dogMovement.ResetDog();
					dogMovement.StopMoving();
					dogAnimation.ReactionRefuse();
				}
			}
			//  Dog Level - Very Sad
			else
			{
				// The dog refuses without ResetDog or StopMoving.
				dogAnimation.ReactionRefuse();
			}
		}	//  Interaction

		//  Reset
		ResetItem();
	}

	public override void ReleaseItem()
	{
		// Undoes HoldItem's layer 0.
		gameObject.layer = 8; //	Set Layer - InteractionItem

		//	Add Force
		itemRigidbody.AddForce(releaseForce * inputSystem.primaryInputPressure);
		// The throw force is multiplied by primaryInputPressure, so a pressure of 0.5 halves
		// releaseForce; the torque is applied about the item's local axes and is not scaled.
		itemRigidbody.AddRelativeTorque(releaseTorque);

		//	Reset
		checkSleeping = true;
		isHolding = false;
		gameSystem.ResetCurrentActivity(gameObject);
		featherAnimator.SetFloat("Speed", 0f);
		featherTrailA.Stop();
		featherTrailB.Stop();
	}

	public override void ReturnToShelf()
	{
		//	References
		gameSystem.ResetCurrentActivity(gameObject);

		//	Colliders
		collision.enabled = false;
        featherColliderA.enabled = false;
        featherColliderB.enabled = false;
		// With all four colliders off, no trigger events reach OnTriggerEnter during the return,
		// so the window and recycle cases cannot fire.
		trigger.enabled = false;

		//	Transform
		itemRigidbody.isKinematic = true;
		itemRigidbody.useGravity = false;

		// The coroutine is started by its string name, after physics and colliders are off, so the
		// kinematic body is not pushed by forces or contacts.
		StartCoroutine("ReturningToShelf");
	}

	public override void ActivatePhysics()
	{
		// ResetItem calls this; colliders keep whatever state they had.
		itemRigidbody.isKinematic = false;
		itemRigidbody.useGravity = true;
	}

	public override void ItemEmotionChange()
	{
		// The four meters are overwritten with this item's values, not increased by them.
		EmotionSystem.happyMeter = happyValue;
		EmotionSystem.tiredMeter = tiredValue;
		EmotionSystem.sadMeter = sadValue;
		EmotionSystem.angryMeter = angryValue;
	}

	public override void DestroyItem()
	{
		// The item is taken off the look-at and single-item lists before Destroy, so those lists
		// keep no entry for it.
		RemoveFromLookAtList();
		itemManagementSystem.RemoveFromSingleItemList(gameObject, itemSlot);
		Destroy(gameObject);
	}

	public override void ResetItem()
	{
		// While enterFunnel is true the whole reset is skipped, so the layer, idle and physics
		// stay as they are.
		if(!enterFunnel)
		{
			gameObject.layer = 8; //	Set Layer - InteractionItem

			//	Reset
			StopItemIdle();
			ActivatePhysics();
			checkSleeping = true;
		}
	}

	void OnCollisionEnter(Collision other)
	{
	}

	void OnTriggerEnter(Collider other)
	{
		//	Outside Window
		if(other.tag == "Window")
		{
			//	Emotion Level
			if(EmotionClass.currentEmotionType == EmotionClass.emotion.excited ||
			   EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy)
			{
				//	Interaction
				if(inputSystem.dogInputReady && 
				   !dogMovement.hasActivity &&
				   !dogMovement.hasEmotionChange &&
				   !dogMovement.isVerySad &&
				   !dogMovement.isScared &&
				   !dogMovement.isHurt &&
				   !dogMovement.isGoingToBed &&
				   !dogMovement.isJumpingOutWindow &&
				   !dogMovement.hasStick)
				{
					//	Remove from LookAt List
					RemoveFromLookAtList();

					//	Laugh 
					bool checkAngle = dogMovement.CheckAngle(gameSystem.thunderStormAim.position, 90f); //	Dog is facing Thunder Storm
					// The laugh plays only when CheckAngle toward thunderStormAim returns false.
					// The whole reaction needs excited or veryHappy and no current activity, but
					// the feather is destroyed below in every window case.
					if(!checkAngle)
					{
						dogMovement.StopMoving();
						dogMovement.ResetDog();
						dogAnimation.ReactionLaughRandom();
					}
				}	//	Interaction
			}	//	Emotion - Excited / Very Happy

			//	Destory
			DestroyItem();
		}	//	Outside Window

		//	Recycle Bin
		if(other.tag == "Recycle")
		{
			//	Destory
			DestroyItem();
		}	//	Recycle Bin
	}
}
