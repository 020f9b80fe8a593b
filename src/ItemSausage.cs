/*
 * A throwable sausage that the player can hold, throw or have fired from the sausage machine, and
 * that steers the dog toward it according to the dog's current emotion. HoldItem, ReleaseItem and
 * FireFromSausageMachine claim the game's current activity and make an eager dog follow the
 * sausage, while other moods only look at it or are ignored. Update then watches the rigidbody's
 * speed and sleep state, and either calls ActivateItem once the sausage settles near the floor or
 * drops it into idle. ActivateItem sends the dog to the sausage or makes it refuse and resets the
 * item. The flags checkSleeping, checkFlopping, isFlopping, canHitDog and hasCatched are shared
 * between these paths and the trigger handlers, which cover mid-air catches, the window, the
 * funnel and recycling.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemSausage : ItemClass
{
    public float dogOffset; //How close dog gets to the item when activated

    /// <summary>
    /// Any Inspector value is replaced in Awake by the "FoodMouthPosition" object; ToggleMouth
    /// parents the sausage to it.
    /// </summary>
    public Transform dogMouth;
    /// <summary>
    /// Drives the "Flopping" bool that Update, ActivateItem and ToggleMouth switch.
    /// </summary>
    Animator sausageAnimator;

    /// <summary>
    /// Only used in Awake, to fetch the lamp's box collider so that the sausage passes through the
    /// lamp.
    /// </summary>
    GameObject roomLamp;

    Collider lampCollider;

    /// <summary>
    /// Turns on the velocity-driven flopping toggle in Update. ReleaseItem and
    /// FireFromSausageMachine set it, and settling or activation clears it.
    /// </summary>
    bool checkFlopping;
    /// <summary>
    /// Mirrors the animator's Flopping bool, so that SetBool is only called when the state actually
    /// changes.
    /// </summary>
    bool isFlopping;
    /// <summary>
    /// Set by the first mid-air catch, and nothing in this class clears it, so one sausage can be
    /// caught from the air at most once.
    /// </summary>
    bool hasCatched;
    /// <summary>
    /// True from HoldItem until ReleaseItem. A mid-air catch uses it to force the player's grab to
    /// let go first.
    /// </summary>
    bool holdingSausage;

    public ParticleSystem impactParticle;

    protected override void Awake()
    {
        base.Awake();
        // The item type is passed to ReactionHit when a throw strikes the dog.
        thisItemType = ActivityClass.activityType.sausage;

        sausageAnimator = gameObject.GetComponent<Animator>();

        itemRigidbody = gameObject.GetComponent<Rigidbody>();
        // A raised sleep threshold lets the body fall asleep sooner, which is what the IsSleeping
        // check in Update waits for.
        itemRigidbody.sleepThreshold = 0.2f;

        // Reading .material gives this renderer its own material instance, so enabling emission
        // here does not change other sausages that share the asset.
        itemMaterial = gameObject.GetComponentInChildren<SkinnedMeshRenderer>().material;
        itemMaterial.globalIlluminationFlags = MaterialGlobalIlluminationFlags.None;
        itemMaterial.EnableKeyword("_EMISSION");

        dogMouth = GameObject.Find("FoodMouthPosition").transform;

        roomLamp = GameObject.Find("Lamp");
        lampCollider = roomLamp.GetComponent<BoxCollider>();
        // collision is the item's own collider, held by the base class; from now on it and the
        // lamp's box collider never collide.
        Physics.IgnoreCollision(collision, lampCollider);

        impactAudioSource.clip = impactClip;
        // Once the particle system is moved out of the sausage's hierarchy it no longer dies with
        // the sausage, which is why DestroyItem destroys it explicitly.
        impactParticle.transform.parent = effectsFolder;

        // The slot is captured once and passed back to the item management system when the sausage
        // is added to or removed from its sausage list.
        itemSlot = itemManagementSystem.sausageCount;
    }


    void Update()
    {
        // checkSleeping is armed by ReleaseItem, FireFromSausageMachine and ResetItem, and is
        // cleared as soon as the sausage is activated or starts idling.
        if (checkSleeping)
        {
            if (gameSystem.currentActivity == gameObject)
            {
                // Early activation: if the sausage is the current activity and is still creeping
                // at a speed between 0.05 and 0.1 below a height of 0.3, the dog goes for it
                // without waiting for sleep. For example, speed 0.07 at y 0.1 calls
                // ActivateItem(false).
                if (itemRigidbody.velocity.magnitude > 0.05f)
                {
                    if (itemRigidbody.velocity.magnitude < 0.1f)
                    {
                        if (transform.position.y < 0.3f)
                        {
                            // A full dog skips early activation, so the sausage has to go to sleep
                            // first.
                            if (!dogMovement.isFull)
                            {
                                dogMovement.ClearFollowSomething();
                                checkSleeping = false;
                                ActivateItem(false);
                            }
                        }
                    }
                }
            }

            // checkSleeping is tested again because the early branch above may already have
            // activated the item in this same frame.
            if (itemRigidbody.IsSleeping() && checkSleeping)
            {
                // A sausage resting on the window pane gives up the current activity and gets an
                // idle time of 2 before idling.
                if (WindowPaneCheck())
                {
                    gameSystem.ResetCurrentActivity(gameObject);
                    idleTime = 2;
                }

                // A sleeping sausage that still owns the activity and lies on the floor (y below
                // 0.3) is activated; in every other case it just settles into idle.
                if (gameSystem.currentActivity == gameObject && transform.position.y < 0.3f)
                {
                    dogMovement.ClearFollowSomething();
                    checkSleeping = false;
                    ActivateItem(false);
                    checkFlopping = false;
                    sausageAnimator.SetBool("Flopping", false);
                    isFlopping = false;
                }
                else
                {
                    // canHitDog is cleared so that a resting sausage bumped later does not set off
                    // a hit reaction on the dog.
                    canHitDog = false;
                    checkSleeping = false;
                    checkFlopping = false;
                    sausageAnimator.SetBool("Flopping", false);
                    isFlopping = false;

                    StartItemIdle();
                }
            }
        }

        // The same 0.1 threshold is used for switching on and off, and isFlopping makes sure each
        // transition fires only once. A speed of exactly 0.1 leaves the state as it is.
        if (checkFlopping)
        {
            if (itemRigidbody.velocity.magnitude > 0.1f && !isFlopping)
            {
                sausageAnimator.SetBool("Flopping", true);
                isFlopping = true;
            }
            else if (itemRigidbody.velocity.magnitude < 0.1f && isFlopping)
            {
                sausageAnimator.SetBool("Flopping", false);
                isFlopping = false;
            }
        }
    }

    public override void HoldItem()
    {
        // While held, checkSleeping is cleared so that Update cannot activate the sausage out of
        // the player's hand.
        inputSystem.mouseOffset = mouseOffset;
        inputSystem.holdItemInteraction = false;
        canHitDog = false;
        holdingSausage = true;
        checkSleeping = false;
        ActivatePhysics();
        StopItemIdle();

        // The dog reacts only when input is ready and it is not busy with an emotion change,
        // sadness, fear, injury, bed, the window or a stick.
        if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange
          && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt
          && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
        {
            if (!dogMovement.isFull)
            {
                // An excited, very happy or normal dog claims the sausage as the current activity,
                // looks at it, and follows it through the follow fields set below.
                if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy
                    || EmotionClass.currentEmotionType == EmotionClass.emotion.normal)
                {
                    gameSystem.SetCurrentActivity(gameObject);
                    dogLookAt.AddToLookAtList(gameObject.transform);
                    dogLookAt.SetNewLookAtTarget(gameObject.transform);

                    // A normal dog is pushed into a happy mood by setting the happy meter to 1 and
                    // the sad and angry meters to 0, then asking the emotion system to
                    // re-evaluate.
                    if (EmotionClass.currentEmotionType == EmotionClass.emotion.normal)
                    {
                        dogMovement.StopMoving();
                        EmotionSystem.happyMeter = 1;
                        EmotionSystem.sadMeter = 0;
                        EmotionSystem.angryMeter = 0;
                        dogAnimation.SetAnimatorEmotionValues();
                        emotionSystem.CheckForEmotionChange();
                    }
                    else
                    {
                        // Dogs already excited or very happy stop and play a ready reaction only
                        // when the sausage lies within a 90 degree view.
                        bool isLookingAway = dogMovement.CheckAngle(gameObject.transform.position, 90);
                        if (!isLookingAway)
                        {
                            dogMovement.StopMoving();
                            dogAnimation.ReactionReadyRandom();
                        }
                    }

                    // The dog's movement tracks followTransform at the item's follow offsets for
                    // as long as isFollowing stays set.
                    dogMovement.isFollowing = true;
                    dogMovement.followOffset = followOffset;
                    dogMovement.followMoveOffset = followMoveOffset;
                    dogMovement.followTransform = gameObject.transform;
                }
                else if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired)
                {
                    dogLookAt.AddToLookAtList(gameObject.transform);
                    dogLookAt.SetNewLookAtTarget(gameObject.transform);
                }
            }
            else
            {
                // A full dog still looks at the sausage when it is in one of these four moods, but
                // never claims it or follows it.
                if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy
                    || EmotionClass.currentEmotionType == EmotionClass.emotion.normal || EmotionClass.currentEmotionType == EmotionClass.emotion.tired)
                {
                    dogLookAt.AddToLookAtList(gameObject.transform);
                    dogLookAt.SetNewLookAtTarget(gameObject.transform);
                }
            }
        }
    }

    /// <summary>
    /// Update calls this with clicked false once the sausage settles; clicked true also triggers
    /// the highlight flash.
    /// </summary>
    public override void ActivateItem(bool clicked)
    {
        if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isJumpingOutWindow
            && !dogMovement.isGoingToBed && !dogMovement.hasStick)
        {
            if (clicked) ActivateFlash();

            // A sausage on the window pane is never fetched. An excited dog facing the
            // camera barks before the item is reset.
            if (WindowPaneCheck())
            {
                if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy)
                {
                    bool isLookingAway = dogMovement.CheckAngle(Camera.main.transform.position, 90);
                    if (!isLookingAway)
                    {
                        dogMovement.ResetDog();
                        dogMovement.StopMoving();
                        dogAnimation.ReactionBarkRandom();
                    }
                }
                ResetItem();
            }
            else if (!dogMovement.isFull && !dogMovement.isVerySad && !dogMovement.isHurt && !dogMovement.isScared)
            {
                if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy
                    || EmotionClass.currentEmotionType == EmotionClass.emotion.normal)
                {
                    // A running reaction animation is cancelled so that the fetch can begin at
                    // once.
                    if (dogMovement.isReacting)
                    {
                        dogAnimation.CancelReaction();
                    }

                    gameSystem.SetCurrentActivity(gameObject);
                    dogLookAt.AddToLookAtList(gameObject.transform);
                    dogLookAt.SetNewLookAtTarget(gameObject.transform);

                    if (EmotionClass.currentEmotionType == EmotionClass.emotion.normal)
                    {
                        dogMovement.StopMoving();
                        EmotionSystem.happyMeter = 1;
                        EmotionSystem.sadMeter = 0;
                        EmotionSystem.angryMeter = 0;
                        dogAnimation.SetAnimatorEmotionValues();
                        emotionSystem.CheckForEmotionChange();
                    }

                    // Activation ends the sleep watch, flopping and idle, so that Update leaves
                    // the sausage alone while the dog comes for it.
                    checkSleeping = false;
                    checkFlopping = false;
                    StopItemIdle();
                    sausageAnimator.SetBool("Flopping", false);
                    isFlopping = false;

                    // && binds tighter than ||, so the sausage snaps to the floor when it is still
                    // hittable above 0.3 or when it moves faster than 0.8. It is placed at y 0.05
                    // with its rotation reset and physics frozen, which gives the dog a still
                    // target.
                    if (canHitDog && transform.position.y > 0.3f || itemRigidbody.velocity.magnitude > 0.8f)
                    {
                        itemRigidbody.isKinematic = true;
                        itemRigidbody.useGravity = false;

                        transform.position = new Vector3(transform.position.x, 0.05f, transform.position.z);

                        transform.localRotation = Quaternion.identity;

                        canHitDog = false;
                    }

                    float distanceToDog = Vector3.Distance(gameObject.transform.position, dog.transform.position);

                    // Close enough already: a dog facing more than 45 degrees away turns on the
                    // spot, and otherwise plays with the item straight away.
                    if (distanceToDog < dogOffset)
                    {
                        bool isLookingAway = dogMovement.CheckAngle(gameObject.transform.position, 45);
                        if (isLookingAway)
                        {
                            Vector3 closePoint = gameObject.transform.position;
                            // The turn target is flattened to floor level so that the dog turns
                            // only around its vertical axis.
                            closePoint.y = 0;
                            dogMovement.TurnOnSpot(closePoint);
                        }
                        else
                        {
                            dogAnimation.PlayWithItem();
                        }
                    }
                    else
                    {
                        // The destination stops dogOffset short of the sausage along the line from
                        // the dog. With the dog at (0,0,0), the sausage at (3,0,0) and dogOffset
                        // 0.5, the direction (3,0,0) clamps to (0.5,0,0) and the dog heads to
                        // (2.5,0,0).
                        Vector3 moveToDirection = gameObject.transform.position - dog.transform.position;
                        Vector3 moveNewPos = gameObject.transform.position - Vector3.ClampMagnitude(moveToDirection, dogOffset);
                        moveNewPos.y = 0;
                        dogMovement.NewDestination(moveNewPos);

                        // The sausage's floor position and offset are stored on the dog's movement
                        // next to the new destination.
                        dogMovement.activatedItemPosition = gameObject.transform.position;
                        dogMovement.activatedItemPosition.y = 0;
                        dogMovement.activatedItemOffset = dogOffset;
                    }
                }
                else if (EmotionClass.currentEmotionType == EmotionClass.emotion.angry || EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry)
                {
                    if (!dogMovement.hasActivity)
                    {
                        // An angry or very angry dog refuses: the sausage is reset, the dog is
                        // reset and stopped, and a refuse reaction plays.
                        ResetItem();
                        dogMovement.ResetDog();
                        dogMovement.StopMoving();
                        dogAnimation.ReactionRefuse();
                    }
                    else
                    {
                        ResetItem();
                        dogMovement.ResetDog();
                        dogMovement.StopMoving();
                        dogAnimation.ReactionRefuse();
                    }
                }
                else
                {
                    // Any other mood, such as tired, refuses in the same way.
                    ResetItem();
                    dogMovement.ResetDog();
                    dogMovement.StopMoving();
                    dogAnimation.ReactionRefuse();
                }
            }
            else
            {
                // A dog that is full, very sad, hurt or scared refuses as well.
                ResetItem();
                dogMovement.ResetDog();
                dogMovement.StopMoving();
                dogAnimation.ReactionRefuse();
            }
        }
        else
        {
            // While the dog cannot take input or is busy, the sausage is only reset and the dog
            // does not react.
            ResetItem();
        }
    }

    public override void ReleaseItem()
    {
        // The release force is scaled by the pressure value from the input system before it is
        // applied.
        float forceModifier = inputSystem.MyInputPressure(1, 1, 4);
        itemRigidbody.AddForce(releaseForce * forceModifier);
        itemRigidbody.AddRelativeTorque(releaseTorque);

        // Releasing re-arms everything: the throw can hit the dog, Update watches for settling,
        // and flopping follows the speed.
        canHitDog = true;
        holdingSausage = false;
        checkSleeping = true;
        checkFlopping = true;

        // Unlike HoldItem, this gate also excludes a full dog, so a full dog does not even look at
        // a thrown sausage.
        if (inputSystem.dogInputReady && !dogMovement.isFull && !dogMovement.hasEmotionChange
         && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed
         && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
        {
            if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy
                || EmotionClass.currentEmotionType == EmotionClass.emotion.normal)
            {
                if (dogMovement.isReacting)
                {
                    dogAnimation.CancelReaction();
                }

                gameSystem.SetCurrentActivity(gameObject);
                dogLookAt.AddToLookAtList(gameObject.transform);
                dogLookAt.SetNewLookAtTarget(gameObject.transform);

                if (EmotionClass.currentEmotionType == EmotionClass.emotion.normal)
                {
                    dogMovement.StopMoving();
                    EmotionSystem.happyMeter = 1;
                    EmotionSystem.sadMeter = 0;
                    EmotionSystem.angryMeter = 0;
                    dogAnimation.SetAnimatorEmotionValues();
                    emotionSystem.CheckForEmotionChange();
                }

                dogMovement.isFollowing = true;
                dogMovement.followOffset = followOffset;
                dogMovement.followMoveOffset = followMoveOffset;
                dogMovement.followTransform = gameObject.transform;
            }
            else if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired)
            {
                dogLookAt.AddToLookAtList(gameObject.transform);
                dogLookAt.SetNewLookAtTarget(gameObject.transform);
            }
        }
    }

    public override void ToggleMouth()
    {
        // In the mouth the sausage is frozen kinematic, moved to layer 0, parented to the mouth
        // point at its origin, shrunk to 0.9, and left flopping.
        itemRigidbody.isKinematic = true;
        itemRigidbody.useGravity = false;
        gameObject.layer = 0;

        transform.parent = dogMouth;
        transform.localPosition = new Vector3(0, 0, 0);

        transform.localRotation = Quaternion.identity;

        transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);

        sausageAnimator.SetBool("Flopping", true);

        // The sausage sits in the dog's mouth now, so the dog's look-at target is cleared.
        dogLookAt.ResetLookAtTarget();
    }

    public override void FunnelEnter()
    {
        base.FunnelEnter();
        // Starting the coroutine by its string name also allows it to be stopped by that name.
        StartCoroutine("EnterFunnel");
    }

    IEnumerator EnterFunnel()
    {
        //First travel to the top of the funnel
        while (Vector3.Distance(transform.position, funnelTop.position) > 0.2f)
        {
            // The speed grows each frame, and each step lerps from the current position, so the
            // motion keeps speeding up; Lerp clamps fractions above 1 to the target. For example,
            // speed 1, distance 2 and 0.5 s elapsed move the sausage a quarter of the remaining
            // gap.
            funnelSpeed += 0.1f;
            float fracJourney = (Time.time - funnelStartTime) * funnelSpeed / funnelDistance;
            transform.position = Vector3.Lerp(transform.position, funnelTop.position, fracJourney);

            TurnAndSqueezeInFunnel();
            yield return null;
        }

        //Then down into the funnel itself
        funnelDistance = Vector3.Distance(transform.position, funnel.position);

        while (Vector3.Distance(transform.position, funnel.position) > 0.05f)
        {
            funnelSpeed += 0.05f;
            float fracJourney = (Time.time - funnelStartTime) * funnelSpeed / funnelDistance;
            transform.position = Vector3.Lerp(transform.position, funnel.position, fracJourney);

            // The machine is told to reload once, when the fraction first passes 0.25; clearing
            // funnelReload stops any repeat.
            if (fracJourney > 0.25f && funnelReload)
            {
                sausageMachineClass.FunnelReload();
                funnelReload = false;
            }

            TurnAndSqueezeInFunnel();
            yield return null;
        }

        // Within 0.05 of the funnel point the sausage is destroyed, which ends the coroutine.
        DestroyItem();
        yield return null;
    }

    void TurnAndSqueezeInFunnel()
    {
        // The local x axis is turned a little each frame, 0.3 of the way, toward the direction
        // from the funnel to the sausage.
        Vector3 direction = transform.position - funnel.position;
        Quaternion funnelRotation = Quaternion.FromToRotation(Vector3.right, direction);
        transform.rotation = Quaternion.Lerp(transform.rotation, funnelRotation, 0.3f);

        // The squeeze rate grows by 0.01 per frame, so x scale eases toward funnelTargetScale
        // while y and z stay at 1. Once the rate reaches 1, Lerp lands exactly on the target.
        funnelScaleSpeed += 0.01f;
        funnelScale = Mathf.Lerp(funnelScale, funnelTargetScale, funnelScaleSpeed);
        transform.localScale = new Vector3(funnelScale, 1, 1);
    }

    public override void FireFromSausageMachine(int arm)
    {
        transform.parent = null;
        // The slot captured in Awake registers the sausage in the item manager's list, and both
        // look-at systems start tracking it.
        itemManagementSystem.AddToSausageList(gameObject, itemSlot);
        lookAtSystem.AddToLookAtList(gameObject.transform);
        dogLookAt.AddToLookAtList(gameObject.transform);

        // Arm 0 pushes between 0 and -10 on x, arm 1 between 0 and 5; both lift by 15 to 25 and
        // push -15 to -20 on z, with a random spin. Any other arm value adds no force.
        if (arm == 0)
        {
            itemRigidbody.AddForce(Random.Range(-0f, -10f), Random.Range(15f, 25f), Random.Range(-15f, -20f));
            itemRigidbody.AddTorque(Random.Range(-50f, 50f), Random.Range(-50f, 50f), Random.Range(-50f, 50f));
        }
        else if (arm == 1)
        {
           itemRigidbody.AddForce(Random.Range(0f, 5f), Random.Range(15f, 25f), Random.Range(-15f, -20f));
           itemRigidbody.AddTorque(Random.Range(-50f, 50f), Random.Range(-50f, 50f), Random.Range(-50f, 50f));
        }

        // A fired sausage is armed the same way as a thrown one, for hits, settling and flopping.
        canHitDog = true;
        checkSleeping = true;
        checkFlopping = true;

        // The dog turns to a fired sausage only while the player is not holding any rigidbody.
        if (inputSystem.grabbedRigidbody == null && inputSystem.dogInputReady && !dogMovement.hasEmotionChange
            && !dogMovement.isScared && !dogMovement.isVerySad && !dogMovement.isHurt && !dogMovement.isGoingToBed
            && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
        {
            dogLookAt.SetNewLookAtTarget(gameObject.transform);

            if (!dogMovement.isFull)
            {
                if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange
                  && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt
                  && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
                {
                    if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy
                        || EmotionClass.currentEmotionType == EmotionClass.emotion.normal)
                    {
                        gameSystem.SetCurrentActivity(gameObject);
                        dogLookAt.AddToLookAtList(gameObject.transform);
                        dogLookAt.SetNewLookAtTarget(gameObject.transform);

                        if (EmotionClass.currentEmotionType == EmotionClass.emotion.normal)
                        {
                            dogMovement.StopMoving();
                            EmotionSystem.happyMeter = 1;
                            EmotionSystem.sadMeter = 0;
                            EmotionSystem.angryMeter = 0;
                            dogAnimation.SetAnimatorEmotionValues();
                            emotionSystem.CheckForEmotionChange();
                        }

                        dogMovement.isFollowing = true;
                        dogMovement.followOffset = followOffset;
                        dogMovement.followMoveOffset = followMoveOffset;
                        dogMovement.followTransform = gameObject.transform;
                    }
                    else if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired)
                    {
                        dogLookAt.AddToLookAtList(gameObject.transform);
                        dogLookAt.SetNewLookAtTarget(gameObject.transform);
                    }
                }
            }
            else
            {
                // A full dog in one of these moods looks at the new sausage only when it has no
                // activity at the moment.
                if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy
                    || EmotionClass.currentEmotionType == EmotionClass.emotion.normal || EmotionClass.currentEmotionType == EmotionClass.emotion.tired)
                {
                    if (inputSystem.dogInputReady && !dogMovement.hasActivity && !dogMovement.hasEmotionChange
                      && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed
                      && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
                    {
                        dogLookAt.AddToLookAtList(gameObject.transform);
                        dogLookAt.SetNewLookAtTarget(gameObject.transform);
                    }
                }
            }
        }
    }

    public override void ItemEmotionChange()
    {
        // Happy and tired add the item's values and are clamped to the range 0 to 2, while sad and
        // angry are overwritten. For example, happy 1.5 with happyValue 1 ends at 2.
        EmotionSystem.happyMeter = Mathf.Clamp(EmotionSystem.happyMeter += happyValue, 0, 2);
        EmotionSystem.tiredMeter = Mathf.Clamp(EmotionSystem.tiredMeter += tiredValue, 0, 2);
        EmotionSystem.sadMeter = sadValue;
        EmotionSystem.angryMeter = angryValue;
        dogAnimation.SetAnimatorEmotionValues();
    }

    public override void DidntRecieveItem()
    {
        // A sausage the dog didn't get releases the activity, empties the happy meter and adds 1
        // sadness, capped at 2, so sad 1.5 becomes 2.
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

    public override void DestroyItem()
    {
        // Teardown first releases the activity, then removes the sausage from the manager's list
        // under its slot and from the look-at lists.
        gameSystem.ResetCurrentActivity(gameObject);

        itemManagementSystem.RemoveFromSausageList(gameObject, itemSlot);

        RemoveFromLookAtList();

        // The particle system left this hierarchy in Awake, so it has to be destroyed separately
        // from the sausage.
        Destroy(impactParticle.gameObject);

        Destroy(gameObject);
    }

    public override void ResetItem()
    {
        // A sausage already entering the funnel keeps its funnel motion and is not reset.
        if (!enterFunnel)
        {
            // Layer 8 is restored after the mouth or a catch moved the sausage to layer 0, and
            // physics is switched back on.
            gameObject.layer = 8;

            StopItemIdle();

            ActivatePhysics();

            // Re-arming the sleep watch lets Update activate the sausage or idle it again once it
            // comes to rest.
            checkSleeping = true;
        }
    }

    void OnCollisionEnter(Collision other)
    {
        // Only impacts with a relative speed above 2 play sound and particles, placed at the first
        // contact point and facing along its normal.
        if (other.relativeVelocity.magnitude > 2)
        {
            PlayAudioImpact();
            impactParticle.transform.position = other.contacts[0].point;
            impactParticle.transform.rotation = Quaternion.LookRotation(other.contacts[0].normal);
            impactParticle.Play();

            // canHitDog limits a throw or shot to one hit reaction, because the first hit on the
            // dog's body or head clears it.
            if (canHitDog)
            {
                if (other.collider.tag == "Player" || other.collider.tag == "PlayerHead")
                {
                    canHitDog = false;
                    dogAnimation.ReactionHit(thisItemType);
                }
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "DogCatch")
        {
            if (!dogMovement.isFull && !hasCatched)
            {
                // A mid-air catch needs a hittable sausage that is the current activity and higher
                // than 0.5, and an excited or very happy dog that is free.
                if (canHitDog && inputSystem.dogInputReady && !dogMovement.hasEmotionChange
                && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt
                && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
                {
                    if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy)
                    {
                        if (gameSystem.currentActivity == gameObject)
                        {
                            if (gameObject.transform.position.y > 0.5f)
                            {
                                hasCatched = true;
                                RemoveFromLookAtList();
                                if (holdingSausage)
                                {
                                    // If the player still holds the sausage, the grab is
                                    // force-released before the dog takes it.
                                    inputSystem.InputForceReleaseItem();
                                }
                                // The caught sausage stops taking part in physics: layer 0, no
                                // sleep watch, kinematic, and its collider turned off while the
                                // dog eats it in the air.
                                gameObject.layer = 0;
                                checkSleeping = false;
                                dogMovement.ClearFollowSomething();
                                dogMovement.StopMoving();
                                itemRigidbody.isKinematic = true;
                                itemRigidbody.useGravity = false;
                                collision.enabled = false;
                                dogAnimation.PlayEatInAir();
                            }
                        }
                    }
                }
            }
        }

        // Leaving through the window always destroys the sausage; the dog is stopped only if it
        // was following this one, and a cheerful dog facing the storm aim laughs.
        if (other.tag == "Window")
        {
            // The dog is only affected when this sausage is the current activity or the dog has
            // none.
            if (gameSystem.currentActivity == gameObject || !dogMovement.hasActivity)
            {
                if (dogMovement.isFollowing && dogMovement.followTransform == gameObject.transform)
                {
                    dogMovement.ClearFollowSomething();
                    dogMovement.StopMoving();
                }

                if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited ||
                    EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy)
                {
                    if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange
                     && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt
                     && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
                    {
                        RemoveFromLookAtList();
                        bool isLookingAway = dogMovement.CheckAngle(gameSystem.thunderStormAim.position, 90);
                        if (!isLookingAway)
                        {
                            dogMovement.StopMoving();
                            dogMovement.ResetDog();
                            dogAnimation.ReactionLaughRandom();
                        }
                    }
                }
            }

            DestroyItem();
        }

        if (other.tag == "Funnel")
        {
            // The enterFunnel guard keeps a second funnel trigger from starting another funnel
            // coroutine.
            if (!enterFunnel)
            {
                FunnelEnter();
            }
        }

        if (other.tag == "Recycle")
        {
            // Recycle triggers destroy the sausage without any reaction from the dog.
            DestroyItem();
        }
    }
}
