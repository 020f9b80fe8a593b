/*
 * Runs a pirate hat that starts on a shelf, is taken off and thrown as a physics body, can be held
 * and released, and can be put on the dog's head. Putting it on uses a two-stage glide that ends
 * by parenting the hat to a head anchor. A worn hat can be taken off, dropped or destroyed, and a
 * loose hat can enter the funnel or be destroyed by window and recycle triggers. The flags
 * pluggedIn, puttingOn, canBePluggedIn and checkSleeping are shared across handlers and decide
 * which of them act. PutOn starts PluggingIn, which calls PluggedIn. Unplug reverses that and
 * starts ResetPlug, which lets the hat be put on again one second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemPirateHat : ItemClass
{

	/// <summary>
	/// Trigger sphere whose radius is switched to triggerOnHeadRadius in PutOn and back to
	/// triggerDefaultRadius in Unplug and FireFromSausageMachine.
	/// </summary>
	public SphereCollider pirateHatTrigger;
	/// <summary>
	/// The two extra colliders are enabled and disabled together with the base collision collider
	/// in every place that toggles it.
	/// </summary>
	public Collider pirateHatColliderA;
	public Collider pirateHatColliderB;
	public float triggerDefaultRadius;
    public float triggerOnHeadRadius;

    public float dogOffset;
    /// <summary>
    /// Head anchor found by tag in Awake; PluggingIn glides the hat onto it and PluggedIn makes the
    /// hat its child.
    /// </summary>
    public Transform dogPirateHatPosition;
	/// <summary>
	/// True from PutOn until PluggedIn finishes; while set, HoldItem, ReleaseItem, ResetItem and
	/// the trigger handlers leave the hat alone so the placement glide is not interrupted.
	/// </summary>
	public bool puttingOn;


    // Use this for initialization

    protected override void Awake()
    {
        base.Awake();

        // Layer 8 is the resting layer, restored by ReleaseItem, PluggedIn and ResetItem; HoldItem
        // switches to layer 0 while the hat is held.
        gameObject.layer = 8;

        thisItemType = ActivityClass.activityType.piratehat;

        itemRigidbody = gameObject.GetComponent<Rigidbody>();
        // The hat starts on the shelf, so it has no physics until FromShelf turns on gravity and
        // dynamics.
        itemRigidbody.isKinematic = true;
        itemRigidbody.useGravity = false;

        // Reading renderer.material gives this renderer its own material instance, so enabling
        // emission here does not change other objects that share the asset.
        itemMaterial = gameObject.GetComponentInChildren<MeshRenderer>().material;
        itemMaterial.globalIlluminationFlags = MaterialGlobalIlluminationFlags.None;
        itemMaterial.EnableKeyword("_EMISSION");

        onShelf = true;
        // A GameObject tagged PirateHatPosition must exist in the scene, or reading .transform on
        // the null result throws.
        dogPirateHatPosition = GameObject.FindGameObjectWithTag("PirateHatPosition").transform;

        impactAudioSource.clip = impactClip;
    }
    void Update()
    {
        // checkSleeping is set after a throw, release or drop; the first frame the body sleeps,
        // the window-pane check runs once, the flag is cleared and idle resumes.
        if (checkSleeping)
        {
            if (itemRigidbody.IsSleeping())
            {
                if (WindowPaneCheck())
                {
                    gameSystem.ResetCurrentActivity(gameObject);
                    // A pane hit also clears the current activity and sets idleTime to 2 before
                    // idle starts.
                    idleTime = 2f;
                }
                checkSleeping = false;
                StartItemIdle();
            }
        }
    }

    void FixedUpdate()
    {
        if (!pluggedIn)
        {
            // While the player drags this loose hat, it is turned each physics step to face the
            // head anchor.
            if (inputSystem.grabbedRigidbody != null && inputSystem.grabbedRigidbody.gameObject == gameObject)
            {
                Vector3 targetDirection = dogPirateHatPosition.position - itemRigidbody.position;
                Quaternion newRotation = Quaternion.LookRotation(targetDirection);
                // Quaternion.Lerp clamps t to 0..1, so t = 10 acts as 1 and the hat snaps straight
                // to the look rotation every step.
                itemRigidbody.rotation = Quaternion.Lerp(itemRigidbody.rotation, newRotation, 10f);
            }
        }
    }

    public override void FromShelf()
    {
        // The hat is detached from the shelf and set to unit scale in its own space before physics
        // starts.
        transform.parent = null;
        transform.localScale = new Vector3(1f, 1f, 1f);
        itemRigidbody.isKinematic = false;
        itemRigidbody.useGravity = true;
        collision.enabled = true;
        pirateHatColliderA.enabled = true;
        pirateHatColliderB.enabled = true;
        // Only one device's front-centre collider is ignored, chosen by ipadDevice, and all three
        // hat colliders are excluded from it.
        if (gameSystem.ipadDevice)
        {
            Physics.IgnoreCollision(collision, gameSystem.ipadColliderFrontCenter);
            Physics.IgnoreCollision(pirateHatColliderA, gameSystem.ipadColliderFrontCenter);
            Physics.IgnoreCollision(pirateHatColliderB, gameSystem.ipadColliderFrontCenter);
        }
        else
        {
            Physics.IgnoreCollision(collision, gameSystem.iphoneColliderFrontCenter);
            Physics.IgnoreCollision(pirateHatColliderA, gameSystem.iphoneColliderFrontCenter);
            Physics.IgnoreCollision(pirateHatColliderB, gameSystem.iphoneColliderFrontCenter);
        }
        onShelf = false;
        shelfSystem.piratehatOnShelf = false;
        // The shelf hint is cleared before the hat leaves the shelf list, and afterwards the hat
        // is added to the item and look-at lists so the system and the dog can track it.
        if (shelfHinting)
        {
            shelfSystem.ShelfItemHinting(false, itemSlot);
        }
        shelfSystem.RemoveFromShelfItemList(gameObject, itemSlot);

        itemManagementSystem.AddToSingleItemList(gameObject, itemSlot);
        lookAtSystem.AddToLookAtList(gameObject.transform);
        dogLookAt.AddToLookAtList(gameObject.transform);
    }

    public override void OnShelfClick()
    {
        FromShelf();
        shelfSystem.ToggleShelf();
        // Clicking throws the hat off the shelf with an impulse; checkSleeping lets Update restart
        // idle once it lands, and canBePluggedIn stays false until the hat is held.
        itemRigidbody.AddForce(shelfForce, ForceMode.Impulse);
        checkSleeping = true;
        canBePluggedIn = false;
    }

    public override void OnShelfHold()
    {
        // Holding detaches the hat with no impulse and without arming the sleep check.
        FromShelf();
        shelfSystem.ToggleShelf();
    }

    public override void HoldItem()
    {
        // Ignored during the placement glide.
        if (!puttingOn)
        {
            // On-head branch: the hat comes off unless the dog is scared and moving, changing
            // emotion, jumping out the window or going to bed, and the empty block means nothing
            // happens in those cases. canBePluggedIn is not set here; the ResetPlug timer started
            // by Unplug sets it after one second.
            if (pluggedIn && inputSystem.dogInputReady)
            {
                if ((dogMovement.isScared && dogMovement.isMoving) ||
                    dogMovement.hasEmotionChange || dogMovement.isJumpingOutWindow || dogMovement.isGoingToBed) { }
                else
                {
                    Unplug();
                    gameObject.layer = 0;
                    checkSleeping = false;
                    StopItemIdle();
                    // Copies this item's hold offsets and dog hitbox size into inputSystem and
                    // enables the head hitbox that PutOn turns off.
                    inputSystem.mouseOffset = mouseOffset;
                    inputSystem.holdItemInteraction = interactionItem;
                    inputSystem.holdItemOffset = interactionOffset;
                    inputSystem.dogHitbox.height = dogHitboxHeight;
                    inputSystem.dogHitbox.radius = dogHitboxRadius;
                    inputSystem.dogHeadHitbox.enabled = true;
                    // The dog looks at the hat only when no status flag blocks it and its emotion
                    // is excited, veryHappy, normal or tired.
                    if (inputSystem.dogInputReady && !dogMovement.hasActivity && !dogMovement.hasEmotionChange && !dogMovement.isVerySad
                        && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
                    {
                        if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy ||
                            EmotionClass.currentEmotionType == EmotionClass.emotion.normal || EmotionClass.currentEmotionType == EmotionClass.emotion.tired)
                        {
                            dogLookAt.AddToLookAtList(gameObject.transform);
                            dogLookAt.SetNewLookAtTarget(gameObject.transform);
                        }
                    }
                }
            }
            else if (!pluggedIn)
            {
                gameObject.layer = 0;
                canBePluggedIn = true;
                checkSleeping = false;
                StopItemIdle();
                inputSystem.mouseOffset = mouseOffset;
                inputSystem.holdItemInteraction = interactionItem;
                inputSystem.holdItemOffset = interactionOffset;
                inputSystem.dogHitbox.height = dogHitboxHeight;
                inputSystem.dogHitbox.radius = dogHitboxRadius;
                inputSystem.dogHeadHitbox.enabled = true;
                if (inputSystem.dogInputReady && !dogMovement.hasActivity && !dogMovement.hasEmotionChange && !dogMovement.isVerySad
                    && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
                {
                    if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy ||
                        EmotionClass.currentEmotionType == EmotionClass.emotion.normal || EmotionClass.currentEmotionType == EmotionClass.emotion.tired)
                    {
                        dogLookAt.AddToLookAtList(gameObject.transform);
                        dogLookAt.SetNewLookAtTarget(gameObject.transform);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tap reaction for a loose hat. Excited or very happy dogs look, stop, and either turn to the
    /// camera or bark depending on CheckAngle with a 90 degree limit; other allowed states end in a
    /// refusal.
    /// </summary>
    public override void ActivateItem(bool clicked)
    {
        if (!pluggedIn)
        {
            if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
            {
                if (clicked)
                {
                    ActivateFlash();
                }
                if (!dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt)
                {
                    if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy)
                    {
                        dogLookAt.SetNewLookAtTarget(gameObject.transform);
                        dogMovement.ResetDog();
                        dogMovement.StopMoving();
                        bool angleCheck = dogMovement.CheckAngle(Camera.main.transform.position, 90f);
                        if (angleCheck)
                        {
                            dogMovement.TurnTowardsCamera();
                        }
                        else
                        {
                            dogAnimation.ReactionBarkRandom();
                        }
                    }
                    else if (EmotionClass.currentEmotionType == EmotionClass.emotion.angry && !dogMovement.hasActivity ||
                        EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry && !dogMovement.hasActivity)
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
                else
                {
                    dogAnimation.ReactionRefuse();
                }
            }
            // ResetItem runs whether or not the dog reacted, as long as the hat is not worn.
            ResetItem();
        }
    }

    public override void ReleaseItem()
    {
        if (!pluggedIn && !puttingOn)
        {
            gameObject.layer = 8;
            checkSleeping = true;
            canBePluggedIn = false;
            // releaseForce is scaled by the value inputSystem returns, and torque is random per
            // axis within ±releaseTorque; for example releaseTorque.x = 20 gives an x torque
            // between -20 and 20.
            float inputPressure = inputSystem.MyInputPressure(0.5f, 0.5f, 3f);
            itemRigidbody.AddForce(releaseForce * inputPressure);
            itemRigidbody.AddRelativeTorque(Random.Range(-releaseTorque.x, releaseTorque.x), Random.Range(-releaseTorque.y, releaseTorque.y), Random.Range(-releaseTorque.z, releaseTorque.z));
            gameSystem.ResetCurrentActivity(gameObject);
            // Cancels any pending ResetPlug so a timer from an earlier unplug cannot set
            // canBePluggedIn back to true while the hat is in flight.
            StopCoroutine("ResetPlug");
        }
    }

    public override void PutOn(bool released)
    {
        // Decides whether the dog accepts the hat, and nothing happens unless input is ready and
        // no blocking status is set. Emotions not listed below, such as veryAngry, leave the state
        // unchanged.
        if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isJumpingOutWindow && !dogMovement.isGoingToBed && !dogMovement.hasStick)
        {
            // A refusal stops and restarts ResetPlug so only one timer runs, and it reopens
            // plugging one second later.
            if (dogMovement.isVerySad || dogMovement.isHurt || (dogMovement.isScared && !dogMovement.isMoving))
            {
                canBePluggedIn = false;
                dogAnimation.ReactionRefuse();
                StopCoroutine("ResetPlug");
                StartCoroutine("ResetPlug");
            }
            else if (dogMovement.isScared && dogMovement.isMoving) { }
            else if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy ||
                EmotionClass.currentEmotionType == EmotionClass.emotion.normal)
            {
                if (dogMovement.isReacting)
                {
                    dogAnimation.CancelReaction();
                }
                // Acceptance claims the current activity, freezes the hat's physics, enlarges the
                // trigger, hides the head hitbox and takes the hat off the item and look-at lists;
                // Unplug undoes each of these.
                gameSystem.SetCurrentActivity(gameObject);
                dogLookAt.AddToLookAtList(gameObject.transform);
                dogLookAt.SetNewLookAtTarget(gameObject.transform);
                dogMovement.StopMoving();
                checkSleeping = false;
                canBePluggedIn = false;
                puttingOn = true;
                itemRigidbody.isKinematic = true;
                itemRigidbody.useGravity = false;
				pirateHatTrigger.radius = triggerOnHeadRadius;
                inputSystem.dogHeadHitbox.enabled = false;
                itemManagementSystem.RemoveFromSingleItemList(gameObject, itemSlot);
                RemoveFromLookAtList();
                dogAnimation.PlayWithItem();
                // ResetPlug must be stopped first, because during the glide pluggedIn is still
                // false and the timer would set canBePluggedIn to true.
                StopCoroutine("ResetPlug");
                StartCoroutine("PluggingIn");
            }
            else if (EmotionClass.currentEmotionType == EmotionClass.emotion.sad || EmotionClass.currentEmotionType == EmotionClass.emotion.tired ||
                     EmotionClass.currentEmotionType == EmotionClass.emotion.angry)
            {
                canBePluggedIn = false;
                StopCoroutine("ResetPlug");
                StartCoroutine("ResetPlug");
                bool angleCheck = dogMovement.CheckAngle(Camera.main.transform.position, 90f);
                if (!angleCheck)
                {
                    dogMovement.ResetDog();
                    dogMovement.StopMoving();
                    dogAnimation.ReactionRefuse();
                }
            }
        }
    }

    /// <summary>
    /// Glides in two stages, first to a point 0.5 units above the anchor and then down onto it.
    /// Each stage lerps from the current position with a fraction equal to elapsed seconds divided
    /// by that stage's starting distance, so for a distance of 2 the fraction is 0.25 after 0.5 s
    /// and the hat snaps once it reaches 1.
    /// </summary>
    IEnumerator PluggingIn()
    {
		float placeHatStartTime = Time.time;
		// The loop runs only while the distance is over 0.05, so a loop that runs always has a
		// non-zero divisor.
		float placeHatDistance = Vector3.Distance(transform.position, dogPirateHatPosition.position + new Vector3(0,0.5f,0));

        itemRigidbody.isKinematic = true;
        itemRigidbody.useGravity = false;

        while (Vector3.Distance(transform.position, dogPirateHatPosition.position + new Vector3(0, 0.5f, 0)) > 0.05f)
        {
			float distanceCovered = (Time.time - placeHatStartTime) * 1f;
			float fracJourney = distanceCovered / placeHatDistance;
			transform.position = Vector3.Lerp(transform.position, dogPirateHatPosition.position + new Vector3(0, 0.5f, 0), fracJourney);
			transform.rotation = Quaternion.Lerp(transform.rotation, dogPirateHatPosition.rotation, fracJourney);
			yield return null;
		}

		// The second stage reuses the first stage's start time, so its fraction does not start at
		// zero: if stage one took 0.3 s and the drop is 0.5, it starts at 0.6.
		placeHatDistance = Vector3.Distance(transform.position, dogPirateHatPosition.position);
		while (Vector3.Distance(transform.position, dogPirateHatPosition.position) > 0.05f)
		{
			float distanceCovered = (Time.time - placeHatStartTime) * 1f;
			float fracJourney = distanceCovered / placeHatDistance;
			transform.position = Vector3.Lerp(transform.position, dogPirateHatPosition.position, fracJourney);
			transform.rotation = Quaternion.Lerp(transform.rotation, dogPirateHatPosition.rotation, fracJourney);
			yield return null;
		}

		// Plugged The Hat in
		PluggedIn();

        yield return null;
    }

    public override void PluggedIn()
    {
        // Parenting with zero local offset and rotation makes the hat follow the head from now on.
        transform.parent = dogPirateHatPosition;
        transform.localPosition = new Vector3(0, 0, 0);
        transform.localRotation = Quaternion.identity;
        itemRigidbody.isKinematic = true;
        itemRigidbody.useGravity = false;
        pluggedIn = true;
        dogMovement.DogHasHat(true, gameObject);
        // Animator layer 8 is weighted fully while the hat is worn and set back to 0 in Unplug and
        // DestroyItem.
        dogAnimator.SetLayerWeight(8, 1f);
        soundSystem.PlayInputAttachSound();
        gameObject.layer = 8;
		// puttingOn is cleared last, after the hat is fully attached, so the guarded handlers are
		// blocked until then.
		puttingOn = false;
    }

    /// <summary>
    /// Reverses PutOn and PluggedIn: the hat goes back on the lists, is detached, gets physics and
    /// the default trigger radius, the head hitbox is shown again and the animator layer is
    /// cleared.
    /// </summary>
    public override void Unplug()
    {
        dogMovement.StopMoving();
        itemManagementSystem.AddToSingleItemList(gameObject, itemSlot);
        lookAtSystem.AddToLookAtList(gameObject.transform);
        dogLookAt.AddToLookAtList(gameObject.transform);
        transform.parent = null;
        ActivatePhysics();
		pirateHatTrigger.radius = triggerDefaultRadius;
		pluggedIn = false;
        dogMovement.DogHasHat(false, null);
        inputSystem.dogHeadHitbox.enabled = true;
        dogAnimator.SetLayerWeight(8, 0f);
        // Restarting the timer means canBePluggedIn becomes true one second after the last unplug,
        // unless the hat is worn again by then.
        StopCoroutine("ResetPlug");
        StartCoroutine("ResetPlug");
    }

    /// <summary>
    /// Always started and stopped by name, because StopCoroutine with a string only stops
    /// coroutines that were started with a string.
    /// </summary>
    IEnumerator ResetPlug()
    {
        yield return new WaitForSeconds(1f);
        if (!pluggedIn)
        {
            canBePluggedIn = true;
        }
    }

    public override void DropHat(Vector3 offset, float force)
    {
        Unplug();
        // The force is applied in the hat's local axes; for example offset (0,1,0) with force 50
        // pushes 50 units along the hat's own up.
        itemRigidbody.AddRelativeForce(offset * force);
        checkSleeping = true;
    }

    public override void ReturnToShelf()
    {
        gameSystem.ResetCurrentActivity(gameObject);
        // Every collider, including the trigger, is disabled and the body made kinematic before
        // the shelf-return coroutine moves the hat.
        collision.enabled = false;
		pirateHatColliderA.enabled = false;
		pirateHatColliderB.enabled = false;
		pirateHatTrigger.enabled = false;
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
        base.FunnelEnter();
        // All colliders are disabled so nothing else can hit or trigger the hat while EnterFunnel
        // moves it.
        collision.enabled = false;
        pirateHatColliderA.enabled = false;
        pirateHatColliderB.enabled = false;
        pirateHatTrigger.enabled = false;
        StartCoroutine("EnterFunnel");
    }

    /// <summary>
    /// Pulls the hat to funnelTop (within 0.2) and then into the funnel (within 0.05), raising
    /// speed by 0.1 and then 0.05 each frame so it accelerates. For example, with speed 1, elapsed
    /// 0.5 s and distance 2, the speed becomes 1.1 and the fraction is 0.55 / 2 = 0.275.
    /// </summary>
    IEnumerator EnterFunnel()
    {
        while (Vector3.Distance(transform.position, funnelTop.position) > 0.2f)
        {
            funnelSpeed = funnelSpeed + 0.1f;
            float distanceCovered = (Time.time - funnelStartTime) * funnelSpeed;
            float fracJourney = distanceCovered / funnelDistance;
            transform.position = Vector3.Lerp(transform.position, funnelTop.position, fracJourney);
            //rotate
            Vector3 direction = transform.position - funnelTop.position;
            Quaternion funnelRotation = Quaternion.LookRotation(direction, Vector3.up);
            transform.rotation = Quaternion.Lerp(transform.rotation, funnelRotation, 0.2f);
            yield return null;
        }

        // The second stage measures its own distance but keeps the original start time.
        funnelDistance = Vector3.Distance(transform.position, funnel.position);

        while (Vector3.Distance(transform.position, funnel.position) > 0.05f)
        {
            funnelSpeed = funnelSpeed + 0.05f;
            float distanceCovered = (Time.time - funnelStartTime) * funnelSpeed;
            float fracJourney = distanceCovered / funnelDistance;
            transform.position = Vector3.Lerp(transform.position, funnel.position, fracJourney);
            // The reload request is sent once, on the first frame the fraction passes 0.25, and
            // then the flag is cleared.
            if (fracJourney > 0.25f && funnelReload)
            {
                sausageMachineClass.FunnelReloadSpecial(thisItemType);
                funnelReload = false;
            }
            //rotate
            Vector3 direction = transform.position - funnel.position;
            Quaternion funnelRotation = Quaternion.LookRotation(direction, Vector3.up);
            transform.rotation = Quaternion.Lerp(transform.rotation, funnelRotation, 0.3f);
            // The scale factor also grows each frame, so the shrink toward funnelTargetScale
            // speeds up and snaps once the factor reaches 1.
            funnelScaleSpeed = funnelScaleSpeed + 0.01f;
            funnelScale = Mathf.Lerp(funnelScale, funnelTargetScale, funnelScaleSpeed);
            transform.localScale = new Vector3(funnelScale, funnelScale, funnelScale);
            yield return null;
        }
        // The hat is destroyed once it reaches the funnel, which ends its time in the scene.
        DestroyItem();
        yield return null;
    }

    /// <summary>
    /// Re-spawns the hat from the machine as a loose physics body with the same device collision
    /// exclusions as FromShelf, then launches it by arm.
    /// </summary>
    public override void FireFromSausageMachine(int arm)
    {
        transform.parent = null;
        transform.localScale = new Vector3(1f, 1f, 1f);
        itemManagementSystem.AddToSingleItemList(gameObject, itemSlot);
        lookAtSystem.AddToLookAtList(gameObject.transform);
        dogLookAt.AddToLookAtList(gameObject.transform);
        ActivatePhysics();
        collision.enabled = true;
        pirateHatColliderA.enabled = true;
        pirateHatColliderB.enabled = true;
        pirateHatTrigger.radius = triggerDefaultRadius;
        if (gameSystem.ipadDevice)
        {
            Physics.IgnoreCollision(collision, gameSystem.ipadColliderFrontCenter);
            Physics.IgnoreCollision(pirateHatColliderA, gameSystem.ipadColliderFrontCenter);
            Physics.IgnoreCollision(pirateHatColliderB, gameSystem.ipadColliderFrontCenter);
        }
        else
        {
            Physics.IgnoreCollision(collision, gameSystem.iphoneColliderFrontCenter);
            Physics.IgnoreCollision(pirateHatColliderA, gameSystem.iphoneColliderFrontCenter);
            Physics.IgnoreCollision(pirateHatColliderB, gameSystem.iphoneColliderFrontCenter);
        }
        checkSleeping = true;
        onShelf = false;
		// Arm 0 pushes between -50 and -150 on x and -150 and -250 on z, while arm 1 pushes
		// between -15 and 5 on x and -50 and -200 on z. Both push between 100 and 150 upward. Any
		// other arm value adds no force or torque.
		if (arm == 0)
		{
			itemRigidbody.AddForce(Random.Range(-50f, -150f), Random.Range(100f, 150f), Random.Range(-150f, -250f));
			itemRigidbody.AddTorque(Random.Range(-50f, 50f), Random.Range(-50f, 50f), Random.Range(-50f, 50f));
		}
		else if (arm == 1){
			itemRigidbody.AddForce(Random.Range(-15f, 5f), Random.Range(100f, 150f), Random.Range(-50f, -200f));
			itemRigidbody.AddTorque(Random.Range(-50f, 50f), Random.Range(-50f, 50f), Random.Range(-50f, 50f));
		}
        if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy ||
            EmotionClass.currentEmotionType == EmotionClass.emotion.normal || EmotionClass.currentEmotionType == EmotionClass.emotion.tired)
        {
            if (inputSystem.dogInputReady && !dogMovement.hasActivity && !dogMovement.hasEmotionChange && !dogMovement.isVerySad
                && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
            {
                dogLookAt.AddToLookAtList(gameObject.transform);
                dogLookAt.SetNewLookAtTarget(gameObject.transform);
            }
        }
    }

    public override void DestroyItem()
    {
        // The activity, look-at lists, animator layer and item list are all cleared before
        // Destroy, so no system keeps a reference to the removed object.
        gameSystem.ResetCurrentActivity(gameObject);
        RemoveFromLookAtList();
        dogAnimator.SetLayerWeight(8, 0f);
        itemManagementSystem.RemoveFromSingleItemList(gameObject, itemSlot);
        Destroy(gameObject);
    }

    public override void ResetItem()
    {
        // Skipped while the hat is entering the funnel, worn or being put on, so it cannot turn
        // physics back on during those scripted moves.
        if (!enterFunnel && !pluggedIn && !puttingOn)
        {
            gameObject.layer = 8;
            StopItemIdle();
            ActivatePhysics();
            checkSleeping = true;
        }
    }

    void OnCollisionEnter(Collision other)
    {
        if (pluggedIn) { }
        else
        {
            // Impact sound plays only for a relative speed above 1; a hit at 0.8 is silent, and a
            // worn hat never plays it.
            if (other.relativeVelocity.magnitude > 1)
            {
                PlayAudioImpact();
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // A loose hat that reaches a window is always destroyed. An excited or very happy,
        // unblocked dog also laughs when CheckAngle toward thunderStormAim is false.
        if (other.tag == "Window" && !pluggedIn && !puttingOn)
        {
            if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy)
            {
                if (inputSystem.dogInputReady && !dogMovement.hasActivity && !dogMovement.hasEmotionChange && !dogMovement.isVerySad
                && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
                {
                    RemoveFromLookAtList();
                    bool angleCheck = dogMovement.CheckAngle(gameSystem.thunderStormAim.position, 90f);
                    if (!angleCheck)
                    {
                        dogMovement.StopMoving();
                        dogMovement.ResetDog();
                        dogAnimation.ReactionLaughRandom();
                    }
                }
            }
            DestroyItem();
        }
        // The enterFunnel guard keeps the funnel sequence from starting twice.
        if (other.tag == "Funnel" && !enterFunnel && !pluggedIn && !puttingOn)
        {
            FunnelEnter();
        }
        if (other.tag == "Recycle" && !pluggedIn && !puttingOn)
        {
            DestroyItem();
        }
    }
}
