/*
 * A bouncing ball item that starts on a shelf, can be taken, grabbed, tapped, thrown or fired from
 * a machine, and that a dog character may follow or react to. Awake leaves the rigidbody kinematic
 * and gravity-free until FromShelf, FireFromSausageMachine or ActivatePhysics turns physics on.
 * While checkSleeping is set, FixedUpdate reads the rigidbody each tick to drive the animator, arm
 * and play star bursts, and return to idle once it sleeps. Each player action passes the same gate
 * on the dog's flags, then branches on the current emotion to claim the current activity, set
 * look-at targets or set follow fields. Collisions drive impact effects and dog hits, while
 * triggers send the ball out a window, into a funnel coroutine ending in DestroyItem, or to
 * recycling.
 */
using UnityEngine;
using System.Collections;

public class ItemBouncingBall : ItemClass {

	public Animator bouncingBallAnimator;
	public SphereCollider bouncingBallTrigger;
	public float dogOffset;
	/// <summary>
	/// Set on the first window trigger so any later window contact is ignored.
	/// </summary>
	private bool isOutside;
	public bool isHolding;
	public bool stars;
	public Vector3 starsOffset;
	public float starsSpeed;
	/// <summary>
	/// Taken from the shared counter before Awake advances it, and used as the key when adding to
	/// or removing from the bouncing ball list.
	/// </summary>
	public int bouncingBallSlot;
	/// <summary>
	/// Looked up by name in Awake, so the scene must contain an object named WindowJumpOut or the
	/// .transform access throws.
	/// </summary>
	private Transform windowJumpOutPosition;

	[Header("AUDIO")]
	public AudioSource bouncingBallAudioSource;
	public AudioClip starsClip;

	[Header("PARTICLES")]
	public ParticleSystem impactParticle;
	public ParticleSystem starsParticle;
	public TrailRenderer speedTrailParticle;

	protected override void Awake () {
		base.Awake ();
		thisItemType = ActivityClass.activityType.bouncingball;
		itemRigidbody = gameObject.GetComponent<Rigidbody> ();
		// Kinematic with no gravity so the ball stays put on the shelf until physics is turned on.
		itemRigidbody.isKinematic = true;
		itemRigidbody.useGravity = false;

		windowJumpOutPosition = GameObject.Find ("WindowJumpOut").transform;

		impactAudioSource.clip = impactClip;
		// Both particle systems are detached into effectsFolder, so they no longer follow the
		// ball; FixedUpdate moves the stars by hand and DestroyItem must destroy them explicitly.
		impactParticle.transform.parent = effectsFolder;
		starsParticle.transform.parent = effectsFolder;
		Quaternion starsRotation = Quaternion.identity;
		starsRotation.eulerAngles = new Vector3 (270f, 0f, 0f);
		starsParticle.transform.rotation = starsRotation;
		onShelf = true;

		// The counter is shared by all balls and cycles 1, 2, 3, 1, so consecutive balls get
		// different texture quadrants.
		bouncingBallSlot = itemManagementSystem.bouncingBallCount;
		itemMaterial = gameObject.GetComponentInChildren<SkinnedMeshRenderer> ().material;
		itemMaterial.EnableKeyword ("_EMISSION");
		// A 0.5 scale shows one quarter of the texture and the offset picks which quarter; for
		// example a counter of 2 gives offset (0.5, 0) and advances the counter to 3. A counter
		// outside 1 to 3 leaves the offset and the counter unchanged.
		itemMaterial.mainTextureScale = new Vector2 (0.5f, 0.5f);
		if (itemManagementSystem.bouncingBallCount == 1) {
			itemMaterial.mainTextureOffset = new Vector2 (0f, 0f);
			itemManagementSystem.bouncingBallCount = 2;
		} else if (itemManagementSystem.bouncingBallCount == 2) {
			itemMaterial.mainTextureOffset = new Vector2 (0.5f, 0f);
			itemManagementSystem.bouncingBallCount = 3;
		} else if (itemManagementSystem.bouncingBallCount == 3) {
			itemMaterial.mainTextureOffset = new Vector2 (0.5f, 0.5f);
			itemManagementSystem.bouncingBallCount = 1;
		}
	}

