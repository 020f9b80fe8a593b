/*
 * Drives a bandaid item: it waits kinematic on a shelf, is pulled off by click (with a push) or
 * hold, can be carried and dropped with physics, and when put on a hurt dog glides to one of three
 * bump anchors, sticks there and removes itself 30 seconds later. The checkSleeping flag links
 * release and reset to Update, which starts the idle state once the rigidbody settles. The
 * bandaidApplied flag stops later release or reset calls from turning physics back on. Funnel,
 * recycle and window triggers, sausage-machine firing and the hint flash each end in DestroyItem
 * or hand the item back to physics.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemBandaid : ItemClass {
	public float dogOffset;
	public Collider bandaidColliderA;
	private Animator bandaidAnimator;
	public Transform[] bandaidPositions;
	public Transform bandaidPositionA;
	public Transform bandaidPositionB;
	public Transform bandaidPositionC;
	private bool bandaidApplied;
	public AudioSource bandaidAudioSource;
	public AudioClip bandaidApplyClip;
	public AudioClip bandaidSuccessClip;

	protected override void Awake () {
		base.Awake();
		thisItemType = ActivityClass.activityType.bandaid;
		
		// Named scene objects supply the three bump anchors, so each of BandaidPositionA to C must
		// exist when Awake runs.
		bandaidAnimator = gameObject.GetComponentInChildren<Animator>();
		itemRigidbody = gameObject.GetComponent<Rigidbody> ();
		// The item starts with no physics while it sits on the shelf; FromShelf or ActivatePhysics
		// turn gravity and dynamics back on.
		itemRigidbody.isKinematic = true;
		itemRigidbody.useGravity = false;
		itemMaterial = gameObject.GetComponentInChildren<SkinnedMeshRenderer>().material;
		itemMaterial.globalIlluminationFlags = MaterialGlobalIlluminationFlags.None;
		// Enabling the emission keyword lets the _EmissionColor writes in HintFlash show up.
		itemMaterial.EnableKeyword ("_EMISSION");
		bandaidPositionA = GameObject.Find("BandaidPositionA").transform;
		bandaidPositionB = GameObject.Find("BandaidPositionB").transform;
		bandaidPositionC = GameObject.Find("BandaidPositionC").transform;
		bandaidPositions = new Transform[]{ bandaidPositionA,bandaidPositionB,bandaidPositionC};

		impactAudioSource.clip = impactClip;
		onShelf = true;
	}

	/// <summary>
	/// Polls each frame so that idle starts only once a thrown or released item has come to rest,
	/// then clears the flag so this happens once per release.
	/// </summary>
	void Update () {
		if (checkSleeping) {
			if (itemRigidbody.IsSleeping ()) {
				checkSleeping = false;
				StartItemIdle ();
			}
		}
	}

	public override void FromShelf () {
		transform.parent = null;
		collision.enabled = true;
		bandaidColliderA.enabled = true;
		itemRigidbody.isKinematic = false;
		itemRigidbody.useGravity = true;
		onShelf = false;
		shelfSystem.bandaidOnShelf = false;
		// The bandaid never collides with the front-center collider of the device type in use, so
		// it can fall past the screen edge.
		if (gameSystem.ipadDevice) {
			Physics.IgnoreCollision (collision, gameSystem.ipadColliderFrontCenter);
			Physics.IgnoreCollision (bandaidColliderA, gameSystem.ipadColliderFrontCenter);
		} else {
			Physics.IgnoreCollision (collision, gameSystem.iphoneColliderFrontCenter);
			Physics.IgnoreCollision (bandaidColliderA, gameSystem.iphoneColliderFrontCenter);
		}
		if (shelfHinting) {
			shelfSystem.ShelfItemHinting (false, itemSlot);
		}
		shelfSystem.RemoveFromShelfItemList(gameObject,itemSlot);
		itemManagementSystem.AddToSingleItemList(gameObject, itemSlot);
		lookAtSystem.AddToLookAtList (gameObject.transform);
		dogLookAt.AddToLookAtList(gameObject.transform);
	}

	public override void OnShelfClick () {
		FromShelf ();
		shelfSystem.ToggleShelf ();
		// A click also pushes the item off the shelf and arms the sleep check, while a hold only
		// detaches it and leaves it to the input system.
		itemRigidbody.AddForce (shelfForce);
		checkSleeping = true;
	}
		
	public override void OnShelfHold () {
		FromShelf ();
		shelfSystem.ToggleShelf ();
	}

	public override void HoldItem () {
		gameObject.layer = 0;
		checkSleeping = false;
		StopItemIdle ();
		inputSystem.mouseOffset = mouseOffset;
		inputSystem.holdItemInteraction = interactionItem;
		inputSystem.holdItemOffset = interactionOffset;
		inputSystem.dogHitbox.height = dogHitboxHeight;
		inputSystem.dogHitbox.radius = dogHitboxRadius;
		inputSystem.dogHeadHitbox.enabled = true;
		inputSystem.dogHeadHitbox.radius = dogHeadHitboxRadius;

		// The dog pokes at the held bandaid only when input is ready, no emotion change is
		// running, the dog is not very sad, scared, leaving by the window, going to bed or holding
		// a stick, and is hurt.
		if(inputSystem.dogInputReady) {
			if (dogMovement.hasEmotionChange == false) {
				if (dogMovement.isVerySad == false) {
					if (dogMovement.isScared == false) {
						if (dogMovement.isJumpingOutWindow == false && dogMovement.isGoingToBed == false && dogMovement.hasStick == false) {
							if (dogMovement.isHurt) {
								gameSystem.SetCurrentActivity (gameObject);
								dogAnimation.ReactionPoke ();
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// This check is looser than the one in HoldItem: very sad or scared dogs still react, and a
	/// dog that is not hurt stops and refuses. ResetItem runs either way.
	/// </summary>
	public override void ActivateItem (bool clicked) {
		if(inputSystem.dogInputReady) {
			if (dogMovement.hasEmotionChange == false) {
				if (dogMovement.isJumpingOutWindow == false && dogMovement.isGoingToBed == false && dogMovement.hasStick == false) {
					
					if (clicked) {
						ActivateFlash ();
					}

					if (dogMovement.isHurt) {
						dogAnimation.ReactionPoke ();
					} else {
						dogMovement.ResetDog ();
						dogMovement.StopMoving ();
						dogAnimation.ReactionRefuse ();
					}
				}
			}
		}
		ResetItem ();
	}

	public override void ReleaseItem () {
		if (!bandaidApplied) {
			gameObject.layer = 8;
			checkSleeping = true;
			// The release force is scaled by the value the input system returns for these
			// arguments, and the torque on each axis is random within plus or minus releaseTorque.
			float inputMagnitude = inputSystem.MyInputPressure (1f, 1f, 2f);
			itemRigidbody.AddForce (releaseForce*inputMagnitude);
			itemRigidbody.AddRelativeTorque (Random.Range(-releaseTorque.x, releaseTorque.x), Random.Range(-releaseTorque.y, releaseTorque.y), Random.Range(-releaseTorque.z, releaseTorque.z));
			gameSystem.ResetCurrentActivity (gameObject);
		}
		
	}

	public override void PutOn (bool released) {
		
		if(dogMovement.isHurt) {
			Transform bandaidPos = null;

			if (dogEffects.bumpA) {
				bandaidPos = bandaidPositionA;
			} else if (dogEffects.bumpB) {
				bandaidPos = bandaidPositionB;
			} else if (dogEffects.bumpC) {
				bandaidPos = bandaidPositionC;
			}

			gameObject.layer = 0;

			bandaidApplied = true;
			checkSleeping = false;
			// Turning off physics and every collider keeps collisions and gravity from pulling the
			// bandaid off its path to the bump.
			itemRigidbody.isKinematic = true;
			itemRigidbody.useGravity = false;
			trigger.enabled = false;
			collision.enabled = false;
			bandaidColliderA.enabled = false;

			StartCoroutine (ApplyingBandaid (bandaidPos));
			bandaidAnimator.SetTrigger ("bandaidOn");

			// Clears the bump effect, and setting bandaidApplied above keeps later ResetItem and
			// ReleaseItem calls from re-enabling physics.
			dogEffects.DogBump (false);

			RemoveFromLookAtList ();
			itemManagementSystem.RemoveFromSingleItemList (gameObject, itemSlot);
			gameSystem.ResetCurrentActivity (gameObject);

		} else {
			dogAnimation.ReactionRefuse ();
		}
	}

	/// <summary>
	/// Each frame the item moves a growing fraction of the remaining gap from where it is now. For
	/// a starting distance of 2, after 1 second distanceCovered is 0.4 and fracJourney is 0.2, so
	/// it moves 20% of what is left. Once the fraction reaches 1 it lands on the target, and the
	/// loop stops within 0.1.
	/// </summary>
	IEnumerator ApplyingBandaid (Transform bandaidPos) {
		float startTime = Time.time;
		float distance = Vector3.Distance (transform.position, bandaidPos.position);

		while (Vector3.Distance (transform.position, bandaidPos.position) > 0.1f) {
			
			float distanceCovered = (Time.time - startTime) * 0.4f;
			float fracJourney = distanceCovered / distance;

			transform.position = Vector3.Lerp (transform.position, bandaidPos.position, fracJourney);
			Vector3 direction = bandaidPos.position - transform.position;
			Quaternion bandaidRotation = Quaternion.LookRotation (direction, Vector3.up);
			transform.rotation = Quaternion.Lerp (transform.rotation, bandaidRotation, 0.2f);

			yield return null;
		}

		// Parenting to the anchor with identity local transform makes the bandaid follow the bump
		// as it moves.
		transform.parent = bandaidPos;
		transform.localPosition = new Vector3 (0f, 0f, 0f);
		transform.localRotation = Quaternion.identity;
		transform.localScale = new Vector3 (1f, 1f, 1f);

		bandaidAnimator.SetTrigger ("bandaidOn");

		bandaidAudioSource.clip = bandaidApplyClip;		
		bandaidAudioSource.Play ();

		StartCoroutine ("RemoveBandaid");

		yield return null;
	}

	IEnumerator RemoveBandaid () {
		// The applied bandaid stays on the dog for 30 seconds, then it is removed through the same
		// path as any other destroyed item.
		yield return new WaitForSeconds (30f);
		DestroyItem ();
	}

	public override void ReturnToShelf () {
		// Colliders and physics are switched off first so nothing disturbs the item while the
		// coroutine started by name moves it.
		gameSystem.ResetCurrentActivity (gameObject);
		collision.enabled = false;
		bandaidColliderA.enabled = false;
		trigger.enabled = false;
		itemRigidbody.isKinematic = true;
		itemRigidbody.useGravity = false;
		StartCoroutine ("ReturningToShelf");
	}

	public override void ActivatePhysics () {
		itemRigidbody.isKinematic = false;
		itemRigidbody.useGravity = true;
	}

	public override void FunnelEnter () {
		base.FunnelEnter ();
		StartCoroutine ("EnterFunnel");
	}

	/// <summary>
	/// The first phase moves toward funnelTop until it is within 0.2. The second recomputes
	/// funnelDistance and moves into the funnel until it is within 0.05. funnelSpeed and
	/// funnelScaleSpeed grow each frame, so the pull speeds up with the frame count, and the scale
	/// eases toward funnelTargetScale throughout.
	/// </summary>
	IEnumerator EnterFunnel () {
		while (Vector3.Distance (transform.position, funnelTop.position) > 0.2f) {
			funnelSpeed += 0.1f;
			float distanceCovered = (Time.time - funnelStartTime) * funnelSpeed;
			float fracJourney = distanceCovered / funnelDistance;
			transform.position = Vector3.Lerp (transform.position, funnelTop.position, fracJourney);
			Vector3 direction = transform.position - funnelTop.position;
			Quaternion funnelRotation = Quaternion.LookRotation (direction, Vector3.back);
			transform.rotation = Quaternion.Lerp (transform.rotation, funnelRotation, 0.2f);
			funnelScaleSpeed += 0.01f;
			funnelScale = Mathf.Lerp (funnelScale, funnelTargetScale, funnelScaleSpeed);
			transform.localScale = new Vector3 (funnelScale, funnelScale, funnelScale);
			yield return null;
		}

		funnelDistance = Vector3.Distance (transform.position, funnel.position);

		while (Vector3.Distance (transform.position, funnel.position) > 0.05f) {
			funnelSpeed += 0.05f;
			float distanceCovered = (Time.time - funnelStartTime) * funnelSpeed;
			float fracJourney = distanceCovered / funnelDistance;
			transform.position = Vector3.Lerp (transform.position, funnel.position, fracJourney);

			// funnelReload makes the machine reload this item type only once, at the first frame
			// past a quarter of the second leg.
			if (fracJourney > 0.25f && funnelReload) {
				sausageMachineClass.FunnelReloadSpecial (thisItemType);
				funnelReload = false;
			}

			Vector3 direction = transform.position - funnel.position;
			Quaternion funnelRotation = Quaternion.LookRotation (direction, Vector3.back);
			transform.rotation = Quaternion.Lerp (transform.rotation, funnelRotation, 0.2f);
			funnelScaleSpeed += 0.01f;
			funnelScale = Mathf.Lerp (funnelScale, funnelTargetScale, funnelScaleSpeed);
			transform.localScale = new Vector3 (funnelScale, funnelScale, funnelScale);
			yield return null;
		}

		DestroyItem ();
		yield return null;
	}

	public override void FireFromSausageMachine (int arm) {
		transform.parent = null;
		itemManagementSystem.AddToSingleItemList(gameObject, itemSlot);
		lookAtSystem.AddToLookAtList (gameObject.transform);
		dogLookAt.AddToLookAtList (gameObject.transform);
		ActivatePhysics ();
		collision.enabled = true;
		bandaidColliderA.enabled = true;
		checkSleeping = true;
		onShelf = false;

		if (gameSystem.ipadDevice) {
			Physics.IgnoreCollision (collision, gameSystem.ipadColliderFrontCenter);
			Physics.IgnoreCollision (bandaidColliderA, gameSystem.ipadColliderFrontCenter);
		} else {
			Physics.IgnoreCollision (collision, gameSystem.iphoneColliderFrontCenter);
			Physics.IgnoreCollision (bandaidColliderA, gameSystem.iphoneColliderFrontCenter);
		}

		// Arm 0 throws with x between -3 and -1, and arm 1 throws with x between -1 and 1. Both
		// throw with y between 1 and 3 and z between -3 and -1. Any other arm value gives physics
		// but no push.
		if (arm == 0) {
			itemRigidbody.AddForce (Random.Range (-1f, -3f), Random.Range (1f, 3f), Random.Range (-1f, -3f));
			itemRigidbody.AddTorque (Random.Range (-50f, 50f), Random.Range (-50f, 50f), Random.Range (-50f, 50f));
		} else if (arm == 1) {
			itemRigidbody.AddForce (Random.Range (-1f, 1f), Random.Range (1f, 3f), Random.Range (-1f, -3f));
			itemRigidbody.AddTorque (Random.Range (-50f, 50f), Random.Range (-50f, 50f), Random.Range (-50f, 50f));
		}
	}

	public override void ItemEmotionChange () {
		// These assignments replace the meters with this item's values rather than adding to them.
		EmotionSystem.happyMeter = happyValue;
		EmotionSystem.tiredMeter = tiredValue;
		EmotionSystem.sadMeter = sadValue;
		EmotionSystem.angryMeter = angryValue;
	}

	public override void DestroyItem () {
		// The item is taken off the look-at and item lists before it is destroyed, so those
		// systems never keep a destroyed transform.
		RemoveFromLookAtList ();
		itemManagementSystem.RemoveFromSingleItemList (gameObject, itemSlot);
		Destroy (gameObject);
	}

	public override void ResetItem () {
		// Nothing happens once the bandaid is on the dog or being pulled into the funnel, because
		// either path has already switched off physics on purpose.
		if (!bandaidApplied) {
			if (!enterFunnel) {
				gameObject.layer = 8;
				StopItemIdle ();
				ActivatePhysics ();
				checkSleeping = true;
			}
		}
	}

	public override void PlayItemSound () {
		bandaidAudioSource.clip = bandaidSuccessClip;		
		bandaidAudioSource.Play ();
	}

	public override void PlayHint () {
		StartCoroutine ("HintFlash");
		soundSystem.PlayHintSound ();
	}

	IEnumerator HintFlash () {
		hintTimer = 0f;
		// The loop runs for about one second. PingPong rises from 0 to 0.25 over 0.25 s and falls
		// back by 0.5 s, so the emission pulses twice before it is set to black.
		while (1f - hintTimer > 0.01f) {
			float emission = Mathf.PingPong (hintTimer, 0.25f);
			Color finalColor = hintColor * Mathf.LinearToGammaSpace (emission);
			itemMaterial.SetColor ("_EmissionColor", finalColor);
			hintTimer += Time.deltaTime;
			yield return null;
		}

		yield return null;
		itemMaterial.SetColor ("_EmissionColor", Color.black);
	}

	void OnCollisionEnter (Collision other) {
		// Only impacts faster than 1 unit per second make a sound, so resting contacts stay
		// silent.
		if (other.relativeVelocity.magnitude > 1f) {
			PlayAudioImpact ();
		}
	}

	void OnTriggerEnter (Collider other) {
		// The window always destroys the bandaid. The dog laughs first only when it is ready,
		// calm, not hurt and feeling excited or very happy.
		if (other.tag == "Window") {
			if(inputSystem.dogInputReady){
				if (dogMovement.hasEmotionChange == false) {
					if (dogMovement.isVerySad == false) {
						if (dogMovement.isScared == false) {
							if (dogMovement.isHurt == false) {
								if (dogMovement.isGoingToBed == false && dogMovement.isJumpingOutWindow == false) {
									if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy) {
										RemoveFromLookAtList ();
										gameSystem.ResetCurrentActivity (gameObject);
										dogAnimation.ReactionLaughRandom ();
									}
								}
							}
						}
					}
				}
			}
			DestroyItem ();
		}
		// The enterFunnel check stops a second trigger contact from starting the funnel coroutine
		// again.
		if (other.tag == "Funnel" && !enterFunnel) {
			FunnelEnter ();
		}
		if (other.tag == "Recycle") {
			DestroyItem ();
		}
	}
}
