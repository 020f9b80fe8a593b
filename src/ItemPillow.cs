/*
 * Runs a pillow item that the player and the dog interact with. The pillow starts frozen on a
 * shelf and is taken down by a click, which throws it, or by a hold. After that it can be dragged
 * and released, carried in the dog's mouth, torn, laid in the bed, pulled into a funnel, or
 * destroyed by a window or recycle trigger. Each method switches the rigidbody, the colliders and
 * the shared flags (onShelf, inBed, placingInBed, checkSleeping, canHitDog) together, and the bed
 * flags block holding, releasing and resetting. ActivateItem chooses the dog's response from the
 * current emotion and the dog's state flags. Coroutines lerp the pillow into the bed, into the
 * funnel, or through a hint flash.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemPillow : ItemClass
{
	/// <summary>
	/// Trigger around the pillow while it lies in the bed. Its radius is set to 0.6 when the pillow
	/// is placed and back to 0.4 when it is picked up again.
	/// </summary>
	public CapsuleCollider pillowBedTrigger;
	public Collider pillowColliderA;
	public Collider pillowColliderB;
	/// <summary>
	/// Distance the dog should stop short of the pillow, and the distance below which the dog plays
	/// with it instead of walking to it.
	/// </summary>
	public float dogOffset;
	public Transform dogMouth;
	
	private Animator pillowAnimator;
	public GameObject pillowInsides;
	private Collider rearWallColliderA;
	private Collider rearWallColliderB;
	private GameObject bed;
	private RoomClass bedClass;
	public Transform pillowPlacement;
	/// <summary>
	/// True only while the PillowToBed coroutine is moving the pillow. ReleaseItem and ResetItem do
	/// nothing while it is set.
	/// </summary>
	public bool placingInBed;
	/// <summary>
	/// Set when PillowToBed finishes and cleared by HoldItem. While set, the pillow is parented to
	/// pillowPlacement and ActivateItem defers to the bed.
	/// </summary>
	public bool inBed;

	public ParticleSystem impactParticle;
	// Use this for initialization
	protected override void Awake ()
	{
		// Layer 8 is the resting layer. HoldItem switches to layer 0 while dragging, and
		// ReleaseItem, ResetItem and PlacePillowInBed switch back to 8.
		base.Awake ();

		// object layer
		gameObject.layer = 8;

		// item type
		thisItemType = ActivityClass.activityType.pillow;

		// find pillow rigidbody
		itemRigidbody = gameObject.GetComponent<Rigidbody> ();

		// find pillow animator
		pillowAnimator = gameObject.GetComponentInChildren<Animator> ();

		// set pillow physics
		itemRigidbody.isKinematic = true;
		// The pillow starts frozen in place on the shelf until FromShelf turns physics on.
		itemRigidbody.useGravity = false;

		// set shelf state
		onShelf = true;

		// material
		itemMaterial = gameObject.GetComponentInChildren<SkinnedMeshRenderer>().material;
		itemMaterial.globalIlluminationFlags = MaterialGlobalIlluminationFlags.None;
		// Turning on the emission keyword lets HintFlash change _EmissionColor on this material
		// instance.
		itemMaterial.EnableKeyword("_EMISSION");

		// mouth transform
		dogMouth = GameObject.Find("PillowMouthPosition").transform;

		// placement in bed
		pillowPlacement = GameObject.Find("PillowPlacement").transform;

		// item in bed
		bed = GameObject.Find("Bed");
		// These lookups by object name run once in Awake. If a named object is missing from the
		// scene, the GetComponent or transform access throws here.
		bedClass = bed.GetComponent<RoomClass>();

		// rear wall colliders
		rearWallColliderA = GameObject.Find("WallRearCenterLower").GetComponent<Collider>();
		rearWallColliderB = GameObject.Find("WallRearLeftBed").GetComponent<Collider>();

		// impact audio
		impactAudioSource.clip = impactClip;
		// Reparenting the particle to effectsFolder keeps it from following or being destroyed
		// with the pillow. OnCollisionEnter moves it to each contact point.
		impactParticle.transform.parent = effectsFolder;
	}

	private void Update ()
	{
		// Watches for the pillow to come to rest after a throw or release. It acts once per throw
		// because checkSleeping is cleared here.
		if (checkSleeping && itemRigidbody.IsSleeping()) 
		{
			// If the pillow settled in a window pane, the current activity is dropped and idleTime
			// is set to 2 before idling starts.
			if (WindowPaneCheck ()) {
				gameSystem.ResetCurrentActivity (gameObject);
				idleTime = 2f;
			}
			checkSleeping = false;
			StartItemIdle ();
		}
	}

	/// <summary>
	/// Shared by OnShelfClick and OnShelfHold. It detaches the pillow, turns on physics and both
	/// colliders, and moves it from the shelf lists to the item and look-at lists.
	/// </summary>
	public override void FromShelf () 
	{
		// clear parent
		transform.parent = null;

		// reset scale
		transform.localScale = new Vector3 (1f, 1f, 1f);

		// reset physics
		itemRigidbody.isKinematic = false;
		itemRigidbody.useGravity = true;

		// enable collider
		collision.enabled = true;
		pillowColliderA.enabled = true;
		// Both pillow colliders must be enabled before the ignore pairs are set, so the pillow can
		// pass the two rear wall pieces behind the shelf.
		pillowColliderB.enabled = true;

		// ignore collisions
		Physics.IgnoreCollision (pillowColliderA, rearWallColliderA);
		Physics.IgnoreCollision (pillowColliderA, rearWallColliderB);
		Physics.IgnoreCollision (pillowColliderB, rearWallColliderA);
		Physics.IgnoreCollision (pillowColliderB, rearWallColliderB);

		// shelf state
		onShelf = false;
		shelfSystem.pillowOnShelf = false;

		// stop shelf hint
		if (shelfHinting) {
			// Stops the shelf hint only if it is running, so that ShelfItemHinting(false) is not
			// sent when no hint was started.
			shelfSystem.ShelfItemHinting (false, itemSlot);
		}

		// move to item list
		shelfSystem.RemoveFromShelfItemList (gameObject, itemSlot);
		itemManagementSystem.AddToSingleItemList (gameObject, itemSlot);
		lookAtSystem.AddToLookAtList (gameObject.transform);
		dogLookAt.AddToLookAtList (gameObject.transform);
	}

	/// <summary>
	/// FromShelf must run first so the rigidbody is non-kinematic before the impulse. Otherwise
	/// AddForce would have no effect.
	/// </summary>
	public override void OnShelfClick()
	{
		// leave shelf
		FromShelf ();

		// close shelf
		shelfSystem.ToggleShelf ();

		// throw
		itemRigidbody.AddForce (shelfForce, ForceMode.Impulse);
		canHitDog = true;
		// canHitDog allows one hit reaction during this throw, and checkSleeping lets Update start
		// idling once the pillow rests.
		checkSleeping = true;
	}

	public override void OnShelfHold()
	{
		// leave shelf
		FromShelf ();

		// close shelf
		shelfSystem.ToggleShelf ();
	}

	/// <summary>
	/// Does nothing while the dog is going to bed and the pillow is already in it, so the pillow
	/// stays in the bed.
	/// </summary>
	public override void HoldItem()
	{
		// lock dog out
		if (dogMovement.isGoingToBed && inBed) {
		} else {

			// change layer
			gameObject.layer = 0;

			// hold target
			inputSystem.holdItemInteraction = false;
			// Drag offset for the input system, read from the inherited mouseOffset.
			inputSystem.mouseOffset = mouseOffset;

			// can dog
			canHitDog = false;
		
			// check sleeping
			checkSleeping = false;

			// stop idle
			StopItemIdle ();

			// turn on physics
			ActivatePhysics ();

			// already in bed
			if (inBed) {
				// Taking the pillow out of the bed reverses PlacePillowInBed. It goes back into
				// the item list, is detached from pillowPlacement, gets its collider back and has
				// its trigger shrunk to 0.4.
				itemManagementSystem.AddToSingleItemList (gameObject, itemSlot);
				transform.parent = null;
				collision.enabled = true;
				pillowBedTrigger.radius = 0.4f;
				inBed = false;
			}

			// dog react
			if (inputSystem.dogInputReady && !dogMovement.hasActivity && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick) {
				// Both emotion groups do the same thing here: the dog turns to watch the held
				// pillow. Other emotions leave its gaze alone.
				if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy)
				{
					dogLookAt.AddToLookAtList (gameObject.transform);
					dogLookAt.SetNewLookAtTarget (gameObject.transform);
				}
				else if (EmotionClass.currentEmotionType == EmotionClass.emotion.neutral || EmotionClass.currentEmotionType == EmotionClass.emotion.tired)
				{
					dogLookAt.AddToLookAtList (gameObject.transform);
					dogLookAt.SetNewLookAtTarget (gameObject.transform);
				}
			}
		}
	}

	public override void ActivateItem(bool clicked)
	{
		// Nothing happens while input to the dog is blocked, an emotion change is running, the dog
		// is jumping out the window or going to bed, or it holds the stick.
		if (!inputSystem.dogInputReady || dogMovement.hasEmotionChange || dogMovement.isJumpingOutWindow || dogMovement.isGoingToBed || dogMovement.hasStick) {
		} else {

			// flash
			if (clicked) {
				ActivateFlash ();
			}

			// window close
			if (WindowPaneCheck ()) {
				if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy) {
					bool isLookingAway = dogMovement.CheckAngle (Camera.main.transform.position, 90f);
					if (!isLookingAway) {
						dogMovement.ResetDog ();
						dogMovement.StopMoving ();
						dogAnimation.ReactionBarkRandom ();
					}
				}
				ResetItem ();
				return;
			}

			// reactions
			if (dogMovement.isVerySad || dogMovement.isHurt || dogMovement.isScared) {
				dogAnimation.ReactionRefuse ();
			} else {

				// pillow in bed
				if (inBed) {
					// tired
					if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired) {
						bedClass.ActivateObject (false);
						bedClass.ActivateFlash (false);
					}
					// not ready for sleep
					else {
						bedClass.PlayHint (false);
						dogMovement.ResetDog ();
						dogMovement.StopMoving ();
						dogAnimation.ReactionRefuse ();
					}
					return;
				}

				// await input response
				if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy) {
				
					// A torn pillow is refused and reset instead of being played with.
					if (!isTorn) {
						if (dogMovement.isReacting) {
							dogAnimation.CancelReaction ();
						}

						// set current activity
						gameSystem.SetCurrentActivity (gameObject);

						// dog watch item
						dogLookAt.AddToLookAtList (gameObject.transform);
						dogLookAt.SetNewLookAtTarget (gameObject.transform);

						// check sleeping
						checkSleeping = false;

						// stop idle
						StopItemIdle ();

						// restore physics
						itemRigidbody.isKinematic = true;
						// The pillow is frozen at height 0.15 and turned to face the dog, so the
						// dog's approach and play animation see it in a fixed pose.
						itemRigidbody.useGravity = false;

						// set position
						transform.position = new Vector3(gameObject.transform.position.x, 0.15f, gameObject.transform.position.z);

						// hit rotation
						Vector3 hitLookPosition = dog.transform.position - transform.position;
						Quaternion hitRotation = Quaternion.LookRotation(hitLookPosition);
						transform.rotation = hitRotation;

						// adjust
						float distance = Vector3.Distance(gameObject.transform.position, dog.transform.position);

						// When the dog is already within dogOffset, it either turns on the spot
						// toward the pillow's floor point (CheckAngle at 90 degrees returned true)
						// or plays at once.
						if(distance < dogOffset)
						{
							// turn if you're not facing pillow
							bool isTurning = dogMovement.CheckAngle(gameObject.transform.position, 90f);
							if(isTurning)
							{
								Vector3 turnPosition = gameObject.transform.position;
								turnPosition.y = 0;
								dogMovement.TurnOnSpot(turnPosition);
							}
							else
							{
								dogAnimation.PlayWithItem();
							}
						}
						else
						{
							Vector3 currentPillowPosition = gameObject.transform.position - dog.transform.position;
							// The destination is dogOffset short of the pillow along the
							// dog-to-pillow line. Example: dog at (0,0.15,0), pillow at (3,0.15,0)
							// and dogOffset 1 gives a difference of (3,0,0), clamped to (1,0,0),
							// so the destination is (2,0.15,0) and then (2,0,0) after y is zeroed.
							Vector3 pillowOffsetPosition = gameObject.transform.position - Vector3.ClampMagnitude(currentPillowPosition, dogOffset);
							pillowOffsetPosition.y = 0f;
							dogMovement.NewDestination(pillowOffsetPosition);
							dogMovement.activatedItemPosition = gameObject.transform.position;
							dogMovement.activatedItemPosition.y = 0f;
							// The pillow's floor position and the offset are stored on dogMovement
							// along with the destination.
							dogMovement.activatedItemOffset = dogOffset;
						}
					}
					// torn
					else {
						dogMovement.ResetDog ();
						dogMovement.StopMoving ();
						dogAnimation.ReactionRefuse ();
						ResetItem ();
					}
				} 
				// not
				else if (EmotionClass.currentEmotionType == EmotionClass.emotion.neutral || EmotionClass.currentEmotionType == EmotionClass.emotion.sad) {
					dogMovement.ResetDog ();
					dogMovement.StopMoving ();
					dogAnimation.ReactionRefuse ();
					ResetItem ();
				} 
				// tired
				else if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired) {
					dogMovement.ResetDog ();
					dogMovement.StopMoving ();
					dogAnimation.ReactionBarkTired ();
					ResetItem ();
				} 
				else if (EmotionClass.currentEmotionType == EmotionClass.emotion.angry || EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry) {
					if (dogMovement.isReacting) {
						dogAnimation.CancelReaction ();
					}

					// set current activity
					gameSystem.SetCurrentActivity (gameObject);

					// dog watch item
					dogLookAt.AddToLookAtList (gameObject.transform);
					dogLookAt.SetNewLookAtTarget (gameObject.transform);

					// can dog
					canHitDog = false;

					// check sleeping
					checkSleeping = false;

					// stop idle
					StopItemIdle ();

					// restore physics
					itemRigidbody.isKinematic = true;
					itemRigidbody.useGravity = false;

					// set position
					transform.position = new Vector3(gameObject.transform.position.x, 0.15f, gameObject.transform.position.z);

					// hit rotation
					Vector3 hitLookPosition = dog.transform.position - transform.position;
					Quaternion hitRotation = Quaternion.LookRotation(hitLookPosition);
					transform.rotation = hitRotation;

					// adjust
					float distance = Vector3.Distance(gameObject.transform.position, dog.transform.position);
				
					if(distance < dogOffset)
					{
						// turn if you're not facing pillow
						bool isTurning = dogMovement.CheckAngle(gameObject.transform.position, 45f);
						if(isTurning)
						{
							Vector3 currentPillowPosition = gameObject.transform.position - dog.transform.position;
							Vector3 pillowOffsetPosition = gameObject.transform.position - Vector3.ClampMagnitude(currentPillowPosition, 0.6f);
							pillowOffsetPosition.y = 0f;
							dogMovement.NewDestination(pillowOffsetPosition);
							dogMovement.activatedItemPosition = gameObject.transform.position;
							dogMovement.activatedItemPosition.y = 0f;
							dogMovement.activatedItemOffset = 0.6f;
						}
						else
						{
							dogAnimation.PlayWithItem();
						}
					}
					else
					{
						Vector3 currentPillowPosition = gameObject.transform.position - dog.transform.position;
						Vector3 pillowOffsetPosition = gameObject.transform.position - Vector3.ClampMagnitude(currentPillowPosition, dogOffset);
						pillowOffsetPosition.y = 0f;
						dogMovement.NewDestination(pillowOffsetPosition);
						dogMovement.activatedItemPosition = gameObject.transform.position;
						dogMovement.activatedItemPosition.y = 0f;
						dogMovement.activatedItemOffset = dogOffset;
					}
				}
			}
		}
	}

	public override void ReleaseItem()
	{
		// Released physics is skipped while the pillow is in or going into the bed, so a release
		// cannot knock it out of the placement.
		if (!placingInBed && !inBed) {

			canHitDog = true;

			// check sleeping
			checkSleeping = true;

			// layer
			gameObject.layer = 8;

			// restore wall collider
			Physics.IgnoreCollision (collision, rearWallColliderA, false);
			// Restores contact between the main collider and both rear walls. The pair ignores set
			// in FromShelf apply to pillowColliderA and pillowColliderB instead.
			Physics.IgnoreCollision (collision, rearWallColliderB, false);

			// release force
			float releaseMultiplyer = inputSystem.MyInputPressure (0.5f, 0.5f, 3f);
			// releaseForce is scaled by the input-pressure multiplier. Each torque axis gets a
			// random value within plus or minus the matching releaseTorque component.
			itemRigidbody.AddForce (releaseForce * releaseMultiplyer);
			itemRigidbody.AddRelativeTorque (
				Random.Range (-releaseTorque.x, releaseTorque.x), 
				Random.Range (-releaseTorque.y, releaseTorque.y), 
				Random.Range (-releaseTorque.z, releaseTorque.z)
			);

			// set current activity
			gameSystem.ResetCurrentActivity (gameObject);
		}
	}

	/// <summary>
	/// Attaches the pillow to the mouth transform at zero local offset. Physics and all three
	/// colliders are turned off so it moves only with the mouth.
	/// </summary>
	public override void ToggleMouth()
	{
		// restore physics
		itemRigidbody.isKinematic = true;
		itemRigidbody.useGravity = false;

		// turn off collider
		collision.enabled = false;
		pillowColliderA.enabled = false;
		pillowColliderB.enabled = false;

		// assign position
		transform.parent = dogMouth;
		transform.localPosition = new Vector3(0f, 0f, 0f);
		transform.localRotation = Quaternion.identity;

		// animate
		pillowAnimator.SetTrigger ("Grab");

		// reset look
		dogLookAt.ResetLookAtTarget();
	}

	/// <summary>
	/// The first throw tears the pillow: the chew animation plays and the stuffing object is shown.
	/// Later throws keep it torn.
	/// </summary>
	public override void ThrowAwayItem()
	{
		// tear item
		if(!isTorn)
		{
			pillowAnimator.SetTrigger ("Chew");
			pillowInsides.SetActive (true);
			isTorn = true;
		}

		// clear parent
		transform.parent = null;

		// enable physics
		itemRigidbody.isKinematic = false;
		itemRigidbody.useGravity = true;

		// enable collider
		collision.enabled = true;
		pillowColliderA.enabled = true;
		pillowColliderB.enabled = true;

		// throw away force
		Vector3 awayForce = transform.position - dog.transform.position;
		awayForce.y = 0f;
		// The push away from the dog is flat and grows with distance: a pillow 0.4 from the dog
		// gets a force of 20. A random sideways, upward and forward push is added after it.
		itemRigidbody.AddForce (awayForce * 50f);
		itemRigidbody.AddForce (Random.Range (-30f,30f), Random.Range (20f,40f), 50f);
		itemRigidbody.AddTorque (Random.Range (-100f, 100f), Random.Range (-100f, 100f), Random.Range (-100f, 100f));
	}

	/// <summary>
	/// A torn pillow cannot go into the bed. If the dog is free and facing the camera, it refuses.
	/// </summary>
	public override void PlacePillowInBed()
	{
		// check tear
		if (isTorn) {
			// function check
			if (inputSystem.dogInputReady && !dogMovement.hasActivity && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick) {
				// look forward
				bool isLookingAway = dogMovement.CheckAngle (Camera.main.transform.position, 90f);
				if (!isLookingAway) {
					dogMovement.ResetDog ();
					dogMovement.StopMoving ();
					dogAnimation.ReactionRefuse ();
				}
			} 
		} 
		else 
		{
			checkSleeping = false;

			// item in bed
			placingInBed = true;
			RemoveFromLookAtList ();
			itemManagementSystem.RemoveFromSingleItemList (gameObject, itemSlot);
			gameSystem.ResetCurrentActivity (gameObject);
			gameObject.layer = 8;
			itemRigidbody.isKinematic = true;
			itemRigidbody.useGravity = false;
			// The bed trigger stays off during the move and PillowToBed turns it back on. The
			// radius is widened to 0.6 for the time the pillow sits in the bed.
			pillowBedTrigger.enabled = false;
			Physics.IgnoreCollision (collision, rearWallColliderA, true);
			Physics.IgnoreCollision (collision, rearWallColliderB, true);
			pillowBedTrigger.radius = 0.6f;
			// Started by name, so StopCoroutine("PillowToBed") can stop it.
			StartCoroutine ("PillowToBed");

			// dog can bark
			// function check
			if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired && inputSystem.dogInputReady && !dogMovement.hasActivity && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick) {
				// look forward
				bool isLookingAway = dogMovement.CheckAngle (Camera.main.transform.position, 90f);
				if (!isLookingAway) {
					dogMovement.ResetDog ();
					dogMovement.StopMoving ();
					dogAnimation.ReactionBarkTired ();
				}
			} 
		}
	}

	/// <summary>
	/// Each frame lerps from the current pose by a fraction that grows with elapsed time, so the
	/// pillow speeds up toward the end. Example: a start distance of 2 gives fraction 0.5 after
	/// 0.25 s and 1 after 0.5 s, which lands it at the target. If the pillow starts within 0.05,
	/// the loop never runs.
	/// </summary>
	IEnumerator PillowToBed () 
	{
		// calcualte distance between self and start point
		float placeBedSartTime = Time.time;
		float placeBedDistance = Vector3.Distance(transform.position, pillowPlacement.position);

		// loop while distance is far away
		while(Vector3.Distance(transform.position, pillowPlacement.position) > 0.05f)
		{
			// slowly move towards the bed placement
			float distanceCovered = (Time.time - placeBedSartTime) * 4f;
			float fracJourney = distanceCovered / placeBedDistance;
			transform.position = Vector3.Lerp(transform.position, pillowPlacement.position, fracJourney);
			transform.rotation = Quaternion.Lerp (transform.rotation, pillowPlacement.rotation, fracJourney);
			yield return null;
		}

		// reset position
		transform.parent = pillowPlacement;
		transform.localPosition = new Vector3(0f, 0f, 0f);
		transform.localRotation = Quaternion.identity;

		// item in bed
		inBed = true;
		placingInBed = false;

		// trigger
		pillowBedTrigger.enabled = true;
		bedClass.PlayHint(false);
		soundSystem.PlayInputAttachSound();

		yield return null;

	}

	public override void PlayItemAnimation()
	{
		pillowAnimator.SetTrigger("Jump");	
	}

	public override void ReturnToShelf()
	{	
		// set current activity
		gameSystem.ResetCurrentActivity (gameObject);

		// restore physics
		collision.enabled = false;
		pillowColliderA.enabled = false;
		pillowColliderB.enabled = false;
		pillowBedTrigger.enabled = false;
		itemRigidbody.isKinematic = true;
		itemRigidbody.useGravity = false;
		// Colliders and physics are turned off before the ReturningToShelf coroutine starts, so
		// the pillow moves without physics acting on it.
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
		// The two pillow colliders and the bed trigger are turned off on top of whatever the base
		// FunnelEnter does.
		pillowColliderA.enabled = false;
		pillowColliderB.enabled = false;
		pillowBedTrigger.enabled = false;
		StartCoroutine ("EnterFunnel");
	}

	IEnumerator EnterFunnel()
	{
		// First phase: the pillow lerps toward funnelTop with a fraction from funnelStartTime and
		// funnelDistance. funnelSpeed grows by 0.1 each frame, so the pull gets stronger, and the
		// pillow turns its x axis along its offset from the target.
		while(Vector3.Distance(transform.position, funnelTop.position) > 0.2f)
		{
			funnelSpeed += 0.1f;
			float distanceCovered = (Time.time - funnelStartTime) * funnelSpeed;
			float fracJourney = distanceCovered / funnelDistance;
			transform.position = Vector3.Lerp(transform.position, funnelTop.position, fracJourney);
			Vector3 direction = transform.position - funnelTop.position;
			Quaternion funnelRotation = Quaternion.FromToRotation(Vector3.right, direction);
			transform.rotation = Quaternion.Lerp (transform.rotation, funnelRotation, 0.2f);		
			yield return null;
		}

		// The distance is measured again for the second phase, so the fraction starts near zero
		// when the pillow heads for the funnel.
		funnelDistance = Vector3.Distance(transform.position, funnel.position);

		while(Vector3.Distance(transform.position, funnel.position) > 0.05f)
		{
			funnelSpeed += 0.1f;
			float distanceCovered = (Time.time - funnelStartTime) * funnelSpeed;
			float fracJourney = distanceCovered / funnelDistance;
			transform.position = Vector3.Lerp(transform.position, funnel.position, fracJourney);

			// funnelReload is cleared on first use, so FunnelReloadSpecial runs at most once per
			// entry, after the fraction passes 0.25.
			if(fracJourney > 0.25f && funnelReload)
			{
				sausageMachineClass.FunnelReloadSpecial(thisItemType);
				funnelReload = false;
			}

			Vector3 direction = transform.position - funnel.position;
			Quaternion funnelRotation = Quaternion.FromToRotation(Vector3.right, direction);
			transform.rotation = Quaternion.Lerp (transform.rotation, funnelRotation, 0.2f);

			funnelScaleSpeed += 0.01f;
			// funnelScaleSpeed also grows by 0.01 each frame, so the uniform scale moves toward
			// funnelTargetScale faster as the pillow sinks.
			funnelScale = Mathf.Lerp(funnelScale, funnelTargetScale, funnelScaleSpeed);
			transform.localScale = new Vector3(funnelScale, funnelScale, funnelScale);

			yield return null;
		}

		// Once the pillow is within 0.05 of the funnel, it leaves the lists and is destroyed.
		DestroyItem ();
		yield return null;
	}

	public override void FireFromSausageMachine(int arm)
	{
		// clear parent
		transform.parent = null;

		// reset scale
		transform.localScale = new Vector3 (1f, 1f, 1f);

		// move to item list
		itemManagementSystem.AddToSingleItemList (gameObject, itemSlot);
		lookAtSystem.AddToLookAtList (gameObject.transform);
		dogLookAt.AddToLookAtList (gameObject.transform);

		// reset physics
		ActivatePhysics ();

		// enable collider
		collision.enabled = true;
		pillowColliderA.enabled = true;
		pillowColliderB.enabled = true;

		// ignore collisions
		Physics.IgnoreCollision (pillowColliderA, rearWallColliderA);
		Physics.IgnoreCollision (pillowColliderA, rearWallColliderB);
		Physics.IgnoreCollision (pillowColliderB, rearWallColliderA);
		Physics.IgnoreCollision (pillowColliderB, rearWallColliderB);

		// check sleeping
		checkSleeping = true;

		// shelf state
		onShelf = false;

		// throw direction
		if (arm == 0) {
			// Arm 0 pushes sideways between -5 and -1 on x and arm 1 between -1 and 1. Both push
			// up between 15 and 25 and between -30 and -20 on z. Any other arm value adds no force
			// or torque.
			itemRigidbody.AddForce (Random.Range (-1f, -5f), Random.Range (15f, 25f), Random.Range (-20f, -30f));
			itemRigidbody.AddTorque (Random.Range (-100f, 100f), Random.Range (-100f, 100f), Random.Range (-100f, 100f));
		} else if (arm == 1) {
			itemRigidbody.AddForce (Random.Range (-1f, 1f), Random.Range (15f, 25f), Random.Range (-20f, -30f));
			itemRigidbody.AddTorque (Random.Range (-100f, 100f), Random.Range (-100f, 100f), Random.Range (-100f, 100f));
		}

		// dog react
		if (inputSystem.dogInputReady && !dogMovement.hasActivity && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick) {
			if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy) {
				dogLookAt.AddToLookAtList (gameObject.transform);
				dogLookAt.SetNewLookAtTarget (gameObject.transform);
			} else if (EmotionClass.currentEmotionType == EmotionClass.emotion.neutral || EmotionClass.currentEmotionType == EmotionClass.emotion.tired) {
				dogLookAt.AddToLookAtList (gameObject.transform);
				dogLookAt.SetNewLookAtTarget (gameObject.transform);
			}
		}
	}

	public override void ItemEmotionChange()
	{
		// play with item
		if(EmotionClass.currentEmotionType == EmotionClass.emotion.angry || EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry)
		{
			// Playing with an angry dog sets all four meters to zero and turns off the angry hint.
			EmotionSystem.happyMeter = 0f;
			EmotionSystem.tiredMeter = 0f;
			EmotionSystem.sadMeter = 0f;
			EmotionSystem.angryMeter = 0f;

			hintSystem.HintAngry (false);
		}
		// normal
		else
		{
			// main values
			EmotionSystem.happyMeter = Mathf.Clamp(EmotionSystem.happyMeter += happyValue, 0f, 2f);
			EmotionSystem.tiredMeter = Mathf.Clamp(EmotionSystem.tiredMeter += tiredValue, 0f, 2f);
			EmotionSystem.sadMeter = sadValue;
			EmotionSystem.angryMeter = angryValue;

			// dog emotional state
			dogEmotionalState.PlayedPillow ();
		}

		// update animation
		dogAnimation.SetAnimatorEmotionValues();
	}

	public override void ItemReaction()
	{
		dogAnimation.ReactionGiggleRandom();
	}

	public override void DestroyItem()
	{
		// set current activity
		gameSystem.ResetCurrentActivity (gameObject);

		// The pillow is taken out of the look-at and item lists before Destroy, so those lists do
		// not keep the destroyed object.
		RemoveFromLookAtList ();
		itemManagementSystem.RemoveFromSingleItemList (gameObject, itemSlot);

		// destroy item
		Destroy(gameObject);
	}

	public override void ResetItem()
	{
		// Skipped while the pillow is entering the funnel or is in or going into the bed, because
		// turning on physics there would undo those states.
		if(!enterFunnel && !inBed && !placingInBed)
		{
			gameObject.layer = 8;
			StopItemIdle();
			ActivatePhysics();
			checkSleeping = true;
		}
	}
		
	public override void PlayHint()
	{
		StartCoroutine ("HintFlash");
		soundSystem.PlayHintSound();
	}

	/// <summary>
	/// Emission ping-pongs between 0 and 0.25 while the timer runs for about one second. The loop
	/// stops once the timer is within 0.01 of 1 or past it, so a long frame cannot step over the
	/// end. The emission colour is set back to black at the end.
	/// </summary>
	IEnumerator HintFlash()
	{
		hintTimer = 0f;
		while (1f - hintTimer > 0.01f) {
			float emission = Mathf.PingPong (hintTimer, 0.25f);
			// LinearToGammaSpace converts the ping-pong level before it scales hintColor.
			Color finalColor = hintColor * Mathf.LinearToGammaSpace (emission);
			itemMaterial.SetColor ("_EmissionColor", finalColor);
			hintTimer += Time.deltaTime;
			yield return null;
		}
		yield return null;
		itemMaterial.SetColor ("_EmissionColor", Color.black);
	}

	void OnCollisionEnter(Collision other)
	{
		// Impacts faster than 1 play the sound and the particle at the first contact point, facing
		// along the contact normal.
		if (other.relativeVelocity.magnitude > 1f) {
			PlayAudioImpact ();
			impactParticle.transform.position = other.contacts [0].point;
			impactParticle.transform.rotation = Quaternion.LookRotation (other.contacts [0].normal);
			impactParticle.Play ();
		}

		// Impacts faster than 3 on the dog's body or head trigger a hit reaction once. canHitDog
		// stays false until ReleaseItem or OnShelfClick sets it again.
		if (other.relativeVelocity.magnitude > 3f && canHitDog) {

			if (other.collider.tag == "Player" ||other.collider.tag == "PlayerHead") {
				dogAnimation.ReactionHit (thisItemType);
				canHitDog = false;
			}
		}
	}

	void OnTriggerEnter(Collider other) 
	{
		// The pillow is destroyed on every window entry. A free, excited or very happy dog facing
		// the thunderStormAim point also stops and laughs first.
		if (other.tag == "Window") 
		{
			// excited, laugh
			if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy) {
				if (inputSystem.dogInputReady && !dogMovement.hasActivity && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick) {
					RemoveFromLookAtList ();
					bool isLookingAway = dogMovement.CheckAngle (gameSystem.thunderStormAim.position, 90f);
					if (!isLookingAway) {
						dogMovement.StopMoving ();
						dogMovement.ResetDog ();
						dogAnimation.ReactionLaughRandom ();
					}
				}
			}
			
			DestroyItem ();
		}
		// enterFunnel keeps the funnel from being entered twice while the EnterFunnel coroutine
		// runs.
		if (other.tag == "Funnel" && !enterFunnel) {
			FunnelEnter ();
		}
		if (other.tag == "Recycle")
		{
			DestroyItem ();
		}
	}
}
