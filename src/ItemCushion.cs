using UnityEngine;
using System.Collections;

/// <summary>
/// Shelf cushion toy. Lifecycle: shelf (kinematic, no gravity) -&gt; launched or held -&gt; idle on
/// the floor after the rigidbody sleeps -&gt; returned, recycled, flown out a window or fed into
/// the funnel, where it is destroyed.
/// </summary>
public class ItemCushion : ItemClass
{
	private Animator cushionAnimator;
	public Collider cushionColliderA;
	public float dogOffset;
	
	public ParticleSystem impactParticle;

	public AudioSource cushionAudioSource;
	public AudioClip cushionFartClip01;
	public AudioClip cushionFartClip02;
	public AudioClip cushionFartClip03;
	public AudioClip cushionFartClip04;
	public AudioClip cushionFartClip05;
	public AudioClip cushionFartClip06;
	public AudioClip cushionFartClip07;
	public AudioClip cushionFartClip08;
	public AudioClip cushionFartClip09;
	public AudioClip cushionFartClip10;

	public AudioClip cushionImpactClip01;
	public AudioClip cushionImpactClip02;
	public AudioClip cushionImpactClip03;
	
	protected override void Awake()
	{
		//set base settings.
		base.Awake();

		//set layer to cushion.
		base.gameObject.layer = 8;
		
		//set this object type to cushion in the super script.
		thisItemType = ActivityClass.activityType.cushion;
		
		//store a reference of the rigidbody.
		itemRigidbody = base.gameObject.GetComponent<Rigidbody>();
		
		//store a reference to the cushion animator.
		cushionAnimator = base.gameObject.GetComponentInChildren<Animator>();
		
		//deactivate physics for shelf.
		itemRigidbody.isKinematic = true;
		// Kinematic with no gravity keeps the cushion fixed on the shelf until FromShelf releases
		// it.
		itemRigidbody.useGravity = false;
		
		//set on shelf to true.
		onShelf = true;

		//store a reference to the material.
		itemMaterial = base.gameObject.GetComponentInChildren<SkinnedMeshRenderer>().material;
		
		//enable the emission.
		itemMaterial.globalIlluminationFlags = MaterialGlobalIlluminationFlags.None;
		// The emission keyword must be on for the _EmissionColor writes in HintFlash to show.
		itemMaterial.EnableKeyword("_EMISSION");

		//set impact audiosource clip.
		impactAudioSource.clip = impactClip;

		//set impact particle parent.
		impactParticle.transform.parent = effectsFolder;
	}

	void Update()
	{
		//check to see if i should check if i have stopped, and i have stopped moving.
		if (checkSleeping && itemRigidbody.IsSleeping())
		{
			//i have fallen asleep. now check to see if i am colliding with a window.
			if (WindowPaneCheck())
			{
				//reset the current activity.
				gameSystem.ResetCurrentActivity(gameObject);
				// After a window reset the idle wait is 2 seconds; StartItemIdle below still runs.
				idleTime = 2f;
			}
			
			//stop checking for sleep.
			checkSleeping = false;
			//i have stopped moving. begin item idle.
			StartItemIdle();
		}
	}
	
	//called from shelf system when activating a shelf item.
	public override void FromShelf ()
	{
		//set my parent to null.
		transform.parent = null;

		//set my local scale.
		transform.localScale = new Vector3(1f, 1f, 1f);
		
		//activate physics for item.
		itemRigidbody.isKinematic = false;
		itemRigidbody.useGravity = true;
		
		//activate all colliders.
		collision.enabled = true;
		// Both colliders are enabled together here and disabled together in ReturnToShelf; the
		// funnel disables only cushionColliderA, because base.FunnelEnter is called first.
		cushionColliderA.enabled = true;
		
		//animate the cushion from cabinet.
		cushionAnimator.SetTrigger("FromShelf");

		//set on shelf to false.
		onShelf = false;
		// This clears the shelf flag for the shelf system; FireFromSausageMachine does not touch
		// it.
		shelfSystem.cushionOnShelf = false;
		
		//check to see if i am hinting.
		if (shelfHinting)
		{
			//remove hint from item.
			shelfSystem.ShelfItemHinting(false, itemSlot);
		}
		
		//remove game object from shelf item list.
		shelfSystem.RemoveFromShelfItemList(gameObject, itemSlot);
		
		//add game object to active items.
		itemManagementSystem.AddToSingleItemList(gameObject, itemSlot);
		
		//add game object to looklist.
		lookAtSystem.AddToLookAtList(gameObject.transform);
		// Two look-at lists are kept, one for lookAtSystem and one for the dog; DestroyItem's
		// RemoveFromLookAtList must undo both.
		dogLookAt.AddToLookAtList(gameObject.transform);
	}
	
