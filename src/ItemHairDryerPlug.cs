/*
 * Runs a plug item that the player drags to a wall socket, where it snaps in, and that can later
 * be pulled out. While the plug is held, Update checks how far it is from the socket. Within 2
 * units it turns the plug toward the socket and sets the socket animator to Happy, and farther
 * away it sets Sad. Within 0.8 units, and outside thunderstorm, window-jump or bedtime states, it
 * calls PluggedIn. Plugging in and unplugging are passed on to the linked head item and to the
 * socket's room trigger. After Unplug, the ResetPlug coroutine turns plugging back on two seconds
 * later unless a later call stops it first.
 */
using UnityEngine;
using System.Collections;

public class ItemHairDryerPlug : ItemClass {

	public float dogOffset;
	
	public GameObject hairDryerHead;
	private ItemClass hairDryerHeadClass;
	
	public AudioSource hairDryerPlugAudioSource;
	
	public GameObject socket;
	private RoomClass socketClass;
	private Animator socketAnimator;
	/// <summary>
	/// These flags make the animator bools change only when the state flips, not on every frame.
	/// </summary>
	private bool socketHappy;
	private bool socketSad;
	
	protected override void Awake () {
		base.Awake ();
		
		hairDryerHeadClass = hairDryerHead.GetComponent<ItemClass>();
		
		// The scene object named Socket replaces any socket value set in the inspector.
		socket = GameObject.Find("Socket");
		socketClass = socket.GetComponent<RoomClass>();
		socketAnimator = socket.GetComponent<Animator>();

		thisItemType = ActivityClass.activityType.hairdryerplug;

		itemRigidbody = gameObject.GetComponent<Rigidbody>();
		// The plug starts fixed in place with no gravity and its trigger off, until FromShelf
		// turns physics on.
		itemRigidbody.isKinematic = true;
		itemRigidbody.useGravity = false;

		trigger.enabled = false;
		
		impactAudioSource.clip = impactClip;
	}
	
	void Update () {
		
		if (lookingForPlug && canBePluggedIn) {
			float distance = Vector3.Distance (transform.position, socket.transform.position);
			
			if (distance < 2f) {
				Vector3 targetDirection = socket.transform.position - transform.position ;

		    	Quaternion newRotation= Quaternion.LookRotation(targetDirection);
		    	
		    	transform.rotation= newRotation;
		    	
		    	if (!socketHappy) {
		    		socketHappy = true;
		    		socketAnimator.SetBool("Happy", true);
		    		
		    		socketSad = false;
		    		socketAnimator.SetBool("Sad", false);
		    	}
				
			} else {
				
				if (!socketSad) {
		    		socketSad = true;
		    		socketAnimator.SetBool("Sad", true);
		    		
		    		socketHappy = false;
		    		socketAnimator.SetBool("Happy", false);
		    	}
			}
			
			// This range sits inside the 2-unit range, so the plug is already turned toward the
			// socket when it snaps in.
			if (distance < 0.8f && canBePluggedIn && !gameSystem.thunderstorm && !dogMovement.isJumpingOutWindow && !dogMovement.isGoingToBed) {
				PluggedIn();
			}
		}
		
		if (pluggedIn) {
			
			// A plugged-in head pulled past x = -0.2 yanks the plug out. The plug is pushed toward
			// the head with 10 times their offset, so a 0.5 offset gives a force of 5, and the
			// player's interaction ends.
			if (hairDryerHead.transform.position.x < -0.2f) {
				
				Unplug();
				
				Vector3 pushForce = hairDryerHead.transform.position - transform.position;
				itemRigidbody.AddForce(pushForce * 10);
				
				inputSystem.InputStopInteracting();
			}
		}
	}
	
	public override void FromShelf () {
	
		transform.parent = null;
		transform.localScale = new Vector3(1, 1, 1);
		
		itemRigidbody.isKinematic = false;
		itemRigidbody.useGravity = true;

		collision.enabled = true;
		trigger.enabled = true;

		if (gameSystem.ipadDevice)
		{
			Physics.IgnoreCollision(collision, gameSystem.ipadColliderFrontCenter);
		}
		else
		{
			Physics.IgnoreCollision(collision, gameSystem.iphoneColliderFrontCenter);
		}
	}
	
