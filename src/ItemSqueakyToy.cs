using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Squeaky toy item. Each callback reads the dog's mood on the spot to decide whether the dog
/// follows, turns, plays or refuses. Every branch that makes this the current activity also adds
/// the toy to the dog's look-at list and targets it.
/// </summary>
public class ItemSqueakyToy : ItemClass
{
    //Set in Inspector
    public Animator squeakyToyAnimator;
    public CapsuleCollider squeakyToyTrigger;
    public Collider squeakyToyColliderA;
    public float dogOffset; //Offset for dog facing Item, and run to target
    private bool isOutside; //For checking if Item has left through the window
    public bool isHolding; //Player holding ball in this current frame
    public Transform dogMouth;
    private Transform windowJumpOutPosition; //Get reference
    public AudioSource squeakyToyAudioSource;
    public ParticleSystem impactParticle;
    public TrailRenderer speedTrailParticle;
    public ParticleSystem particleA, particleB;

    /// <summary>
    /// The Rigidbody starts kinematic with no gravity, so the toy stays put on the shelf until
    /// FromShelf or ActivatePhysics turns physics on.
    /// </summary>
    protected override void Awake()
    {
        base.Awake(); 
        thisItemType = ActivityClass.activityType.squeakytoy; //Set type enumerator
        itemRigidbody = gameObject.GetComponent<Rigidbody>(); //Set reference to component
        itemRigidbody.isKinematic = true;
        itemRigidbody.useGravity = false;
        // GameObject.Find runs once here and throws if the named object is missing from the scene.
        // Every instance shares the same mouth and window transforms.
        dogMouth = GameObject.Find("SqueakyToyMouthPosition").transform; //Find position for dog mouth to attach Item to
        windowJumpOutPosition = GameObject.Find ("WindowJumpOut").transform;
        impactAudioSource.clip = impactClip;

        // The impact particle is moved out of the toy's hierarchy so it can play at a contact
        // point and outlive the toy. That is why DestroyItem destroys it separately.
        impactParticle.transform.parent = effectsFolder;
        onShelf = true; //Set Item to be clickable
                // Reading .material gives this renderer its own material instance, so enabling
                // emission here does not light up other toys.
                itemMaterial = this.gameObject.GetComponentInChildren<SkinnedMeshRenderer>().material; //Set reference to component
        itemMaterial.EnableKeyword("_EMISSION");
    }

    /// <summary>
    /// Each physics step while checkSleeping is set, this watches for a slow roll near the floor
    /// and then for the body coming to rest. It is skipped once the toy is heading down the funnel.
    /// </summary>
    void FixedUpdate()
    {
        if (checkSleeping && enterFunnel == false) //If active, Check if no movement to stop item
        {
            if (gameSystem.currentActivity == this.gameObject)
            {
                // A speed strictly between 0.1 and 0.2, below a height of 0.3, counts as the toy
                // crawling along the ground. It re-activates itself as if the dog were meant to
                // notice it. This can happen on several consecutive steps until ActivateItem
                // clears checkSleeping.
                if (itemRigidbody.velocity.magnitude > 0.1f)
                {
                    if (itemRigidbody.velocity.magnitude < 0.2f)
                    {
                        if (transform.position.y < 0.3f)
                        {
                            ActivateItem(false); //Squeaky the squeak toy along ground
                        }
                    }
                }
            }

            // IsSleeping only turns true after physics has let the body settle, so this branch
            // runs once per throw and then turns checking off.
            if (itemRigidbody.IsSleeping()) //At rest
            {
                // A toy that settled on a window pane releases the current activity, and idleTime
                // is set so it can be picked up again quickly.
                if (WindowPaneCheck()) //Check if item is resting on a window pane
                {
                    gameSystem.ResetCurrentActivity(this.gameObject); 
                    idleTime = 2; //Reset this item so it can be activated again easily
                }

                checkSleeping = false; //Stop Checking
                canHitDog = false; //Make Item unable to hit the Dog
                speedTrailParticle.enabled = false;
                StartItemIdle(); //Turn on Glow
            }
        }
    }

    /// <summary>
    /// Shared set-up for both shelf entry points. It turns physics and colliders on, widens the
    /// trigger and moves the toy from the shelf list to the single item list.
    /// </summary>
    public override void FromShelf()
    {
        transform.parent = null; //Detach Item from shelf
        collision.enabled = true;
        squeakyToyColliderA.enabled = true;
        itemRigidbody.isKinematic = false; //Activate Physics
        itemRigidbody.useGravity = true;
        // The trigger radius is set to 0.5 on leaving the shelf. FireFromSausageMachine sets the
        // same value.
        squeakyToyTrigger.radius = 0.5f;
        onShelf = false; //Deactivate
        shelfSystem.squeakyToyOnShelf = false; //Set shelf status relative to item

        if (shelfHinting)
        {
            shelfSystem.ShelfItemHinting(false, itemSlot); //Turn off shelf hint effect
        }
        
        shelfSystem.RemoveFromShelfItemList(this.gameObject, itemSlot); //Remove item from shelf list
        itemManagementSystem.AddToSingleItemList(this.gameObject, itemSlot); //Add to single item list
        lookAtSystem.AddToLookAtList(this.gameObject.transform); //Everyone can see this
        dogLookAt.AddToLookAtList(this.gameObject.transform); //The dog can definitely see this item
    }

