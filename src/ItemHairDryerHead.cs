/*
 * Drives a plug-in hair dryer item that a player takes from a shelf, holds, plugs in and lets
 * loose, and that makes a dog react to it. Awake caches scene objects and the four glow materials;
 * Update and FixedUpdate then draw the cord and, while plugged in and not held, push the body
 * around until a timer unplugs it through the paired plug item. The plug and head share state
 * through hairDryerPlugClass: PluggedIn and Unplug flip pluggedIn and interactionItem, and the
 * hold, release, reset and destroy paths all branch on those two flags and forward the same calls
 * to the plug. Three coroutines write _EmissionColor on the shared materials for click, hint and
 * shelf flashes, each ending on black.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class ItemHairDryerHead : ItemClass {
	/// <summary>
	/// Two cord points, one at the head connector and one at the plug connector, rewritten every
	/// frame in Update.
	/// </summary>
	private int			cordVertexCount = 2;

	/// <summary>
	/// Seconds spent plugged in without being held; reset by HoldItem and by ResetItem when
	/// unplugged, and compared against crazyTime in Update.
	/// </summary>
	public float 		crazyTimer;
	public float 		crazyTime;
	public float 		dogOffset;

	private Animator 	hairdryerAnim;
	public GameObject	hairDryerPlug;
	private ItemClass	hairDryerPlugClass;
	public LineRenderer	hairDryerCord;
	public Transform	hairDryerHeadConnector;
	public Transform	hairDryerPlugConnector;
	public GameObject 	angryTeeth;
	public GameObject 	happyTeeth;

	public Transform 	hairDryerCrazy;
	public Transform	dogHead;
	public Transform	hairDryerHeadAim;
	/// <summary>
	/// Horizontal range around the crazy point inside which Scary sends the dog running instead of
	/// only turning it or playing a scared reaction.
	/// </summary>
	public float		scaryRadius;
	public Transform	scaredPosition;

	/// <summary>
	/// Both forces scale un-normalised offset vectors in FixedUpdate, so the push grows with
	/// distance to the target.
	/// </summary>
	public float 		crazyForce;
	public float 		crazyHeadForce;

	public AudioSource	hairDryerMainAudio;
	public AudioClip	audioStart;
	public AudioClip	audioLoop;
	public AudioClip	audioEnd;

	public ParticleSystem	steam;
	public ParticleSystem	steamCalm;

	public GameObject 	socket;

	public	SkinnedMeshRenderer[]	hairdryerSkinnedMeshRenderers;
	public	MeshRenderer[]			hairdryerMeshRenderers;
	/// <summary>
	/// Filled in Awake with two skinned and two plain mesh materials; every flash coroutine writes
	/// to all four.
	/// </summary>
	public	Material[] 				hairdryerMaterials;



	protected override void Awake () {
		base.Awake();

		// Layer 8 is the resting layer; HoldItem moves a plugged-in dryer to layer 0, and
		// ReleaseItem and ResetItem put it back on 8.
		gameObject.layer			= 8;
		thisItemType				= ActivityClass.activityType.hairdryer;
		hairdryerAnim				=	this.gameObject.GetComponent<Animator>();
		itemRigidbody				=	this.gameObject.GetComponent<Rigidbody>();
		// Kinematic with no gravity while on the shelf; FromShelf, ActivatePhysics and
		// FireFromSausageMachine turn physics back on.
		itemRigidbody.isKinematic 	= true;
		itemRigidbody.useGravity 	= false;
		onShelf           			= true;
		interactionItem				= false;

		hairDryerCord.SetVertexCount(cordVertexCount);
		happyTeeth.SetActive(true);
		angryTeeth.SetActive(false);

		// Separates the heat glow into the component meshes
		hairdryerSkinnedMeshRenderers = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
		// Plain meshes come from the parent, so the head must have a parent object, and both
		// arrays need at least two entries or the material array below throws an index error.
		hairdryerMeshRenderers = gameObject.transform.parent.gameObject.GetComponentsInChildren<MeshRenderer>();

		//Creates an array of materials from the components meshes
		hairdryerMaterials = new Material[]{hairdryerSkinnedMeshRenderers[0].material, hairdryerSkinnedMeshRenderers[1].material, hairdryerMeshRenderers[0].material, hairdryerMeshRenderers[1].material};

		foreach (Material mat in hairdryerMaterials) {
			// Emission must be enabled on each material, or later _EmissionColor writes would show
			// no glow.
			mat.globalIlluminationFlags = MaterialGlobalIlluminationFlags.None;

			// Enables emission shader for heat glow effect
			mat.EnableKeyword("_EMISSION");
		}



		// GameObject.Find and FindGameObjectWithTag return null when nothing matches, so each
		// named object must exist in the scene or the .transform access throws here.
		socket						= GameObject.Find("Socket");

		dogHead 					= GameObject.FindGameObjectWithTag("PlayerHead").transform;

		hairDryerPlugClass	= hairDryerPlug.GetComponent<ItemClass>();
		hairDryerCrazy		= GameObject.Find("HairDryerCrazy").transform;
		hairDryerHeadAim	= GameObject.Find("HairDryerHeadAim").transform;
		scaredPosition		= GameObject.Find("ScaredPosition").transform;
		impactAudioSource.clip						= impactClip;
	}
	void Update () {
		// The cord is a straight two-point line between the connectors, so it follows the head and
		// plug as they move.
		hairDryerCord.SetPosition(0, hairDryerHeadConnector.position);
		hairDryerCord.SetPosition(1, hairDryerPlugConnector.position);

		// After release the body is watched until physics lets it sleep; if it came to rest by a
		// window pane the activity is cleared, then idling starts and the watch stops.
		if (checkSleeping == true) {
			if (itemRigidbody.IsSleeping()) {
				if (WindowPaneCheck()) {
					gameSystem.ResetCurrentActivity(this.gameObject);
					idleTime = 2.0f;
				}
				checkSleeping     = false;
				StartItemIdle();
			}
		}
		if (pluggedIn == true) {
			// Crazy mode when not being held: unplugs itself once the crazy time runs out
			if (inputSystem.grabbedRigidbody == null || (inputSystem.grabbedRigidbody != null && inputSystem.grabbedRigidbody.gameObject != gameObject)) {
				// The timer runs only while nobody holds this object; with crazyTime 5, a dryer
				// left loose for just over five seconds calls ForceUnplug on the plug, and keeps
				// calling it each frame while pluggedIn stays true.
				crazyTimer += Time.deltaTime;
				if (crazyTimer > crazyTime) {
					hairDryerPlugClass.ForceUnplug();
				}
			}
		}
	}
	void FixedUpdate () {
		if (pluggedIn == true) {
			// Counteract gravity
			itemRigidbody.AddForce(new Vector3(0.0f, Random.Range(15.0f,30.0f), 0.0f));
			// Crazy Mode: HairDryer tries to run away, if the head get closer it pushes itself away.
			if (inputSystem.grabbedRigidbody == null || (inputSystem.grabbedRigidbody != null && inputSystem.grabbedRigidbody.gameObject != gameObject)) {
				Vector3 crazyLook = hairDryerCrazy.position - transform.position;
				// Pulls the body toward the crazy point; with the point 2 units away and
				// crazyForce 10 the force is 20, so a far dryer is pulled harder.
				itemRigidbody.AddForce(crazyLook * crazyForce);

				Vector3 direction = dogHead.position - transform.position;
				// Same scaling toward the dog head; the sign of crazyHeadForce decides whether
				// this attracts or repels.
				itemRigidbody.AddForce(direction * crazyHeadForce);
				// Crazy mode Angle:
				direction = dogHead.position - transform.position;
				Quaternion rotation = Quaternion.LookRotation(direction);
				// Quaternion.Lerp clamps t to 1, so a value of 10 sets the rotation straight to
				// the look rotation on each step.
				itemRigidbody.rotation = Quaternion.Lerp (itemRigidbody.rotation, rotation, 10f);
			}
			// Held Mode: Angle the hairdryer so the head is looking at the aimer while held, this fixed the wiggle angle.
			if (inputSystem.grabbedRigidbody != null && inputSystem.grabbedRigidbody.gameObject == gameObject) {
				// Held by the player: the body is pointed at the aim transform instead of at the
				// dog.
				Vector3 direction = hairDryerHeadAim.position - itemRigidbody.position;
				Quaternion rotation = Quaternion.LookRotation(direction);
				itemRigidbody.rotation = Quaternion.Lerp (itemRigidbody.rotation, rotation, 10f);
			}
		}
	}
	// HairDryer to and from shelf
	public override void FromShelf() {
		// A flashing shelf hint is switched off before the item leaves so the slot no longer
		// glows.
		if (shelfHinting == true) {
			shelfSystem.ShelfItemHinting(false, itemSlot);
		}
		transform.parent              	= null;
		transform.localScale          	= new Vector3(1.0f, 1.0f, 1.0f);
		itemRigidbody.isKinematic			= false;
		itemRigidbody.useGravity			= true;
		collision.enabled         		= true;
		onShelf                   		= false;
		// Adds in the plug class
		hairDryerPlugClass.FromShelf();
		// Collisions and hitbox resets
		shelfSystem.ClearFromShelfItemList(itemSlot);
		shelfSystem.hairdryerOnShelf	= false;
		if (gameSystem.ipadDevice == true) {
			// The body ignores only the front collider that matches the current device type.
			Physics.IgnoreCollision(collision, gameSystem.ipadColliderFrontCenter);
		}
		else {
			Physics.IgnoreCollision(collision, gameSystem.iphoneColliderFrontCenter);
		}
		// The item is registered with item management and both look-at lists so other systems can
		// track it once off the shelf.
		itemManagementSystem.AddToSingleItemList(gameObject, itemSlot);
		lookAtSystem.AddToLookAtList(gameObject.transform);
		dogLookAt.AddToLookAtList(gameObject.transform);
	}
	public override void OnShelfClick() {
		// FromShelf must run first: forces on a kinematic body have no effect, so the impulse
		// needs physics already on.
		FromShelf();
		shelfSystem.ToggleShelf();
		itemRigidbody.AddForce(shelfForce, ForceMode.Impulse);
		hairDryerPlugClass.OnShelfClick();
		// Sets the body to be watched for sleep, which later starts the idle behaviour in Update.
		checkSleeping				= true;
	}
	public override void OnShelfHold() {
		FromShelf();
		shelfSystem.ToggleShelf();
		// The dog only reacts when input is ready and no emotional or player-generated state is
		// already in control.
		if (inputSystem.dogInputReady == true && dogMovement.hasEmotionChange == false
			&& dogMovement.isVerySad == false && dogMovement.isScared == false && dogMovement.isHurt == false					// Emotional responses
			&& dogMovement.isGoingToBed == false && dogMovement.isJumpingOutWindow == false && dogMovement.hasStick == false) {	// Player generated responses
			if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy) {
				dogLookAt.AddToLookAtList(gameObject.transform);
				dogLookAt.SetNewLookAtTarget(gameObject.transform);

				dogMovement.ResetDog();
				dogMovement.StopMoving();
				bool angleCheck = dogMovement.CheckAngle(gameObject.transform.position, 90.0f);
				if (angleCheck == true) {
					Vector3 targetPos = gameObject.transform.position;
					// The turn target is flattened to the floor so the dog turns without tilting
					// toward the dryer's height.
					targetPos.y = 0.0f;
					dogMovement.TurnTowards(targetPos);
				}
			}
		}
	}
	// HairDryer Overrides: HoldItem, ActivateItem, ReleaseItem
	public override void HoldItem() {
		// Holding cancels the sleep watch and idling and restarts the crazy timer from zero.
		checkSleeping						= false;
		StopItemIdle();

		inputSystem.mouseOffset     		= mouseOffset;
		inputSystem.holdItemInteraction 	= interactionItem; 
		inputSystem.holdItemOffset  		= interactionOffset;
		crazyTimer 							= 0.0f;
		// interactionItem is set true only by PluggedIn here, so this branch is the plugged-in
		// hold: it calms the dryer and resizes the dog hitboxes that ReleaseItem later resets.
		if (interactionItem == true) { 
			gameObject.layer            		= 0;
			inputSystem.holdItemOffset      	= interactionOffset;
			inputSystem.dogHitbox.height		= dogHitboxHeight;
			inputSystem.dogHitbox.radius		= dogHitboxRadius;

			inputSystem.dogHeadHitbox.radius	= dogHeadHitboxRadius;
			inputSystem.dogHeadHitbox.enabled	= true;

			hairdryerAnim.SetBool("Happy", true);
			happyTeeth.SetActive(true);
			angryTeeth.SetActive(false);
			steam.Stop();
			steamCalm.Play();

			hintSystem.StopHairdryerHintCheck();

			if (inputSystem.dogInputReady == true && dogMovement.hasEmotionChange == false															// Game control
				&& dogMovement.isGoingToBed == false && dogMovement.isJumpingOutWindow == false && dogMovement.hasStick == false) {	// Player generated responses
				gameSystem.SetCurrentActivity(this.gameObject);
				dogLookAt.AddToLookAtList(gameObject.transform);
				dogLookAt.SetNewLookAtTarget(gameObject.transform);
				// A held, plugged-in dryer calms a scared dog unless it is very sad or hurt.
				if (interactionItem == true && dogMovement.isVerySad == false && dogMovement.isHurt == false) {														// Emotional responses
					dogMovement.StopMoving();
					dogMovement.isScared = false;
					dogAnimation.StopBeingScared();			// dog stops panicking
				}
			}
		}
		// Hint: searches for the nearest plug
		if (pluggedIn == false) {
			if (gameSystem.thunderstorm == false) {
				hairDryerPlugClass.canBePluggedIn  		= true;
				hairDryerPlugClass.lookingForPlug  		= true;
				hintSystem.StartSocketHintCheck();
			}
		}
	}
	public override void ActivateItem(bool clicked) {
		if (inputSystem.dogInputReady == true && dogMovement.hasEmotionChange == false									// Game control
			&& dogMovement.isGoingToBed == false && dogMovement.isJumpingOutWindow == false && dogMovement.hasStick == false) {	// Player generated responses
			// The flash is only for a real click; other calls still get the dog reaction.
			if (clicked == true){
				ActivateFlash();
			}
			// Reaction order: a scared dog only gets a poke, a very angry one barks at the item,
			// and any other mood refuses.
			if (dogMovement.isScared == true) {
				dogAnimation.ReactionPoke();	// shows interaction even when scaredy dog
			}
			else if (EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry) {
				dogMovement.StopMoving();
				dogMovement.ResetDog();
				dogAnimation.ReactionBarkVeryAngryRandom();
				dogLookAt.SetNewLookAtTarget(gameObject.transform);
			}
			else {
				dogMovement.ResetDog();
				dogMovement.StopMoving();
				dogAnimation.ReactionRefuse();
			}
		}
		// ResetItem runs even when the dog gates above fail.
		ResetItem();
	}
	public override void ReleaseItem() {
		// Hitbox Reset
		inputSystem.dogHeadHitbox.radius		= inputSystem.dogHeadHitboxDefaultRadius;
		inputSystem.dogHeadHitbox.enabled		= false;
		gameObject.layer							= 8;
		canHitDog									= true;

		float	pressure								= inputSystem.MyInputPressure(0.2f, 0.2f, 3.5f);
		// Throw force is releaseForce scaled by the pressure value that MyInputPressure returns
		// for this release.
		itemRigidbody.AddForce(releaseForce * pressure);
		itemRigidbody.AddRelativeTorque(releaseTorque);

		// Letting go of a plugged-in dryer turns it angry; a very angry dog just stares at it, any
		// other mood goes through Scary.
		if (pluggedIn == true) {
			hairdryerAnim.SetBool("Happy", false);
			happyTeeth.SetActive(false);
			angryTeeth.SetActive(true);
			steam.Play();
			steamCalm.Stop();
			if (EmotionClass.currentEmotionType	== EmotionClass.emotion.veryAngry) {
				dogLookAt.SetNewLookAtTarget(gameObject.transform);
			}
			else {
				Scary();
			}
		}
		else {
			// An unplugged dryer stops the plug's socket search and waits to settle.
			hairDryerPlugClass.lookingForPlug		= false;
			checkSleeping                     		= true;

			hintSystem.StopSocketHintCheck();
		}
		gameSystem.ResetCurrentActivity(this.gameObject);
	}
	// HairDryer Specific Methods: PluggedInActivate, Scary
	public override void PluggedInActivate() {
		if (pluggedIn == true && interactionItem == true) {
			// Not held: the dryer shows steam and angry teeth and the dog reacts by mood. Here the
			// grab is compared by rigidbody, where other methods compare the game object.
			if (inputSystem.grabbedRigidbody == null || (inputSystem.grabbedRigidbody != null && inputSystem.grabbedRigidbody != itemRigidbody)) {
				steam.Play();
				steamCalm.Stop();
				happyTeeth.SetActive(false);
				angryTeeth.SetActive(true);

				if (inputSystem.dogInputReady == true && dogMovement.hasEmotionChange == false
					&& dogMovement.isVerySad == false && dogMovement.isHurt == false										// Emotional responses
					&& dogMovement.isGoingToBed == false && dogMovement.isJumpingOutWindow == false && dogMovement.hasStick == false) {	// Player generated responses
					dogMovement.StopMoving();
					// Six moods lead to Scary, very angry barks, and any mood not listed gets only
					// StopMoving.
					if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy
						|| EmotionClass.currentEmotionType == EmotionClass.emotion.neutral || EmotionClass.currentEmotionType == EmotionClass.emotion.tired
						|| EmotionClass.currentEmotionType == EmotionClass.emotion.sad || EmotionClass.currentEmotionType == EmotionClass.emotion.angry) {
						Scary();
					}
					else if (EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry) {
						dogAnimation.ReactionBarkVeryAngryRandom();
					}

				}
			}
			else if (inputSystem.grabbedRigidbody != null && inputSystem.grabbedRigidbody == itemRigidbody) {
				// Plugged in while already held: HoldItem re-applies the calm, held state.
				HoldItem();
			}
		}
	}
	private void Scary() {
		// Scary does nothing while the dog is already scared, hurt, very sad or busy with a
		// player-generated action, so repeated calls cannot stack.
		if (inputSystem.dogInputReady == true && dogMovement.hasEmotionChange == false
			&& dogMovement.isGoingToBed == false  && dogMovement.isJumpingOutWindow == false && dogMovement.hasStick == false		// Player generated responses
			&& dogMovement.isHurt == false && dogMovement.isScared == false && dogMovement.isVerySad == false) {					// Emotional responses
			dogMovement.StopMoving();
			dogMovement.isScared			= true;
			Vector3 crazyFloorPos			= hairDryerCrazy.position;
			// Distance is measured from a floor-level copy of the crazy point to the dog position.
			crazyFloorPos.y				= 0.0f;
			float distance				= Vector3.Distance(crazyFloorPos, dog.transform.position);
			// The dog flees when inside scaryRadius or when its position is past fixed x or z
			// bounds; otherwise it only turns or flinches on the spot.
			if (distance < scaryRadius || (dog.transform.position.x > 0.5f || dog.transform.position.z < -1.2f)) {
				dogSound.PlayScary();
				// Neutral is moved to excited and tired, sad or angry to scared-run, both with the
				// run trigger; other moods still flee but keep their emotion.
				if (EmotionClass.currentEmotionType == EmotionClass.emotion.neutral) {
					emotionSystem.currentEmotion.ChangeToExcited();
					dogAnimator.SetTrigger(hash.scaredRunTrigger);
				}
				else if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired || EmotionClass.currentEmotionType == EmotionClass.emotion.sad || EmotionClass.currentEmotionType == EmotionClass.emotion.angry) {
					emotionSystem.currentEmotion.ChangeToScaredRun();
					dogAnimator.SetTrigger(hash.scaredRunTrigger);
					inputSystem.dogMoveReady	= true;
				}
				dogLookAt.SetNewLookAtTargetFloor(scaredPosition.position);
				// The flee always heads for the ScaredPosition point, with the dog looking at that
				// point on the floor.
				dogMovement.NewDestination(scaredPosition.position);
				dogAnimator.SetBool(hash.isScaredBool, true);
			}
			else {
				// Outside the radius the dog turns on the spot when CheckAngle with 45 degrees
				// passes, otherwise a neutral dog becomes excited and plays the scared reaction.
				bool angleCheck = dogMovement.CheckAngle(gameObject.transform.position, 45.0f);
				if (angleCheck == true) {
					Vector3 targetPos = gameObject.transform.position;
					targetPos.y = 0.0f;
					dogMovement.TurnOnSpot(targetPos);
				}
				else {
					if (EmotionClass.currentEmotionType == EmotionClass.emotion.neutral) {
						emotionSystem.currentEmotion.ChangeToExcited();
					}
					dogAnimation.GetScared();
				}
				dogLookAt.AddToLookAtList(gameObject.transform);
				dogLookAt.SetNewLookAtTarget(gameObject.transform);
			}
		}
	}
	// HairDryer Plug and Stop being plugged, reseting activity
	public override void PluggedIn() {
		// The start clip plays first and the coroutine switches to the looping clip after its
		// length.
		StartCoroutine("AudioStart");
		// Holding and interaction turned on
		interactionItem							= true;
		canHitDog								= false;
		checkSleeping							= false;
		pluggedIn								= true;
		gameSystem.hairDryerPluggedIn			= true;
		PluggedInActivate();
		hairdryerAnim.SetBool("HairdryerOn", true);
	}
	public override void Unplug() {
		// AudioStop also stops AudioStart, so a pending switch to the loop clip cannot override
		// the end clip.
		AudioStop();
		dogAnimation.StopBeingScared();	// dog stops being scared

		// would not work when transfered to HoldItem
		interactionItem							= false;
		inputSystem.InputResetHoldItemInteraction();
		// pluggedIn is cleared before ResetItem so that call takes the unplugged branch and
		// restores physics and idle state.
		pluggedIn								= false;
		gameSystem.hairDryerPluggedIn			= false;
		checkSleeping							= true;
		hairdryerAnim.SetBool("HairdryerOn", false);
		hairdryerAnim.SetBool("Happy", false);
		steam.Stop();
		steamCalm.Stop();
		happyTeeth.SetActive(true);
		angryTeeth.SetActive(false);

		ResetItem();
		hintSystem.StopHairdryerHintCheck();
	}
	// Functions
	public override void ReturnToShelf() {
		// Shelf return turns off collision, trigger and physics, then hands movement to the
		// ReturningToShelf coroutine.
		gameSystem.ResetCurrentActivity(this.gameObject);
		collision.enabled           = false;
		trigger.enabled             = false;
		itemRigidbody.isKinematic   = true;
		itemRigidbody.useGravity    = false;
		StartCoroutine("ReturningToShelf");
	}
	public override void ActivatePhysics() {
		itemRigidbody.isKinematic       = false;
		itemRigidbody.useGravity        = true;
	}
	// Funnel: Not unplugged
	public override void FunnelEnter() {
		base.FunnelEnter();
		// The plug loses its collider and trigger so it can be dragged into the funnel with the
		// head.
		hairDryerPlugClass.itemRigidbody.isKinematic	= true;
		hairDryerPlugClass.itemRigidbody.isKinematic	= false;
		hairDryerPlugClass.collision.enabled			= false;
		hairDryerPlugClass.trigger.enabled				= false;
		StartCoroutine("EnterFunnel");						// Slight diference here to plug
	}
	IEnumerator EnterFunnel() {
		// Initial bunch
		while (Vector3.Distance(transform.position, funnelTop.position) > 0.2f) {
			funnelSpeed                     = funnelSpeed + 0.1f;
			float distanceCovered           = (Time.time - funnelStartTime) * funnelSpeed;
			float fracJourney               = distanceCovered / funnelDistance;
			transform.position              = Vector3.Lerp (transform.position, funnelTop.position, fracJourney);
			Vector3 direction               = transform.position - funnel.position;
			Quaternion funnelRotation       = Quaternion.FromToRotation(Vector3.up, direction);
			transform.rotation              = Quaternion.Lerp (transform.rotation, funnelRotation, 0.1f);
			yield return null;
		}
		// Final drag
		funnelDistance  = Vector3.Distance(transform.position, funnel.position);
		while (Vector3.Distance(transform.position, funnel.position) > 0.05f) {
			funnelSpeed                     = funnelSpeed + 0.05f;
			float distanceCovered           = (Time.time - funnelStartTime) * funnelSpeed;
			float fracJourney               = distanceCovered / funnelDistance;
			transform.position              = Vector3.Lerp (transform.position, funnel.position, fracJourney);
			// Move the Plug with it
			hairDryerPlug.transform.position	= Vector3.Lerp(hairDryerPlug.transform.position, funnel.position, fracJourney);
			// The machine reload is requested once, when the drag passes a quarter of the journey;
			// clearing funnelReload stops repeats.
			if (fracJourney > 0.25f && funnelReload == true) {
				sausageMachineClass.FunnelReloadSpecial(thisItemType);
				funnelReload = false;
			}
			Vector3 direction               = transform.position - funnel.position;
			Quaternion funnelRotation       = Quaternion.FromToRotation(Vector3.up, direction);
			transform.rotation              = Quaternion.Lerp (transform.rotation, funnelRotation, 0.1f);
			yield return null;
		}
		// Destroying the head also destroys the plug, so both leave together.
		DestroyItem();
		yield return null;
	}
	public override void FireFromSausageMachine(int arm) {
		transform.parent              	= null;
		transform.localScale          	= new Vector3(1.0f, 1.0f, 1.0f);
		ActivatePhysics();
		collision.enabled         		= true;
		checkSleeping					= true;
		onShelf                   		= false;
		// Same device-specific collider ignore as FromShelf.
		if (gameSystem.ipadDevice == true) {
			Physics.IgnoreCollision(collision, gameSystem.ipadColliderFrontCenter);
		}
		else {
			Physics.IgnoreCollision(collision, gameSystem.iphoneColliderFrontCenter);
		}
		// Adds in the plug class
		hairDryerPlugClass.FromShelf();
		itemManagementSystem.AddToSingleItemList(gameObject, itemSlot);
		lookAtSystem.AddToLookAtList(gameObject.transform);
		dogLookAt.AddToLookAtList(gameObject.transform);
		// Fires the item from the arm
		if (arm == 0) {
			itemRigidbody.AddForce(UnityEngine.Random.Range(-50.0f, -150.0f), UnityEngine.Random.Range(100.0f, 150.0f), UnityEngine.Random.Range(-150.0f, -250.0f));
			itemRigidbody.AddTorque(Random.Range(-50.0f, 50.0f), Random.Range(-50.0f, 50.0f), Random.Range(-50.0f, 50.0f));
		}
		else if (arm == 1) {
			itemRigidbody.AddForce(UnityEngine.Random.Range(-15.0f, 5.0f), UnityEngine.Random.Range(100.0f, 150.0f), UnityEngine.Random.Range(-50.0f, -200.0f));
			itemRigidbody.AddTorque(Random.Range(-50.0f, 50.0f), Random.Range(-50.0f, 50.0f), Random.Range(-50.0f, 50.0f));
		}
		// The dog watches the launched item only in four calmer moods and when it has no activity
		// or emotional state underway.
		if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy
			|| EmotionClass.currentEmotionType == EmotionClass.emotion.neutral || EmotionClass.currentEmotionType == EmotionClass.emotion.tired) {
			if (inputSystem.dogInputReady == true && dogMovement.hasActivity == false && dogMovement.hasEmotionChange == false
				&& dogMovement.isVerySad == false && dogMovement.isScared == false && dogMovement.isHurt == false					// Emotional responses
				&& dogMovement.isGoingToBed == false && dogMovement.isJumpingOutWindow == false && dogMovement.hasStick == false) {	// Player generated responses
				dogLookAt.AddToLookAtList(gameObject.transform);
				dogLookAt.SetNewLookAtTarget(gameObject.transform);
			}
		}
	}
	// HairDryer Destroy Item, Override and Reset Item, Override.
	public override void DestroyItem() {
		// Unplugging first stops the audio, the scared dog and the hints before the object goes
		// away.
		if (pluggedIn == true) {
			Unplug();
		}
		gameSystem.ResetCurrentActivity(this.gameObject);
		RemoveFromLookAtList();
		itemManagementSystem.RemoveFromSingleItemList(gameObject, itemSlot);
		// Destroys the plug it inherits too
		hairDryerPlug.GetComponent<ItemClass>().DestroyItem();
		// Destroy takes effect at the end of the frame, so the hint call after it still runs.
		Destroy(gameObject);
		hintSystem.StopSocketHintCheck();
	}
	public override void ResetItem() {
		// A plugged-in dryer keeps its state; only an unplugged one gets physics, the sleep watch,
		// layer 8 and a zero crazy timer. The plug is reset in both cases.
		if (pluggedIn == false) {
			// Resetting left over physics
			ActivatePhysics();

			StopItemIdle();

			checkSleeping       = true;
			gameObject.layer            = 8;
			// Crazy time
			crazyTimer = 0.0f;
		}
		hairDryerPlugClass.ResetItem();
	}
	// HairDryer audio
	IEnumerator AudioStart() {
		// Start play, then begin loop
		hairDryerMainAudio.clip				= audioStart;
		hairDryerMainAudio.Play();
		// Waits the start clip's full length before switching to the loop clip.
		yield return new WaitForSeconds(audioStart.length);
		hairDryerMainAudio.clip				= audioLoop;
		hairDryerMainAudio.Play();
		hairDryerMainAudio.loop				= true;
	}
	void AudioStop() {
		// StopCoroutine with a string only stops coroutines started by the same string, which is
		// how AudioStart is started.
		StopCoroutine("AudioStart");
		hairDryerMainAudio.clip				= audioEnd;
		hairDryerMainAudio.loop				= false;
		hairDryerMainAudio.Play();
	}
	// HairDryer Hint: flashes the hint colour for 1 second
	public override void PlayHint() {
		StartCoroutine("HintFlash");

		soundSystem.PlayHintSound();
	}
	IEnumerator HintFlash() {
		hintTimer = 0.0f;
		// Runs one second. PingPong with 0.25 rises to 0.25 and back every half second, so the
		// hint pulses twice; LinearToGammaSpace turns the 0.25 peak into about 0.54 before it
		// scales hintColor.
		while (hintTimer - 1.0f < 0.0f) {
			float emission = Mathf.PingPong(hintTimer, 0.25f);
			Color finalColor = hintColor * Mathf.LinearToGammaSpace(emission);
			foreach (Material mat in hairdryerMaterials) {
				mat.SetColor("_EmissionColor", finalColor);
			}
			hintTimer						+= Time.deltaTime;
			yield return null;
		}
		yield return null;
		// Emission is cleared to black after the loop so no glow is left behind.
		foreach (Material mat in hairdryerMaterials) {
			mat.SetColor("_EmissionColor", Color.black);
		}
	}
	public override void HairdryerShelfHint(bool on) {
		if (on == true) {
			shelfHinting					= true;
			StartCoroutine("HairdryerShelfFlash");
		}
		else {
			shelfHinting					= false;
			// A stopped coroutine never reaches its own black reset, so the materials are cleared
			// here instead.
			StopCoroutine("HairdryerShelfFlash");
			foreach (Material mat in hairdryerMaterials) {
				mat.SetColor("_EmissionColor", Color.black);
			}
		}
	}
	// HairDryer Shelf Hint Methods
	IEnumerator HairdryerShelfFlash() {
		while (shelfHinting == true) {
			// Driven by Time.time, so the glow rises over one second and falls over the next for
			// as long as shelfHinting stays true.
			float emission = Mathf.PingPong(Time.time, 1.0f);
			Color finalColor = hintColor * Mathf.LinearToGammaSpace(emission);
			foreach (Material mat in hairdryerMaterials) {
				mat.SetColor("_EmissionColor", finalColor);
			}
			yield return null;
		}
		yield return null;
		foreach (Material mat in hairdryerMaterials) {
			mat.SetColor("_EmissionColor", Color.black);
		}
	}
	// HairDryer Flash - Holding the Head, is a overide to activating the head. Seen in the plug, not the head holding.
	public override void ActivateFlash() {
		// isFlashing blocks overlapping flashes; it is cleared only when the flash coroutine
		// finishes.
		if (isFlashing == false) {
			inputSystem.EffectClickActivate();

			isFlashing						= true;
			StartCoroutine("HairdryerActivationFlash");
		}
	}
	IEnumerator HairdryerActivationFlash() {
		float activateTimer                = 0.0f;
		// One short pulse: emission rises for 0.15 s and falls back to zero by 0.3 s, scaling a
		// dim grey.
		while (activateTimer - 0.3f < 0.0f) {
			float emission						= Mathf.PingPong(activateTimer, 0.15f);
			Color finalColor					= new Color(0.3f, 0.3f, 0.3f) * Mathf.LinearToGammaSpace(emission);
			foreach (Material mat in hairdryerMaterials) {
				mat.SetColor("_EmissionColor", finalColor);
			}
			activateTimer						+= Time.deltaTime;
			yield return null;
		}
		yield return null;
		foreach (Material mat in hairdryerMaterials) {
			mat.SetColor("_EmissionColor", Color.black);
		}
		isFlashing						= false;
	}
	// Collisions: Hurts if body is hit with head, trigger for window is break check
	void OnCollisionEnter (Collision other) {
		// Impacts faster than 5 play the impact sound whoever is hit.
		if (other.relativeVelocity.magnitude > 5.0f) {
			PlayAudioImpact();
		}

		// The body always counts, the head only when the dog wears no helmet.
		if (other.collider.tag == "Player" || (other.collider.tag == "PlayerHead" && dogMovement.hasHelmet == false)) {
			// Hits need speed above 4, an unplugged dryer and canHitDog; clearing canHitDog limits
			// it to one hit until ReleaseItem re-arms it.
			if (other.relativeVelocity.magnitude > 4.0f && interactionItem == false && canHitDog == true) {
				// A dryer still in the player's hand is forced out of it before the hit reaction.
				if (inputSystem.grabbedRigidbody != null && inputSystem.grabbedRigidbody.gameObject == gameObject) {
					inputSystem.InputForceReleaseItem();
				}
				canHitDog = false;
				RemoveFromLookAtList();
				dogAnimation.ReactionHit(thisItemType);
				dogEffects.DogHitParticle(other.contacts[0].point);
			}
		}
	}
	void OnTriggerEnter (Collider other) {
		// A window always destroys the dryer; an excited or very happy dog may laugh first.
		if (other.tag == "Window") {
			if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy) {
				if (inputSystem.dogInputReady == true && dogMovement.hasActivity == false && dogMovement.hasEmotionChange == false
					&& dogMovement.isVerySad == false && dogMovement.isScared == false && dogMovement.isHurt == false					// Emotional responses
					&& dogMovement.isGoingToBed == false && dogMovement.isJumpingOutWindow == false && dogMovement.hasStick == false) {	// Player generated responses
					RemoveFromLookAtList();
					bool angleCheck = dogMovement.CheckAngle(gameSystem.thunderStormAim.position, 90.0f);
					// The laugh plays only when CheckAngle against the thunderstorm aim returns
					// false.
					if (angleCheck == false) {
						dogMovement.StopMoving();
						dogMovement.ResetDog();
						dogAnimation.ReactionLaughRandom();
					}
				}
			}
			DestroyItem();
		}
		else if (other.tag == "Funnel" && enterFunnel == false && pluggedIn == false) {				// Funnel: Not unplugged
			FunnelEnter();
		}
		else if (other.tag == "Recycle") {
			DestroyItem();
		}
	}
}