	public override void OnShelfClick () {
		
	}
	
	public override void OnShelfHold () {
		
		itemRigidbody.AddForce(shelfForce, ForceMode.Impulse);
	
	}

	public override void HoldItem () {
		inputSystem.mouseOffset = mouseOffset;
		inputSystem.holdItemInteraction = false;
		
		hairDryerHeadClass.ResetItem();

		// A pending ResetPlug is cancelled so it cannot overwrite the flags set below.
		StopCoroutine("ResetPlug");
		
		// Grabbing a plugged-in plug pulls it out. Otherwise the socket search and the hint check
		// start.
		if (pluggedIn) {
			Unplug();
		}
		else if (!gameSystem.thunderstorm && !dogMovement.isJumpingOutWindow && !dogMovement.isGoingToBed) {
			lookingForPlug = true;
			canBePluggedIn = true;
			
			hintSystem.StartSocketHintCheck();
		}
	}
	
	public override void ActivateItem (bool clicked) {
		if (pluggedIn) {
			ForceUnplug();
		}
	}
	
	public override void ReleaseItem () {
		lookingForPlug = false;
		// lookingForPlug is false, so Update does not plug in an item that is no longer held.
		canBePluggedIn = true;
		
		itemRigidbody.AddForce(releaseForce);
		itemRigidbody.AddRelativeTorque(releaseTorque);
		
		gameSystem.ResetCurrentActivity(gameObject);
		
		hintSystem.StopSocketHintCheck();
	}
	
	public override void PluggedIn () {
		pluggedIn = true;
		canBePluggedIn = false;
		lookingForPlug = false;

		// The body is made kinematic before it snaps, so physics does not move it off the socket.
		itemRigidbody.isKinematic = true;
		itemRigidbody.useGravity = false;
		
		transform.position = socket.transform.position;
		
		transform.rotation = socket.transform.rotation;
		
		// If the player is still dragging this plug, the input system lets go of it.
		if (inputSystem.grabbedRigidbody == itemRigidbody) {
			inputSystem.InputForceReleaseItem();
		} 
		
		hintSystem.StopSocketHintCheck();
		
		hairDryerHeadClass.PluggedIn();
		
		socketClass.roomTrigger.enabled = false;
		socketClass.PlaySoundEffect();
	}
	
	public override void Unplug () {
		ActivatePhysics();
		
		dogMovement.isScared = false;
		
		// Both flags stay false for the two-second cooldown, so Update cannot plug the item
		// straight back in. ResetPlug restores them.
		canBePluggedIn = false;
		lookingForPlug = false;
		pluggedIn = false;

		hairDryerHead.GetComponent<ItemClass>().Unplug();

		socketSad = false;
		socketAnimator.SetBool("Sad", false);
		    		
		socketHappy = false;
		socketAnimator.SetBool("Happy", false);
		
		socketClass.roomTrigger.enabled = true;
		socketClass.PlaySoundEffect();
		
		StopCoroutine("ResetPlug");
		StartCoroutine("ResetPlug");
	}
	
	IEnumerator ResetPlug () {
		yield return new WaitForSeconds(2);
		canBePluggedIn = true;
		lookingForPlug = true;
	}
	
	public override void ForceUnplug () {
		Unplug();
		
		hairDryerHeadClass.ResetItem();

		// The cooldown that Unplug started is cancelled, so plugging stays off until the next
		// HoldItem.
		StopCoroutine("ResetPlug");

		gameSystem.ResetCurrentActivity(hairDryerHead);
	}
	
	public override void ActivatePhysics () {
		itemRigidbody.isKinematic = false;
		itemRigidbody.useGravity = true;
	}
	
	public override void ResetItem () {
		// A plugged-in plug ignores resets.
		if (!pluggedIn) {
			
			StopCoroutine("ResetPlug");
	
			lookingForPlug = false;
			canBePluggedIn = false;
		
			ActivatePhysics();
			
			hintSystem.StopSocketHintCheck();
		}
	}
	
	void OnCollisionEnter (Collision other) {
		// The impact sound plays only for relative speeds above 3.
		if (other.relativeVelocity.magnitude > 3) {
			PlayAudioImpact();
		}
	}

	void OnTriggerEnter (Collider other) {
		
	}
	
}
