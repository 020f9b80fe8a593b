/*
 * Runs a water balloon that hangs on a SpringJoint, gets launched or dragged and thrown, and
 * bursts on its first collision, making the dog wet or react. A shelf click launches it at once. A
 * shelf hold plus HoldItem hands the joint to inputSystem for dragging, and ReleaseItem throws it
 * with a force scaled by input pressure. FireFromSausageMachine launches it with a random force
 * chosen per arm. canHitDog is false only while the balloon is held, and FixedUpdate then scales
 * the drip particles by pressure. hasCollided makes the burst in OnCollisionEnter happen only
 * once, and a Funnel trigger runs the EnterFunnel coroutine instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemWaterballoon : ItemClass
{
    /// <summary>
    /// When set, FixedUpdate passes the balloon's speed to the animator's Velocity parameter.
    /// </summary>
    public bool checkVelocity;
    /// <summary>
    /// Latched on the first collision so that later contacts do nothing.
    /// </summary>
    public bool hasCollided;
    public Transform waterSplashPrefab;
    public GameObject soundEffectPrefab;
    public AudioClip waterSplashAudioClip;
    public Animator waterballoonAnimator;
    /// <summary>
    /// Every launch path destroys this joint so the balloon flies free.
    /// </summary>
    SpringJoint itemSpringJoint;
    Collider lampCollider;
    public ParticleSystem waterDropsParticle;
    /// <summary>
    /// Base drip rate and lifetime, multiplied by input pressure while the balloon is held.
    /// </summary>
    public float waterDropsRate;
    public float waterDropsLifetime;

    protected override void Awake()
    {
        base.Awake();
        thisItemType = ActivityClass.activityType.waterballoon;
        itemRigidbody = gameObject.GetComponent<Rigidbody>();
        itemSpringJoint = gameObject.GetComponent<SpringJoint>();
        itemRigidbody.isKinematic = true;
        itemRigidbody.useGravity = false;
        // With no connected body, Unity anchors the joint to a fixed point in world space.
        itemSpringJoint.connectedBody = null;
        onShelf = true;
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    void FixedUpdate()
    {
        if (checkVelocity)
        {
            // A damp time of 0.1 eases the Velocity parameter instead of letting it jump between
            // physics steps.
            waterballoonAnimator.SetFloat("Velocity", itemRigidbody.velocity.magnitude, 0.1f, Time.deltaTime);
        }
        if (!canHitDog)
        {
            // Pressure is clamped to the range 0.8 to 3. For example, a rate of 10 at pressure 2
            // emits 20 particles, doubles the lifetime, and any pressure below 0.8 counts as 0.8.
            float inputPressure = Mathf.Clamp(inputSystem.primaryInputPressure, 0.8f, 3f);
            waterDropsParticle.emissionRate = waterDropsRate * inputPressure;
            waterDropsParticle.startLifetime = waterDropsLifetime * inputPressure;
        }
    }

    /// <summary>
    /// Unlike the towel, this does not register the balloon in the look-at or item lists, and it
    /// starts the drip particles.
    /// </summary>
    public override void FromShelf()
    {
        transform.parent = null;
        transform.localScale = new Vector3(1f, 1f, 1f);
        collision.enabled = true;
        itemRigidbody.isKinematic = false;
        itemRigidbody.useGravity = true;
        waterDropsParticle.Play();
        onShelf = false;
        shelfSystem.waterballoonOnShelf = false;
        if (shelfHinting)
        {
            shelfSystem.ShelfItemHinting(false, itemSlot);
        }
        shelfSystem.RemoveFromShelfItemList(gameObject, itemSlot);
    }

    public override void OnShelfClick()
    {
        // Removing the joint before FromShelf lets the shelfForce impulse and releaseTorque throw
        // the balloon freely; canHitDog is true for the whole flight.
        gameObject.layer = 0;
        Destroy(gameObject.GetComponent<SpringJoint>());
        FromShelf();
        shelfSystem.ToggleShelf();
        itemRigidbody.AddForce(shelfForce, ForceMode.Impulse);
        itemRigidbody.AddRelativeTorque(releaseTorque);
        waterballoonAnimator.SetTrigger("Launch");
        canHitDog = true;
        if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isScared && 
            !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
        {
            gameSystem.SetCurrentActivity(gameObject);
            dogLookAt.SetNewLookAtTarget(gameObject.transform);
        }
    }

    public override void OnShelfHold()
    {
        // The SpringJoint stays on so HoldItem can give it to inputSystem. Only the center, left
        // and right front colliders are ignored.
        inputSystem.inputPlaneWaterB.enabled = true;
        FromShelf();
        if (gameSystem.ipadDevice)
        {
            Physics.IgnoreCollision(collision, gameSystem.ipadColliderFrontCenter);
            Physics.IgnoreCollision(collision, gameSystem.ipadColliderFrontLeft);
            Physics.IgnoreCollision(collision, gameSystem.ipadColliderFrontRight);
        }
        else
        {
            Physics.IgnoreCollision(collision, gameSystem.iphoneColliderFrontCenter);
            Physics.IgnoreCollision(collision, gameSystem.iphoneColliderFrontLeft);
            Physics.IgnoreCollision(collision, gameSystem.iphoneColliderFrontRight);
        }
        waterballoonAnimator.SetTrigger("Play");
        shelfSystem.ToggleShelf();
    }

    public override void HoldItem()
    {
        inputSystem.holdItemInteraction = false;
        // inputSystem drags the balloon through this joint, and canHitDog is false so FixedUpdate
        // scales the drips by pressure.
        inputSystem.grabbedSpringJoint = gameObject.GetComponent<SpringJoint>();
        inputSystem.mouseOffset = mouseOffset;
        canHitDog = false;
        checkVelocity = true;
        if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isScared &&
            !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
        {
            gameSystem.SetCurrentActivity(gameObject);
            dogLookAt.SetNewLookAtTarget(gameObject.transform);
        }
    }

    public override void ReleaseItem()
    {
        gameObject.layer = 0;
        inputSystem.inputPlaneWaterB.enabled = false;
        canHitDog = true;
        // The joint is removed before the force so the spring cannot pull against the throw.
        Destroy(gameObject.GetComponent<SpringJoint>());
        float inputPressure = inputSystem.MyInputPressure(0.2f, 0.2f, 3f);
        // Only the z component is scaled by pressure; for example, releaseForce (0, 100, 300) at
        // pressure 2 gives (0, 100, 600).
        itemRigidbody.AddForce(releaseForce.x, releaseForce.y, releaseForce.z * inputPressure);
        waterballoonAnimator.SetTrigger("Launch");
    }

    public override void ReturnToShelf()
    {
        gameSystem.ResetCurrentActivity(gameObject);
        collision.enabled = false;
        trigger.enabled = false;
        itemRigidbody.isKinematic = true;
        itemRigidbody.useGravity = false;
        StartCoroutine("ReturningToShelf");
    }
    public override void FunnelEnter()
    {
        base.FunnelEnter();
        // The coroutine runs after the base funnel setup and moves the balloon by script, frame by
        // frame.
        StartCoroutine("EnterFunnel");
    }

    IEnumerator EnterFunnel()
    {
        // The first phase moves the balloon toward funnelTop until it is within 0.15. fracJourney
        // equals elapsed time times funnelSpeed divided by funnelDistance, so 0.5 s at speed 1
        // over 2 units gives 0.25. Because each Lerp starts from the current position and speed
        // grows every frame, the steps speed up; Vector3.Lerp clamps any fraction above 1.
        while (Vector3.Distance(transform.position, funnelTop.position) > 0.15f)
        {
            funnelSpeed += 0.1f;
            float distanceCovered = (Time.time - funnelStartTime) * funnelSpeed;
            float fracJourney = distanceCovered / funnelDistance;
            transform.position = Vector3.Lerp(transform.position, funnelTop.position, fracJourney);
            Vector3 direction = transform.position - funnel.position;
            Quaternion funnelRotation = Quaternion.LookRotation(direction, Vector3.up);
            transform.rotation = Quaternion.Lerp(transform.rotation, funnelRotation, 0.2f);
            yield return null;
        }
        // The second phase measures distance to the funnel itself but keeps the same start time,
        // so elapsed time keeps adding up.
        funnelDistance = Vector3.Distance(transform.position, funnel.position);
        while (Vector3.Distance(transform.position, funnel.position) > 0.05f)
        {
            funnelSpeed += 0.02f;
            float distanceCovered = (Time.time - funnelStartTime) * funnelSpeed;
            float fracJourney = distanceCovered / funnelDistance;
            transform.position = Vector3.Lerp(transform.position, funnel.position, fracJourney);
            // funnelReload is cleared after the call so the machine reloads only once per entry.
            if (fracJourney > 0.25f && funnelReload)
            {
                sausageMachineClass.FunnelReloadSpecial(thisItemType);
                funnelReload = false;
            }
            Vector3 direction = transform.position - funnel.position;
            Quaternion funnelRotation = Quaternion.LookRotation(direction, Vector3.up);
            transform.rotation = Quaternion.Lerp(transform.rotation, funnelRotation, 0.2f);
            funnelScaleSpeed += 0.01f;
            funnelScale = Mathf.Lerp(funnelScale, funnelTargetScale, funnelScaleSpeed);
            // The x and z scale shrink toward funnelTargetScale while y stays at 1, until the
            // balloon is within 0.05 of the funnel.
            transform.localScale = new Vector3(funnelScale, 1f, funnelScale);
            yield return null; 
        }
        DestroyItem();
        yield return null;
    }

    public override void FireFromSausageMachine(int arm)
    {
        // A machine launch sets up what FromShelf skips: look-at registration, physics and the
        // velocity check.
        Destroy(gameObject.GetComponent<SpringJoint>());
        transform.parent = null;
        transform.localScale = new Vector3(1f, 1f, 1f);
        lookAtSystem.AddToLookAtList(gameObject.transform);
        dogLookAt.AddToLookAtList(gameObject.transform);
        waterballoonAnimator.SetTrigger("Launch");
        waterDropsParticle.Play();
        ActivatePhysics();
        collision.enabled = true;
        onShelf = false;
        checkVelocity = true;
        // Arm 0 throws further on x and z than arm 1, and any other arm value adds no force or
        // torque.
        if (arm == 0)
        {
            itemRigidbody.AddForce(Random.Range(-20f, -60f), Random.Range(40f, 80f), Random.Range(-40f, -100f));
            itemRigidbody.AddTorque(Random.Range(-200f, 200f), Random.Range(-200f, 200f), Random.Range(-200f, 200f));
        }
        else if (arm == 1)
        {
            itemRigidbody.AddForce(Random.Range(-30f, 10f), Random.Range(40f, 60f), Random.Range(-10f, -60f));
            itemRigidbody.AddTorque(Random.Range(-200f, 200f), Random.Range(-200f, 200f), Random.Range(-200f, 200f));
        }
        if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isScared && 
            !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
        {
            gameSystem.SetCurrentActivity(gameObject);
            dogLookAt.SetNewLookAtTarget(gameObject.transform);
        }
    }

    public override void DestroyItem()
    {
        // Destroy takes effect at the end of the frame, so ResetCurrentActivity still receives a
        // valid object.
        RemoveFromLookAtList();
        inputSystem.inputPlaneWaterB.enabled = false;
        Destroy(gameObject);
        gameSystem.ResetCurrentActivity(gameObject);
    }


    private void OnCollisionEnter(Collision collision)
    {
        if (!hasCollided)
        {
            // The latch is set first, and the grabbed joint reference is cleared, so input stops
            // driving this balloon.
            hasCollided = true;
            inputSystem.grabbedSpringJoint = null;
            // Rotate the quirt to face away from the surface
            ContactPoint contact = collision.contacts[0];
            Quaternion rot = Quaternion.FromToRotation(Vector3.forward, contact.normal);
            // The splash sits 0.2 units out along the surface normal and faces away from the
            // surface.
            Vector3 pos = contact.point + (contact.normal * 0.2f);

            // Spawn a quirt at the position of the contact, but just above the surface
            Instantiate(waterSplashPrefab, pos, rot);

            GameObject soundEffectGObject = Instantiate(soundEffectPrefab, pos, rot);
            soundEffectGObject.GetComponent<SoundEffectScript>().PlaySoundEffect(waterSplashAudioClip, 0.1f);

            RemoveFromLookAtList();
            // On a direct hit, input releases the balloon if it is the grabbed one, the dog turns
            // wet if it was dry, and it plays the hit reaction for this item type.
            if (collision.collider.tag == "Player" || collision.collider.tag == "PlayerHead")
            {
                if (inputSystem.grabbedRigidbody != null && inputSystem.grabbedRigidbody.gameObject == gameObject)
                {
                    inputSystem.InputForceReleaseItem();
                }
                if (!dogMovement.isWet)
                {
                    dogEffects.ToggleWetParticle(true);
                }
                dogAnimation.ReactionHit(thisItemType);
                DestroyItem();
            }
            else
            {
                if (inputSystem.grabbedRigidbody != null && inputSystem.grabbedRigidbody.gameObject == gameObject)
                {
                    inputSystem.InputForceReleaseItem();
                }
                // A splash within 2 units of the dog's center of gravity wets it and makes it
                // shake if it was dry. A very angry dog barks, and any other emotion plays
                // HitReaction; beyond 2 units the dog does not react.
                float distance = Vector3.Distance(pos, inputSystem.dogCenterOfGravity.position);
                if (distance < 2f)
                {
                    if (!dogMovement.isWet)
                    {
                        dogEffects.ToggleWetParticle(true);
                        dogAnimation.ReactionShakeOffWater();
                    }
                    if (EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry)
                    {
                        dogAnimation.ReactionBarkVeryAngryRandom();
                    }
                    else
                    {
                        dogAnimation.hitByThis = thisItemType;
                        dogAnimation.HitReaction();
                    }
                }
                DestroyItem();
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Any Window contact destroys the balloon. The dog laughs only under the same emotion,
        // state and CheckAngle conditions as the towel.
        if (other.tag == "Window")
        {
            if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || 
                EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy)
            {
                if (inputSystem.dogInputReady && !dogMovement.hasActivity && !dogMovement.hasEmotionChange && 
                    !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && 
                    !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
                {
                    RemoveFromLookAtList();
                    bool angle = dogMovement.CheckAngle(gameSystem.thunderStormAim.position, 90f);
                    if (!angle)
                    {
                        dogMovement.StopMoving();
                        dogMovement.ResetDog();
                        dogAnimation.ReactionLaughRandom();
                    }
                }
            }
            DestroyItem();
        }
        // Only while enterFunnel is false, so repeated Funnel triggers do not start the coroutine
        // again.
        if (other.tag == "Funnel" && !enterFunnel)
        {
            FunnelEnter();
        }
        if (other.tag == "Recycle")
        {
            DestroyItem();
        }
    }

}
