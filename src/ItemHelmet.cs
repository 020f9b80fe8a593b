/*
 * Drives a helmet item through its life: sitting kinematic on a shelf, falling free as a physics
 * body, gliding onto the dog's head and riding there, and finally being pulled into a funnel or
 * destroyed. The input callbacks HoldItem, ReleaseItem, PutOn and ActivateItem check the dog's
 * movement flags and current emotion before acting. PutOn starts the PluggingIn coroutine, which
 * ends in PluggedIn, and Unplug reverses that. The shared flags pluggedIn, puttingOn,
 * canBePluggedIn and checkSleeping gate most methods, so a helmet gliding onto the head ignores
 * holds, releases, resets and trigger zones. While worn, FixedUpdate spins the propeller from the
 * dog's move speed or from the flight and flapping states.
 */
using System.Collections;
using UnityEngine;

public class ItemHelmet : ItemClass
{
    /// <summary>
    /// Receives the TakeFlight bool and the damped Velocity float; Unplug zeroes Velocity when the
    /// helmet comes off the head.
    /// </summary>
    [HideInInspector] public Animator helmetAnimator;
    /// <summary>
    /// Trigger sphere whose radius switches between triggerDefaultRadius and triggerOnHeadRadius;
    /// it is disabled before the funnel and the shelf return, so it raises no further trigger
    /// events there.
    /// </summary>
    [HideInInspector] public SphereCollider helmetTrigger;
    /// <summary>
    /// Solid sphere whose radius switches between the default and on-head values together with the
    /// trigger. It and the two colliders below are enabled when the helmet leaves the shelf or the
    /// machine, and disabled for the funnel or the shelf return.
    /// </summary>
    [HideInInspector] public SphereCollider helmetCollision;
    [HideInInspector] public Collider helmetColliderA;
    [HideInInspector] public Collider helmetColliderB;

    /// <summary>
    /// Radius pairs: PutOn applies the on-head values before the glide starts, and Unplug and
    /// FireFromSausageMachine restore the default values.
    /// </summary>
    public float triggerDefaultRadius;
    public float triggerOnHeadRadius;
    public float collisionDefaultRadius;
    public float collisionOnHeadRadius;

    public float dogOffset;
    [HideInInspector] public Transform dogHelmetPosition;
    public GameObject propeller;
    /// <summary>
    /// Current spin in degrees per fixed step while the helmet is worn; it chases ten times the
    /// dog's move speed and is zeroed in Unplug.
    /// </summary>
    float propellerSpeed;
    /// <summary>
    /// Lerp factor applied each fixed step toward the target spin, so 0 never moves and 1 jumps
    /// straight to the target.
    /// </summary>
    public float propellerDamping;
    /// <summary>
    /// Set when the worn propeller spins faster than 7 and cleared when it drops below 7; a speed
    /// of exactly 7 leaves it unchanged.
    /// </summary>
    public bool helmetPropeller;

    /// <summary>
    /// Toggled by PlayItemAnimation; while the helmet is worn in the propeller room, it makes
    /// FixedUpdate spin the propeller at a fixed 15 degrees per step.
    /// </summary>
    [HideInInspector] public bool takeFlight;
    /// <summary>
    /// Set through HelmetFlapping; it gives the same fixed spin as flight but is only checked when
    /// takeFlight is false.
    /// </summary>
    [HideInInspector] public bool isFlapping;
    /// <summary>
    /// True from the start of the glide in PutOn until PluggedIn. While it is set, holds, releases,
    /// resets and the window, funnel and recycle triggers are ignored.
    /// </summary>
    [HideInInspector] public bool puttingOn;

    protected override void Awake()
    {
        base.Awake();

        // Layer 8 is the layer the helmet returns to whenever it is released, reset or worn; a
        // held helmet moves to layer 0.
        gameObject.layer = 8;

        thisItemType = ActivityClass.activityType.helmet;

        // The helmet starts on the shelf, so the body stays kinematic and gravity-free until
        // FromShelf or FireFromSausageMachine turns physics on.
        itemRigidbody = GetComponent<Rigidbody>();
        itemRigidbody.isKinematic = true;
        itemRigidbody.useGravity = false;

        // Reading the renderer's material gives this object its own material instance, which is
        // why DestroyItem destroys itemMaterial before the object. The emission keyword is enabled
        // on that instance only.
        itemMaterial = gameObject.GetComponentInChildren<SkinnedMeshRenderer>().material;
        itemMaterial.globalIlluminationFlags = MaterialGlobalIlluminationFlags.None;
        itemMaterial.EnableKeyword("_EMISSION");

        onShelf = true;

        // Requires an object tagged HelmetPosition in the scene. Its transform is both the target
        // of the glide and the parent while the helmet is worn.
        dogHelmetPosition = GameObject.FindGameObjectWithTag("HelmetPosition").transform;

        impactAudioSource.clip = impactClip;
    }