	private void FixedUpdate () {
		// Skipped while entering the funnel so the EnterFunnel coroutine alone moves the
		// transform.
		if (checkSleeping && !enterFunnel) {
			// If is sleeping...
			if (itemRigidbody.IsSleeping ()) {
				// If the ball is resting on window...
				if (WindowPaneCheck ()) {
					// A ball resting on the window pane stops being the current activity, and
					// idleTime is set to 2 before idling starts.
					gameSystem.ResetCurrentActivity (gameObject);
					idleTime = 2f;
				}
				// Idle on
				checkSleeping = false;
				canHitDog = false;
				speedTrailParticle.enabled = false;
				StartItemIdle ();
				bouncingBallAnimator.SetFloat ("Velocity", 0f);
				bouncingBallAnimator.SetBool ("Sleeping", true);
			}
			// Else if a bounce is detected...
			if (itemRigidbody.velocity.y > 0.1f || itemRigidbody.velocity.y < -0.1f || transform.position.y > 0.155f) {
				// The position terms cancel, leaving the fixed vector (0, 0.5, -2), so the ball
				// always faces the same way whatever its position.
				Vector3 lookPosition = transform.position + new Vector3 (0f, 0.5f, -2f) - transform.position;
				transform.rotation = Quaternion.LookRotation (lookPosition);
				// Falling speeds are clamped to 0, so Velocity ranges 0 to 10 while bouncing.
				float bounceValue = Mathf.Clamp (itemRigidbody.velocity.y, 0f, 10f);
				bouncingBallAnimator.SetFloat ("Velocity", bounceValue);
				// Check if ready to spawn stars...
				if (!stars) {
					// Is moving
					if (itemRigidbody.velocity.magnitude > 1f) {
						stars = true;
					}
				}
			} 
			// Else the ball is not bouncing...
			else {
				// Plays the armed burst once and disarms, so a ball that keeps rolling does not
				// replay it.
				if (stars) {
					stars = false;
					starsParticle.Play ();
					PlayStarsSound ();
				}
				// Set bouncing ball to roll
				bouncingBallAnimator.SetFloat ("Velocity", itemRigidbody.velocity.magnitude * -1f);
			}
		}
		// If the ball is making stars...
		if (starsParticle.isPlaying) {
			// Make it orbit the bouncing ball...
			starsParticle.transform.position = transform.position + starsOffset;
			// Rotates about the stars' local forward axis at starsSpeed degrees per second; inside
			// FixedUpdate Time.deltaTime returns the fixed timestep.
			starsParticle.transform.Rotate (Vector3.forward * starsSpeed * Time.deltaTime);
		}
	}
		
	/// <summary>
	/// Turns physics and the collider on, widens the trigger to radius 0.5, unregisters the ball
	/// from the shelf, and registers it in the bouncing ball list and both look-at lists.
	/// OnShelfClick and OnShelfHold call it first.
	/// </summary>
	public override void FromShelf () {
		transform.parent = null;
		collision.enabled = true;
		itemRigidbody.isKinematic = false;
		itemRigidbody.useGravity = true;
		bouncingBallTrigger.radius = 0.5f;
		onShelf = false;
		// Hinting is only turned off for this slot if it was on, before the ball leaves the shelf
		// item list.
		shelfSystem.bouncingballOnShelf = false;
		if (shelfHinting) {
			shelfSystem.ShelfItemHinting (false, itemSlot);
		}
		shelfSystem.RemoveFromShelfItemList (gameObject, itemSlot);
		itemManagementSystem.AddToBouncingBallList (gameObject, bouncingBallSlot);
		lookAtSystem.AddToLookAtList (gameObject.transform);
		dogLookAt.AddToLookAtList (gameObject.transform);
	}
		