	//called from shelf system on active item tapped.
	public override void OnShelfClick()
	{
		//first activate this item.
		FromShelf();
		
		//toggle shelf.
		shelfSystem.ToggleShelf();
		
		//add a force to launch the item.
		itemRigidbody.AddForce(shelfForce, ForceMode.Impulse);
		
		//make this item able to hit the dog.
		canHitDog = true;
		
		//check to see if we should check for sleeping.
		checkSleeping = true;
		
		//check to see if we are not in a dog emotional event or reaction.
		if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad
		    && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow
		    && !dogMovement.hasStick)
		{
			//look at the item.
			if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy)
			{
				//add to looklist.
				dogLookAt.AddToLookAtList(gameObject.transform);
				// OnShelfClick and OnShelfHold differ only in the impulse, canHitDog and sleep
				// check; changes to the dog reaction belong in both.
				dogLookAt.SetNewLookAtTarget(gameObject.transform);
				
				//reset the dogs animator.
				dogMovement.ResetDog();
				
				//stop movement.
				dogMovement.StopMoving();
				
				//check to see if dog is at his deadzone position.
				bool needToTurn = dogMovement.CheckAngle(gameObject.transform.position, 90f);
				
				//check to see if we are clear to turn.
				if (needToTurn)
				{
					//set a new turn position.
					Vector3 turnPosition = gameObject.transform.position;
					
					//clamp rotation positions to 0 height.
					turnPosition.y = 0f;
					
					//turn the dog towards this position.
					dogMovement.TurnTowards(turnPosition);
				}
			}
			else if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired)
			{
				//add to looklist.
				dogLookAt.AddToLookAtList(gameObject.transform);
				dogLookAt.SetNewLookAtTarget(gameObject.transform);
			}
		}
	}
	
	//called from shelf system on active item hold.
	public override void OnShelfHold()
	{
		//first activate this item.
		FromShelf();
		
		//toggle shelf.
		shelfSystem.ToggleShelf();
		
		//check to see if we are not in a dog emotional event or reaction.
		if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad
		    && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow
		    && !dogMovement.hasStick)
		{
			//look at the item.
			if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy)
			{
				//add to looklist.
				dogLookAt.AddToLookAtList(gameObject.transform);
				dogLookAt.SetNewLookAtTarget(gameObject.transform);
				
				//reset the dogs animator.
				dogMovement.ResetDog();
				
				//stop movement.
				dogMovement.StopMoving();
				
				//check to see if dog is at his deadzone position.
				bool needToTurn = dogMovement.CheckAngle(gameObject.transform.position, 90f);
				
				//check to see if we are clear to turn.
				if (needToTurn)
				{
					//set a new turn position.
					Vector3 turnPosition = gameObject.transform.position;
					
					//clamp rotation positions to 0 height.
					turnPosition.y = 0f;
					
					//turn the dog towards this position.
					dogMovement.TurnTowards(turnPosition);
				}
			}
			else if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired)
			{
				//add to looklist.
				dogLookAt.AddToLookAtList(gameObject.transform);
				dogLookAt.SetNewLookAtTarget(gameObject.transform);
			}
		}
	}
	
	//called from input system.
	public override void HoldItem()
	{
		//disable hold interaction.
		inputSystem.holdItemInteraction = false;
		
		//store mouse offset.
		inputSystem.mouseOffset = mouseOffset;
		
		//set can hit dog to false.
		canHitDog = false;
		
		//check sleeping no more.
		checkSleeping = false;
		
		//stop item idle.
		StopItemIdle();
		
		//activate physics.
		ActivatePhysics();

		//begin hold event check.
		if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad
		    && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow
		    && !dogMovement.hasStick)
		{
			// Holding sets the current activity only in these four moods; sad, angry and other
			// moods leave it unchanged.
			if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited
			    || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy
			    || EmotionClass.currentEmotionType == EmotionClass.emotion.content
			    || EmotionClass.currentEmotionType == EmotionClass.emotion.tired)
			{
				//set current activity.
				gameSystem.SetCurrentActivity(gameObject);
				
				//dog look at cushion.
				dogLookAt.AddToLookAtList(gameObject.transform);
				dogLookAt.SetNewLookAtTarget(gameObject.transform);
			}
		}
	}
	
	//called from input system.
	public override void ActivateItem(bool clicked)
	{
		//check to see if we clicked the item.
		if (clicked)
		{
			//check to see if i am resetting the item.
			if (WindowPaneCheck())
			{
				//reset the item.
				if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited
				    || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy)
				{
					//check to see if i am set to the deadzone.
					bool checkAngle = dogMovement.CheckAngle(Camera.main.transform.position, 90f);
					
					//check to see if the dog is not at that angle.
					if (!checkAngle)
					{
						//reset the dog.
						dogMovement.ResetDog();
						dogMovement.StopMoving();
						dogAnimation.ReactionBarkRandom();
					}
				}
				
				// A click on a cushion at a window pane always resets it, whatever the mood; the
				// bark only adds a reaction.
				ResetItem();
			}
			else
			{
				//check to see if i am inflated.
				if (cushionAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Inflated"))
				{
					//activate the cushion.
					PlayItemAnimation ();
					
					//play the activate flash.
					ActivateFlash ();
					
					//stop checking for movement.
					checkSleeping = false;
					
					//stop item idle.
					StopItemIdle ();
					
					//deactivate cushion physics.
					itemRigidbody.isKinematic = true;
					// A kinematic body stays put during the deflate animation; ResetItem restores
					// physics.
					itemRigidbody.useGravity = false;
					
					//force item positions.
					transform.position = new Vector3(gameObject.transform.position.x, 0.05f, gameObject.transform.position.z);
					
					// LookRotation warns and returns identity if the cushion sits exactly on the
					// dog's pivot; the same holds for the copy in the held branch.
					Vector3 relativePos = dog.transform.position - transform.position;
					Quaternion rotation = Quaternion.LookRotation(relativePos);
					transform.rotation = rotation;
					
					//check to see if we are not in a dog emotional event or reaction.
					if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isJumpingOutWindow
					    && !dogMovement.isGoingToBed && !dogMovement.hasStick && !dogMovement.isVerySad
					    && !dogMovement.isHurt && !dogMovement.isScared)
					{
						//check to see if we are a very happy or happy emotion.
						if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited
						    || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy)
						{
							//reset the dog.
							dogMovement.ResetDog();
							dogMovement.StopMoving();
							
							//turn to face camera.
							//check to see if i am not turning towards the camera.
							bool turningToCamera = dogMovement.CheckAngle(Camera.main.transform.position, 90f);
							
							//check to see if we are not turning towards the camera.
							if (turningToCamera)
							{
								dogMovement.TurnTowardsCamera();
							}
							else
							{
								//react happy to fart.
								dogAnimation.ReactionLaughRandom();
							}
						}
						else if (EmotionClass.currentEmotionType == EmotionClass.emotion.content
						         || EmotionClass.currentEmotionType == EmotionClass.emotion.tired)
						{
							//check to see if i am set to the deadzone.
							bool checkAngle = dogMovement.CheckAngle(Camera.main.transform.position, 90f);
							
							//check to see if the dog is not at that angle.
							if (!checkAngle)
							{
								//reset the dog.
								dogMovement.ResetDog();
								dogMovement.StopMoving();
								
								//react happy to fart.
								dogAnimation.ReactionLaughRandom();
							}
						}
						else if (EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry)
						{
							//check to see if i am not in an activity.
							if (!dogMovement.hasActivity)
							{
								//check to see if i am set to the deadzone.
								bool checkAngle = dogMovement.CheckAngle(Camera.main.transform.position, 90f);
								
								//check to see if the dog is not at that angle.
								if (!checkAngle)
								{
									//reset the dog.
									dogMovement.ResetDog();
									dogMovement.StopMoving();
									
									// Very angry dogs bark only when no other activity is running.
									dogAnimation.ReactionBarkVeryAngryRandom();
								}
							}
						}
					}
				}
			}
		}
		else
		{
			//check to see if we are not in a dog emotional event or reaction.
			if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isJumpingOutWindow
			      && !dogMovement.isGoingToBed && !dogMovement.hasStick && !dogMovement.isVerySad
			      && !dogMovement.isHurt && !dogMovement.isScared)
			{
				//check to see if we are a very happy or happy emotion.
				if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited
				    || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy)
				{
					// Only excited or very happy dogs come to play with a cushion that is pressed
					// without a click; in other moods nothing happens.
					gameSystem.SetCurrentActivity(gameObject);
					
					//add to looklist.
					dogLookAt.AddToLookAtList(gameObject.transform);
					dogLookAt.SetNewLookAtTarget(gameObject.transform);
					
					//stop checking for movement.
					checkSleeping = false;

					//stop item idle.
					StopItemIdle();
					
					//disable physics.
					itemRigidbody.isKinematic = true;
					itemRigidbody.useGravity = false;
					
					//force item positions.
					transform.position = new Vector3(gameObject.transform.position.x, 0.05f, gameObject.transform.position.z);
					
					Vector3 relativePos = dog.transform.position - transform.position;
					Quaternion rotation = Quaternion.LookRotation(relativePos);
					transform.rotation = rotation;
					
					//check to see if i am too close.
					float dist = Vector3.Distance(gameObject.transform.position, dog.transform.position);
					// When dogOffset is not positive, this never holds and the dog is always sent
					// to walk toward the cushion.
					if (dist < dogOffset)
					{
						//check to see if i am set to the deadzone.
						bool checkAngle = dogMovement.CheckAngle(gameObject.transform.position, 90f);
						
						//check to see if i am in the deadzone.
						if (checkAngle)
						{
							Vector3 toCushion = gameObject.transform.position;
							toCushion.y = 0f;
							
							//turn towards the cushion.
							dogMovement.TurnOnSpot(toCushion);
						}
						else
						{
							//send activation to dog.
							dogAnimation.PlayWithItem();
						}
					}
					else
					{
						//get direction from cushion to dog.
						Vector3 dir = gameObject.transform.position - dog.transform.position;
						
						//get desired position for dog.
						Vector3 desiredLocation = gameObject.transform.position - Vector3.ClampMagnitude (dir, dogOffset);
						// Destinations and turn targets are flattened to the floor plane, the same
						// rule used for every turn position here.
						desiredLocation.y = 0f;
						
						// Position and offset are stored after the destination is set, so dog
						// movement can face the cushion when it arrives.
						dogMovement.NewDestination(desiredLocation);
						
						//send position of the cushion to dog movement system.
						dogMovement.activatedItemPosition = gameObject.transform.position;
						dogMovement.activatedItemPosition.y = 0f;
						
						//store offset.
						dogMovement.activatedItemOffset = dogOffset;				
					}
				}
			}
		}
	}
	
	//called from input system after throwing the cushion.
	public override void ReleaseItem ()
	{
		//allow the item to hit the dog to true again.
		canHitDog = true;
		//check to see if we should check for sleep.
		checkSleeping = true;
		
		//set item layer to cushion.
		gameObject.layer = 8;
		
		//add pressure force.
		float pressure = inputSystem.MyInputPressure(1f, 1f, 4f);
		
		//apply throw to cushion.
		itemRigidbody.AddForce(releaseForce * pressure);
		
		//add a force to direction.
		itemRigidbody.AddRelativeTorque(Random.Range(-releaseTorque.x, releaseTorque.x),
		                                Random.Range(-releaseTorque.y, releaseTorque.y),
		                                Random.Range(-releaseTorque.z, releaseTorque.z));
		
		//set current activity to null.
		gameSystem.ResetCurrentActivity(gameObject);
	}
	
	//called from item to carry out animation activities.
	public override void PlayItemAnimation()
	{
		//activate cushion fart animation.
		cushionAnimator.SetTrigger("Deflate");
		
		//activate cushion fart.
		PlayItemSound();
	}
	
	//called from item to carry out animation activities.
	public override void PlayItemSound()
	{
		//get random number between 1 and 10.
		int fartClip = Random.Range(1, 11);
		
		//check which number was returned.
		if (fartClip == 1)
		{
			cushionAudioSource.clip = cushionFartClip01;
		}
		else if (fartClip == 2)
		{
			cushionAudioSource.clip = cushionFartClip02;
		}
		else if (fartClip == 3)
		{
			cushionAudioSource.clip = cushionFartClip03;
		}
		else if (fartClip == 4)
		{
			cushionAudioSource.clip = cushionFartClip04;
		}
		else if (fartClip == 5)
		{
			cushionAudioSource.clip = cushionFartClip05;
		}
		else if (fartClip == 6)
		{
			cushionAudioSource.clip = cushionFartClip06;
		}
		else if (fartClip == 7)
		{
			cushionAudioSource.clip = cushionFartClip07;
		}
		else if (fartClip == 8)
		{
			cushionAudioSource.clip = cushionFartClip08;
		}
		else if (fartClip == 9)
		{
			cushionAudioSource.clip = cushionFartClip09;
		}
		else
		{
			cushionAudioSource.clip = cushionFartClip10;
		}
		
		//alter the pitch of the fart.
		cushionAudioSource.pitch = 1f;
		// Pitch is reset to 1 before jitter, so variation stays within 0.9 to 1.1 and never builds
		// up across plays.
		cushionAudioSource.pitch += Random.Range(-0.1f, 0.1f);
		
		//play the cushion audio source.
		cushionAudioSource.Play();
	}

	//called when we hit something and should make a sound.
	public override void PlayAudioImpact()
	{
		//check to see if we are already playing.
		if (!impactAudioSource.isPlaying)
		{
			//get random number.
			int impactClipNumber = Random.Range(1, 4);

			//work out which audioclip we are going to use.
			if (impactClipNumber == 1)
			{
				impactAudioSource.clip = cushionImpactClip01;
			}
			else if (impactClipNumber == 2)
			{
				impactAudioSource.clip = cushionImpactClip02;
			}
			else if (impactClipNumber == 3)
			{
				impactAudioSource.clip = cushionImpactClip03;
			}
			
			//set pitch.
			impactAudioSource.pitch = impactOriginalPitch;
			// Jitter is taken from impactOriginalPitch each time, so pitch does not drift.
			impactAudioSource.pitch += Random.Range(-impactRPAmount, impactRPAmount);
			
			//play impact audio.
			impactAudioSource.Play();
		}
	}
	
	//called from shelf manager system when adding thrown item back to shelf.
	public override void ReturnToShelf ()
	{
		//set current activity to null.
		gameSystem.ResetCurrentActivity(gameObject);
		
		//deactivate all colliders.
		collision.enabled = false;
		cushionColliderA.enabled = false;
		
		//deactivate physics.
		itemRigidbody.isKinematic = true;
		itemRigidbody.useGravity = false;
		
		//start the returning routine.
		StartCoroutine("ReturningToShelf");
	}
	
	//called from input system after picking up the cushion.
	public override void ActivatePhysics ()
	{
		//set item rigidbody settings.
		itemRigidbody.isKinematic = false;
		itemRigidbody.useGravity = true;
	}

	//called from sausage machine.
	public override void FunnelEnter ()
	{
		// The base call runs first, so the shared collider and any state it sets are in place
		// before this class disables its own collider.
		base.FunnelEnter ();
		
		//deactivate all colliders.
		cushionColliderA.enabled = false;

		//begin enter animation.
		StartCoroutine("EnterFunnel");
	}

	//called from funnel enter to fly toy into toy funnel.
	IEnumerator EnterFunnel()
	{
		//stage 1, lerp from current position to the top of the funnel.
		while (Vector3.Distance(transform.position, funnelTop.position) > 0.2f)
		{
			//increase the speed.
			funnelSpeed += 0.1f;
			
			// funnelSpeed rises by 0.1 every frame, so the elapsed-time fraction grows faster than
			// linearly and fracJourney soon passes 1, where Lerp clamps and snaps to the target.
			float distanceCovered = (Time.time - funnelStartTime) * funnelSpeed;
			// funnelDistance must be non-zero or fracJourney becomes infinite; in stage one it
			// comes from the base class before this coroutine starts.
			float fracJourney = distanceCovered / funnelDistance;
			
			//lerp position.
			transform.position = Vector3.Lerp(transform.position, funnelTop.position, fracJourney);
			
			//look rotation in direction of funnel.
			Vector3 direction = transform.position - funnelTop.position;
			// Points the local +X axis along the path, so the mesh has to be authored facing +X
			// for it to look right in the funnel.
			Quaternion funnelRotation = Quaternion.FromToRotation(Vector3.right, direction);
			// Blending 20% per frame eases the rotation, so the turn speed depends on frame rate.
			transform.rotation = Quaternion.Lerp(transform.rotation, funnelRotation, 0.2f);

			//wait for next frame.
			yield return null;
		}

		//work out the distance.
		funnelDistance = Vector3.Distance(transform.position, funnel.position);

		//stage two, lerp from top of funnel to the base.
		while (Vector3.Distance(transform.position, funnel.position) > 0.05f)
		{
			//increase the speed.
			funnelSpeed += 0.1f;
			
			float distanceCovered = (Time.time - funnelStartTime) * funnelSpeed;
			// Stage two keeps the same funnelStartTime, so fracJourney starts high; funnelDistance
			// is re-measured above only for this stage.
			float fracJourney = distanceCovered / funnelDistance;
			
			//lerp position.
			transform.position = Vector3.Lerp(transform.position, funnel.position, fracJourney);
			
			//check to see if we have reached the halfway point and need to prepare a replacement.
			if (fracJourney > 0.25f && funnelReload)
			{
				//tell the sausage machine to reload its funnel.
				sausageMachineClass.FunnelReloadSpecial(thisItemType);
				// Clearing the flag makes the reload request fire once per trip, even though
				// fracJourney stays above 0.25 for later frames.
				funnelReload = false;
			}
			
			//look rotation in direction of funnel.
			Vector3 direction = transform.position - funnel.position;
			Quaternion funnelRotation = Quaternion.FromToRotation(Vector3.right, direction);
			transform.rotation = Quaternion.Lerp(transform.rotation, funnelRotation, 0.2f);
			
			//lerp scale.
			funnelScaleSpeed += 0.01f;
			funnelScale = Mathf.Lerp(funnelScale, funnelTargetScale, funnelScaleSpeed);
			transform.localScale = new Vector3(funnelScale, funnelScale, funnelScale);
			
			//wait for next frame.
			yield return null;
		}

		//destroy this item.
		DestroyItem();
		
		//wait for next frame
		yield return null;
	}
	
	//called from funnel on stage.
	public override void FireFromSausageMachine (int arm)
	{
		//first activate this item.
		transform.parent = null;
		
		//set my local scale.
		transform.localScale = new Vector3(1f, 1f, 1f);

		//add to active item manager.
		itemManagementSystem.AddToSingleItemList(gameObject, itemSlot);
		
		//add to looklist.
		lookAtSystem.AddToLookAtList(gameObject.transform);
		dogLookAt.AddToLookAtList(gameObject.transform);
		
		//activate physics for item.
		ActivatePhysics();
		
		//activate all colliders.
		collision.enabled = true;
		cushionColliderA.enabled = true;
		
		//check to see if we should check for sleeping.
		checkSleeping = true;

		//make it able to hit the dog.
		canHitDog = true;
		
		//set onshelf to false.
		onShelf = false;

		//animate the cushion from cabinet.
		cushionAnimator.SetTrigger("FromShelf");

		//random force to apply.
		if (arm == 0)
		{
			// Arm 0 throws toward negative X and arm 1 toward positive X. Random.Range(-0.5, -2)
			// has its bounds reversed and still returns a value in between. Other arm values add
			// no force.
			itemRigidbody.AddForce(Random.Range(-1f, 0f), Random.Range(0.75f, 1f), Random.Range(-0.5f, -2f), ForceMode.Impulse);
			itemRigidbody.AddTorque(Random.Range(-100f, 100f), Random.Range(-100f, 100f), Random.Range(-100f, 100f));
		}
		else if (arm == 1)
		{
			itemRigidbody.AddForce(Random.Range(0f, 0.5f), Random.Range(0.75f, 1f), Random.Range(-0.5f, -2f), ForceMode.Impulse);
			itemRigidbody.AddTorque(Random.Range(-100f, 100f), Random.Range(-100f, 100f), Random.Range(-100f, 100f));
		}

		//check to see if we are not in a dog emotional event or reaction.
		if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad
		    && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow
		    && !dogMovement.hasStick)
		{
			if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited
			    || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy)
			{
				dogLookAt.AddToLookAtList(gameObject.transform);
				dogLookAt.SetNewLookAtTarget(gameObject.transform);
			}
			else if (EmotionClass.currentEmotionType == EmotionClass.emotion.content
			         || EmotionClass.currentEmotionType == EmotionClass.emotion.tired)
			{
				dogLookAt.AddToLookAtList(gameObject.transform);
				dogLookAt.SetNewLookAtTarget(gameObject.transform);
			}
		}
	}

	//called from sausage machine to calculate moods.
	public override void ItemEmotionChange ()
	{
		//calculate new emotions after cushion.
		EmotionSystem.happyMeter = Mathf.Clamp(EmotionSystem.happyMeter = EmotionSystem.happyMeter + happyValue, 0f, 2f);
		// Like happiness, tiredness is increased and then clamped to the range 0 to 2.
		EmotionSystem.tiredMeter = Mathf.Clamp(EmotionSystem.tiredMeter = EmotionSystem.tiredMeter + tiredValue, 0f, 2f);
		EmotionSystem.sadMeter = sadValue;
		EmotionSystem.angryMeter = angryValue;
		
		//send to emotional state.
		dogEmotionalState.PlayedCushion();
		
		//update animator values.
		dogAnimation.SetAnimatorEmotionValues ();
	}

	//called from item to cause the dog to react to its item.
	public override void ItemReaction ()
	{
		//dog random.
		dogAnimation.ReactionGiggleRandom();
	}
	
	//called from funnel on stage (and any other script that needs to destroy this item).
	public override void DestroyItem ()
	{
		//set current activity to null.
		gameSystem.ResetCurrentActivity(gameObject);
		
		//remove game object from look at list.
		RemoveFromLookAtList();
		
		//remove from item list manager.
		itemManagementSystem.RemoveFromSingleItemList(gameObject, itemSlot);
		
		//destroy game object.
		Destroy(gameObject);
	}
	
	//called from input system after a click or holding down click.
	public override void ResetItem ()
	{
		//check to see if we are already entering the funnel.
		if (!enterFunnel)
		{
			//set layer to cushion.
			gameObject.layer = 8;

			//stop item idle.
			StopItemIdle ();

			//activate physics.
			ActivatePhysics ();

			//check to see if we should check for sleeping.
			checkSleeping = true;
		}
	}

	//called from item hint.
	public override void PlayHint ()
	{
		//start flashing the hint color.
		StartCoroutine("HintFlash");

		//play the hint sound.
		soundSystem.PlayHintSound();
	}

	/// <summary>
	/// Emission ping-pongs between 0 and 0.25 over 1 second of hintTimer, making two full pulses,
	/// then ends black.
	/// </summary>
	IEnumerator HintFlash()
	{
		//reset hint timer.
		hintTimer = 0f;

		//flash until the hint time has passed.
		while (hintTimer < 1f)
		{
			//work out my emission strength for the flash.
			float emission = Mathf.PingPong(hintTimer, 0.25f);
			
			//apply the colour.
			Color finalColor = hintColor * Mathf.LinearToGammaSpace(emission);
			// Scaling by LinearToGammaSpace converts the ping-pong value before it multiplies the
			// hint color.
			itemMaterial.SetColor("_EmissionColor", finalColor);
			
			//update hint timer.
			hintTimer += Time.deltaTime;

			//wait for next frame.
			yield return null;
		}

		//wait for next frame.
		yield return null;
		
		//apply the colour.
		itemMaterial.SetColor("_EmissionColor", Color.black);
	}
	
	//called when we have collided with something.
	void OnCollisionEnter(Collision other)
	{
		//handle impact.
		if (other.relativeVelocity.magnitude > 1f)
		{
			//play the impact sound.
			PlayAudioImpact ();

			//position particle.
			impactParticle.transform.position = other.contacts[0].point;
			// contacts[0] assumes at least one contact point, which Unity provides for
			// OnCollisionEnter.
			impactParticle.transform.rotation = Quaternion.LookRotation(other.contacts[0].normal);
			
			//begin particle.
			impactParticle.Play();
		}

		//check for dog impacts, accidental, or on purpose.
		if (other.relativeVelocity.magnitude > 3f && canHitDog)
		{
			//check to make sure we are colliding with the player.
			if (other.collider.tag == "Player" || other.collider.tag == "PlayerHead")
			{
				//hit the dog.
				dogAnimation.ReactionHit(thisItemType);
				
				//dont allow a hit again.
				canHitDog = false;
			}
		}
	}

	//called when we have collided with a trigger.
	void OnTriggerEnter(Collider other)
	{
		// Window, Recycle and Funnel checks are not exclusive; after a Window destroy the Funnel
		// test can still start FunnelEnter in the same call, because Destroy is deferred.
		if (other.tag == "Window")
		{
			//check to see if i am hitting the window like a lunatic.
			if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited
			    || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy)
			{
				//play anim all clear.
				if (inputSystem.dogInputReady && !dogMovement.hasActivity && !dogMovement.hasEmotionChange && !dogMovement.isVerySad
				    && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow
				    && !dogMovement.hasStick)
				{
					//remove game object from look at list.
					RemoveFromLookAtList();
					
					//check to see if i am at a deadzone.
					bool checkDeadZone = dogMovement.CheckAngle(gameSystem.thunderStormAim.position, 90f);
					
					//check to see if the dog should react.
					if (!checkDeadZone)
					{
						//place dog on the spot.
						dogMovement.StopMoving();
						dogMovement.ResetDog();
						
						//play anim.
						dogAnimation.ReactionLaughRandom();
					}
				}
			}
			
			//destroy myself.
			DestroyItem();
		}
		
		// enterFunnel blocks re-entry while the cushion is already flying into the funnel.
		if (other.tag == "Funnel" && !enterFunnel)
		{
			//enter funnel.
			FunnelEnter();
		}

		//check to see if we are colliding with the recycle area.
		if (other.tag == "Recycle")
		{
			//destroy myself.
			DestroyItem();
		}
	}
}
