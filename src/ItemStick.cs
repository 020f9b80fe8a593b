using System.Collections;
using UnityEngine;


public class ItemStick : ItemClass
{
    private bool hasStick = false;
    // check if in outside trigger
    private bool isOutside = false;

    [Range(0f, 30f)]
    public float dogOffset;

    public Transform dogMouth;

    public Collider stickColliderA, stickColliderB;

    private Transform returnStickPosition;

    private Transform windowJumpOutPosition;


    protected override void Awake()
    {
        // The base setup runs first so the fields set below are not overwritten by it.
        base.Awake();
        thisItemType = ActivityClass.activityType.stick;
        // The stick starts kinematic and without gravity so it stays put on the shelf until
        // FromShelf releases it.
        itemRigidbody = gameObject.GetComponent<Rigidbody>();
        itemRigidbody.isKinematic = true;
        itemRigidbody.useGravity = false;

        // Reading .material gives this renderer its own material instance, so the emission enabled
        // here only affects this stick.
        itemMaterial = gameObject.GetComponentInChildren<MeshRenderer>().material;
        itemMaterial.globalIlluminationFlags = MaterialGlobalIlluminationFlags.None;
        itemMaterial.EnableKeyword("_EMISSION");
        
        // These scene objects must exist under these exact tag and names; if one is missing,
        // reading .transform on the null result throws and Awake stops.
        dogMouth = GameObject.FindGameObjectWithTag("PlayerMouth").transform;
        returnStickPosition = GameObject.Find("ReturnStickPosition").transform;
        windowJumpOutPosition = GameObject.Find("WindowJumpOut").transform;

        impactAudioSource.clip = impactClip;

        onShelf = true;
    }

    private void Update()
    {
        // checking to see if item has stopped moving after released
        if (checkSleeping == true)
        {

            // magnitude works out like a combined speed instead of xyz values
            if (gameSystem.currentActivity == this.gameObject)
            {

                // Treat a stick that has slowed to between 0.05 and 0.1 and lies below 0.3 on y as
                // landed, so the dog can go for it before the physics engine puts the body to
                // sleep.
                if (itemRigidbody.velocity.magnitude > 0.05f)
                {

                    if (itemRigidbody.velocity.magnitude < 0.1f)
                    {

                        if (transform.position.y < 0.3f)
                        {

                            dogMovement.ClearFollowSomething();
                            checkSleeping = false;
                            ActivateItem(false);

                        }
                    }
                }
            }

            // The checkSleeping test is repeated because the branch above may already have cleared
            // it this frame.
            if (itemRigidbody.IsSleeping() && checkSleeping == true)
            {

                // check for window jump out
                if (WindowPaneCheck())
                {
                    // Once the activity is reset, the currentActivity check below fails, so a
                    // stick resting in the window pane always falls through to the idle state.
                    gameSystem.ResetCurrentActivity(this.gameObject);
                    idleTime = 2;
                }

                if (gameSystem.currentActivity == this.gameObject)
                {

                    // Only a stick resting low enough (y below 0.3) is handed to the dog; one left
                    // higher up, such as on furniture, just goes idle.
                    if (transform.position.y < 0.3f)
                    {

                        dogMovement.ClearFollowSomething();
                        checkSleeping = false;
                        ActivateItem(false);
                        return;
                    }

                }
                // Reached when the stick is not the current activity or rests above 0.3; it stops
                // counting as a hit and starts idling.
                canHitDog = false;
                checkSleeping = false;
                StartItemIdle();
            }

        }
    }

    // ITEMCLASS OVERRIDE METHODS /////////////////////////////////////////////

    // is triggered if picking from shelf
    public override void FromShelf()
    {

        // Unparented from the shelf first so the physics below move it in world space.
        transform.parent = null;
        collision.enabled = true;

        stickColliderA.enabled = true;
        stickColliderB.enabled = true;

        itemRigidbody.isKinematic = false;
        itemRigidbody.useGravity = true;

        // stickOnShelf is cleared so the shelf knows this slot is empty.
        onShelf = false;
        shelfSystem.stickOnShelf = false;

        // deactivate shelf hinting
        if (shelfHinting)
        {
            shelfSystem.ShelfItemHinting(false, itemSlot);
        }

        // The slot moves from the shelf list to the loose item list, and both look-at systems
        // start tracking the stick.
        shelfSystem.RemoveFromShelfItemList(this.gameObject, itemSlot);
        itemManagementSystem.AddToSingleItemList(gameObject, itemSlot);
        lookAtSystem.AddToLookAtList(gameObject.transform);
        dogLookAt.AddToLookAtList(gameObject.transform);
    }