	public override void OnShelfClick () {
		FromShelf ();
		shelfSystem.ToggleShelf ();
		// A click launches the ball with shelfForce and arms sleep checking, dog hits and the
		// speed trail, unlike a shelf hold.
		itemRigidbody.AddForce (shelfForce);
		canHitDog = true;
		checkSleeping = true;
		speedTrailParticle.enabled = true;
		isHolding = false;
		bouncingBallAnimator.SetBool ("Holding", false);
		// Dog reactions only run when dog input is ready and the dog is not changing emotion, very
		// sad, scared, hurt, going to bed, jumping out the window or carrying a stick; the other
		// actions repeat this gate.
		if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad &&
			!dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed &&
			!dogMovement.isJumpingOutWindow && !dogMovement.hasStick) {
			if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy ||
			    EmotionClass.currentEmotionType == EmotionClass.emotion.happy) {
				if (dogMovement.isReacting) {
					dogAnimation.CancelReaction ();
				}
				gameSystem.SetCurrentActivity (gameObject);
				dogLookAt.AddToLookAtList (gameObject.transform);
				dogLookAt.SetNewLookAtTarget (gameObject.transform);
				// A happy dog has its meters forced to happy 1, sad 0 and angry 0, and its emotion
				// is re-evaluated before it starts following.
				if (EmotionClass.currentEmotionType == EmotionClass.emotion.happy) {
					dogMovement.StopMoving ();
					EmotionSystem.happyMeter = 1f;
					EmotionSystem.sadMeter = 0f;
					EmotionSystem.angryMeter = 0f;
					dogAnimation.SetAnimatorEmotionValues ();
					emotionSystem.CheckForEmotionChange ();
				}
				// These follow fields are what ReturnToShelf and the window trigger compare
				// against this transform to decide whether the dog is following this ball.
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
		
	/// <summary>
	/// Takes the ball off the shelf with no force, and only an excited or very happy dog reacts.
	/// </summary>
	public override void OnShelfHold () {
		FromShelf ();
		shelfSystem.ToggleShelf ();
		if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad &&
			!dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed &&
			!dogMovement.isJumpingOutWindow && !dogMovement.hasStick) {
			if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy) {
				dogMovement.ResetDog ();
				dogMovement.StopMoving ();
				// When CheckAngle returns true the dog turns toward the ball's floor-level point
				// (y zeroed); otherwise it plays a random ready reaction.
				bool dogNotFacing = dogMovement.CheckAngle (gameObject.transform.position, 90f);
				if (dogNotFacing) {
					Vector3 lookAt = gameObject.transform.position;
					lookAt.y = 0;
					dogMovement.TurnTowards (lookAt);
				} else {
					dogAnimation.ReactionReadyRandom ();
				}
			}
		}
	}
		
	public override void HoldItem () {
		// The guard runs this one-time setup on the first call only, until ReleaseItem or
		// ResetItem clears isHolding.
		if (!isHolding) {
			starsParticle.Stop ();
			starsParticle.Clear ();
			stars = false;
			bouncingBallAnimator.SetFloat ("Velocity", 0f);
			bouncingBallAnimator.SetBool ("Holding", true);
			bouncingBallAnimator.SetBool ("Sleeping", false);
			Vector3 lookPosition = transform.position + new Vector3 (0f, 0.5f, -2f) - transform.position;
			transform.rotation = Quaternion.LookRotation (lookPosition);
			isHolding = true;
		}
		inputSystem.mouseOffset = mouseOffset;
		inputSystem.holdItemInteraction = false;
		// While held the ball cannot hurt the dog and is not checked for sleep, so FixedUpdate
		// leaves it alone.
		canHitDog = false;
		checkSleeping = false;
		speedTrailParticle.enabled = false;
		StopItemIdle ();
		if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad &&
			!dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed &&
			!dogMovement.isJumpingOutWindow && !dogMovement.hasStick) {
			// Holding makes the ball the current activity only for an excited or very happy dog;
			// happy or tired only look at it.
			if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy) {
				gameSystem.SetCurrentActivity (gameObject);
				dogLookAt.AddToLookAtList (gameObject.transform);
				dogLookAt.SetNewLookAtTarget (gameObject.transform);
			} else if (EmotionClass.currentEmotionType == EmotionClass.emotion.happy ||
			           EmotionClass.currentEmotionType == EmotionClass.emotion.tired) {
				dogLookAt.AddToLookAtList (gameObject.transform);
				dogLookAt.SetNewLookAtTarget (gameObject.transform);
			}
		}
	}
		
	/// <summary>
	/// A tap clears idle and star state and kicks the ball upward; clicked only controls the flash.
	/// </summary>
	public override void ActivateItem (bool clicked) {
		if (clicked) {
			ActivateFlash ();
		}
		StopItemIdle ();
		bouncingBallAnimator.SetBool ("Sleeping", false);
		speedTrailParticle.enabled = true;
		starsParticle.Stop ();
		starsParticle.Clear ();
		stars = false;
		float amplitude = inputSystem.MyInputPressure (1f, 1f, 3f);
		// The impulse is (random -0.3 to 0.3, 0.3, 0.3) times the pressure amplitude; an amplitude
		// of 2 gives (x*2, 0.6, 0.6).
		itemRigidbody.AddForce (new Vector3 (Random.Range (-0.3f, 0.3f), 0.3f, 0.3f) * amplitude, ForceMode.Impulse);
		checkSleeping = true;
		if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad &&
			!dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed &&
			!dogMovement.isJumpingOutWindow && !dogMovement.hasStick) {
			if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy ||
			    EmotionClass.currentEmotionType == EmotionClass.emotion.happy) {
				gameSystem.SetCurrentActivity (gameObject);
				dogLookAt.AddToLookAtList (gameObject.transform);
				dogLookAt.SetNewLookAtTarget (gameObject.transform);
				if (EmotionClass.currentEmotionType == EmotionClass.emotion.happy) {
					dogMovement.StopMoving ();
					EmotionSystem.happyMeter = 1f;
					EmotionSystem.sadMeter = 0f;
					EmotionSystem.angryMeter = 0f;
					dogAnimation.SetAnimatorEmotionValues ();
					emotionSystem.CheckForEmotionChange ();
				} else {
					dogMovement.StopMoving ();
					bool dogNotFacing = dogMovement.CheckAngle (Camera.main.transform.position, 90f);
					if (!dogNotFacing) {
						dogAnimation.ReactionReadyRandom ();
					}
				}
				dogMovement.isFollowing = true;
				dogMovement.followOffset = followOffset;
				dogMovement.followMoveOffset = followMoveOffset;
				dogMovement.followTransform = gameObject.transform;
			} else if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired) {
				dogLookAt.AddToLookAtList (gameObject.transform);
				dogLookAt.SetNewLookAtTarget (gameObject.transform);
			} else if (EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry) {
				// A very angry dog with no activity barks if CheckAngle toward the camera returns
				// false.
				if (!dogMovement.hasActivity) {
					bool dogNotFacing = dogMovement.CheckAngle (Camera.main.transform.position, 90f);
					if (!dogNotFacing) {
						dogMovement.ResetDog ();
						dogMovement.StopMoving ();
						dogAnimation.ReactionBarkVeryAngryRandom ();
					}
				}
			}
		}
	}
		
	/// <summary>
	/// Re-arms sleep checking, dog hits and the trail, then spins and pushes the ball on release.
	/// </summary>
	public override void ReleaseItem () {
		canHitDog = true;
		checkSleeping = true;
		speedTrailParticle.enabled = true;
		isHolding = false;
		bouncingBallAnimator.SetBool ("Holding", false);
		itemRigidbody.AddRelativeTorque (releaseTorque);
		float amplitude = inputSystem.MyInputPressure (1f, 1f, 3f);
		// Only y and z are scaled by the amplitude: with amplitude 2 and releaseForce (a, b, c)
		// the force is (a, 2b, 2c).
		itemRigidbody.AddForce (releaseForce.x, releaseForce.y * amplitude, releaseForce.z * amplitude);
		if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad &&
			!dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed &&
			!dogMovement.isJumpingOutWindow && !dogMovement.hasStick) {
			if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy ||
			    EmotionClass.currentEmotionType == EmotionClass.emotion.happy) {
				// A running reaction is cancelled so the dog can switch straight to following.
				if (dogMovement.isReacting) {
					dogAnimation.CancelReaction ();
				}
				gameSystem.SetCurrentActivity (gameObject);
				dogLookAt.AddToLookAtList (gameObject.transform);
				dogLookAt.SetNewLookAtTarget (gameObject.transform);
				if (EmotionClass.currentEmotionType == EmotionClass.emotion.happy) {
					dogMovement.StopMoving ();
					EmotionSystem.happyMeter = 1f;
					EmotionSystem.sadMeter = 0f;
					EmotionSystem.angryMeter = 0f;
					dogAnimation.SetAnimatorEmotionValues ();
					emotionSystem.CheckForEmotionChange ();
				}
				dogMovement.isFollowing = true;
				dogMovement.followOffset = followOffset;
				dogMovement.followMoveOffset = followMoveOffset;
				dogMovement.followTransform = gameObject.transform;
			} else if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired) {
				dogLookAt.AddToLookAtList (gameObject.transform);
				dogLookAt.SetNewLookAtTarget (gameObject.transform);
			}
		}
	}

	public override void ThrowBack () {
		ActivatePhysics ();
		checkSleeping = true;
		// Each axis force is drawn at random: x negative, y upward and z zero or backward.
		itemRigidbody.AddForce (Random.Range(-10f, -15f), Random.Range(5f, 10f), Random.Range(0f, -5f));
		speedTrailParticle.enabled = true;
	}
		
	public override void ReturnToShelf () {
		// The dog is stopped only if it is following this particular ball.
		if (dogMovement.isFollowing && dogMovement.followTransform == gameObject.transform) {
			dogMovement.StopMoving ();
			dogMovement.ClearFollowSomething ();
		}
		gameSystem.ResetCurrentActivity (gameObject);
		collision.enabled = false;
		bouncingBallTrigger.enabled = false;
		itemRigidbody.isKinematic = true;
		itemRigidbody.useGravity = false;
		// Colliders off and kinematic first so physics cannot move the ball while the coroutine
		// named ReturningToShelf runs.
		StartCoroutine ("ReturningToShelf");
	}

	public override void ActivatePhysics () {
		itemRigidbody.isKinematic = false;
		itemRigidbody.useGravity = true;
	}
		
	public override void FunnelEnter () {
		base.FunnelEnter ();
		// Disabling the trigger stops further window, funnel or recycle events while the ball is
		// pulled in.
		bouncingBallTrigger.enabled = false;
		StartCoroutine ("EnterFunnel");
	}

	/// <summary>
	/// Moves the ball in two legs, to funnelTop until within 0.15 and then to funnel until within
	/// 0.05. Each frame the fraction is elapsed time since funnelStartTime times a growing
	/// funnelSpeed over funnelDistance, lerped from the current position, so the ball accelerates.
	/// For example 0.5 s at speed 2 over distance 4 closes 0.25 of the remaining gap. Vector3.Lerp
	/// clamps the fraction at 1, which snaps the ball onto the target.
	/// </summary>
	private IEnumerator EnterFunnel () {
		while (Vector3.Distance (transform.position, funnelTop.position) > .15F) {
			funnelSpeed += 0.1f;
			float distanceCovered = (Time.time - funnelStartTime) * funnelSpeed;
			float fracJourney = distanceCovered / funnelDistance;
			transform.position = Vector3.Lerp (transform.position, funnelTop.position, fracJourney);
			Vector3 direction = transform.position - funnelTop.position;
			Quaternion funnelRotation = Quaternion.LookRotation (direction, Vector3.up);
			// Eases 20% per frame toward facing away from the target while the y scale lerps
			// toward funnelTargetScale with a growing factor.
			transform.rotation = Quaternion.Lerp (transform.rotation, funnelRotation, 0.2f);
			funnelScaleSpeed += 0.01f;
			funnelScale = Mathf.Lerp (funnelScale, funnelTargetScale, funnelScaleSpeed);
			transform.localScale = new Vector3 (1f, funnelScale, 1f);
			yield return null;
		}
		// The second leg measures a fresh distance but keeps funnelStartTime, so elapsed time
		// carries over and this leg starts faster.
		funnelDistance = Vector3.Distance (transform.position, funnel.position);
		while (Vector3.Distance (transform.position, funnel.position) > .05F) {
			funnelSpeed += 0.02f;
			float distanceCovered = (Time.time - funnelStartTime) * funnelSpeed;
			float fracJourney = distanceCovered / funnelDistance;
			transform.position = Vector3.Lerp (transform.position, funnel.position, fracJourney);
			// The machine reload fires once, the first frame the fraction passes 0.25 while
			// funnelReload is set.
			if (fracJourney > 0.25f && funnelReload) {
				sausageMachineClass.FunnelReloadSpecial (thisItemType);
				funnelReload = false;
			}
			Vector3 direction = transform.position - funnel.position;
			Quaternion funnelRotation = Quaternion.LookRotation (direction, Vector3.up);
			transform.rotation = Quaternion.Lerp (transform.rotation, funnelRotation, 0.2f);
			funnelScaleSpeed += 0.01f;
			funnelScale = Mathf.Lerp (funnelScale, funnelTargetScale, funnelScaleSpeed);
			transform.localScale = new Vector3 (1f, funnelScale, 1f);
			yield return null;
		}
		DestroyItem ();
		yield return null;
	}
		
	/// <summary>
	/// Does the same list registration as FromShelf without touching the shelf system. Arm 0 or 1
	/// picks the force ranges, and any other arm adds no force.
	/// </summary>
	public override void FireFromSausageMachine (int arm) {
		transform.parent = null;
		itemManagementSystem.AddToBouncingBallList (gameObject, bouncingBallSlot);
		lookAtSystem.AddToLookAtList (gameObject.transform);
		dogLookAt.AddToLookAtList (gameObject.transform);
		ActivatePhysics ();
		collision.enabled = true;
		bouncingBallTrigger.radius = 0.5f;
		checkSleeping = true;
		canHitDog = true;
		onShelf = false;
		speedTrailParticle.enabled = true;
		if (arm == 0) {
			itemRigidbody.AddForce (Random.Range (-1f, -5f), Random.Range (2f, 15f), Random.Range (-20f, -30f));
		} else if (arm == 1) {
			itemRigidbody.AddForce (Random.Range (-2f, 0f), Random.Range (2f, 15f), Random.Range (-10f, -20f));
		}
		// Unlike the other actions, the dog reacts only when the player is not holding anything.
		if (inputSystem.grabbedRigidbody == null && inputSystem.dogInputReady && !dogMovement.hasEmotionChange && 
			!dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed &&
			!dogMovement.isJumpingOutWindow && !dogMovement.hasStick) {
			if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy ||
			    EmotionClass.currentEmotionType == EmotionClass.emotion.happy) {
				gameSystem.SetCurrentActivity (gameObject);
				dogLookAt.AddToLookAtList (gameObject.transform);
				dogLookAt.SetNewLookAtTarget (gameObject.transform);
				if (EmotionClass.currentEmotionType == EmotionClass.emotion.happy) {
					dogMovement.StopMoving ();
					EmotionSystem.happyMeter = 1f;
					EmotionSystem.sadMeter = 0f;
					EmotionSystem.angryMeter = 0f;
					dogAnimation.SetAnimatorEmotionValues ();
					emotionSystem.CheckForEmotionChange ();
				} else {
					dogMovement.StopMoving ();
					bool dogNotFacing = dogMovement.CheckAngle (Camera.main.transform.position, 90f);
					if (!dogNotFacing) {
						dogAnimation.ReactionReadyRandom ();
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
			} else if (EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry) {
				if (!dogMovement.hasActivity) {
					bool dogNotFacing = dogMovement.CheckAngle (Camera.main.transform.position, 90f);
					if (!dogNotFacing) {
						dogMovement.ResetDog ();
						dogMovement.StopMoving ();
						dogAnimation.ReactionBarkVeryAngryRandom ();
					}
				}
			}
		}
	}
		
	public override void ItemEmotionChange () {
		// happyValue and tiredValue are added and clamped to 0 to 2, for example 1.8 + 0.5 gives
		// 2, while sad and angry are overwritten outright.
		EmotionSystem.happyMeter = Mathf.Clamp (EmotionSystem.happyMeter = EmotionSystem.happyMeter + happyValue, 0f, 2f);
		EmotionSystem.tiredMeter = Mathf.Clamp (EmotionSystem.tiredMeter = EmotionSystem.tiredMeter + tiredValue, 0f, 2f);
		EmotionSystem.sadMeter = sadValue;
		EmotionSystem.angryMeter = angryValue;
		dogAnimation.SetAnimatorEmotionValues ();
	}
		
	public override void DidntRecieveItem() {
		gameSystem.ResetCurrentActivity(gameObject);
		EmotionSystem.happyMeter = 0f;
		// Missing the ball zeroes happiness and adds 1 to sadness, capped at 2, before emotion is
		// re-evaluated.
		EmotionSystem.sadMeter = Mathf.Clamp(EmotionSystem.sadMeter = EmotionSystem.sadMeter + 1f, 0f, 2f);
        dogAnimation.SetAnimatorEmotionValues();
		emotionSystem.CheckForEmotionChange ();
	}
		
	public override void ItemReaction () {
		dogAnimation.ReactionBarkRandom ();
	}
		
	public override void ResetItem () {
		// Physics and sleep checking are restored only when the ball is not being pulled into the
		// funnel.
		if (!enterFunnel) {
			gameObject.layer = 8;
			StopItemIdle ();
			ActivatePhysics ();
			checkSleeping = true;
		}
		stars = false;
		isHolding = false;
		bouncingBallAnimator.SetFloat ("Velocity", 0f);
		bouncingBallAnimator.SetBool ("Holding", false);
		bouncingBallAnimator.SetBool ("Sleeping", false);
	}
		
	public override void DestroyItem () {
		gameSystem.ResetCurrentActivity (gameObject);
		RemoveFromLookAtList ();
		itemManagementSystem.RemoveFromBouncingBallList (gameObject, bouncingBallSlot);
		// The particles were detached in Awake, so they have to be destroyed separately from the
		// ball.
		Destroy (impactParticle.gameObject);
		Destroy (starsParticle.gameObject);
		Destroy (gameObject);
	}
		
	// SFX - bouncing stars
	private void PlayStarsSound () {
		// A star sound already playing is left alone rather than restarted; the pitch varies
		// between 0.9 and 1.1.
		if (!bouncingBallAudioSource.isPlaying) {
			bouncingBallAudioSource.clip = starsClip;
			bouncingBallAudioSource.pitch = 1f + Random.Range (-0.1f, 0.1f);
			bouncingBallAudioSource.Play ();
		}
	}
		
	private void OnCollisionEnter (Collision other) {
		// Impacts faster than 2 show effects. Dot(up, normal) above 0.5 triggers ImpactDown and
		// below -0.5 ImpactUp; otherwise the sign of Cross(up, normal).z picks the side. A normal
		// of (1, 0, 0) gives z = -1, so ImpactRight, and (-1, 0, 0) gives ImpactLeft.
		if (other.relativeVelocity.magnitude > 2f) {
			PlayAudioImpact ();
			impactParticle.transform.position = other.contacts [0].point;
			impactParticle.transform.rotation = Quaternion.LookRotation (other.contacts [0].normal);
			impactParticle.Play ();
			float bounceAngle = Vector3.Dot (Vector3.up, other.contacts [0].normal);
			// Top hit...
			if (bounceAngle > .5f) {
				bouncingBallAnimator.SetTrigger ("ImpactDown");
			} else if (bounceAngle < -.5f) {
				bouncingBallAnimator.SetTrigger ("ImpactUp");
			}
			// Left or Right...
			else if (Vector3.Cross (Vector3.up, other.contacts [0].normal).z > 0) {
				bouncingBallAnimator.SetTrigger ("ImpactLeft");
			} else {
				bouncingBallAnimator.SetTrigger ("ImpactRight");
			}
		}
		if (other.collider.tag == "Player" || other.collider.tag == "PlayerHead") {
			// The dog is hurt only when hits are armed, it has no helmet and the relative speed
			// exceeds 4; a ball the player is holding is force-released first.
			if (canHitDog && !dogMovement.hasHelmet) {
				if (other.relativeVelocity.magnitude > 4f) {
					if (inputSystem.grabbedRigidbody != null && inputSystem.grabbedRigidbody.gameObject == this.gameObject) {
						inputSystem.InputForceReleaseItem ();
					}
					dogAnimation.ReactionHit (thisItemType);
					dogEffects.DogHitParticle (other.contacts [0].point);
				}
			}
		} else if (other.relativeVelocity.magnitude > 5f) {
			if (inputSystem.grabbedRigidbody != null && inputSystem.grabbedRigidbody.gameObject == this.gameObject) {
				inputSystem.InputForceReleaseItem ();
			}
		}
	}
		
	private void OnTriggerEnter (Collider other) {
		// Sleep checking stops at the first window contact. If the ball is the current activity
		// and the dog is neither following nor targeting it, it freezes and is flagged
		// destroyOnFinish. If the dog is following it, the window is open, the gate passes and the
		// dog is excited or very happy, the dog jumps out the window. Every other case destroys
		// the ball.
		if (other.tag == "Window" && !isOutside) {
			checkSleeping = false;
			isOutside = true;
			if (gameSystem.currentActivity == gameObject && !dogMovement.isFollowing && dogMovement.followTransform != gameObject.transform) {
				itemRigidbody.isKinematic = true;
				destroyOnFinish = true;
			} else if (gameSystem.currentActivity == gameObject && dogMovement.isFollowing && dogMovement.followTransform == gameObject.transform) {
                if (gameSystem.windowIsOpen && inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad &&
                    !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed &&
                    !dogMovement.isJumpingOutWindow && !dogMovement.hasStick) {
                    if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy) {
                        if (dogMovement.isReacting) {
                            dogAnimation.CancelReaction();
                        }
                        dogMovement.StopMoving();
                        dogMovement.ClearFollowSomething();
                        canHitDog = false;
                        itemRigidbody.isKinematic = true;
                        // Dog input is blocked and the follow cleared so the dog's walk to the
                        // window jump-out point is not interrupted.
                        inputSystem.dogInputReady = false;
                        dogMovement.isJumpingOutWindow = true;
                        dogMovement.NewDestination(windowJumpOutPosition.position);
                    } else {
                        DestroyItem();
                    }
				} else {
					DestroyItem ();
				}
			} else {
				DestroyItem ();
			}
		}
		// enterFunnel keeps a second funnel contact from starting the coroutine again.
		if (other.tag == "Funnel" && !enterFunnel) {
			FunnelEnter ();
		}
		if (other.tag == "Recycle") {
			DestroyItem ();
		}
	}
} 
