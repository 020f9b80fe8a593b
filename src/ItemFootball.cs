using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class ItemFootball : ItemClass
{
 
    public Animator footballAnimator;
    public Collider dogCollider;
    public Collider dogHeadCollider;
    public float dogOffset;
    public Transform dogMouth;
    public bool canHead;
    private bool isOutside;
    public int footballSlot;
    private Transform windowJumpOutPosition;
    public AudioSource footballAudioSource;
    public ParticleSystem impactParticle;
    public TrailRenderer speedTrailParticle;

    protected override void Awake()
    {
        base.Awake();
        thisItemType = ActivityClass.activityType.football;

        itemRigidbody = gameObject.GetComponent<Rigidbody>();
        itemRigidbody.isKinematic = true;
        itemRigidbody.useGravity = false;

        // The mouth point, the dog colliders and the window point are looked up by name and tag
        // when the ball is created, so these scene objects must already exist at that time.
        dogMouth = GameObject.Find("FootballMouthPosition").transform;

        dogCollider = GameObject.FindWithTag("Player").GetComponent<Collider>();
        dogHeadCollider = GameObject.FindWithTag("PlayerHead").GetComponent<Collider>();

        windowJumpOutPosition = GameObject.Find("WindowJumpOut").transform;

        // The impact audio source plays impactClip on every impact.
        impactAudioSource.clip = impactClip;

        impactParticle.transform.parent = effectsFolder;

        onShelf = true;
        footballSlot = itemManagementSystem.footballCount;

        // Reading .material gives this renderer its own material instance, so the tile offset and
        // hint emission set later affect only this ball.
        itemMaterial = gameObject.GetComponentInChildren<SkinnedMeshRenderer>().material;
        itemMaterial.globalIlluminationFlags = MaterialGlobalIlluminationFlags.None;
        itemMaterial.EnableKeyword("_EMISSION");

        // The texture is treated as a 4 by 4 atlas: scale 0.25 shows one quarter of each axis, and
        // each offset below picks one tile, e.g. (0, 0.75) is the top-left tile.
        itemMaterial.mainTextureScale = new Vector2(0.25f, 0.25f);

        // The shared footballCount cycles 1, 2, 3, 1 so each new ball takes the next texture tile;
        // footballSlot is read before the cycle advances, so it records the value this ball's tile
        // was picked from.
        if (itemManagementSystem.footballCount == 1)
        {
            itemMaterial.mainTextureOffset = new Vector2(0, 0.75f);
            itemManagementSystem.footballCount = 2;
        }
        else if (itemManagementSystem.footballCount == 2)
        {
            itemMaterial.mainTextureOffset = new Vector2(0f, 0.5f);
            itemManagementSystem.footballCount = 3;
        }
        else if (itemManagementSystem.footballCount == 3)
        {
            itemMaterial.mainTextureOffset = new Vector2(0.25f, 0.75f);
            itemManagementSystem.footballCount = 1;
        }
    }

    void Update()
    {
        if (checkSleeping)
        {
            if (gameSystem.currentActivity == gameObject)
            {
                // A ball near the floor (below 0.3) that has nearly stopped, between 0.1 and 0.2
                // speed, counts as settled enough for the dog to go for it before physics puts it
                // to sleep. The band starts above 0.1, so a ball already slower than that is not
                // activated here.
                if (itemRigidbody.velocity.magnitude > 0.1f && itemRigidbody.velocity.magnitude < 0.2f && transform.position.y < 0.3f)
                {
                    ActivateItem(false);
                }

            }

            if (itemRigidbody.IsSleeping())
            {
                // A ball sleeping against the closed window pane is cleared as the activity rather
                // than left for the dog to chase.
                if (WindowPaneCheck())
                {
                    //If the ball comes to rest where the closed window would stop it, the activity is reset
                    gameSystem.ResetCurrentActivity(gameObject);
                    idleTime = 2f;
                }

                // Clearing checkSleeping makes this a one-shot: it stops the idle from restarting
                // every frame and stops the ball hitting the dog after it has come to rest.
                checkSleeping = false;
                canHitDog = false;

                speedTrailParticle.enabled = false;

                StartItemIdle();

            }

        }

    }

    public override void FromShelf()
    {
        transform.parent = null;
        itemRigidbody.isKinematic = false;
        itemRigidbody.useGravity = true;
        collision.enabled = true;
        onShelf = false;
        shelfSystem.footballOnShelf = false;
        if (shelfHinting)
        {
            shelfSystem.ShelfItemHinting(false, itemSlot);
        }

        shelfSystem.RemoveFromShelfItemList(gameObject, itemSlot);

        itemManagementSystem.AddToFootballList(gameObject, footballSlot);

        //AUTO LOOK AT ADD
        lookAtSystem.AddToLookAtList(gameObject.transform);

        //DOG LOOK AT ADD
        dogLookAt.AddToLookAtList(gameObject.transform);
    }

    public override void OnShelfClick()
    {

        FromShelf();

        shelfSystem.ToggleShelf();

        itemRigidbody.AddForce(shelfForce);

        canHitDog = true;
        canHead = true;

        checkSleeping = true;

        speedTrailParticle.enabled = true;

        //CODE FOR ADDING AS AN ACTIVITY ITEM

        //Check input is ready, dog is not changing emotion, the dog is not vert sad, scared, being hurt, going to bed, jumping out the window or holding a stick
        if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
        {
            //If the dog is excited, very happy or normal we're good to add as an activity
            if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || EmotionClass.currentEmotionType == EmotionClass.emotion.normal)
            {
                //Sets this as the current activity
                gameSystem.SetCurrentActivity(gameObject);

                //DOG LOOK AT ADD
                dogLookAt.AddToLookAtList(gameObject.transform);
                dogLookAt.SetNewLookAtTarget(gameObject.transform);

                //If the dog is normal and the player hasn't hit the ball yet we don't increase the happy/tired meters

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
                    //Stop the dog
                    dogMovement.StopMoving();

                    //Checks whether the dog is looking away from the player
                    bool isLookingAway = dogMovement.CheckAngle(Camera.main.transform.position, 90f);
                    //If the dog is facing the player play a reaction (dogs look at the player when they see this item before it's been clicked)
                    if (!isLookingAway)
                    {
                        dogAnimation.ReactionReadyRandom();
                    }

                }

                //Makes the dog follow this item
                dogMovement.isFollowing = true;
                dogMovement.followOffset = followOffset;
                dogMovement.followMoveOffset = followMoveOffset;
                dogMovement.followTransform = gameObject.transform;
            }
            else if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired)
            {
                //DOG LOOK AT ADD
                dogLookAt.AddToLookAtList(gameObject.transform);
                dogLookAt.SetNewLookAtTarget(gameObject.transform);
            }
        }

    }

    public override void OnShelfHold()
    {

        FromShelf();

        shelfSystem.ToggleShelf();

        //CODE FOR ADDING AS AN ACTIVITY ITEM

        //Check input is ready, dog is not changing emotion, the dog is not vert sad, scared, being hurt, going to bed, jumping out the window or holding a stick
        if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
        {
            //If the dog was already excited or very happy
            if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy)
            {
                dogMovement.ResetDog();

                //Stop the dog
                dogMovement.StopMoving();

                //Checks whether the dog is looking away from the ball
                bool isLookingAway = dogMovement.CheckAngle(gameObject.transform.position, 90f);
                //If it is looking away turn towards the ball
                if (isLookingAway)
                {
                    Vector3 ballPosition = gameObject.transform.position;
                    ballPosition.y = 0;
                    dogMovement.TurnTowards(ballPosition);
                }
                //Otherwise play a reaction
                else
                {
                    dogAnimation.ReactionReadyRandom();
                }

            }

        }

    }

    public override void HoldItem()
    {


        inputSystem.mouseOffset = mouseOffset;
        inputSystem.holdItemInteraction = false;

        canHitDog = false;
        canHead = false;

        checkSleeping = false;

        ActivatePhysics();

        StopItemIdle();

        //PARTICLE EFFECTS HERE
        speedTrailParticle.enabled = false;

        dogLookAt.AddToLookAtList(gameObject.transform);

        //CODE FOR ADDING AS AN ACTIVITY ITEM

        //Check input is ready, dog is not changing emotion, the dog is not vert sad, scared, being hurt, going to bed, jumping out the window or holding a stick
        if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
        {
            //If the dog is excited, very happy or normal we're good to add as an activity
            if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || EmotionClass.currentEmotionType == EmotionClass.emotion.normal)
            {
                //Sets this as the current activity
                gameSystem.SetCurrentActivity(gameObject);

                //DOG LOOK AT ADD
                dogLookAt.AddToLookAtList(gameObject.transform);
                dogLookAt.SetNewLookAtTarget(gameObject.transform);

                //If the dog is normal and the player hasn't hit the ball yet we don't increase the happy/tired meters

                if (EmotionClass.currentEmotionType == EmotionClass.emotion.normal)
                {
                    dogMovement.StopMoving();
                    EmotionSystem.happyMeter = 1;
                    EmotionSystem.sadMeter = 0;
                    EmotionSystem.angryMeter = 0;
                    dogAnimation.SetAnimatorEmotionValues();
                    emotionSystem.CheckForEmotionChange();
                }


                //Makes the dog follow this item
                dogMovement.isFollowing = true;
                dogMovement.followOffset = followOffset;
                dogMovement.followMoveOffset = followMoveOffset;
                dogMovement.followTransform = gameObject.transform;
            }
            else if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired)
            {
                //DOG LOOK AT ADD
                dogLookAt.AddToLookAtList(gameObject.transform);
                dogLookAt.SetNewLookAtTarget(gameObject.transform);
            }
        }

    }

    public override void ActivateItem(bool clicked)
    {
        // This gate is looser than the others: sad, scared and hurt states pass here and are
        // handled below with a refusal, not ignored.
        if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isJumpingOutWindow && !dogMovement.isGoingToBed && !dogMovement.hasStick)
        {
            //If the item is clicked we run activateFlash
            if (clicked)
            {
                ActivateFlash();
            }

            //If the window pane is in the way we reset the item
            if (WindowPaneCheck())
            {
                // An excited dog facing the camera barks at the blocked ball before the
                // ball is reset.
                if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy)
                {
                    bool isLookingAway = dogMovement.CheckAngle(Camera.main.transform.position, 90f);
                    if (!isLookingAway)
                    {
                        dogMovement.ResetDog();
                        dogMovement.StopMoving();
                        dogAnimation.ReactionBarkRandom();

                    }
                }

                ResetItem();
            }
            else
            {

                // Very sad, scared or hurt dogs refuse the ball, and the ball is reset so it can
                // be activated again.
                if (!dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt)
                {


                    if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || EmotionClass.currentEmotionType == EmotionClass.emotion.normal)
                    {

                        if (dogMovement.isReacting)
                        {
                            dogAnimation.CancelReaction();
                        }

                        //Sets this as the current activity
                        gameSystem.SetCurrentActivity(gameObject);

                        //DOG LOOK AT ADD
                        dogLookAt.AddToLookAtList(gameObject.transform);
                        dogLookAt.SetNewLookAtTarget(gameObject.transform);

                        //If the dog is normal and the player hasn't hit the ball yet we don't increase the happy/tired meters

                        if (EmotionClass.currentEmotionType == EmotionClass.emotion.normal)
                        {
                            dogMovement.StopMoving();
                            EmotionSystem.happyMeter = 1;
                            EmotionSystem.sadMeter = 0;
                            EmotionSystem.angryMeter = 0;
                            dogAnimation.SetAnimatorEmotionValues();
                            emotionSystem.CheckForEmotionChange();
                        }


                        checkSleeping = false;

                        StopItemIdle();

                        speedTrailParticle.enabled = false;

                        // A ball still in the air while it may hit the dog, or one still moving
                        // faster than 0.8, is frozen and dropped to floor height 0.16 so the dog
                        // walks to a point that will not move away.
                        if ((canHitDog && transform.position.y > 0.3f) || itemRigidbody.velocity.magnitude > 0.8f)
                        {
                            itemRigidbody.isKinematic = true;
                            itemRigidbody.useGravity = false;
                            gameObject.transform.position = new Vector3(gameObject.transform.position.x, 0.16f, gameObject.transform.position.z);

                            canHitDog = false;
                        }

                        float ballDistance = Vector3.Distance(gameObject.transform.position, dog.transform.position);
                        if (ballDistance < dogOffset)
                        {
                            // A tighter 45 degree check is used here, so the dog turns only when
                            // the ball is well off to one side; otherwise it plays with the ball
                            // straight away.
                            bool isLookingAway = dogMovement.CheckAngle(gameObject.transform.position, 45f);
                            if (isLookingAway)
                            {
                                Vector3 ballPosition = gameObject.transform.position;
                                ballPosition.y = 0;
                                dogMovement.TurnOnSpot(ballPosition);
                            }
                            else
                            {
                                dogAnimation.PlayWithItem();
                            }
                        }

                        else
                        {
                            Vector3 direction = gameObject.transform.position - dog.transform.position;
                            // The target stands dogOffset short of the ball on the line from the
                            // dog. For example, with the ball 3 units away and dogOffset 0.5, the
                            // clamped vector is 0.5 long, so the dog stops 0.5 before the ball.
                            // When the ball is closer than dogOffset, the branch above handles it
                            // instead.
                            Vector3 desiredLocation = gameObject.transform.position - Vector3.ClampMagnitude(direction, dogOffset);

                            // Y is flattened so the destination lies on the floor plane, whatever
                            // the ball's height.
                            desiredLocation.y = 0;

                            dogMovement.NewDestination(desiredLocation);
                            // The stored position and offset let the movement code tell when the
                            // dog has arrived at this ball.
                            dogMovement.activatedItemPosition = gameObject.transform.position;
                            dogMovement.activatedItemPosition.y = 0;
                            dogMovement.activatedItemOffset = dogOffset;
                        }

                    }
                    else if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired || EmotionClass.currentEmotionType == EmotionClass.emotion.sad)
                    {

                        dogMovement.ResetDog();

                        dogMovement.StopMoving();

                        dogAnimation.ReactionRefuse();

                        ResetItem();
                    }
                    else if (EmotionClass.currentEmotionType == EmotionClass.emotion.angry || EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry)
                    {

                        if (dogMovement.isReacting)
                        {
                            dogAnimation.CancelReaction();
                        }

                        //Sets this as the current activity
                        gameSystem.SetCurrentActivity(gameObject);

                        //DOG LOOK AT ADD
                        dogLookAt.AddToLookAtList(gameObject.transform);
                        dogLookAt.SetNewLookAtTarget(gameObject.transform);

                        checkSleeping = false;

                        StopItemIdle();

                        speedTrailParticle.enabled = false;

                        if ((canHitDog && transform.position.y > 0.3f) || itemRigidbody.velocity.magnitude > 0.8f)
                        {
                            itemRigidbody.isKinematic = true;
                            itemRigidbody.useGravity = false;
                            gameObject.transform.position = new Vector3(gameObject.transform.position.x, 0.16f, gameObject.transform.position.z);

                            canHitDog = false;
                        }

                        float ballDistance = Vector3.Distance(gameObject.transform.position, dog.transform.position);
                        if (ballDistance < dogOffset)
                        {
                            bool isLookingAway = dogMovement.CheckAngle(gameObject.transform.position, 45f);
                            if (isLookingAway)
                            {
                                Vector3 ballPosition = gameObject.transform.position;
                                ballPosition.y = 0;
                                dogMovement.TurnOnSpot(ballPosition);
                            }
                            else
                            {
                                dogAnimation.PlayWithItem();
                            }
                        }

                        else
                        {
                            Vector3 direction = gameObject.transform.position - dog.transform.position;
                            Vector3 desiredLocation = gameObject.transform.position - Vector3.ClampMagnitude(direction, dogOffset);

                            desiredLocation.y = 0;

                            dogMovement.NewDestination(desiredLocation);
                            dogMovement.activatedItemPosition = gameObject.transform.position;
                            dogMovement.activatedItemPosition.y = 0;
                            dogMovement.activatedItemOffset = dogOffset;
                        }

                    }
                }
                else
                {
                    dogMovement.ResetDog();

                    dogMovement.StopMoving();

                    dogAnimation.ReactionRefuse();

                    ResetItem();
                }
            }
        }
        else
        {
            ResetItem();
        }
    }

    public override void ReleaseItem()
    {

        // Release force is scaled by input pressure, read with the arguments 1, 1 and 4.
        float inputPressure = inputSystem.MyInputPressure(1f, 1f, 4f);
        itemRigidbody.AddForce(releaseForce * inputPressure);
        itemRigidbody.AddRelativeTorque(releaseTorque);

        canHitDog = true;
        canHead = true;

        checkSleeping = true;

        speedTrailParticle.enabled = true;

        //Check input is ready, dog is not changing emotion, the dog is not vert sad, scared, being hurt, going to bed, jumping out the window or holding a stick
        if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
        {
            //If the dog is excited, very happy or normal we're good to add as an activity
            if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || EmotionClass.currentEmotionType == EmotionClass.emotion.normal)
            {

                if (dogMovement.isReacting)
                {
                    dogAnimation.CancelReaction();
                }

                //Sets this as the current activity
                gameSystem.SetCurrentActivity(gameObject);

                //DOG LOOK AT ADD
                dogLookAt.AddToLookAtList(gameObject.transform);
                dogLookAt.SetNewLookAtTarget(gameObject.transform);

                //If the dog is normal and the player hasn't hit the ball yet we don't increase the happy/tired meters

                if (EmotionClass.currentEmotionType == EmotionClass.emotion.normal)
                {
                    dogMovement.StopMoving();
                    EmotionSystem.happyMeter = 1;
                    EmotionSystem.sadMeter = 0;
                    EmotionSystem.angryMeter = 0;
                    dogAnimation.SetAnimatorEmotionValues();
                    emotionSystem.CheckForEmotionChange();
                }


                //Makes the dog follow this item
                dogMovement.isFollowing = true;
                dogMovement.followOffset = followOffset;
                dogMovement.followMoveOffset = followMoveOffset;
                dogMovement.followTransform = gameObject.transform;
            }
            else if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired)
            {
                //DOG LOOK AT ADD
                dogLookAt.AddToLookAtList(gameObject.transform);
                dogLookAt.SetNewLookAtTarget(gameObject.transform);
            }
        }

    }

    public override void AddForceToItem()
    {
        // The dog, its head and any helmet stop colliding with the ball while it is pushed away,
        // so the ball does not rebound straight into the dog. ResetItem turns these collisions
        // back on.
        Physics.IgnoreCollision(collision, dogCollider, true);
        Physics.IgnoreCollision(collision, dogHeadCollider, true);

        if (dogMovement.hasHelmet)
        {
            Physics.IgnoreCollision(collision, dogMovement.helmetClass.collision, true);
        }

        // The push is horizontal, away from the dog and scaled by distance (50 per unit), plus a
        // random sideways and upward kick.
        Vector3 baseDirection = transform.position - dog.transform.position;
        baseDirection.y = 0;
        itemRigidbody.AddForce(baseDirection * 50);

        itemRigidbody.AddForce(Random.Range(-30f, 30f), Random.Range(20f, 40f), 10);
        checkSleeping = true;

        speedTrailParticle.enabled = true;



        PlayAudioImpact();

    }

    public override void ToggleMouth()
    {
        // While held in the mouth the ball is kinematic, has no collider and is parented at the
        // mouth point with zero local offset, so it moves with the head. ThrowAwayItem undoes each
        // of these steps.
        itemRigidbody.isKinematic = true;
        itemRigidbody.useGravity = false;
        collision.enabled = false;
        transform.parent = dogMouth;
        transform.localPosition = new Vector3(0, 0, 0);
        transform.localRotation = Quaternion.identity;

        footballAnimator.SetBool("Grabbed", true);
    }

    public override void ThrowAwayItem()
    {
        transform.parent = null;
        itemRigidbody.isKinematic = false;
        itemRigidbody.useGravity = true;
        collision.enabled = true;

        footballAnimator.SetBool("Grabbed", false);
        // ForceMode.Acceleration ignores the ball's mass, so the throw strength does not depend on
        // the rigidbody's mass setting.
        itemRigidbody.AddRelativeForce(Random.Range(-100f, 100f), Random.Range(200f, 500f), Random.Range(200f, 300f), ForceMode.Acceleration);
        itemRigidbody.AddTorque(Random.Range(-100f, 100f), Random.Range(-100f, 100f), Random.Range(-100f, 100f));
    }

    public override void ThrowBack()
    {
        ActivatePhysics();
        checkSleeping = true;
        itemRigidbody.AddForce(Random.Range(-15f, -25f), Random.Range(10f, 20f), Random.Range(0f, -10f));

        speedTrailParticle.enabled = true;
    }

    public override void ReturnToShelf()
    {

        //If this item was being followed we stop the dog movement
        if (dogMovement.isFollowing && dogMovement.followTransform == gameObject.transform)
        {
            dogMovement.StopMoving();
            dogMovement.ClearFollowSomething();
        }

        //We clear this item as an activity
        gameSystem.ResetCurrentActivity(gameObject);

        //Resetting colliders
        collision.enabled = false;
        trigger.enabled = false;

        //Resetting rigidbodies
        itemRigidbody.isKinematic = true;
        itemRigidbody.useGravity = false;

        //Run the returning to shelf coroutine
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

        StartCoroutine("EnterFunnel");
    }

    IEnumerator EnterFunnel()
    {
        //Moving the object to the top of the funnel
        while (Vector3.Distance(transform.position, funnelTop.position) > 0.2f)
        {
            funnelSpeed += 0.1f;

            float distanceCovered = (Time.time - funnelStartTime) * funnelSpeed;
            float fracJourney = distanceCovered / funnelDistance;
            transform.position = Vector3.Lerp(transform.position, funnelTop.position, fracJourney);

            Vector3 direction = transform.position - funnel.position;
            Quaternion funnelRotation = Quaternion.LookRotation(direction);
            transform.rotation = Quaternion.Lerp(transform.rotation, funnelRotation, 0.2f);

            yield return null;
        }


        //Setting the funnel distance here means the object keeps enlarging as it gets closer to the funnel
        //Leaving it at the start of the couroutine it remained the same size for the entire length of teh funnel travel
        funnelDistance = Vector3.Distance(transform.position, funnel.position);

        //Moving the object from the top to the bottom
        while (Vector3.Distance(transform.position, funnel.position) > 0.05f)
        {
            funnelSpeed += 0.05f;

            float distanceCovered = (Time.time - funnelStartTime) * funnelSpeed;
            float fracJourney = distanceCovered / funnelDistance;
            transform.position = Vector3.Lerp(transform.position, funnel.position, fracJourney);

            // The reload is requested once, a quarter of the way down; clearing funnelReload stops
            // it firing again on later frames.
            if (fracJourney > 0.25f)
            {
                if (funnelReload)
                {
                    sausageMachineClass.FunnelReloadSpecial(thisItemType);
                    funnelReload = false;
                }
            }

            Vector3 direction = transform.position - funnel.position;
            Quaternion funnelRotation = Quaternion.LookRotation(direction);
            transform.rotation = Quaternion.Lerp(transform.rotation, funnelRotation, 0.2f);

            // The scale lerp speeds up by 0.01 each frame and moves x and y toward
            // funnelTargetScale. Z stays at 1.
            funnelScaleSpeed += 0.01f;
            funnelScale = Mathf.Lerp(funnelScale, funnelTargetScale, funnelScaleSpeed);

            transform.localScale = new Vector3(funnelScale, funnelScale, 1);

            yield return null;

        }

        //Checks if this item was the current activity, and if it's a cyclic emotion change
        if (gameSystem.currentActivity == gameObject && dogMovement.hasEmotionChange)
        {
            //If it is we set destoryOnFinish to true
            destroyOnFinish = true;
        }
        else
        {
            //If it isn't we destroy the item
            DestroyItem();
        }

        yield return null;
    }

    public override void FireFromSausageMachine(int arm)
    {
        transform.parent = null;

        itemManagementSystem.AddToFootballList(gameObject, footballSlot);

        //AUTO LOOK AT STUFF
        lookAtSystem.AddToLookAtList(gameObject.transform);

        dogLookAt.AddToLookAtList(gameObject.transform);

        ActivatePhysics();

        collision.enabled = true;

        checkSleeping = true;

        canHitDog = true;
        canHead = true;
        onShelf = false;

        speedTrailParticle.enabled = true;


        // Each sausage machine arm launches the ball with its own force range. Any other arm value
        // adds no force or torque.
        if (arm == 0)
        {
            itemRigidbody.AddForce(Random.Range(-5f, -15f), Random.Range(15f, 25f), Random.Range(-20f, -40f));
            itemRigidbody.AddTorque(Random.Range(-50f, 50f), Random.Range(-50f, 50f), Random.Range(-50f, 50f));
        }

        else if (arm == 1)
        {
            itemRigidbody.AddForce(Random.Range(-15f, 5f), Random.Range(20f, 30f), Random.Range(-5f, -30f));
            itemRigidbody.AddTorque(Random.Range(-50f, 50f), Random.Range(-50f, 50f), Random.Range(-50f, 50f));
        }

        //CODE FOR ADDING AS AN ACTIVITY ITEM

        //Check input is ready, dog is not changing emotion, the dog is not vert sad, scared, being hurt, going to bed, jumping out the window or holding a stick
        if (inputSystem.grabbedRigidbody == null && inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
        {
            //If the dog is excited, very happy or normal we're good to add as an activity
            if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || EmotionClass.currentEmotionType == EmotionClass.emotion.normal)
            {
                //Sets this as the current activity
                gameSystem.SetCurrentActivity(gameObject);

                //DOG LOOK AT ADD
                dogLookAt.AddToLookAtList(gameObject.transform);
                dogLookAt.SetNewLookAtTarget(gameObject.transform);

                //If the dog is normal and the player hasn't hit the ball yet we don't increase the happy/tired meters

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
                    //Stop the dog
                    dogMovement.StopMoving();

                    //Checks whether the dog is looking away from the player
                    bool isLookingAway = dogMovement.CheckAngle(Camera.main.transform.position, 90f);
                    //If the dog is facing the player play a reaction (dogs look at the player when they see this item before it's been clicked)
                    if (!isLookingAway)
                    {
                        dogAnimation.ReactionReadyRandom();
                    }

                }

                //Makes the dog follow this item
                dogMovement.isFollowing = true;
                dogMovement.followOffset = followOffset;
                dogMovement.followMoveOffset = followMoveOffset;
                dogMovement.followTransform = gameObject.transform;
            }
            else if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired)
            {
                //DOG LOOK AT ADD
                dogLookAt.AddToLookAtList(gameObject.transform);
                dogLookAt.SetNewLookAtTarget(gameObject.transform);
            }
        }

    }

    public override void ItemEmotionChange()
    {
        // Playing with an angry dog zeroes all four meters and turns off the angry hint.
        if (EmotionClass.currentEmotionType == EmotionClass.emotion.angry || EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry)
        {

            EmotionSystem.happyMeter = 0;
            EmotionSystem.tiredMeter = 0;

            EmotionSystem.sadMeter = 0;
            EmotionSystem.angryMeter = 0;

            hintSystem.HintAngry(false);

        }
        else
        {
            // The += changes the meter and the clamp then limits it to 0 to 2. For example, happy
            // 1.5 plus happyValue 1 becomes 2.5 and is clamped to 2.
            EmotionSystem.happyMeter = Mathf.Clamp((EmotionSystem.happyMeter += happyValue), 0f, 2f);
            EmotionSystem.tiredMeter = Mathf.Clamp((EmotionSystem.tiredMeter += tiredValue), 0f, 2f);
            // Sad and angry are overwritten with this item's values, not added to.
            EmotionSystem.sadMeter = sadValue;
            EmotionSystem.angryMeter = angryValue;

            dogEmotionalState.PlayedFootball();
        }

        dogAnimation.SetAnimatorEmotionValues();

    }

    public override void DidntRecieveItem()
    {
        //Clears the current activity
        gameSystem.ResetCurrentActivity(gameObject);

        //Upsets the dog about not recieving an item - effectively like a treat hint miss for not bringing the ball to the dog
        EmotionSystem.happyMeter = 0;
        // Sad goes up by 1, capped at 2, and happy drops to 0, the same as a missed treat hint.
        EmotionSystem.sadMeter = Mathf.Clamp(EmotionSystem.sadMeter += 1, 0f, 2f);
        dogAnimation.SetAnimatorEmotionValues();
        emotionSystem.CheckForEmotionChange();
    }

    public override void ItemReaction()
    {
        dogAnimation.ReactionBarkRandom();
    }

    public override void ResetItem()
    {

        // A ball already in the funnel is not reset, so physics cannot pull it out of the funnel
        // path.
        if (!enterFunnel)
        {
            gameObject.layer = 8;

            StopItemIdle();

            ActivatePhysics();

            Physics.IgnoreCollision(collision, dogCollider, false);
            Physics.IgnoreCollision(collision, dogHeadCollider, false);

            if (dogMovement.hasHelmet)
            {
                Physics.IgnoreCollision(collision, dogMovement.helmetClass.collision, false);
            }


            //If the ball is reset we want to check for when it's back to sleep
            //Otherwise the dog doesn't respond to "over"floating balls

            checkSleeping = true;

            isOutside = false;


        }
    }

    public override void DestroyItem()
    {

        gameSystem.ResetCurrentActivity(gameObject);

        RemoveFromLookAtList();

        //remove from balls list
        itemManagementSystem.RemoveFromFootballList(gameObject, footballSlot);

        // The impact particle was moved under effectsFolder in Awake, so destroying the ball does
        // not remove it; it has to be destroyed separately.
        Destroy(impactParticle.gameObject);
        Destroy(gameObject);
    }

    public override void PlayHint()
    {
        StartCoroutine("HintFlash");


        soundSystem.PlayHintSound();
    }

    IEnumerator HintFlash()
    {

        hintTimer = 0;

        while (hintTimer < 1f)
        {

            // PingPong with a length of 0.25 makes the emission rise and fall four times over the
            // one second the loop runs. The value is converted to gamma space before scaling
            // hintColor.
            float emission = Mathf.PingPong(hintTimer, 0.25f);
            Color finalColor = hintColor * Mathf.LinearToGammaSpace(emission);

            itemMaterial.SetColor("_EmissionColor", finalColor);

            hintTimer += Time.deltaTime;

            yield return null;
        }

        yield return null;

        // Emission is set to black after the loop, so the ball does not stay lit at the last pulse
        // value.
        itemMaterial.SetColor("_EmissionColor", Color.black);
    }


    void OnCollisionEnter(Collision other)
    {
        // Only impacts faster than 2 play a sound and particles, so resting contacts and rolling
        // stay silent.
        if (other.relativeVelocity.magnitude > 2f)
        {

            PlayAudioImpact();

            // contacts[0] is used for the particle position and direction. The particle is aimed
            // along the contact normal.
            impactParticle.transform.position = other.contacts[0].point;
            impactParticle.transform.rotation = Quaternion.LookRotation(other.contacts[0].normal);
            impactParticle.Play();
        }

        if (other.collider.tag == "Player" || other.collider.tag == "PlayerHead")
        {
            // The dog reacts to being hit only once per throw, at speeds above 4, and never while
            // it wears a helmet.
            if (canHitDog && !dogMovement.hasHelmet)
            {
                if (other.relativeVelocity.magnitude > 4f)
                {
                    canHitDog = false;
                    dogAnimation.ReactionHit(thisItemType);
                    dogEffects.DogHitParticle(other.contacts[0].point);
                }
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {

        if (other.tag == "DogCatch")
        {
            if (canHead && inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasHelmet && !dogMovement.hasStick)
            {
                // canHead is cleared before the speed and height checks, so a single pass through
                // the catch zone uses up the header chance even if no header plays.
                canHead = false;

                if (itemRigidbody.velocity.magnitude < 10f)
                {
                    if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy)
                    {
                        if (gameSystem.currentActivity == gameObject)
                        {
                            // Only a ball above 0.65 is headed; a lower ball passes through the
                            // catch zone without a header.
                            if (gameObject.transform.position.y > 0.65f)
                            {
                                canHitDog = false;

                                PlayAudioImpact();

                                //reset dog to stop movement
                                dogMovement.ClearFollowSomething();
                                dogMovement.StopMoving();
                                dogAnimation.PlayFootballHead();
                            }
                        }
                    }
                }
            }
        }

        if (other.tag == "Window")
        {
            // isOutside makes the window trigger act only once until ResetItem clears it.
            if (!isOutside)
            {
                checkSleeping = false;
                isOutside = true;

                //if item is current activity and not following - destroy the item so the dog doesn't click it when being followed
                if (gameSystem.currentActivity == gameObject && !dogMovement.isFollowing && dogMovement.followTransform != gameObject.transform)
                {
                    itemRigidbody.isKinematic = true;
                    destroyOnFinish = true;
                }
                //if item is current activity and being followed and the window is open respond like dog is following catch and jump out the window if excited
                else if (gameSystem.currentActivity == gameObject && dogMovement.isFollowing && dogMovement.followTransform == gameObject.transform)
                {
                    //turn off rigidbody and start jumping out
                    if (gameSystem.windowIsOpen && inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
                    {

                        if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy)
                        {

                            if (dogMovement.isReacting)
                            {
                                dogAnimation.CancelReaction();
                            }

                            dogMovement.StopMoving();
                            dogMovement.ClearFollowSomething();
                            canHitDog = false;
                            itemRigidbody.isKinematic = true;
                            // Dog input is turned off while the dog jumps out of the window after
                            // the ball.
                            inputSystem.dogInputReady = false;
                            dogMovement.isJumpingOutWindow = true;
                            dogMovement.NewDestination(windowJumpOutPosition.position);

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
                else
                {
                    DestroyItem();
                }
            }
        }

        if (other.tag == "Funnel")
        {
            if (!enterFunnel)
            {
                // Only a ball still in a thrown state, with both canHitDog and canHead set, enters
                // the funnel.
                if (canHitDog && canHead)
                {
                    FunnelEnter();
                }
            }
        }

        if (other.tag == "Recycle")
        {
            // Touching the recycle area always destroys the ball, whatever its state.
            DestroyItem();
        }
    }
}
