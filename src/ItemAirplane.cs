/*
 * A throwable toy airplane that comes off a shelf or out of the sausage machine, is held and
 * released by the player, then flies under its own force around four scene waypoints. Release sets
 * isFlying, starts particles and audio, and turns gravity off. FixedUpdate then steers toward the
 * current waypoint and counts flyTimer. StopFlying hands the plane back to gravity physics, and
 * checkSleeping lets Update notice when it comes to rest and start idling. Most entry points also
 * set the dog's look-at, follow and emotion state from the current emotion, gated by a shared set
 * of dog-state flags.
 */
using UnityEngine;
using System.Collections;

public class ItemAirplane : ItemClass
{

	public Animator airplaneAnimator;

	public float dogOffset;
	
	/// <summary>
	/// Set when the plane enters a window trigger; it blocks ResetItem and repeat window handling
	/// until the IsOutside coroutine clears it.
	/// </summary>
	bool isOutside;

	/// <summary>
	/// While true, FixedUpdate points the plane along its velocity every physics step.
	/// </summary>
	bool isHolding;
	/// <summary>
	/// Last facing used while held; it is only updated above a speed threshold, so slow drags keep
	/// the previous heading instead of snapping.
	/// </summary>
	Quaternion direction;

	public SphereCollider airplaneTrigger;
	public ParticleSystem jetTrailParticle;
	public ParticleSystem smokeParticleA;
	public ParticleSystem smokeParticleB;
	public Collider airplaneColliderA;
	public Collider airplaneColliderB;

	/// <summary>
	/// Filled in Awake in the order A, B, C, D; indexed by nextWaypointNumber, which always wraps
	/// within 0..3.
	/// </summary>
	public Transform[] waypoints;
	public Transform waypointA;
	public Transform waypointB;
	public Transform waypointC;
	public Transform waypointD;
	public int nextWaypointNumber;
	/// <summary>
	/// True makes the waypoint index count down (3, 2, 1, 0, 3...), false makes it count up.
	/// </summary>
	public bool clockwise;

	/// <summary>
	/// Seconds of flight since release or the last activation; the flight ends once it passes
	/// airTime.
	/// </summary>
	public float flyTimer;
	public float airTime;
	public bool isFlying;
	/// <summary>
	/// Force magnitude applied along the nose each physics step; it starts at releaseSpeed and is
	/// eased toward targetSpeed.
	/// </summary>
	public float speed;
	public float targetSpeed;
	/// <summary>
	/// Lerp factor per physics step, effectively 0..1 because Mathf.Lerp clamps t.
	/// </summary>
	public float speedDamping;
	/// <summary>
	/// Maximum degrees the nose may rotate toward the waypoint per physics step.
	/// </summary>
	public float turnDamping;
	public float releaseSpeed;
	public AudioSource airplaneAudioSource;
	public AudioClip airplaneStartClip;
	public AudioClip airplaneLoopClip;
	public AudioClip airplaneEndClip;

	public AudioSource airplaneSpinAudioSource;

	/// <summary>
	/// Starts the plane frozen on the shelf: kinematic, no gravity, flagged onShelf.
	/// </summary>
	protected override void Awake()
	{
		base.Awake ();

		thisItemType = ActivityClass.activityType.airplane;

		itemRigidbody = gameObject.GetComponent<Rigidbody>();
		itemRigidbody.isKinematic = true;
		itemRigidbody.useGravity = false;
		impactAudioSource.clip = impactClip;
		onShelf = true;

		// Renderer.material gives this plane its own material instance, so the emission changes in
		// HintFlash affect only this item.
		itemMaterial = gameObject.GetComponentInChildren<SkinnedMeshRenderer>().material;
		itemMaterial.globalIlluminationFlags = MaterialGlobalIlluminationFlags.None;
		// Emission must be enabled for the _EmissionColor writes in HintFlash to show.
		itemMaterial.EnableKeyword("_EMISSION");

		// get waypoints
		waypointA = GameObject.Find("AirplaneWaypointA").transform;
		// GameObject.Find returns null if a waypoint object is missing, so the .transform access
		// would throw here.
		waypointB = GameObject.Find("AirplaneWaypointB").transform;
		waypointC = GameObject.Find("AirplaneWaypointC").transform;
		waypointD = GameObject.Find("AirplaneWaypointD").transform;
		// Order matters: index 1 (B) and index 3 (D) are the starting targets chosen in
		// ReleaseItem, and IsOutside aims at index 1.
		waypoints = new Transform[]{waypointA, waypointB, waypointC, waypointD};

	}