    /// <summary>
    /// A click pops the toy out with shelfForce and arms it to hit the dog and to be watched for
    /// rest.
    /// </summary>
    public override void OnShelfClick() //When Item is selected from the shelf
    {
        FromShelf();
        shelfSystem.ToggleShelf();
        itemRigidbody.AddForce(shelfForce); //Pop Item out from shelf
        canHitDog = true;
        checkSleeping = true;
        speedTrailParticle.enabled = true;
        isHolding = false;

        // This same readiness guard appears in most callbacks. If any blocking dog state is set,
        // the toy still moves but the dog ignores it.
        if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick) //Only do this if dog is ready to accept input
        {
            if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || EmotionClass.currentEmotionType == EmotionClass.emotion.happy)
            {
                if (dogMovement.isReacting == true) //If dog was reacting before, cancel
                {
                    dogAnimation.CancelReaction();
                }

                gameSystem.SetCurrentActivity(this.gameObject); 
                dogLookAt.AddToLookAtList(this.gameObject.transform);
                dogLookAt.SetNewLookAtTarget(this.gameObject.transform);

                // A merely happy dog is pushed to full happiness with sad and angry cleared before
                // following. Otherwise the emotion check could pull it away right after.
                if (EmotionClass.currentEmotionType == EmotionClass.emotion.happy) //Player was being ignored and so happy meter was set to 0, but is excited by the presence of this item
                {
                    dogMovement.StopMoving(); //Stop everything
                    EmotionSystem.happyMeter = 1f; //Based on Emotion System from original game
                    EmotionSystem.sadMeter = 0f;
                    EmotionSystem.angryMeter = 0f;
                    dogAnimation.SetAnimatorEmotionValues();
                    emotionSystem.CheckForEmotionChange();
                }

                // The dog follows the toy's transform using this item's offsets. ReturnToShelf and
                // the window trigger check this same followTransform before they clear it.
                dogMovement.isFollowing = true;
                dogMovement.followOffset = followOffset;
                dogMovement.followMoveOffset = followMoveOffset;
                dogMovement.followTransform = this.gameObject.transform;
            }