    /// <summary>
    /// Once a thrown or released helmet comes to rest, the activity is reset and idleTime set to 2
    /// when WindowPaneCheck returns true, and idling starts either way. Clearing checkSleeping
    /// makes this run once per throw.
    /// </summary>
    void Update()
    {
        if (checkSleeping)
        {
            if (itemRigidbody.IsSleeping())
            {
                if (WindowPaneCheck())
                {
                    gameSystem.ResetCurrentActivity(gameObject);
                    idleTime = 2f;
                }

                checkSleeping = false;
                StartItemIdle();
            }
        }
    }

    /// <summary>
    /// Runs once per physics step, so every spin value below is in degrees per fixed step rather
    /// than per second.
    /// </summary>
    void FixedUpdate()
    {

        if (!pluggedIn)
        {
            // While this helmet is the grabbed body, it is kept turned to face the dog's helmet
            // anchor.
            if (inputSystem.grabbedRigidbody != null && inputSystem.grabbedRigidbody.gameObject == gameObject)
            {              
                // Turn the item's rigidbody towards the dog

                Vector3 lookTowards = dogHelmetPosition.position - itemRigidbody.position;
                Quaternion rotation = Quaternion.LookRotation(lookTowards);
                itemRigidbody.rotation = Quaternion.Lerp(itemRigidbody.rotation, rotation, 10f);
            }
        }

        if (pluggedIn)
        {
            if (takeFlight)
            {
                if (gameSystem.currentRoomActivityType != ActivityClass.roomActivityType.propeller)
                {
                    // Outside the propeller room, PlayItemAnimation toggles takeFlight back to
                    // false, so flight there ends on the next physics step. Inside that room the
                    // propeller spins at a fixed 15 degrees per step.
                    PlayItemAnimation();
                }
                else
                {
                    propeller.transform.Rotate(Vector3.up * 15);
                }
            }
            else if (isFlapping)
            {
                propeller.transform.Rotate(Vector3.up * 15);
            }
            else
            {
                // Example: with moveSpeed 1 the target is 10, and with propellerDamping 0.2 the
                // speed goes 0, 2, 3.6, 4.88 and so on. Once it is within 0.5 of 10 it snaps
                // exactly to 10, so the approach finishes.
                propellerSpeed = Mathf.Lerp(propellerSpeed, dogMovement.moveSpeed * 10, propellerDamping);

                if (Mathf.Abs(propellerSpeed - (dogMovement.moveSpeed * 10)) < 0.5f)
                {
                    propellerSpeed = (dogMovement.moveSpeed * 10);
                }

                propeller.transform.Rotate(Vector3.up * propellerSpeed);

                // The animator receives one tenth of the spin, damped over 0.2 seconds, so a spin
                // of 10 feeds Velocity 1.
                helmetAnimator.SetFloat("Velocity", propellerSpeed * 0.1f, 0.2f, Time.deltaTime);

                // Both checks use 7, so the flag only changes once the speed crosses that value.
                if (!helmetPropeller)
                {
                    if (propellerSpeed > 7f)
                    {
                        helmetPropeller = true;
                    }
                }

                if (helmetPropeller)
                {
                    if (propellerSpeed < 7f)
                    {
                        helmetPropeller = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Detaches the helmet from the shelf at unit scale, hands it to physics and re-enables its
    /// three solid colliders.
    /// </summary>
    public override void FromShelf()
    {
        transform.parent = null;
        transform.localScale = new Vector3(1f, 1f, 1f);

        itemRigidbody.isKinematic = false;
        itemRigidbody.useGravity = true;

        helmetCollision.enabled = true;
        helmetColliderA.enabled = true;
        helmetColliderB.enabled = true;

        // Each solid collider ignores the front-center collider of whichever device layout is
        // active, so the helmet passes through that collider instead of bouncing off it.
        if (gameSystem.ipadDevice)
        {
            Physics.IgnoreCollision(helmetCollision, gameSystem.ipadColliderFrontCenter, true);
            Physics.IgnoreCollision(helmetColliderA, gameSystem.ipadColliderFrontCenter, true);
            Physics.IgnoreCollision(helmetColliderB, gameSystem.ipadColliderFrontCenter, true);
        }
        else
        {
            Physics.IgnoreCollision(helmetCollision, gameSystem.iphoneColliderFrontCenter, true);
            Physics.IgnoreCollision(helmetColliderA, gameSystem.iphoneColliderFrontCenter, true);
            Physics.IgnoreCollision(helmetColliderB, gameSystem.iphoneColliderFrontCenter, true);
        }

        // Moves the item from the shelf lists into the scene lists so that item management and
        // both look-at systems can track it. The shelf hint is switched off first, but only if it
        // was showing.
        onShelf = false;

        shelfSystem.helmetOnShelf = false;

        if (shelfHinting)
        {
            shelfSystem.ShelfItemHinting(false, itemSlot);
        }
        shelfSystem.RemoveFromShelfItemList(gameObject, itemSlot);

        itemManagementSystem.AddToSingleItemList(gameObject, itemSlot);
        lookAtSystem.AddToLookAtList(gameObject.transform);
        dogLookAt.AddToLookAtList(gameObject.transform);
    }

    /// <summary>
    /// A tap throws the helmet out with shelfForce and waits for it to sleep. canBePluggedIn stays
    /// false until a later hold sets it again.
    /// </summary>
    public override void OnShelfClick()
    {
        FromShelf();
        shelfSystem.ToggleShelf();

        itemRigidbody.AddForce(shelfForce, ForceMode.Impulse);
        checkSleeping = true;
        canBePluggedIn = false;

    }

    /// <summary>
    /// A hold only takes the helmet off the shelf; no force or sleep check is added because the
    /// player keeps holding it.
    /// </summary>
    public override void OnShelfHold()
    {
        FromShelf();
        shelfSystem.ToggleShelf();
    }

    /// <summary>
    /// Does nothing while the helmet is gliding onto the head. A worn helmet comes off only when
    /// input is ready and the dog is not scared and moving, changing emotion, jumping out of the
    /// window or going to bed. A loose helmet is always picked up. Both paths push this item's hold
    /// offsets and hitbox sizes into the input system, and let the dog watch the helmet when it is
    /// excited, very happy, happy or tired and otherwise free.
    /// </summary>
    public override void HoldItem()
    {
        if (!puttingOn)
        {
            if (pluggedIn && inputSystem.dogInputReady)
            {
                if ((dogMovement.isScared && dogMovement.isMoving) || dogMovement.hasEmotionChange || dogMovement.isJumpingOutWindow || dogMovement.isGoingToBed)
                {
                    // Can't unplug item if dog not ready for interaction          
                }
                else
                {
                    Unplug();

                    // Layer 0 applies while the helmet is held; release or reset puts it back on
                    // layer 8.
                    gameObject.layer = 0;

                    // Stopping the sleep check keeps a held helmet from being treated as settled.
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
                        if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited
                            || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || EmotionClass.currentEmotionType == EmotionClass.emotion.happy
                            || EmotionClass.currentEmotionType == EmotionClass.emotion.tired)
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
                // A loose helmet that is picked up becomes eligible for PutOn again, after
                // OnShelfClick or ReleaseItem switched that off.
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
                    if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited
                        || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || EmotionClass.currentEmotionType == EmotionClass.emotion.happy
                        || EmotionClass.currentEmotionType == EmotionClass.emotion.tired)
                    {
                        dogLookAt.AddToLookAtList(gameObject.transform);
                        dogLookAt.SetNewLookAtTarget(gameObject.transform);
                    }
                }
            }
        }        
    }

    /// <summary>
    /// Only a loose helmet reacts, and the flash fires only for clicks. An excited or very happy
    /// dog stops, then turns to the camera if the 90 degree CheckAngle test reports it is looking
    /// away, or barks otherwise. Any other emotion refuses, and a very sad, scared or hurt dog
    /// refuses without being stopped. ResetItem runs afterwards even when the dog was busy.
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
                    if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited
                        || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy)
                    {
                        dogLookAt.SetNewLookAtTarget(gameObject.transform);

                        dogMovement.ResetDog();
                        dogMovement.StopMoving();

                        bool isLookingAway = dogMovement.CheckAngle(Camera.main.transform.position, 90);

                        if (isLookingAway)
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

            ResetItem();
        }        
    }

    /// <summary>
    /// Releasing a loose helmet throws it. A random torque within plus or minus each releaseTorque
    /// axis adds tumble. The activity is reset and any pending ResetPlug is stopped, so
    /// canBePluggedIn stays false until the next hold.
    /// </summary>
    public override void ReleaseItem()
    {
        if (!pluggedIn && !puttingOn)
        {
            gameObject.layer = 8;
            checkSleeping = true;
            canBePluggedIn = false;

            // The result multiplies releaseForce directly; for example, a pressure of 2 doubles
            // the throw.
            float pressure = inputSystem.MyInputPressure(0.5f, 0.5f, 3.0f);

            itemRigidbody.AddForce(releaseForce * pressure, ForceMode.Impulse);
            itemRigidbody.AddRelativeTorque(
                Random.Range(-releaseTorque.x, releaseTorque.x),
                Random.Range(-releaseTorque.y, releaseTorque.y),
                Random.Range(-releaseTorque.z, releaseTorque.z));

            gameSystem.ResetCurrentActivity(gameObject);

            StopCoroutine("ResetPlug");
        }
    }

    /// <summary>
    /// Decides whether the dog accepts the helmet. A very sad, hurt, or scared but still dog
    /// refuses, and ResetPlug blocks plugging for one second. A dog that is not scared and is
    /// excited, very happy or happy takes it: the helmet claims the current activity, goes
    /// kinematic, switches to the on-head radii, and PluggingIn glides it into place. A sad, tired
    /// or angry dog blocks plugging for a second and refuses only when not looking away. A scared
    /// dog that is moving matches no branch, so nothing happens.
    /// </summary>
    public override void PutOn(bool released)
    {
        if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isJumpingOutWindow && !dogMovement.isGoingToBed && !dogMovement.hasStick)
        {

            if (dogMovement.isVerySad || dogMovement.isHurt || (dogMovement.isScared && !dogMovement.isMoving))
            {
                // Check whether the dog is ready to interact            
                canBePluggedIn = false;
                dogAnimation.ReactionRefuse();

                // Stopping before starting restarts the one second timer instead of running two
                // timers at once.
                StopCoroutine("ResetPlug");
                StartCoroutine("ResetPlug");
            }
            else if (!dogMovement.isScared)
            {
                if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited
                    || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || EmotionClass.currentEmotionType == EmotionClass.emotion.happy)
                {
                    if (dogMovement.isReacting)
                    {
                        dogAnimation.CancelReaction();
                    }

                    gameSystem.SetCurrentActivity(gameObject);

                    dogLookAt.AddToLookAtList(gameObject.transform);
                    dogLookAt.SetNewLookAtTarget(gameObject.transform);
                    dogMovement.StopMoving();
                    checkSleeping = false;
                    canBePluggedIn = false;
                    puttingOn = true;

                    itemRigidbody.isKinematic = true;
                    itemRigidbody.useGravity = false;

                    helmetCollision.radius = collisionOnHeadRadius;
                    helmetTrigger.radius = triggerOnHeadRadius;

                    // The dog's head hitbox stays off while the helmet is on; Unplug switches it
                    // back on.
                    inputSystem.dogHeadHitbox.enabled = false;

                    // While worn, the helmet is out of the item and look-at lists; Unplug adds it
                    // back.
                    itemManagementSystem.RemoveFromSingleItemList(gameObject, itemSlot);
                    RemoveFromLookAtList();

                    dogAnimation.PlayWithItem();

                    StopCoroutine("ResetPlug");

                    StartCoroutine("PluggingIn");
                }
                else if (EmotionClass.currentEmotionType == EmotionClass.emotion.sad
                    || EmotionClass.currentEmotionType == EmotionClass.emotion.tired || EmotionClass.currentEmotionType == EmotionClass.emotion.angry)
                {
                    // Check whether the dog is ready to interact
                    canBePluggedIn = false;
                    StopCoroutine("ResetPlug");
                    StartCoroutine("ResetPlug");

                    bool isLookingAway = dogMovement.CheckAngle(Camera.main.transform.position, 90);

                    if (!isLookingAway)
                    {
                        dogMovement.ResetDog();
                        dogMovement.StopMoving();

                        dogAnimation.ReactionRefuse();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Glides the helmet in two stages: first to a point 0.5 above the anchor, then down onto it,
    /// each stage ending within 0.05. Every frame it lerps from the current position by elapsed
    /// seconds divided by the stage's starting distance, so the move eases out. Example: starting 2
    /// away, at 0.5 seconds the helmet covers a quarter of what remains. The second stage keeps the
    /// first stage's start time, so its factor starts large: after 1.5 seconds with 0.5 left the
    /// factor is 3, which Lerp clamps to 1, and the helmet lands at once.
    /// </summary>
    IEnumerator PluggingIn()
    {
        itemRigidbody.isKinematic = true;
        itemRigidbody.useGravity = false;

        float placeHelmetStartTime = Time.time;
        float placeHelmetDistance = Vector3.Distance(transform.position, dogHelmetPosition.position + new Vector3(0, 0.5f, 0));

        while (Vector3.Distance(transform.position, dogHelmetPosition.position + new Vector3(0, 0.5f, 0)) > 0.05f)
        {
            float distanceCovered = (Time.time - placeHelmetStartTime) * 1f;
            float fracJourney = distanceCovered / placeHelmetDistance;

            transform.position = Vector3.Lerp(transform.position, dogHelmetPosition.position + new Vector3(0, 0.5f, 0), fracJourney);
            transform.rotation = Quaternion.Lerp(transform.rotation, dogHelmetPosition.rotation, fracJourney);
            yield return null;
        }

        placeHelmetDistance = Vector3.Distance(transform.position, dogHelmetPosition.position);

        while (Vector3.Distance(transform.position, dogHelmetPosition.position) > 0.05f)
        {
            float distanceCovered = (Time.time - placeHelmetStartTime) * 1f;
            float fracJourney = distanceCovered / placeHelmetDistance;

            transform.position = Vector3.Lerp(transform.position, dogHelmetPosition.position, fracJourney);
            transform.rotation = Quaternion.Lerp(transform.rotation, dogHelmetPosition.rotation, fracJourney);
            yield return null;
        }

        PluggedIn();

        yield return null;
    }

    /// <summary>
    /// Parents the helmet to the anchor with zero local offset so it follows the head. It then
    /// turns on animator layer 6 at full weight, plays the attach sound and clears puttingOn.
    /// </summary>
    public override void PluggedIn()
    {
        transform.parent = dogHelmetPosition;
        transform.localPosition = new Vector3(0, 0, 0);
        transform.localRotation = Quaternion.identity;

        itemRigidbody.isKinematic = true;
        itemRigidbody.useGravity = false;

        pluggedIn = true;

        dogMovement.DogHasHelmet(true, gameObject);

        dogAnimator.SetLayerWeight(6, 1);

        soundSystem.PlayInputAttachSound();

        gameObject.layer = 8;

        puttingOn = false;
    }

    /// <summary>
    /// Reverses PluggedIn. Flight stops and Velocity is zeroed. The helmet rejoins the item and
    /// look-at lists, is unparented, gets physics and the default radii. The dog loses the helmet
    /// and the layer 6 weight. canBePluggedIn is not set here; ResetPlug sets it one second later
    /// unless the helmet is worn again.
    /// </summary>
    public override void Unplug()
    {
        if (takeFlight)
        {
            takeFlight = false;
            helmetAnimator.SetBool("TakeFlight", false);
        }

        helmetAnimator.SetFloat("Velocity", 0);

        itemManagementSystem.AddToSingleItemList(gameObject, itemSlot);
        lookAtSystem.AddToLookAtList(gameObject.transform);
        dogLookAt.AddToLookAtList(gameObject.transform);

        transform.parent = null;

        ActivatePhysics();

        helmetCollision.radius = collisionDefaultRadius;
        helmetTrigger.radius = triggerDefaultRadius;

        pluggedIn = false;
        propellerSpeed = 0f;

        dogMovement.DogHasHelmet(false, null);

        inputSystem.dogHeadHitbox.enabled = true;

        dogAnimator.SetLayerWeight(6, 0);

        StopCoroutine("ResetPlug");
        StartCoroutine("ResetPlug");
    }

    /// <summary>
    /// Re-allows plugging one second later, unless the helmet has been worn in the meantime. It is
    /// always started and stopped by name, which lets StopCoroutine with the same string cancel it.
    /// </summary>
    IEnumerator ResetPlug()
    {
        yield return new WaitForSeconds(1.0f);
        if (!pluggedIn)
        {
            canBePluggedIn = true;
        }
    }

    /// <summary>
    /// Flips takeFlight and mirrors it into the TakeFlight animator bool, so two calls return to
    /// the starting state.
    /// </summary>
    public override void PlayItemAnimation()
    {
        if (!takeFlight)
        {
            takeFlight = true;
            helmetAnimator.SetBool("TakeFlight", true);
        }
        else
        {
            takeFlight = false;
            helmetAnimator.SetBool("TakeFlight", false);
        }
    }

    /// <summary>
    /// Sets isFlapping from the argument and drives the same TakeFlight bool as PlayItemAnimation,
    /// without touching takeFlight.
    /// </summary>
    public override void HelmetFlapping(bool flapping)
    {
        if (flapping)
        {
            isFlapping = true;
            helmetAnimator.SetBool("TakeFlight", true);
        }
        else
        {
            isFlapping = false;
            helmetAnimator.SetBool("TakeFlight", false);
        }
    }

    /// <summary>
    /// Clears the activity, turns off every collider including the trigger and freezes the body,
    /// then hands the motion to the ReturningToShelf coroutine, started by name.
    /// </summary>
    public override void ReturnToShelf()
    {
        gameSystem.ResetCurrentActivity(gameObject);

        helmetCollision.enabled = false;
        helmetColliderA.enabled = false;
        helmetColliderB.enabled = false;
        helmetTrigger.enabled = false;

        itemRigidbody.isKinematic = true;
        itemRigidbody.useGravity = false;

        StartCoroutine("ReturningToShelf");
    }

    /// <summary>
    /// Lets physics move the body again; Unplug, FireFromSausageMachine and ResetItem all call it.
    /// </summary>
    public override void ActivatePhysics()
    {
        itemRigidbody.isKinematic = false;
        itemRigidbody.useGravity = true;
    }

    /// <summary>
    /// Runs the shared funnel entry first, then disables all four helmet colliders before
    /// EnterFunnel moves the helmet.
    /// </summary>
    public override void FunnelEnter()
    {
        base.FunnelEnter();

        helmetCollision.enabled = false;
        helmetColliderA.enabled = false;
        helmetColliderB.enabled = false;
        helmetTrigger.enabled = false;

        StartCoroutine("EnterFunnel");
    }

    /// <summary>
    /// Pulls the helmet to funnelTop and then into the funnel, the stages ending within 0.2 and
    /// 0.05. funnelSpeed grows every frame, by 0.1 in the first stage and 0.05 in the second. The
    /// lerp factor is elapsed time times speed over distance, so it rises faster and faster. The
    /// helmet rotates toward its offset from the target, which faces away from the point it is
    /// moving to.
    /// </summary>
    IEnumerator EnterFunnel()
    {
        while (Vector3.Distance(transform.position, funnelTop.position) > 0.2f)
        {
            funnelSpeed += 0.1f;

            float distanceCovered = (Time.time - funnelStartTime) * funnelSpeed;
            float fracJourney = distanceCovered / funnelDistance;

            transform.position = Vector3.Lerp(transform.position, funnelTop.position, fracJourney);

            Vector3 direction = transform.position - funnelTop.position;
            Quaternion funnelRotation = Quaternion.LookRotation(direction, Vector3.up);

            transform.rotation = Quaternion.Lerp(transform.rotation, funnelRotation, 0.2f);

            yield return null;
        }

        // The second stage measures its distance afresh but keeps funnelStartTime and the grown
        // speed, so its factor starts large.
        funnelDistance = Vector3.Distance(transform.position, funnel.position);

        while (Vector3.Distance(transform.position, funnel.position) > 0.05f)
        {
            funnelSpeed += 0.05f;

            float distanceCovered = (Time.time - funnelStartTime) * funnelSpeed;
            float fracJourney = distanceCovered / funnelDistance;

            transform.position = Vector3.Lerp(transform.position, funnel.position, fracJourney);

            // Once the factor passes 0.25, the machine is told to reload for the helmet type.
            // Clearing funnelReload stops that call from repeating in later frames.
            if (fracJourney > 0.25f)
            {
                if (funnelReload)
                {
                    sausageMachineClass.FunnelReloadSpecial(thisItemType);
                    funnelReload = false;
                }
            }

            Vector3 direction = transform.position - funnel.position;
            Quaternion funnelRotation = Quaternion.LookRotation(direction, Vector3.up);

            transform.rotation = Quaternion.Lerp(transform.rotation, funnelRotation, 0.3f);

            // The scale factor grows by 0.01 every frame, so the shrink toward funnelTargetScale
            // speeds up; after 10 frames the factor is 0.1 higher than at the start.
            funnelScaleSpeed += 0.01f;

            funnelScale = Mathf.Lerp(funnelScale, funnelTargetScale, funnelScaleSpeed);
            transform.localScale = new Vector3(funnelScale, funnelScale, funnelScale);

            yield return null;
        }

        // Reaching the funnel destroys the helmet.
        DestroyItem();

        yield return null;
    }

    /// <summary>
    /// Launches a helmet from a machine arm. It is detached at unit scale and registered in the
    /// item and look-at lists. It gets physics, its colliders and the default radii, and ignores
    /// the same device front collider as in FromShelf. The dog then watches it if it is in a
    /// friendly mood and free.
    /// </summary>
    public override void FireFromSausageMachine(int arm)
    {
        transform.parent = null;
        transform.localScale = new Vector3(1f, 1f, 1f);

        itemManagementSystem.AddToSingleItemList(gameObject, itemSlot);
        lookAtSystem.AddToLookAtList(gameObject.transform);
        dogLookAt.AddToLookAtList(gameObject.transform);

        ActivatePhysics();

        helmetCollision.enabled = true;
        helmetColliderA.enabled = true;
        helmetColliderB.enabled = true;

        if (gameSystem.ipadDevice)
        {
            Physics.IgnoreCollision(helmetCollision, gameSystem.ipadColliderFrontCenter, true);
            Physics.IgnoreCollision(helmetColliderA, gameSystem.ipadColliderFrontCenter, true);
            Physics.IgnoreCollision(helmetColliderB, gameSystem.ipadColliderFrontCenter, true);
        }
        else
        {
            Physics.IgnoreCollision(helmetCollision, gameSystem.iphoneColliderFrontCenter, true);
            Physics.IgnoreCollision(helmetColliderA, gameSystem.iphoneColliderFrontCenter, true);
            Physics.IgnoreCollision(helmetColliderB, gameSystem.iphoneColliderFrontCenter, true);
        }

        helmetCollision.radius = collisionDefaultRadius;
        helmetTrigger.radius = triggerDefaultRadius;

        checkSleeping = true;

        onShelf = false;

        // Arm 0 and arm 1 use different random force ranges and share a random torque of up to 50
        // on each axis; any other arm value gets no push at all.
        if (arm == 0)
        {
            itemRigidbody.AddForce(Random.Range(-50f, -150f), Random.Range(100f, 150f), Random.Range(-150f, -250f));
            itemRigidbody.AddTorque(Random.Range(-50f, 50f), Random.Range(-50f, 50f), Random.Range(-50f, 50f));
        }
        else if (arm == 1)
        {
            itemRigidbody.AddForce(Random.Range(-15f, 5f), Random.Range(100f, 150f), Random.Range(-50f, -200f));
            itemRigidbody.AddTorque(Random.Range(-50f, 50f), Random.Range(-50f, 50f), Random.Range(-50f, 50f));
        }

        // Check whether dog is ready to talk            

        if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited
            || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || EmotionClass.currentEmotionType == EmotionClass.emotion.happy
            || EmotionClass.currentEmotionType == EmotionClass.emotion.tired)
        {
            if (inputSystem.dogInputReady && !dogMovement.hasActivity && !dogMovement.hasEmotionChange && !dogMovement.isVerySad
                && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
            {
                dogLookAt.AddToLookAtList(gameObject.transform);
                dogLookAt.SetNewLookAtTarget(gameObject.transform);
            }
        }
    }

    /// <summary>
    /// Clears every registration the helmet may hold and drops animator layer 6 to 0. It then
    /// destroys the material instance made in Awake, and finally the object itself.
    /// </summary>
    public override void DestroyItem()
    {
        gameSystem.ResetCurrentActivity(gameObject);
        RemoveFromLookAtList();
        dogAnimator.SetLayerWeight(6, 0);
        itemManagementSystem.RemoveFromSingleItemList(gameObject, itemSlot);
        Destroy(itemMaterial);
        Destroy(gameObject);
    }

    /// <summary>
    /// Only a loose helmet that is not entering a funnel goes back to layer 8, stops idling,
    /// regains physics and waits to sleep again.
    /// </summary>
    public override void ResetItem()
    {
        if (!enterFunnel && !pluggedIn && !puttingOn)
        {
            gameObject.layer = 8;

            StopItemIdle();

            ActivatePhysics();

            checkSleeping = true;
        }
    }

	/// <summary>
	/// While the helmet is worn, a hit faster than 3 from an Item-tagged object of one of the eight
	/// listed types spawns hit and helmet particles at the first contact point. This is skipped
	/// while holdItemInteraction is set. A loose helmet only plays its impact sound, and only for
	/// relative speeds above 1.
	/// </summary>
	void OnCollisionEnter(Collision other)
    {
        if (pluggedIn)
        {
            if (other.collider.CompareTag("Item"))
            {
                if (!inputSystem.holdItemInteraction)
                {
                    if (other.gameObject.GetComponent<ItemClass>().thisItemType == ActivityClass.activityType.airplane
                        || other.gameObject.GetComponent<ItemClass>().thisItemType == ActivityClass.activityType.cushion
                        || other.gameObject.GetComponent<ItemClass>().thisItemType == ActivityClass.activityType.football
                        || other.gameObject.GetComponent<ItemClass>().thisItemType == ActivityClass.activityType.bouncingball
                        || other.gameObject.GetComponent<ItemClass>().thisItemType == ActivityClass.activityType.hairdryer
                        || other.gameObject.GetComponent<ItemClass>().thisItemType == ActivityClass.activityType.hairdryerplug
                        || other.gameObject.GetComponent<ItemClass>().thisItemType == ActivityClass.activityType.stick
                        || other.gameObject.GetComponent<ItemClass>().thisItemType == ActivityClass.activityType.squeakytoy)
                    {
                        if (other.relativeVelocity.magnitude > 3f)
                        {
                            dogEffects.DogHitParticle(other.contacts[0].point);
                            dogEffects.DogHelmetParticle();
                        }
                    }
                }                
            }
        }
        else
        {
            if (other.relativeVelocity.magnitude > 1f)
            {
                PlayAudioImpact();
            }
        }
    }

	/// <summary>
	/// The three tag checks are independent of one another, and each one skips a helmet that is
	/// worn or being put on.
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
        if (other.tag == "Window")
        {
            // A helmet that reaches a window is always destroyed. The dog only laughs when it is
            // excited or very happy, free, and facing the storm aim point.
            if (!pluggedIn && !puttingOn)
            {
                if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited
                    || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy)
                {
                    // Check whether dog is ready to talk            

                    if (inputSystem.dogInputReady && !dogMovement.hasActivity && !dogMovement.hasEmotionChange && !dogMovement.isVerySad
                        && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
                    {
                        // The helmet leaves the look-at list before the angle check and again
                        // inside DestroyItem.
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
                
                DestroyItem();
            }
        }

        // The funnel entry is also skipped when enterFunnel is already set, so it starts only
        // once.
        if (other.tag == "Funnel")
        {
            if (!enterFunnel && !pluggedIn && !puttingOn)
            {
                FunnelEnter();
            }
        }

        if (other.tag == "Recycle")
        {
            if (!pluggedIn && !puttingOn)
            {
                DestroyItem();
            }
        }

	}
}