    // these methods are triggered when picked from shelf and released
    public override void OnShelfClick()
    {

        FromShelf();
        shelfSystem.ToggleShelf();

        // The shelf force is an impulse; the torque uses a random value in plus or minus
        // releaseTorque on each axis so no two throws spin alike.
        itemRigidbody.AddForce(shelfForce, ForceMode.Impulse);
        itemRigidbody.AddRelativeTorque(Random.Range(-releaseTorque.x, releaseTorque.x), Random.Range(-releaseTorque.y, releaseTorque.y), Random.Range(-releaseTorque.z, releaseTorque.z));
        
        // Both flags are set before the dog logic so Update starts watching for landing and a fast
        // hit can still register.
        canHitDog = true;
        checkSleeping = true;

        // The dog only reacts when it accepts input and is free of every blocking state, including
        // already carrying a stick.
        if (inputSystem.dogInputReady)
        {

            // dog emotion change readiness
            if (!dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt &&
                !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
            {

                // is dog excited, is very happy, or nothing
                if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy
                    || EmotionClass.currentEmotionType == EmotionClass.emotion.nothing)
                {
                    // register current activity
                    gameSystem.SetCurrentActivity(gameObject);

                    // add to look at list
                    dogLookAt.AddToLookAtList(gameObject.transform);
                    dogLookAt.SetNewLookAtTarget(gameObject.transform);

                    // if excited stop move + emotion change if nothing
                    if (EmotionClass.currentEmotionType == EmotionClass.emotion.nothing)
                    {
                        dogMovement.StopMoving();
                        // A neutral dog is forced fully happy, with sad and angry zeroed, before
                        // the emotion check, so it becomes eager to play.
                        EmotionSystem.happyMeter = 1f;
                        EmotionSystem.sadMeter = 0f;
                        EmotionSystem.angryMeter = 0f;
                        dogAnimation.SetAnimatorEmotionValues();
                        emotionSystem.CheckForEmotionChange();
                    }

                    // otherwise check for angle and trigger excited reaction
                    else
                    {
                        dogMovement.StopMoving();

                        // The excited reaction only plays when the dog is within 90 degrees of
                        // facing the camera.
                        bool backturned = dogMovement.CheckAngle(Camera.main.transform.position, 90f);

                        if (!backturned)
                            dogAnimation.ReactionReadyRandom();
                    }

                    // dog follow off item
                    dogMovement.isFollowing = true;
                    // Following is set last so the dog chases the stick with this item's offsets.
                    dogMovement.followOffset = followOffset;
                    dogMovement.followMoveOffset = followMoveOffset;
                    dogMovement.followTransform = gameObject.transform;
                }

                // is dog tired, add to look at list
                else if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired)
                {
                    // A tired dog only watches the stick; it does not follow it.
                    dogLookAt.AddToLookAtList(gameObject.transform);
                    dogLookAt.SetNewLookAtTarget(gameObject.transform);
                }
            }
        }
    }

    // triggered when holding item over shelf
    public override void OnShelfHold()
    {
        // Holding over the shelf takes the stick off without the release force or any dog
        // reaction.
        FromShelf();
        shelfSystem.ToggleShelf();
    }

    // activate item while holding it
    public override void HoldItem()
    {
        inputSystem.mouseOffset = mouseOffset;
        // Turned off so the input system treats this as a plain hold.
        inputSystem.holdItemInteraction = false;

        // remove ability to hit dog
        canHitDog = false;

        // stop activity
        checkSleeping = false;
        // Idle stops before physics are switched on so idle handling does not act on a held stick.
        StopItemIdle();
        ActivatePhysics();

        if (inputSystem.dogInputReady)
        {

            // dog emotion change readiness
            if (!dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt &&
                !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
            {

                // is dog excited, is very happy, or nothing
                if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy
                    || EmotionClass.currentEmotionType == EmotionClass.emotion.nothing)
                {
                    // register current activity
                    gameSystem.SetCurrentActivity(gameObject);

                    // add to look at list
                    dogLookAt.AddToLookAtList(gameObject.transform);
                    dogLookAt.SetNewLookAtTarget(gameObject.transform);

                    // if excited stop move + emotion change if nothing
                    if (EmotionClass.currentEmotionType == EmotionClass.emotion.nothing)
                    {
                        dogMovement.StopMoving();
                        EmotionSystem.happyMeter = 1f;
                        EmotionSystem.sadMeter = 0f;
                        EmotionSystem.angryMeter = 0f;
                        dogAnimation.SetAnimatorEmotionValues();
                        emotionSystem.CheckForEmotionChange();
                    }

                    // otherwise check for angle and trigger excited reaction
                    else
                    {
                        dogMovement.StopMoving();

                        bool backturned = dogMovement.CheckAngle(Camera.main.transform.position, 90f);

                        if (!backturned)
                            dogAnimation.ReactionReadyRandom();
                    }

                    // dog follow off item
                    dogMovement.isFollowing = true;
                    dogMovement.followOffset = followOffset;
                    dogMovement.followMoveOffset = followMoveOffset;
                    dogMovement.followTransform = gameObject.transform;
                }

                // is dog tired, add to look at list
                else if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired)
                {
                    dogLookAt.AddToLookAtList(gameObject.transform);
                    dogLookAt.SetNewLookAtTarget(gameObject.transform);
                }
            }
        }
    }

    // activate item via dog
    public override void ActivateItem(bool clicked)
    {
        // Every path that does not start the dog on the stick ends in ResetItem, so the stick is
        // always put back under physics and watched again.
        if (inputSystem.dogInputReady)
        {
            // dog is ready to change emotion
            if (!dogMovement.hasEmotionChange && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
            {
                if (clicked)
                    ActivateFlash();

                // window pane check
                if (WindowPaneCheck())
                {
                    // if dog excited or very happy, bark at stick through window then reset
                    if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy)
                    {
                        // check dog is looking at camera
                        bool backturned = dogMovement.CheckAngle(Camera.main.transform.position, 90f);

                        if (!backturned)
                        {

                            dogMovement.ResetDog();
                            dogMovement.StopMoving();
                            dogAnimation.ReactionBarkRandom();
                        }

                    }

                    // reset item
                    ResetItem();
                }

                // window pane is closed or open
                else
                {

                    // dog is not very sad, hurt or not scared
                    if (!dogMovement.isVerySad && !dogMovement.isHurt && !dogMovement.isScared)
                    {
                        // dog is happy etc
                        if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy
                            || EmotionClass.currentEmotionType == EmotionClass.emotion.nothing)
                        {
                            // cancel any reactions he's doing
                            if (dogMovement.isReacting)
                                dogAnimation.CancelReaction();

                            // register current activity
                            gameSystem.SetCurrentActivity(gameObject);

                            // add to look at list
                            dogLookAt.AddToLookAtList(gameObject.transform);

                            // is he nothing
                            if (EmotionClass.currentEmotionType == EmotionClass.emotion.nothing)
                            {
                                dogMovement.StopMoving();
                                EmotionSystem.happyMeter = 1f;
                                EmotionSystem.sadMeter = 0f;
                                EmotionSystem.angryMeter = 0f;
                                dogAnimation.SetAnimatorEmotionValues();
                                emotionSystem.CheckForEmotionChange();
                            }

                            // stop any checking
                            checkSleeping = false;
                            // checkSleeping and idle are stopped so Update does not hand the stick
                            // to the dog a second time while he heads for it.
                            StopItemIdle();

                            // calculate distance item from return stick position
                            float distance = Vector3.Distance(gameObject.transform.position, returnStickPosition.position);

                            // if distance to returnstickposition ref is greater than dogOffset times 1.5
                            if (distance > dogOffset * 1.5f)
                            {

                                // add dog to look target
                                dogLookAt.SetNewLookAtTarget(gameObject.transform);

                                // check dog has changed emotion and stop moving
                                if (EmotionClass.currentEmotionType == EmotionClass.emotion.nothing)
                                {
                                    dogMovement.StopMoving();
                                    EmotionSystem.happyMeter = 1f;
                                    EmotionSystem.sadMeter = 0f;
                                    EmotionSystem.angryMeter = 0f;
                                    dogAnimation.SetAnimatorEmotionValues();
                                    emotionSystem.CheckForEmotionChange();
                                }

                                // get distance between item and dog
                                float itemDistance = Vector3.Distance(gameObject.transform.position, dog.transform.position);

                                // already within dog offset distance
                                if (itemDistance < dogOffset)
                                {
                                    // check the dog hasn't got his back to the item
                                    bool backturned = dogMovement.CheckAngle(gameObject.transform.position, 45f);

                                    // dog back turned, then turn the dog
                                    if (backturned)
                                    {
                                        Vector3 stickPosition = gameObject.transform.position;
                                        // The turn target is flattened to the floor so the dog
                                        // turns only around the vertical axis.
                                        stickPosition.y = 0f;
                                        dogMovement.TurnOnSpot(stickPosition);
                                    }

                                    // dog facing item but inside offset start playing
                                    else
                                    {
                                        dogAnimation.PlayWithItem();
                                    }
                                }

                                // item is outside dog offset distance
                                else
                                {
                                    // destination = itemPosition - (itemPosition - Dog position vector) * dogOffsetMax
                                    Vector3 offsetVector = gameObject.transform.position - dog.transform.position;

                                    // Since this branch only runs when the stick is at least
                                    // dogOffset away, the clamp keeps the stop point exactly
                                    // dogOffset short of the stick on the line to the dog; stick 5
                                    // away and dogOffset 2 gives a stop 3 along from the dog.
                                    Vector3 newDestination = gameObject.transform.position - Vector3.ClampMagnitude(offsetVector, dogOffset);

                                    // y = 0



                                    newDestination.y = 0;

                                    // dog move to nav position
                                    dogMovement.NewDestination(newDestination);

                                    // The stick's flattened position and offset are stored on the
                                    // dog movement so it knows where the stick lay when the walk
                                    // started.
                                    dogMovement.activatedItemPosition = gameObject.transform.position;
                                    dogMovement.activatedItemPosition.y = 0f;
                                    dogMovement.activatedItemOffset = dogOffset;


                                }
                            }

                            // dog is at return stick position, play with item
                            else
                            {

                                // check the dog hasn't changed emotions and loop activity
                                if (EmotionClass.currentEmotionType == EmotionClass.emotion.nothing)
                                {
                                    dogMovement.StopMoving();
                                    EmotionSystem.happyMeter = 1f;
                                    EmotionSystem.sadMeter = 0f;
                                    EmotionSystem.angryMeter = 0f;
                                    dogAnimation.SetAnimatorEmotionValues();
                                    emotionSystem.CheckForEmotionChange();
                                }

                                // dog follow off item
                                dogMovement.isFollowing = true;
                                dogMovement.followOffset = followOffset;
                                dogMovement.followMoveOffset = followMoveOffset;
                                dogMovement.followTransform = gameObject.transform;

                            }
                        }

                        // dog is sad or tired
                        else
                        {
                            // Angry and other moods end the same way: the stick is reset and the
                            // dog stops and refuses.
                            if (EmotionClass.currentEmotionType == EmotionClass.emotion.angry || EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry)
                            {

                                if (!dogMovement.hasActivity)
                                {
                                    ResetItem();
                                    dogMovement.ResetDog();
                                    dogMovement.StopMoving();
                                    dogAnimation.ReactionRefuse();
                                }
                                else
                                {
                                    // just stop and play refuse animation
                                    ResetItem();
                                    dogMovement.ResetDog();
                                    dogMovement.StopMoving();
                                    dogAnimation.ReactionRefuse();
                                }
                            }
                            else
                            {
                                // just stop and play refuse animation
                                ResetItem();
                                dogMovement.ResetDog();
                                dogMovement.StopMoving();
                                dogAnimation.ReactionRefuse();
                            }
                        }
                    }

                    else
                    {
                        ResetItem();
                        dogMovement.ResetDog();
                        dogMovement.StopMoving();
                        dogAnimation.ReactionRefuse();
                    }
                }
            }


            // dog is busy, so continue
            else
            {
                ResetItem();
            }
        }

        // dog input not ready
        else
        {
            ResetItem();
        }
    }

    // release item
    public override void ReleaseItem()
    {
        // Set before the force so a throw straight into the dog can count as a hit.
        canHitDog = true;
        checkSleeping = true;

        // The throw force scales with the input pressure returned here.
        float mousePressure = inputSystem.MyInputPressure(1f, 1f, 4f);
        itemRigidbody.AddForce(releaseForce * mousePressure);
        itemRigidbody.AddRelativeTorque(Random.Range(-releaseTorque.x, releaseTorque.x), Random.Range(-releaseTorque.y, releaseTorque.y), Random.Range(-releaseTorque.z, releaseTorque.z));

        if (inputSystem.dogInputReady)
        {

            // dog emotion change readiness
            if (!dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt &&
                !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
            {

                // is dog excited, is very happy, or nothing
                if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy
                    || EmotionClass.currentEmotionType == EmotionClass.emotion.nothing)
                {

                    // cancel any reactions he's doing
                    if (dogMovement.isReacting)
                        dogAnimation.CancelReaction();

                    // register current activity
                    gameSystem.SetCurrentActivity(gameObject);

                    // add to look at list
                    dogLookAt.AddToLookAtList(gameObject.transform);
                    dogLookAt.SetNewLookAtTarget(gameObject.transform);

                    // if nothing, then emotion change and stop move
                    if (EmotionClass.currentEmotionType == EmotionClass.emotion.nothing)
                    {
                        dogMovement.StopMoving();
                        EmotionSystem.happyMeter = 1f;
                        EmotionSystem.sadMeter = 0f;
                        EmotionSystem.angryMeter = 0f;
                        dogAnimation.SetAnimatorEmotionValues();
                        emotionSystem.CheckForEmotionChange();
                    }

                    // dog follow off item
                    dogMovement.isFollowing = true;
                    dogMovement.followOffset = followOffset;
                    dogMovement.followMoveOffset = followMoveOffset;
                    dogMovement.followTransform = gameObject.transform;
                }

                // is dog tired, add to look at list
                else if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired)
                {
                    dogLookAt.AddToLookAtList(gameObject.transform);
                    dogLookAt.SetNewLookAtTarget(gameObject.transform);
                }
            }
        }
    }

    // is item sent to Dog Mouth
    public override void ToggleMouth()
    {

        // Made kinematic and taken off collision before parenting, so physics do not pull the
        // stick out of the mouth.
        itemRigidbody.isKinematic = true;
        itemRigidbody.useGravity = false;
        // Layer 0 is the default layer; ThrowBack and ResetItem return it to layer 8.
        gameObject.layer = 0;
        checkSleeping = false;
        collision.enabled = false;
        

        transform.parent = dogMouth;
        // Zeroing local position and rotation snaps the stick onto the mouth transform.
        transform.localPosition = new Vector3(0f, 0f, 0f);
        transform.localRotation = Quaternion.identity;

        dogLookAt.ResetLookAtTarget();

    }

    // is item thrown back to player
    public override void ThrowBack()
    {
        transform.parent = null;
        collision.enabled = true;

        stickColliderA.enabled = true;
        stickColliderB.enabled = true;

        itemRigidbody.isKinematic = false;
        itemRigidbody.useGravity = true;

        gameObject.layer = 8; // 8 is userlayer1

        // The vector is not normalised, so force grows with distance to the camera: 4 units away
        // gives 20 along it, with 2 added upward.
        Vector3 forceTowards = Camera.main.transform.position - gameObject.transform.position;
        itemRigidbody.AddForce(forceTowards * 5f);
        itemRigidbody.AddForce(Vector3.up * 2f);

    }



    // return item to shelf
    public override void ReturnToShelf()
    {
        // checks if dog is following this item
        if(dogMovement.isFollowing && dogMovement.followTransform == gameObject.transform)
        {
            dogMovement.StopMoving();
            dogMovement.ClearFollowSomething();
        }

        gameSystem.ResetCurrentActivity(gameObject);

        // All colliders and the trigger are off and the body kinematic so the stick passes through
        // the scene on its way to the shelf.
        collision.enabled = false;

        stickColliderA.enabled = false;
        stickColliderB.enabled = false;

        trigger.enabled = false;
        itemRigidbody.isKinematic = true;
        itemRigidbody.useGravity = false;
        StartCoroutine("ReturningToShelf");
    }

    // enters funnel method
    public override void FunnelEnter()
    {
        base.FunnelEnter();
        // The stick's own colliders are turned off so they do not catch on the funnel while the
        // coroutine moves it.
        stickColliderA.enabled = false;
        stickColliderB.enabled = false;
        StartCoroutine("EnterFunnel");
    }

    // enter funnel co-routine
    private IEnumerator EnterFunnel()
    {
        // Each frame lerps from the current position with a growing fraction, so the stick speeds
        // up toward the top; once the fraction reaches 1 it lands on the target and the loop exits
        // under 0.15.
        while (Vector3.Distance(transform.position, funnelTop.position) > 0.15f)
        {
            funnelSpeed += 0.1f;
            float distanceCovered = (Time.time - funnelStartTime) * funnelSpeed;
            float fracJourney = distanceCovered / funnelDistance;
            transform.position = Vector3.Lerp(transform.position, funnelTop.position, fracJourney);

            Vector3 direction = transform.position - funnelTop.position;
            Quaternion funnelRotation = Quaternion.LookRotation(direction);
            transform.rotation = Quaternion.Lerp(transform.rotation, funnelRotation, 0.3f);

            yield return null;
        }

        // The distance is measured afresh so the second stage's fraction is relative to the
        // funnel, not the top.
        funnelDistance = Vector3.Distance(transform.position, funnel.position);

        while (Vector3.Distance(transform.position, funnel.position) > 0.05f)
        {
            funnelSpeed += 0.05f;
            float distanceCovered = (Time.time - funnelStartTime) * funnelSpeed;
            float fracJourney = distanceCovered / funnelDistance;
            transform.position = Vector3.Lerp(transform.position, funnel.position, fracJourney);

            // this triggers a reload on the sausage machine funnel
            if (fracJourney > 0.25f && funnelReload)
            {
                sausageMachineClass.FunnelReloadSpecial(thisItemType);
                funnelReload = false;
            }

            Vector3 direction = transform.position - funnel.position;
            Quaternion funnelRotation = Quaternion.LookRotation(direction, Vector3.back);
            transform.rotation = Quaternion.Lerp(transform.rotation, funnelRotation, 0.3f);

            funnelScaleSpeed += 0.01f;
            funnelScale = Mathf.Lerp(funnelScale, funnelTargetScale, funnelScaleSpeed);
            // Only x and y shrink; z stays at 1.25 so the stick keeps its length while going down.
            transform.localScale = new Vector3(funnelScale, funnelScale, 1.25f);

            yield return null;
        }

        // The object is destroyed once it reaches within 0.05 of the funnel point.
        DestroyItem();

        yield return null;
    }

    // fire from sausage machine
    // 0 is horizontal, 1 is vertical
    public override void FireFromSausageMachine(int arm)
    {
        transform.parent = null;

        // The stick is registered in the item and look-at lists again before the launch, as in
        // FromShelf.
        itemManagementSystem.AddToSingleItemList(gameObject, itemSlot);
        lookAtSystem.AddToLookAtList(gameObject.transform);
        dogLookAt.AddToLookAtList(gameObject.transform);

        ActivatePhysics();
        collision.enabled = true;

        stickColliderA.enabled = true;
        stickColliderB.enabled = true;

        onShelf = false;

        // horizontal
        if (arm == 0)
        {
            // Random.Range accepts the bounds in either order, so these ranges still give values
            // between the two limits.
            itemRigidbody.AddForce(Random.Range(-100f, -150f), Random.Range(80f, 100f), Random.Range(-100f, -150f));
            itemRigidbody.AddRelativeTorque(Random.Range(-releaseTorque.x, releaseTorque.x), Random.Range(-releaseTorque.y, releaseTorque.y), Random.Range(-releaseTorque.z, releaseTorque.z));
        }

        // vertical
        else if (arm == 1)
        {
            itemRigidbody.AddForce(Random.Range(-15f, 5f), Random.Range(100f, 150f), Random.Range(-50f, -200f));
            itemRigidbody.AddTorque(Random.Range(-50f, 50f), Random.Range(-50f, 50f), Random.Range(-50f, 50f));
        }

        checkSleeping = true;
        canHitDog = true;

        

        // dog is available
        if (inputSystem.grabbedRigidbody == null)
        {
            if (inputSystem.dogInputReady)
            {

                // dog emotion change readiness
                if (!dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt &&
                    !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
                {

                    // is dog excited, is very happy, or nothing
                    if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy
                        || EmotionClass.currentEmotionType == EmotionClass.emotion.nothing)
                    {
                        // register current activity
                        gameSystem.SetCurrentActivity(gameObject);

                        // add to look at list
                        dogLookAt.AddToLookAtList(gameObject.transform);

                        dogLookAt.SetNewLookAtTarget(gameObject.transform);

                        // if nothing, then emotion change and stop move

                        if (EmotionClass.currentEmotionType == EmotionClass.emotion.nothing)
                        {
                            dogMovement.StopMoving();
                            EmotionSystem.happyMeter = 1f;
                            EmotionSystem.sadMeter = 0f;
                            EmotionSystem.angryMeter = 0f;
                            dogAnimation.SetAnimatorEmotionValues();
                            emotionSystem.CheckForEmotionChange();
                        }

                        // otherwise check for angle and trigger excited reaction

                        else
                        {
                            dogMovement.StopMoving();

                            bool backturned = dogMovement.CheckAngle(Camera.main.transform.position, 90f);

                            if (!backturned)
                                dogAnimation.ReactionReadyRandom();
                        }


                        // dog follow off item
                        dogMovement.isFollowing = true;
                        dogMovement.followOffset = followOffset;
                        dogMovement.followMoveOffset = followMoveOffset;
                        dogMovement.followTransform = gameObject.transform;
                    }

                    // is dog tired, add to look at list
                    else if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired)
                    {
                        dogLookAt.AddToLookAtList(gameObject.transform);
                        dogLookAt.SetNewLookAtTarget(gameObject.transform);
                    }
                }

            }
        }
    }

    // affect emotion change
    public override void ItemEmotionChange()
    {
        // The clamp result is written back, so happy and tired end between 0 and 2; happy at 1.8
        // plus 0.5 gives 2.
        EmotionSystem.happyMeter = Mathf.Clamp(EmotionSystem.happyMeter += happyValue, 0f, 2f);
        EmotionSystem.tiredMeter = Mathf.Clamp(EmotionSystem.tiredMeter += tiredValue, 0f, 2f);
        // Sad and angry are set outright, not added.
        EmotionSystem.sadMeter = sadValue;
        EmotionSystem.angryMeter = angryValue;

        dogAnimation.SetAnimatorEmotionValues();

        // change emotion of emotionistrigger based on parameters/enums
        // and set new dogEmotionalState
        dogEmotionalState.PlayedStick();

        // free up dog movement as not playing
        dogMovement.hasStick = false;
    }

    // dog reaction to item
    public override void ItemReaction()
    {
        dogAnimation.ReactionBarkRandom();
    }

    // didn't recieve item
    public override void DidntRecieveItem()
    {

        

        gameSystem.ResetCurrentActivity(gameObject);

        // Happiness drops to 0 and sadness rises by 1 up to 2; sadness at 1.5 becomes 2.
        EmotionSystem.happyMeter = 0f;
        EmotionSystem.sadMeter = Mathf.Clamp(EmotionSystem.sadMeter += 1f, 0f, 2f);

        dogAnimation.SetAnimatorEmotionValues();
        emotionSystem.CheckForEmotionChange();
    }

    // destroy this object
    public override void DestroyItem()
    {
        // The activity and list entries are cleared before Destroy so no system keeps a reference
        // to the removed object.
        gameSystem.ResetCurrentActivity(gameObject);
        RemoveFromLookAtList();
        itemManagementSystem.RemoveFromSingleItemList(gameObject, itemSlot);
        Destroy(gameObject);
    }

    // reset item activity and set to original position / reactivate any physics etc
    // resetting item
    public override void ResetItem()
    {
        // A stick in the funnel is left alone so the funnel coroutine keeps control of it.
        if (!enterFunnel)
        {
            gameObject.layer = 8; // 8 userlayer1
            StopItemIdle();
            ActivatePhysics();
            checkSleeping = true;
            // Clearing isOutside lets the window trigger fire again on a later throw.
            isOutside = false;
        }
    }

    // private method runs on collision to act like impact of front of his face
    private void OnCollisionEnter(Collision other)
    {

        // play audio impact
        if (other.relativeVelocity.magnitude > 1f)
        {
            PlayAudioImpact();
        }

        // stick based collision

        if (other.collider.tag == "Player" || (other.collider.tag == "PlayerHead" && !dogMovement.hasHelmet))
        {
            if (canHitDog)
            {
                // Only impacts over 3 hurt the dog; canHitDog is cleared so one throw hits at most
                // once.
                if (other.relativeVelocity.magnitude > 3f)
                {
                    // If the player still holds this stick, it is released before the hit reaction
                    // plays.
                    if (inputSystem.grabbedRigidbody != null && inputSystem.grabbedRigidbody.gameObject == this.gameObject)
                        inputSystem.InputForceReleaseItem();

                    canHitDog = false;
                    RemoveFromLookAtList();
                    dogAnimation.ReactionHit(thisItemType);
                    // Reading contacts[0] assumes the collision reports at least one contact
                    // point.
                    dogEffects.DogHitParticle(other.contacts[0].point);
                }
            }

        }
    }

    // private method runs on trigger enter for secondary collisions
    private void OnTriggerEnter(Collider other)
    {

        // if goes into window trigger, destroy item
        if (other.tag == "Window" && !isOutside)
        {
            checkSleeping = false;
            isOutside = true;

            
            // if current activity is this, and dog is not following this
            if (gameSystem.currentActivity == this.gameObject && 
                !dogMovement.isFollowing && dogMovement.followTransform != gameObject.transform)
            {
                // A stick that is the current activity but not being followed is frozen outside
                // and marked to be destroyed when done.
                itemRigidbody.isKinematic = true;
                destroyOnFinish = true;
            }
            
            // dog is following this and this was the current activity
            else if (gameSystem.currentActivity == this.gameObject && dogMovement.isFollowing && dogMovement.followTransform == gameObject.transform)
            {

                // The dog only jumps out after the stick if the window is open, he accepts input,
                // is free of blocking states and is excited or very happy; every other case
                // destroys the stick.
                if (gameSystem.windowIsOpen && inputSystem.dogInputReady)
                {
                    // is he excited or very happy
                    if (!dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt &&
                !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
                    {
                        if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy)
                        {
                            dogMovement.StopMoving();
                            dogMovement.ClearFollowSomething();

                            canHitDog = false;
                            // The stick is frozen and non-colliding so it waits outside for the
                            // dog.
                            itemRigidbody.isKinematic = true;
                            collision.enabled = false;

                            stickColliderA.enabled = false;
                            stickColliderB.enabled = false;

                            // The flag is set before the move so other handlers see the dog as
                            // busy with the window jump.
                            dogMovement.isJumpingOutWindow = true;
                            dogMovement.NewDestination(windowJumpOutPosition.position);

                            
                        }

                        // dog not happy enough to jump outside, destroy item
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


                // window is closed, so destroy item
                else
                {
                    
                    DestroyItem();
                }
            }


            // current activity not this item, so destroy it
            else
            {
                DestroyItem();
            }
        }

        // if goes into funnel trigger, move item to trigger below
        if (other.tag == "Funnel" && !enterFunnel)
        {
            FunnelEnter();
        }

        // if touches recycle, destroy
        if (other.tag == "Recycle")
        {
            DestroyItem();
        }
    }
}