            else if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired)
            {
                dogLookAt.AddToLookAtList(this.gameObject.transform);
                dogLookAt.SetNewLookAtTarget(this.gameObject.transform);
            }
        }
    }

    /// <summary>
    /// Holding on the shelf only makes the dog turn toward the toy or get ready. It does not make
    /// the toy the current activity.
    /// </summary>
    public override void OnShelfHold() //Called when holding click on the item in the shelf
    {
        FromShelf();
        shelfSystem.ToggleShelf();

        if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick) //Only do this if dog is ready to accept input
        {
            if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy) //Dog is happy enough to be interested in this item
            {
                dogMovement.ResetDog();
                dogMovement.StopMoving();

                    // CheckAngle returns true when the dog needs to turn. The target height is set
                    // to 0 so the turn stays on the floor plane.
                    bool isLookingAway = dogMovement.CheckAngle(this.gameObject.transform.position, 90f); //Check angle to the item
                    if (isLookingAway == true) //Not facing the item, needs to turn
                    {
                        Vector3 lookTargetPosition = this.gameObject.transform.position;
                        lookTargetPosition.y = 0f;
                        dogMovement.TurnTowards(lookTargetPosition);
                    }

                    else if (isLookingAway == false) //Already facing the item
                    {
                        dogAnimation.ReactionReadyRandom(); //React with a Ready Emotion!
                    }
            }
        }
    }

    /// <summary>
    /// HoldItem is called while the toy is held, not only once. Everything outside the isHolding
    /// block repeats on each call.
    /// </summary>
    public override void HoldItem() //Called when held by the player
    {
        inputSystem.mouseOffset = mouseOffset;
        inputSystem.holdItemInteraction = false; //When dog can start looking away from window, stop interaction
        canHitDog = false;
        checkSleeping = false;
        speedTrailParticle.enabled = false;
        StopItemIdle();
        ActivatePhysics();

        if (!isHolding) //Do this once only to make the item look at the camera
        {
            // Adding an offset and then taking the position away leaves just (0, 0.5, -2). The toy
            // faces that fixed direction, whatever its position.
            Vector3 direction = transform.position + new Vector3(0, 0.5f, -2) - transform.position;
            transform.rotation = Quaternion.LookRotation(direction);
            isHolding = true;
        }

        if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick) //Only do this if dog is ready to accept input
        {
            if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy) //Dog is happy enough to be interested in this item
            {
                gameSystem.SetCurrentActivity(this.gameObject);
                dogLookAt.AddToLookAtList(this.gameObject.transform);
                dogLookAt.SetNewLookAtTarget(this.gameObject.transform);
            }

            else if (EmotionClass.currentEmotionType == EmotionClass.emotion.happy || EmotionClass.currentEmotionType == EmotionClass.emotion.tired) //Dog is not really interested in this item, but acknowledges its there
            {
                dogLookAt.AddToLookAtList(this.gameObject.transform);
                dogLookAt.SetNewLookAtTarget(this.gameObject.transform);
            }
        }
    }

    /// <summary>
    /// This is the main mood switch for a toy that has been thrown, has landed or was clicked. In
    /// every branch where the dog ignores the toy, the toy is reset so it can be used again.
    /// </summary>
    public override void ActivateItem(bool clicked) //Interact with item - throw to ground, throw out the window, drop back to shelf(?)
    {
        if (clicked == true)
        {
            ActivateFlash();
        }

        // A toy on the window pane is only reset; the dog readiness checks below run otherwise, as
        // in the football.
        if (WindowPaneCheck() == true) //Check if item is resting on a window pane
        {
            if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy) //Dog might be interested 
            {
                bool isLookingAway = dogMovement.CheckAngle(Camera.main.transform.position, 90f); //Check angle to the camera
                if (isLookingAway == false) //Already facing the camera
                {
                    dogMovement.ResetDog();
                    dogMovement.StopMoving();
                            dogAnimation.ReactionBarkRandom(); //Refuse - quick reaction            
                }
            }

            ResetItem(); //And break
        }

                // This guard leaves out isVerySad and isScared, unlike the other callbacks. Those
                // two states are caught by the inner check, which makes the dog refuse instead of
                // silently resetting.
                else if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick) //Only do this if dog is ready to accept input
        {
            if (!dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt) //Dog is not upset or hurt
                    {
                if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || EmotionClass.currentEmotionType == EmotionClass.emotion.happy) //Dog is happy enough to be interested in this item
                {
                    if (dogMovement.isReacting == true) //If dog was reacting before, cancel
                    {
                        dogAnimation.CancelReaction();
                    }
                
                    gameSystem.SetCurrentActivity(this.gameObject);
                    dogLookAt.AddToLookAtList(this.gameObject.transform);
                    dogLookAt.SetNewLookAtTarget(this.gameObject.transform);

                    if (EmotionClass.currentEmotionType == EmotionClass.emotion.happy) //Player was being ignored and so happy meter was set to 0, but is excited by the presence of this item
                    {
                        dogMovement.StopMoving(); //Stop everything
                        EmotionSystem.happyMeter = 1f; //Based on Emotion System from original game
                        EmotionSystem.sadMeter = 0f;
                        EmotionSystem.angryMeter = 0f;
                        dogAnimation.SetAnimatorEmotionValues();
                        emotionSystem.CheckForEmotionChange();
                    }

                    checkSleeping = false; //Stop Checking
                    StopItemIdle(); //Turn off Glow
                    speedTrailParticle.enabled = false;

                    // A toy thrown high while still armed, or moving faster than 0.8, is treated
                    // as play. It is frozen at floor height 0.14 and turned to face the dog, so
                    // the reaction and approach use a fixed point.
                    if ((canHitDog == true && transform.position.y > 0.3f) || itemRigidbody.velocity.magnitude > 0.8f) //Detect if item is hit with the intent to play
                    {
                        itemRigidbody.isKinematic = true;
                        itemRigidbody.useGravity = false;
                        gameObject.transform.position = new Vector3(gameObject.transform.position.x, 0.14f, gameObject.transform.position.z);
                        Vector3 direction = dog.transform.position - transform.position;
                        Quaternion rotationA = Quaternion.LookRotation(direction);
                        transform.rotation = rotationA;
                        canHitDog = false;
                    }

                                // The distance is measured after any snap above, so it uses the
                                // frozen position.
                                float distance = Vector3.Distance(gameObject.transform.position, dog.transform.position); //Check the distance between dog and object
                    if (distance < dogOffset) //Closer than offset
                    {
                        bool isLookingAway = dogMovement.CheckAngle(this.gameObject.transform.position, 45f); //Check angle to the item
                        if (isLookingAway == true) //Turn on the spot to face the item
                        {
                            Vector3 lookTargetPosition = this.gameObject.transform.position;
                            lookTargetPosition.y = 0f;
                            dogMovement.TurnOnSpot(lookTargetPosition);
                        }

                        else if (isLookingAway == false) //Facing item, allow a reaction animation
                        {
                            dogAnimation.PlayWithItem();
                        }
                    }

                                else if (distance >= dogOffset) //Too far away
                    {
                                    // The destination is dogOffset short of the toy, along the
                                    // line from the dog. Example: toy 5 units from the dog with
                                    // dogOffset 1 gives a point 1 unit before the toy.
                                    // ClampMagnitude only shortens, so at exactly dogOffset the
                                    // point is the dog's own position.
                                    Vector3 direction = gameObject.transform.position - dog.transform.position; //Calculate direction
                        Vector3 desiredLocation = gameObject.transform.position - Vector3.ClampMagnitude(direction, dogOffset); //Get vector from target point using direction and offset
                        desiredLocation.y = 0f;
                        dogMovement.NewDestination(desiredLocation);
                        dogMovement.activatedItemPosition = this.gameObject.transform.position;
                        dogMovement.activatedItemPosition.y = 0f;
                        dogMovement.activatedItemOffset = dogOffset;
                    }
                }


                else if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired || EmotionClass.currentEmotionType == EmotionClass.emotion.sad) //Dog doesn't care about this item right now
                        {
                    dogMovement.ResetDog();
                    dogMovement.StopMoving();
                            dogAnimation.ReactionRefuse(); //Refuse - quick reaction            
                    ResetItem(); //And break
                   }

                else if (EmotionClass.currentEmotionType == EmotionClass.emotion.angry || EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry) //Dog is angry but still reacts to this item
                {
                    if (dogMovement.isReacting == true) //If dog was reacting before, cancel
                    {
                        dogAnimation.CancelReaction();
                    }
                
                    gameSystem.SetCurrentActivity(this.gameObject);
                    dogLookAt.AddToLookAtList(this.gameObject.transform);
                    dogLookAt.SetNewLookAtTarget(this.gameObject.transform);

                    checkSleeping = false; //Stop Checking
                    StopItemIdle(); //Turn off Glow
                    speedTrailParticle.enabled = false;

                    if ((canHitDog == true && transform.position.y > 0.3f) || itemRigidbody.velocity.magnitude > 0.8f) //Detect if item is hit with the intent to play
                    {
                        itemRigidbody.isKinematic = true;
                        itemRigidbody.useGravity = false;
                        gameObject.transform.position = new Vector3(gameObject.transform.position.x, 0.14f, gameObject.transform.position.z);
                        Vector3 direction = dog.transform.position - transform.position;
                        Quaternion rotationA = Quaternion.LookRotation(direction);
                        transform.rotation = rotationA;
                        canHitDog = false;
                    }

                    float distance = Vector3.Distance(gameObject.transform.position, dog.transform.position); //Check the distance between dog and object
                    if (distance < dogOffset) //Closer than offset
                    {
                        bool isLookingAway = dogMovement.CheckAngle(this.gameObject.transform.position, 45f); //Check angle to the item
                        if (isLookingAway == true) //Turn on the spot to face the item
                        {
                            Vector3 lookTargetPosition = this.gameObject.transform.position;
                            lookTargetPosition.y = 0f;
                            dogMovement.TurnOnSpot(lookTargetPosition);
                        }
                        else if (isLookingAway == false) //Facing item, allow a reaction animation
                        {
                            dogAnimation.PlayWithItem();
                        }
                    }

                    else if (distance >= dogOffset) //Too far away
                    {
                        Vector3 direction = gameObject.transform.position - dog.transform.position; //Calculate direction
                        Vector3 desiredLocation = gameObject.transform.position - Vector3.ClampMagnitude(direction, dogOffset); //Get vector from target point using direction and offset
                        desiredLocation.y = 0f;
                        dogMovement.NewDestination(desiredLocation);
                        dogMovement.activatedItemPosition = this.gameObject.transform.position;
                        dogMovement.activatedItemPosition.y = 0f;
                        dogMovement.activatedItemOffset = dogOffset;
                    }
             }
                }

            else //Dog is upset or hurt and ignores this item for now
            {
                dogMovement.ResetDog();
                dogMovement.StopMoving();
                dogAnimation.ReactionRefuse(); //Refuse - quick reaction
                ResetItem(); //And break
            }
                        }

                        else //Dog is not ready to accept input
        {
            ResetItem(); //And break
        }
    }

    /// <summary>
    /// Throw strength scales with input pressure, presumably in the range 1 to 4. Only the y and z
    /// parts of releaseForce are multiplied, and x stays as set.
    /// </summary>
    public override void ReleaseItem() //Detect Release of Item
    {
        canHitDog = true;
        checkSleeping = true;
        speedTrailParticle.enabled = true;
        isHolding = false;

        // The argument order follows MyInputPressure's own signature.
        float forcePressure = inputSystem.MyInputPressure(1f, 1f, 4f);

        itemRigidbody.AddForce(releaseForce.x, releaseForce.y * forcePressure, releaseForce.z * forcePressure);
        itemRigidbody.AddRelativeTorque(releaseTorque); 

        if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick) //Only do this if dog is ready to accept input
        {
            if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || EmotionClass.currentEmotionType == EmotionClass.emotion.happy) //Dog is happy enough to be interested in this item
            {
                if (dogMovement.isReacting == true) //If dog was reacting before, cancel
                {
                    dogAnimation.CancelReaction();
                }

                gameSystem.SetCurrentActivity(this.gameObject); 
                dogLookAt.AddToLookAtList(this.gameObject.transform);
                dogLookAt.SetNewLookAtTarget(this.gameObject.transform);

                if (EmotionClass.currentEmotionType == EmotionClass.emotion.happy) //Player was being ignored and so happy meter was set to 0, but is excited by the presence of this item
                {
                    dogMovement.StopMoving(); //Stop everything
                    EmotionSystem.happyMeter = 1f; //Based on Emotion System from original game
                    EmotionSystem.sadMeter = 0f;
                    EmotionSystem.angryMeter = 0f;
                    dogAnimation.SetAnimatorEmotionValues();
                    emotionSystem.CheckForEmotionChange();
                }

			    dogMovement.isFollowing = true;
			    dogMovement.followOffset = followOffset;
			    dogMovement.followMoveOffset = followMoveOffset;
			    dogMovement.followTransform = this.gameObject.transform;
            }

            else if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired)
            {
                dogLookAt.AddToLookAtList(this.gameObject.transform);
                dogLookAt.SetNewLookAtTarget(this.gameObject.transform);
            }
        }
    }

    /// <summary>
    /// While the toy is in the mouth it is parented with zero local offset. Physics and both
    /// colliders are off so it cannot push the dog.
    /// </summary>
    public override void ToggleMouth() //Toggle attaching this item to dog's attachment point - mouth
    {
        itemRigidbody.isKinematic = true;
        itemRigidbody.useGravity = false;
        collision.enabled = false;
        squeakyToyColliderA.enabled = false;
        this.transform.parent = dogMouth;
        this.transform.localPosition = new Vector3(0, 0, 0);
        this.transform.localRotation = Quaternion.identity;
        squeakyToyAnimator.SetBool("Grabbed", true);
    }

    public override void PlayItemAnimation()
    {
        squeakyToyAnimator.SetBool("Grabbed", true);
        PlayItemSound(); //Activate the sound effect
    }

    public override void PlayParticles(bool on)
    {
        if (on == true)
        {
        particleA.Play();
        particleB.Play();
        }

        else
        {
        particleA.Stop();
        particleB.Stop();
        }
    }

    public override void PlayItemSound()
    {
        squeakyToyAudioSource.Play();
    }

    /// <summary>
    /// ForceMode.Acceleration ignores the toy's mass. The relative force is in the toy's own axes,
    /// so the throw direction depends on how it sits in the mouth.
    /// </summary>
    public override void ThrowAwayItem() //Release item to play somewhere in the world
    {
        transform.parent = null; //Detach
        itemRigidbody.isKinematic = false;
        itemRigidbody.useGravity = true;
        collision.enabled = true;
        squeakyToyColliderA.enabled = true;
        squeakyToyAnimator.SetBool("Grabbed", false);
        itemRigidbody.AddRelativeForce(UnityEngine.Random.Range(-100f, 100f), UnityEngine.Random.Range(200f, 500f), UnityEngine.Random.Range(200f, 300f), ForceMode.Acceleration);
        itemRigidbody.AddTorque(UnityEngine.Random.Range(-100f, 100f), UnityEngine.Random.Range(-100f, 100f), UnityEngine.Random.Range(-100f, 100f));
    }

    public override void ThrowBack() //Spat out by the dog
    {         
        ActivatePhysics();
        checkSleeping = true;
        // Random.Range with a min larger than the max still returns values between the two bounds.
        // Here x falls between -20 and -15.
        itemRigidbody.AddForce(UnityEngine.Random.Range(-15f, -20f), UnityEngine.Random.Range(5f, 10f), UnityEngine.Random.Range(0f, -5f));
        speedTrailParticle.enabled = true;
    }

    /// <summary>
    /// Following is cleared only when the dog is following this toy, so following another item is
    /// left alone.
    /// </summary>
    public override void ReturnToShelf() //Put back on the shelf
    {
        if (dogMovement.isFollowing == true && dogMovement.followTransform == this.gameObject.transform) //If the Item was being followed, de-activate following mechanic
        {
            dogMovement.StopMoving();
            dogMovement.ClearFollowSomething();
        }

        gameSystem.ResetCurrentActivity(this.gameObject);
        collision.enabled = false;
        squeakyToyColliderA.enabled = false;
        squeakyToyTrigger.enabled = false;
        itemRigidbody.isKinematic = true; //Stop effect of Physics if any residual movement
        itemRigidbody.useGravity = false;
        // This is started by name, so ReturningToShelf must be a coroutine on this class or its
        // base.
        StartCoroutine("ReturningToShelf");
    }

    public override void ActivatePhysics()
    {
        itemRigidbody.isKinematic = false; //Activate physics so thrown item moves in the air appropriately
        itemRigidbody.useGravity = true;
    }

    /// <summary>
    /// Both colliders are turned off before the coroutine starts, so the toy cannot trigger the
    /// funnel again or collide on the way in.
    /// </summary>
    public override void FunnelEnter()
    {
        base.FunnelEnter(); //Call base class for sizing effect
        squeakyToyTrigger.enabled = false;
        squeakyToyColliderA.enabled = false;
        StartCoroutine("EnterFunnel");
    }

    /// <summary>
    /// The toy moves in two stages, first to funnelTop and then down to funnel. Each stage lerps
    /// from the current position with a speed that keeps growing, so it always closes in. Where
    /// funnelStartTime and funnelDistance come from is not shown here.
    /// </summary>
    IEnumerator EnterFunnel()
    {
        while (Vector3.Distance(this.transform.position, funnelTop.position) > 0.15f)
        {
            // fracJourney can go past 1. Vector3.Lerp clamps it, and the toy then lands on the
            // target, which ends the loop.
            funnelSpeed += 0.1f;
            float distanceCovered = (Time.time - funnelStartTime) * funnelSpeed;
            float fracJourney = distanceCovered / funnelDistance;
            this.transform.position = Vector3.Lerp(this.transform.position, funnelTop.position, fracJourney);
            Vector3 direction = this.transform.position - funnelTop.position;
            Quaternion funnelRotation = Quaternion.LookRotation(direction);
            this.transform.rotation = Quaternion.Lerp(this.transform.rotation, funnelRotation, 0.3f);
        yield return null; //Wait a frame
        }

    // The distance is measured again so the fraction in the second stage is relative to the funnel
    // leg.
    funnelDistance = Vector3.Distance(this.transform.position, funnel.position); //Recalculate total distance between current position and new

        while (Vector3.Distance(this.transform.position, funnel.position) > 0.05f)
        {
            funnelSpeed += 0.05f;
            float distanceCovered = (Time.time - funnelStartTime) * funnelSpeed;
            float fracJourney = distanceCovered / funnelDistance;
            this.transform.position = Vector3.Lerp(this.transform.position, funnel.position, fracJourney);

            // The machine is told once, when the fraction passes a quarter, so another item can be
            // fed before this one is destroyed.
            if (fracJourney > 0.25f && funnelReload == true) //Part way through the funnel, allow new item to be fed
            {
                sausageMachineClass.FunnelReloadSpecial(thisItemType); //Pass this itemtype enum
                funnelReload = false;
            }

            Vector3 direction = this.transform.position - funnel.position;
            Quaternion funnelRotation = Quaternion.LookRotation(direction, Vector3.back);
            this.transform.rotation = Quaternion.Lerp(this.transform.rotation, funnelRotation, 0.3f);
            funnelScaleSpeed += 0.01f;
            funnelScale = Mathf.Lerp(funnelScale, funnelTargetScale, funnelScaleSpeed);
            // The z scale stays at 0.5 while x and y shrink toward funnelTargetScale.
            this.transform.localScale = new Vector3(funnelScale, funnelScale, 0.5f);
            yield return null;
        }

        // The toy is destroyed once it is within 0.05 of the funnel point.
        DestroyItem(); //Last bit of code executed from this item at the very end
        yield return null;
    }

    /// <summary>
    /// Entering the world from the machine does the same set-up as leaving the shelf, except for
    /// the shelf bookkeeping.
    /// </summary>
    public override void FireFromSausageMachine(int arm) //Come out AND LIVE
    {
        transform.parent = null; //Detatch Item
        itemManagementSystem.AddToSingleItemList(this.gameObject, itemSlot); //Add to single item list
        lookAtSystem.AddToLookAtList(this.gameObject.transform); //Everyone can see this
        dogLookAt.AddToLookAtList(this.gameObject.transform); //The dog can definitely see this item

        ActivatePhysics();
        collision.enabled = true;
        squeakyToyColliderA.enabled = true;
        squeakyToyTrigger.radius = 0.5f;
        checkSleeping = true;
        canHitDog = true;
        onShelf = false;
        speedTrailParticle.enabled = true;

        if (arm == 0) //Left Arm
        {
            // The arm index picks the launch spread. Other values add no force, so the toy just
            // falls under gravity.
            itemRigidbody.AddForce(UnityEngine.Random.Range(2f, -5f), UnityEngine.Random.Range(15f, 25f), UnityEngine.Random.Range(-25f, -35f));
        }

        else if (arm == 1) //Right Arm
        {
            itemRigidbody.AddForce(UnityEngine.Random.Range(-5f, 0f), UnityEngine.Random.Range(15f, 25f), UnityEngine.Random.Range(-20f, -30f));
        }

        // An extra check skips the dog reaction while the player is holding anything, so the dog
        // does not chase a launch during a grab.
        if (inputSystem.grabbedRigidbody == null && inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick) //Only do this if dog is ready to accept input
        {
            if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || EmotionClass.currentEmotionType == EmotionClass.emotion.happy) //Dog is happy enough to be interested in this item
            {
                if (dogMovement.isReacting == true) //If dog was reacting before, cancel
                {
                    dogAnimation.CancelReaction();
                }
                gameSystem.SetCurrentActivity(this.gameObject);
                dogLookAt.AddToLookAtList(this.gameObject.transform);
                dogLookAt.SetNewLookAtTarget(this.gameObject.transform);

                if (EmotionClass.currentEmotionType == EmotionClass.emotion.happy) //Player was being ignored and so happy meter was set to 0, but is excited by the presence of this item
                {
                    dogMovement.StopMoving(); //Stop everything
                    EmotionSystem.happyMeter = 1f; //Based on Emotion System from original game
                    EmotionSystem.sadMeter = 0f;
                    EmotionSystem.angryMeter = 0f;
                    dogAnimation.SetAnimatorEmotionValues();
                    emotionSystem.CheckForEmotionChange();
                }

                dogMovement.isFollowing = true;
                dogMovement.followOffset = followOffset;
                dogMovement.followMoveOffset = followMoveOffset;
                dogMovement.followTransform = this.gameObject.transform;
            }

            else if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired)
            {
                dogLookAt.AddToLookAtList(this.gameObject.transform);
                dogLookAt.SetNewLookAtTarget(this.gameObject.transform);
            }
        }
    }

    #region Dog Interactions
    /// <summary>
    /// Anger wipes all four meters to zero. Any other mood adds this item's happy and tired values,
    /// clamped to the range 0 to 2, and sets the sad and angry values outright.
    /// </summary>
    public override void ItemEmotionChange()
    {
        if (EmotionClass.currentEmotionType == EmotionClass.emotion.angry || EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry)
        {
            EmotionSystem.happyMeter = 0f; //Based on Emotion System from original game
            EmotionSystem.tiredMeter = 0f; //Based on Emotion System from original game
            EmotionSystem.sadMeter = 0f;
            EmotionSystem.angryMeter = 0f;
            hintSystem.HintAngry(false); //Stop Hinting
        }

        else
        {
            // The += writes the meter before the clamp does, then the clamped result writes it
            // again. The stored value always ends up in the range 0 to 2.
            EmotionSystem.happyMeter = Mathf.Clamp(EmotionSystem.happyMeter += happyValue, 0f, 2f); //Based on Emotion System from original game
            EmotionSystem.tiredMeter = Mathf.Clamp(EmotionSystem.tiredMeter += tiredValue, 0f, 2f); //Based on Emotion System from original game
            EmotionSystem.sadMeter = sadValue;
            EmotionSystem.angryMeter = angryValue;
            dogEmotionalState.PlayedSqueakyToy();
        }

        dogAnimation.SetAnimatorEmotionValues();
    }

    public override void DidntRecieveItem() //For Dog Emotions - used if dog was ready and then Activated Item, but spat out or didn't eat quickly enough 
    {
        gameSystem.ResetCurrentActivity(this.gameObject); //Reset System
        EmotionSystem.happyMeter = 0f;  //Based on Emotion System from original game
        // Example: a sad value of 1.5 becomes 2.5, which is clamped to 2.
        EmotionSystem.sadMeter = Mathf.Clamp(EmotionSystem.sadMeter += 1f, 0f, 2f);  //Based on Emotion System from original game
        dogAnimation.SetAnimatorEmotionValues();
        emotionSystem.CheckForEmotionChange(); //Immediate recalculation of dog emotions
    }

    public override void ItemReaction() //Called after ItemEmotionComnplete and growing/emotions are done - used to activate a reaction animation, such as asleep, crunching, positive/negative reaction animation etc.
    {
        dogAnimation.ReactionBarkRandom();
    }
    #endregion

    /// <summary>
    /// This does nothing to physics or the layer while the toy is in the funnel, so the funnel
    /// coroutine is not disturbed.
    /// </summary>
    public override void ResetItem() //Similar to Delete, but moves item back to pile
    {
        if (enterFunnel == false)
        {
            isOutside = false;
            // Layer 8 is assumed to be the item layer that can be picked up. It is not named here.
            this.gameObject.layer = 8; //Set layer to be picked up, return it to Item
            StopItemIdle();
            ActivatePhysics();
            checkSleeping = true;
        }

        isHolding = false;
    }

    /// <summary>
    /// The particle is destroyed first because it was moved out of the toy's hierarchy in Awake and
    /// would otherwise be left behind.
    /// </summary>
    public override void DestroyItem() //Free Memory 
    {
        gameSystem.ResetCurrentActivity(this.gameObject); //Reset System
        RemoveFromLookAtList(); //Remove Item from Lookat List
        itemManagementSystem.RemoveFromSingleItemList(this.gameObject, itemSlot); //Remove from Singleton Item List
        Destroy(impactParticle.gameObject);
        Destroy(this.gameObject);
    }

    void OnCollisionEnter(Collision other)
    {      
        // Only hits faster than 2 make a sound and particles. The surface normal picks the squash
        // animation: more than 0.5 up is a floor, less than -0.5 is a ceiling, and anything else
        // is a wall.
        if (other.relativeVelocity.magnitude > 2f)
        {
            PlayAudioImpact();
            impactParticle.transform.position = other.contacts[0].point;
            impactParticle.transform.rotation = Quaternion.LookRotation(other.contacts[0].normal);
            impactParticle.Play();
            float normalUp = Vector3.Dot(Vector3.up, other.contacts[0].normal);
            if (normalUp > 0.5f)
            {
                squeakyToyAnimator.SetTrigger("ImpactDown");
            }

            else if (normalUp < -0.5f)
            {
                squeakyToyAnimator.SetTrigger("ImpactUp");
            }

            else
            {
                // For a wall, the z sign of up crossed with the normal tells left from right in
                // the x-y plane.
                float normalSide = Vector3.Cross(Vector3.up, other.contacts[0].normal).z;
                if (normalSide > 0f)
                {
                    squeakyToyAnimator.SetTrigger("ImpactLeft");
                }

                else
                {
                    squeakyToyAnimator.SetTrigger("ImpactRight");
                }
            }
        }

        // Despite the tags, these colliders lead to the dog's hit reaction. A helmet on the dog
        // blocks it.
        if (other.collider.tag == "Player" || other.collider.tag == "PlayerHead") //If player hits with the intention to play
        {
            if (canHitDog == true && dogMovement.hasHelmet == false) //The item has been hit by the player in recent times and the player doesn't have a helmet on
            {
                // A hit faster than 5 also pulls the toy out of the player's grip, so the player
                // does not keep dragging it.
                if (other.relativeVelocity.magnitude > 5f)
                {
                    if (inputSystem.grabbedRigidbody != null && inputSystem.grabbedRigidbody.gameObject == this.gameObject) //Forcefully release item
                    {
                        inputSystem.InputForceReleaseItem();
                    }

                    dogAnimation.ReactionHit(thisItemType); //Play a reaction animation based on this type
                    dogEffects.DogHitParticle(other.contacts[0].point); //Spawn a particle for this
                }
            }
        }

        else
        {
            if (other.relativeVelocity.magnitude > 5f)
            {
                if (inputSystem.grabbedRigidbody != null && inputSystem.grabbedRigidbody.gameObject == this.gameObject) //Forcefully release item
                {
                    inputSystem.InputForceReleaseItem();
                }
            }
        }
    }

    /// <summary>
    /// isOutside makes the window branch run once per trip out. ResetItem clears it.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Window" && isOutside == false)
        {
            checkSleeping = false; //Stop checking if Item stops moving
            isOutside = true;
            // Gone out the window and not being followed, the toy is frozen and marked to be
            // destroyed when it finishes.
            if (gameSystem.currentActivity == this.gameObject && dogMovement.isFollowing == false && dogMovement.followTransform != this.gameObject.transform) //Not already being followed
            {
                itemRigidbody.isKinematic = true; //Stop physics engine from calculating for this item from this point onwards
                destroyOnFinish = true;
            }

            else if (gameSystem.currentActivity == this.gameObject && dogMovement.isFollowing == true && dogMovement.followTransform == this.gameObject.transform) //It is being followed and the dog was going to get it
            {
                // Only an open window plus an excited or very happy, ready dog turns into a jump
                // out. Any other case destroys the toy.
                if (gameSystem.windowIsOpen == true && inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick) //Only do this if dog is ready to accept input
                {
                    if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy) //Dog is happy enough to be interested in this item
                    {
                        if (dogMovement.isReacting == true) //If dog was reacting before, cancel
                        {
                            dogAnimation.CancelReaction();
                        }

                        dogMovement.StopMoving();
                        dogMovement.ClearFollowSomething();
                        canHitDog = false;
                        itemRigidbody.isKinematic = true; //Stop physics engine from calculating for this item from this point onwards
                        // Input readiness is turned off before the dog heads to the window, so no
                        // other item can take over the dog's movement halfway.
                        inputSystem.dogInputReady = false;
                        dogMovement.isJumpingOutWindow = true; //Dog will always be interested in this item
                        dogMovement.NewDestination(this.windowJumpOutPosition.position); //Go to window
                    }

                    else
                    {
                        DestroyItem();
                    }
                }

                else
                {
                    DestroyItem();
                }
            }

            else //The item can be destroyed off screen. However, this only occurs if the item isn't being followed/picked up at the moment
            {
                DestroyItem();
            }
        }

        if (other.tag == "Funnel" && enterFunnel == false) //Item fed into the Sausage Machine funnel
        {
            FunnelEnter();
        }

        // These tag checks are separate ifs, not else-if, so one trigger can match more than one.
        if (other.tag == "Recycle")
        {
            DestroyItem();
        }
    }
}