	void Update () 
	{
		// Runs once per throw: after the rigidbody sleeps, checkSleeping is cleared so this block
		// stops running until something sets it again.
		if(checkSleeping && !isFlying)
		{
			if(itemRigidbody.IsSleeping())
			{
				// If the plane came to rest against the window pane, the activity is dropped and
				// the idle delay is set to 2 seconds before idling starts.
				if(WindowPaneCheck())
				{
					gameSystem.ResetCurrentActivity(gameObject);
					idleTime = 2.0f;
				}
				
				checkSleeping = false;
				canHitDog = false;
				StartItemIdle();
			}
		}
	}

	void FixedUpdate()
	{
		// item holding
		if(isHolding)
		{
			// Below 0.75 the velocity direction is too unreliable to look along, so the last
			// direction is kept.
			if(itemRigidbody.velocity.magnitude > 0.75f)
			{
				direction = Quaternion.LookRotation(itemRigidbody.velocity.normalized);
			}
			transform.rotation = direction;
		}

		// flying
		if(isFlying)
		{
			// flying time limit
			if(flyTimer > airTime)
			{
				// Running out of airTime drops the plane to gravity; checkSleeping lets Update
				// idle it once it lands.
				StopFlying();
				checkSleeping = true;
			}

			else
			{
				// Within 1 unit of the target waypoint, the plane moves its target to the next
				// waypoint.
				float waypointDist = Vector3.Distance(transform.position, waypoints[nextWaypointNumber].transform.position);

				if(waypointDist < 1.0f)
				{
					// select clockwise
					if(clockwise)
					{
						nextWaypointNumber --;
					}
					// select anti-clockwise
					else
					{
						nextWaypointNumber ++;
					}

					// Wraps the index: counting down from 0 gives -1, which becomes 3; counting up
					// from 3 gives 4, which becomes 0.
					if(nextWaypointNumber > 3)
					{
						nextWaypointNumber = 0;
					}
					if(nextWaypointNumber < 0)
					{
						nextWaypointNumber = 3;
					}
				}

				// Eases speed toward targetSpeed each step; for example, releaseSpeed 20,
				// targetSpeed 10 and damping 0.1 give 19, then 18.1.
				speed = Mathf.Lerp(speed, targetSpeed, speedDamping);

				// directional movement
				Vector3 targetDir = waypoints[nextWaypointNumber].position - transform.position;
				Quaternion targetRotation = Quaternion.LookRotation (targetDir);
				// Turning is capped at turnDamping degrees per step; with turnDamping 5, a
				// 90-degree heading change takes 18 steps.
				transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, turnDamping);

				// ReleaseItem turns gravity off, so this forward force alone carries the plane
				// along its path.
				itemRigidbody.AddForce(transform.forward * speed);

				// Inside FixedUpdate, Time.deltaTime returns the fixed step, so flyTimer counts
				// real flight seconds.
				flyTimer += Time.deltaTime;
			}
		}
	}

	/// <summary>
	/// Moves the plane from the shelf into the room: it is unparented, given physics and colliders,
	/// and registered with the item and look-at lists.
	/// </summary>
	public override void FromShelf()
	{
		transform.parent = null;
		itemRigidbody.isKinematic = false;
		itemRigidbody.useGravity = true;
		collision.enabled = true;
		airplaneColliderA.enabled = true;
		airplaneColliderB.enabled = true;
		airplaneTrigger.radius = 0.5f;
		onShelf = false;
		shelfSystem.airplaneOnShelf = false;
		if(shelfHinting)
		{
			shelfSystem.ShelfItemHinting(false, itemSlot);
		}
		shelfSystem.RemoveFromShelfItemList(gameObject, itemSlot);
		itemManagementSystem.AddToSingleItemList(gameObject, itemSlot);
		lookAtSystem.AddToLookAtList(gameObject.transform);
		dogLookAt.AddToLookAtList(gameObject.transform);
	}

	/// <summary>
	/// Click launch: the plane is pushed with shelfForce and marked able to hit the dog. An excited
	/// or very happy dog stops and faces the plane; a tired dog only looks.
	/// </summary>
	public override void OnShelfClick()
	{
		FromShelf();
		shelfSystem.ToggleShelf();
		itemRigidbody.AddForce(shelfForce);
		canHitDog = true;
		checkSleeping = true;
		
		
		if(inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
		{
			if(EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy)
			{
				dogLookAt.AddToLookAtList(gameObject.transform);
				dogLookAt.SetNewLookAtTarget(gameObject.transform);
				dogMovement.ResetDog();
				dogMovement.StopMoving();
				
				bool needToTurn = dogMovement.CheckAngle(gameObject.transform.position, 90);
				if(needToTurn)
				{
					Vector3 neutralPos = gameObject.transform.position;
					// The turn target is dropped to y = 0 so the dog turns toward the point on the
					// floor under the plane.
					neutralPos.y = 0;
					dogMovement.TurnTowards(neutralPos);
				}
			}
			else if(EmotionClass.currentEmotionType == EmotionClass.emotion.tired)
			{
				dogLookAt.AddToLookAtList(gameObject.transform);
				dogLookAt.SetNewLookAtTarget(gameObject.transform);
			}
		}
		
	}
	
	/// <summary>
	/// Like OnShelfClick but with no push and no dog-hit arming. An excited or very happy dog that
	/// needs no turn plays a ready reaction instead.
	/// </summary>
	public override void OnShelfHold()
	{
		FromShelf();
		shelfSystem.ToggleShelf();
		
		if(inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
		{
			if(EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy)
			{
				dogMovement.ResetDog();
				dogMovement.StopMoving();
				
				bool needToTurn = dogMovement.CheckAngle(gameObject.transform.position, 90);
				if(needToTurn)
				{
					Vector3 neutralPos = gameObject.transform.position;
					neutralPos.y = 0;
					dogMovement.TurnTowards(neutralPos);
				}
				else
				{
					dogAnimation.ReactionReadyRandom();
				}
			}
		}
	}

	/// <summary>
	/// Picking the plane up cancels idling, any flight and the pending sleep check.
	/// </summary>
	public override void HoldItem()
	{
		inputSystem.mouseOffset = mouseOffset;
		inputSystem.holdItemInteraction = false;
		canHitDog = false;
		checkSleeping = false;
		StopItemIdle();
		if(isFlying)
		{
			StopFlying();
		}
		isHolding = true;
		// Seeds the held facing with the current forward, so the first slow held steps keep the
		// plane's orientation.
		direction = Quaternion.LookRotation (transform.forward);
		
		if(inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
		{
			if(EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy)
			{
				gameSystem.SetCurrentActivity(gameObject);
				dogLookAt.AddToLookAtList(gameObject.transform);
				dogLookAt.SetNewLookAtTarget(gameObject.transform);
			}
			else if(EmotionClass.currentEmotionType == EmotionClass.emotion.neutral || EmotionClass.currentEmotionType == EmotionClass.emotion.tired)
			{
				dogLookAt.AddToLookAtList(gameObject.transform);
				dogLookAt.SetNewLookAtTarget(gameObject.transform);
			}
		}
	}


	/// <summary>
	/// Tapping a flying plane restores releaseSpeed and zeroes flyTimer, giving it a fresh airTime,
	/// and plays a spin. On a grounded plane, ResetItem wakes its physics instead.
	/// </summary>
	public override void ActivateItem(bool clicked)
	{
		// if its flying
		if(isFlying)
		{
			speed = releaseSpeed;
			flyTimer = 0;
			airplaneAnimator.SetTrigger("Spin");
			if(!airplaneSpinAudioSource.isPlaying)
			{
				// The spin sound is not restarted while it is still playing; each new play gets a
				// random pitch between 0.9 and 1.1.
				airplaneSpinAudioSource.pitch = 1 + Random.Range(-0.1f, 0.1f);
				airplaneSpinAudioSource.Play();
			}
		}
		else
		{
			ResetItem();
		}
		
		// Unlike the other gates, this one leaves out the sad, scared and hurt flags, so those dog
		// states reach the final refusal below.
		if(inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
		{
			if(clicked)
			{
				ActivateFlash();
			}

			if(isFlying && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt)
			{
				if((EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || EmotionClass.currentEmotionType == EmotionClass.emotion.neutral))
				{
					gameSystem.SetCurrentActivity(gameObject);
					dogLookAt.AddToLookAtList(gameObject.transform);
					dogLookAt.SetNewLookAtTarget(gameObject.transform);

					// if neutral
					if(EmotionClass.currentEmotionType == EmotionClass.emotion.neutral)
					{
						dogMovement.StopMoving();
						// A neutral dog's meters are forced to full happiness before the emotion
						// check, pushing it out of neutral.
						EmotionSystem.happyMeter = 1;
						EmotionSystem.sadMeter = 0;
						EmotionSystem.angryMeter = 0;
						dogAnimation.SetAnimatorEmotionValues();
						emotionSystem.CheckForEmotionChange();
					}
					// if excited or very happy
					else
					{
						dogMovement.StopMoving();
						// When CheckAngle against the camera returns false, the dog plays a ready
						// reaction instead of just stopping.
						bool cameraAngle = dogMovement.CheckAngle(Camera.main.transform.position, 90);
						if(!cameraAngle)
						{
							dogAnimation.ReactionReadyRandom();
						}
					}

					// The dog now chases this transform. StopFlying, ReturnToShelf and window
					// entry clear the chase only when followTransform is still this plane.
					dogMovement.isFollowing = true;
					dogMovement.followOffset = followOffset;
					dogMovement.followMoveOffset = followMoveOffset;
					dogMovement.followTransform = gameObject.transform;

				}
				else if(EmotionClass.currentEmotionType == EmotionClass.emotion.tired)
				{
					dogLookAt.AddToLookAtList(gameObject.transform);
					dogLookAt.SetNewLookAtTarget(gameObject.transform);
				}
				else if(EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry && !dogMovement.hasActivity)
				{
					bool cameraAngle = dogMovement.CheckAngle(Camera.main.transform.position, 90);
					if(!cameraAngle)
					{
						dogMovement.ResetDog();
						dogMovement.StopMoving();
						dogAnimation.ReactionBarkVeryAngryRandom();
					}
				}
			}

			else if(!dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt)
			{
				if(EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy)
				{
					dogLookAt.SetNewLookAtTarget(gameObject.transform);
					dogMovement.ResetDog();
					dogMovement.StopMoving();
					
					bool cameraAngle = dogMovement.CheckAngle(Camera.main.transform.position, 90);
					if(cameraAngle)
					{
						dogMovement.TurnTowardsCamera();
					}
					else
					{
						dogAnimation.ReactionBarkRandom();
					}
				}
				else
				{
					if((EmotionClass.currentEmotionType == EmotionClass.emotion.angry || EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry) && !dogMovement.hasActivity)
					{
						dogMovement.ResetDog();
						dogMovement.StopMoving();
						dogAnimation.ReactionRefuse();
					}
					else
					{
						dogMovement.ResetDog();
						dogMovement.StopMoving();
						dogAnimation.ReactionRefuse();
					}
				}
			}

			else
			{
				// A very sad, scared or hurt dog always refuses.
				dogAnimation.ReactionRefuse();
			}
		}
	}


	public override void ReleaseItem()
	{
		isHolding = false;
		// Only the vertical and forward parts scale with input pressure, the vertical by a
		// quarter; pressure 1 with releaseForce (0, 100, 200) gives (0, 25, 200).
		itemRigidbody.AddForce(releaseForce.x, releaseForce.y * (inputSystem.primaryInputPressure * 0.25f), releaseForce.z * inputSystem.primaryInputPressure);
		// Gravity stays off for the whole flight until ActivatePhysics restores it in StopFlying.
		itemRigidbody.useGravity = false;
		canHitDog = true;
		
		// clockwise depending on direction
		float dot = Vector3.Dot(transform.forward, Vector3.right);
		if(dot > 0)
		{
			clockwise = false;
			nextWaypointNumber = 1;
		}
		else
		{
			clockwise = true;
			nextWaypointNumber = 3;
		}
		
		isFlying = true;
		airplaneAnimator.SetBool("IsFlying", true);
		speed = releaseSpeed;
		jetTrailParticle.Play();
		smokeParticleA.Play();
		smokeParticleB.Play();

		// Started by name so AudioStop can cancel it with StopCoroutine("AudioStart").
		StartCoroutine("AudioStart");
		
		if(inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
		{
			if(EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || EmotionClass.currentEmotionType == EmotionClass.emotion.neutral)
			{
				gameSystem.SetCurrentActivity(gameObject);
				dogLookAt.AddToLookAtList(gameObject.transform);
				dogLookAt.SetNewLookAtTarget(gameObject.transform);

				// if neutral
				if(EmotionClass.currentEmotionType == EmotionClass.emotion.neutral)
				{
					dogMovement.StopMoving();
					EmotionSystem.happyMeter = 1;
					EmotionSystem.sadMeter = 0;
					EmotionSystem.angryMeter = 0;
					dogAnimation.SetAnimatorEmotionValues();
					emotionSystem.CheckForEmotionChange();
				}
				// if excited or very happy
				else
				{
					dogMovement.StopMoving();
					bool cameraAngle = dogMovement.CheckAngle(Camera.main.transform.position, 90);
					if(!cameraAngle)
					{
						dogAnimation.ReactionReadyRandom();
					}
				}

				dogMovement.isFollowing = true;
				dogMovement.followOffset = followOffset;
				dogMovement.followMoveOffset = followMoveOffset;
				dogMovement.followTransform = gameObject.transform;

			}
		}
	}

	void StopFlying()
	{
		// The dog's chase is cleared only if it is following this plane as the current activity,
		// so another item's chase is left alone.
		if(gameSystem.currentActivity == gameObject && dogMovement.isFollowing && dogMovement.followTransform == gameObject.transform)
		{
			dogMovement.ClearFollowSomething();
			dogMovement.StopMoving();
		}

		gameSystem.ResetCurrentActivity(gameObject);
			
		AudioStop();
		airplaneAnimator.SetBool("IsFlying", false);
		jetTrailParticle.Stop();
		smokeParticleA.Stop();
		smokeParticleB.Stop();
		// Gravity and non-kinematic physics return here, so the plane falls and can later sleep.
		ActivatePhysics();
		isFlying = false;
		speed = 0;
		flyTimer = 0;
	}
	
	/// <summary>
	/// The chase and activity are cleared first. Colliders, the trigger and physics are then
	/// switched off so the ReturningToShelf coroutine can move the plane without collisions.
	/// </summary>
	public override void ReturnToShelf()
	{
		// if dog is chasing you
		if(dogMovement.isFollowing && dogMovement.followTransform == gameObject.transform)
		{
			dogMovement.StopMoving();
			dogMovement.ClearFollowSomething();
		}
		
		gameSystem.ResetCurrentActivity(gameObject);
		collision.enabled = false;
		airplaneColliderA.enabled = false;
		airplaneColliderB.enabled = false;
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
		base.FunnelEnter ();
		airplaneColliderA.enabled = false;
		airplaneColliderB.enabled = false;
		StartCoroutine("EnterFunnel");
	}
	
	/// <summary>
	/// The plane is drawn in two phases: first to funnelTop, then into the funnel while shrinking.
	/// funnelSpeed grows every frame, so each Lerp closes a growing share of the remaining gap;
	/// Lerp clamps the share at 1.
	/// </summary>
	IEnumerator EnterFunnel()
	{
		// position to top of funnel
		while(Vector3.Distance(transform.position, funnelTop.position) > 0.2f)
		{
			funnelSpeed += 0.1f;
			float distanceCovered = (Time.time - funnelStartTime) * funnelSpeed;
			float fracJourney = distanceCovered / funnelDistance;
			transform.position = Vector3.Lerp(transform.position, funnelTop.position, fracJourney);

			Vector3 direction = transform.position - funnel.position;
			Quaternion funnelRotation = Quaternion.LookRotation (direction);
			transform.rotation = Quaternion.Lerp(transform.rotation, funnelRotation, 0.2f);

			yield return null;
		}
		
		// position to inside of funnel
		funnelDistance = Vector3.Distance(transform.position, funnel.position);
		while(Vector3.Distance(transform.position, funnel.position) > 0.05f)
		{
			funnelSpeed += 0.05f;
			float distanceCovered = (Time.time - funnelStartTime) * funnelSpeed;
			float fracJourney = distanceCovered / funnelDistance;
			transform.position = Vector3.Lerp(transform.position, funnel.position, fracJourney);

			// trigger new item
			if(fracJourney > 0.25f && funnelReload)
			{
				sausageMachineClass.FunnelReloadSpecial(thisItemType);
				funnelReload = false;
			}
			
			Vector3 direction = transform.position - funnel.position;
			Quaternion funnelRotation = Quaternion.LookRotation (direction);
			transform.rotation = Quaternion.Lerp(transform.rotation, funnelRotation, 0.2f);

			funnelScaleSpeed += 0.01f;
			// funnelScaleSpeed also grows each frame, so the shrink toward funnelTargetScale
			// speeds up.
			funnelScale = Mathf.Lerp(funnelScale, funnelTargetScale, funnelScaleSpeed);
			transform.localScale = new Vector3(funnelScale, funnelScale, funnelScale);

			yield return null;
		}
		
		// If the dog is mid emotion change for this activity, destruction is deferred through
		// destroyOnFinish rather than done now.
		if(gameSystem.currentActivity == gameObject && dogMovement.hasEmotionChange)
		{
			destroyOnFinish = true;
		}
		else
		{
			DestroyItem();
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Launches the plane from a machine arm with physics and colliders on. Arms 0 and 1 get
	/// different random forces plus random spin; any other arm value launches with no force.
	/// </summary>
	public override void FireFromSausageMachine(int arm)
	{
		transform.parent = null;
		itemManagementSystem.AddToSingleItemList(gameObject, itemSlot);
		lookAtSystem.AddToLookAtList(gameObject.transform);
		dogLookAt.AddToLookAtList(gameObject.transform);
		ActivatePhysics();
		collision.enabled = true;
		airplaneColliderA.enabled = true;
		airplaneColliderB.enabled = true;
		airplaneTrigger.radius = 0.5f;
		checkSleeping = true;
		canHitDog = true;
		onShelf = false;
		
		if(arm == 0)
		{
			itemRigidbody.AddForce(Random.Range(-5f, -15f), Random.Range(10f, 15f), Random.Range(-20f, -30f));
			itemRigidbody.AddTorque(Random.Range(-50f, 50f), Random.Range(-50f, 50f), Random.Range(-50f, 50f));
		}
		else if(arm == 1)
		{
			itemRigidbody.AddForce(Random.Range(-15f, 5f), Random.Range(10f, 15f), Random.Range(-5f, -30f));
			itemRigidbody.AddTorque(Random.Range(-50f, 50f), Random.Range(-50f, 50f), Random.Range(-50f, 50f));
		}

		// ready for activity
		if(inputSystem.grabbedRigidbody == null && inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
		{
			if(EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy)
			{
				dogLookAt.AddToLookAtList(gameObject.transform);
				dogLookAt.SetNewLookAtTarget(gameObject.transform);
				dogMovement.ResetDog();
				dogMovement.StopMoving();
				
				bool needToTurn = dogMovement.CheckAngle(gameObject.transform.position, 90);
				if(needToTurn)
				{
					Vector3 neutralPos = gameObject.transform.position;
					neutralPos.y = 0;
					dogMovement.TurnTowards(neutralPos);
				}
			}
			else if(EmotionClass.currentEmotionType == EmotionClass.emotion.tired)
			{
				dogLookAt.AddToLookAtList(gameObject.transform);
				dogLookAt.SetNewLookAtTarget(gameObject.transform);
			}
		}
	}

	/// <summary>
	/// An angry or very angry dog has all four meters zeroed and the angry hint hidden. Otherwise
	/// happy and tired rise but are clamped to 0..2, so happyMeter 1.8 plus happyValue 0.5 ends at
	/// 2.
	/// </summary>
	public override void ItemEmotionChange()
	{
		if(EmotionClass.currentEmotionType == EmotionClass.emotion.angry || EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry)
		{
			EmotionSystem.happyMeter = 0;
			EmotionSystem.tiredMeter = 0;
			EmotionSystem.sadMeter = 0;
			EmotionSystem.angryMeter = 0;
			hintSystem.HintAngry(false);
		}
		else
		{
			EmotionSystem.happyMeter = Mathf.Clamp(EmotionSystem.happyMeter += happyValue, 0, 2);
			EmotionSystem.tiredMeter = Mathf.Clamp(EmotionSystem.tiredMeter += tiredValue, 0, 2);
			EmotionSystem.sadMeter = sadValue;
			EmotionSystem.angryMeter = angryValue;
			dogEmotionalState.PlayedFootball();
		}
		dogAnimation.SetAnimatorEmotionValues();
	}
	
	/// <summary>
	/// The dog missed the plane: happiness is zeroed and sadness rises by 1, capped at 2, before
	/// the emotion recheck.
	/// </summary>
	public override void DidntRecieveItem()
	{
		gameSystem.ResetCurrentActivity(gameObject);
		EmotionSystem.happyMeter = 0;
		EmotionSystem.sadMeter = Mathf.Clamp(EmotionSystem.sadMeter += 1, 0, 2);
		dogAnimation.SetAnimatorEmotionValues();
		emotionSystem.CheckForEmotionChange();
	}
	
	public override void ItemReaction()
	{
		dogAnimation.ReactionBarkRandom();
	}
	
	public override void ResetItem()
	{
		// Only a grounded plane that is not in the funnel or outside the window is woken and
		// re-armed for the sleep check.
		if(!enterFunnel && !isFlying && !isOutside)
		{
			StopItemIdle();
			ActivatePhysics();
			checkSleeping = true;
			isOutside = false;
		}
	}
	
	/// <summary>
	/// The plane is removed from the activity, look-at and item lists before the object is
	/// destroyed, so no list keeps a destroyed reference.
	/// </summary>
	public override void DestroyItem()
	{
		gameSystem.ResetCurrentActivity(gameObject);
		RemoveFromLookAtList();
		itemManagementSystem.RemoveFromSingleItemList(gameObject, itemSlot);
		Destroy(gameObject);
	}
	
	public override void PlayHint()
	{
		StartCoroutine("HintFlash");
		soundSystem.PlayHintSound();
	}
	
	/// <summary>
	/// Runs for about one second of frames. PingPong over 0.25 gives two rise-and-fall pulses;
	/// emission ends at black.
	/// </summary>
	IEnumerator HintFlash()
	{
		hintTimer = 0;
		
		while(1 - hintTimer > 0.01f)
		{
			float emission = Mathf.PingPong(hintTimer, 0.25f);
			Color finalColor = hintColor * Mathf.LinearToGammaSpace(emission);
			itemMaterial.SetColor("_EmissionColor", finalColor);
			hintTimer += Time.deltaTime;
			yield return null;
		}
		yield return null;
		itemMaterial.SetColor("_EmissionColor", Color.black);
	}

	IEnumerator AudioStart()
	{
		airplaneAudioSource.clip = airplaneStartClip;
		airplaneAudioSource.Play ();
		// Waits the start clip's real duration: a 2-second clip at pitch 2 lasts 1 second.
		yield return new WaitForSeconds (airplaneStartClip.length / airplaneAudioSource.pitch);
		airplaneAudioSource.clip = airplaneLoopClip;
		airplaneAudioSource.Play ();
		airplaneAudioSource.loop = true;
	}

	void AudioStop()
	{
		// Stopping the pending coroutine keeps the loop clip from replacing the end clip.
		StopCoroutine ("AudioStart");
		airplaneAudioSource.clip = airplaneEndClip;
		airplaneAudioSource.loop = false;
		airplaneAudioSource.Play ();
	}

	void OnCollisionEnter(Collision other)
	{
		// Impacts above 2 play a sound; impacts above 5 also end a flight.
		if(other.relativeVelocity.magnitude > 2)
		{
			PlayAudioImpact();
		}
		if(other.relativeVelocity.magnitude > 5 && isFlying)
		{
			StopFlying();
			checkSleeping = true;
		}
		
		if(other.collider.tag == "Player" || other.collider.tag == "PlayerHead")
		{
			// canHitDog limits a throw to one hit reaction; a helmet blocks the hit.
			if(canHitDog && !dogMovement.hasHelmet)
			{
				if(other.relativeVelocity.magnitude > 5)
				{
					canHitDog = false;
					RemoveFromLookAtList();
					dogAnimation.ReactionHit(thisItemType);
					dogEffects.DogHitParticle(other.contacts[0].point);
				}
			}
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		// On reaching a window the plane freezes and drops any chase. With the window open while
		// flying it goes outside; otherwise it is destroyed.
		if(other.tag == "Window" && !isOutside)
		{
			checkSleeping = false;
			isOutside = true;
			itemRigidbody.isKinematic = true;
			if(gameSystem.currentActivity == gameObject && dogMovement.isFollowing && dogMovement.followTransform == gameObject.transform)
			{
				dogMovement.StopMoving();
				dogMovement.ClearFollowSomething();
			}
			if(gameSystem.windowIsOpen && isFlying)
			{
				isFlying = false;
				StartCoroutine("IsOutside");
			}
			else
			{
				DestroyItem();
			}
		}
		
		// The funnel takes only a thrown, non-flying plane, so one passing in flight or carried by
		// hand is ignored.
		if(other.tag == "Funnel" && !enterFunnel && canHitDog && !isFlying)
		{
			FunnelEnter();
		}
		
		if(other.tag == "Recycle")
		{
			DestroyItem();
		}
	}

	/// <summary>
	/// After 2 seconds outside, an open window sends the plane back toward waypoint B in flight; a
	/// closed one destroys it. Half a second later isOutside is cleared and ActivateItem(false)
	/// refreshes speed, timer and dog reactions.
	/// </summary>
	IEnumerator IsOutside()
	{
		yield return new WaitForSeconds(2.0f);
		if(gameSystem.windowIsOpen)
		{
			Vector3 direction = waypoints[1].position - transform.position;
			transform.rotation = Quaternion.LookRotation(direction);
			itemRigidbody.isKinematic = false;
			isFlying = true;
		}
		else
		{
			DestroyItem();
		}
		yield return new WaitForSeconds(0.5f);
		isOutside = false;
		ActivateItem(false);
	}

}
