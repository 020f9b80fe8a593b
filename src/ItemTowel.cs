/*
 * Runs a towel item that sits kinematic on a shelf, turns into a cloth-simulated physics object
 * when taken down, and sets off dog reactions when it is held, activated or thrown out of a
 * window. A click or a hold on the shelf goes through FromShelf, which detaches the towel and
 * registers it in the item and look-at lists; DestroyItem removes it from those lists again.
 * HoldItem and ReleaseItem switch the object between layers 0 and 8 and switch the checkSleeping
 * flag, which Update polls to start the idle behaviour once the rigidbody settles. ActivateItem
 * always ends in ResetItem, which turns that sleep check back on. ItemEmotionChange adds this
 * item's happyValue to the shared happy meter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemTowel : ItemClass
{
    public float dogOffset;
    /// <summary>
    /// Both the cloth and the second collider stay off while shelved; FromShelf enables them and
    /// ReturnToShelf disables the collider again.
    /// </summary>
    public Cloth towelCloth;
    public Collider towelColliderA;
    /// <summary>
    /// Spawned at the towel's position by ItemEmotionChange.
    /// </summary>
    public GameObject destroyEffect;

    protected override void Awake()
	{
        // Kinematic with no gravity keeps the towel fixed on the shelf until FromShelf turns
        // physics on.
        base.Awake();
        thisItemType = ActivityClass.activityType.towel;
        itemRigidbody = gameObject.GetComponent<Rigidbody>();
        itemRigidbody.isKinematic = true;
        itemRigidbody.useGravity = false;
        itemMaterial = gameObject.GetComponentInChildren<SkinnedMeshRenderer>().material;
        // Turning on the emission keyword lets the _EmissionColor writes in HintFlash show on
        // shaders that gate emission on it.
        itemMaterial.EnableKeyword("_EMISSION");
        impactAudioSource.clip = impactClip;
        onShelf = true;
    }

	private void Update()
	{
        // The flag is cleared before StartItemIdle, so idle starts once each time the check is
        // set. OnShelfClick, ReleaseItem and ResetItem set it, and HoldItem clears it.
        if (checkSleeping)
		{
			if (itemRigidbody.IsSleeping())
			{
				checkSleeping = false;
				StartItemIdle();
            }
        }
	}

    public override void FromShelf()
    {
        // Detaching and resetting the scale to 1 stops the shelf's transform from carrying over to
        // the free towel.
        transform.parent = null;
        transform.localScale = new Vector3(1f, 1f, 1f);
        towelCloth.enabled = true;
        itemRigidbody.isKinematic = false;
        itemRigidbody.useGravity = true;
        collision.enabled = true;
        towelColliderA.enabled = true;
        onShelf = false;
        shelfSystem.towelOnShelf = false;
        // ipadDevice selects which set of six front colliders both towel colliders stop colliding
        // with.
        if (gameSystem.ipadDevice)
        {
            Physics.IgnoreCollision(collision, gameSystem.ipadColliderFrontCenter);
            Physics.IgnoreCollision(collision, gameSystem.ipadColliderFrontLeft);
            Physics.IgnoreCollision(collision, gameSystem.ipadColliderFrontLeftB);
            Physics.IgnoreCollision(collision, gameSystem.ipadColliderFrontRight);
            Physics.IgnoreCollision(collision, gameSystem.ipadColliderFrontRightB);
            Physics.IgnoreCollision(collision, gameSystem.ipadColliderFrontRightC);

            Physics.IgnoreCollision(towelColliderA, gameSystem.ipadColliderFrontCenter);
            Physics.IgnoreCollision(towelColliderA, gameSystem.ipadColliderFrontLeft);
            Physics.IgnoreCollision(towelColliderA, gameSystem.ipadColliderFrontLeftB);
            Physics.IgnoreCollision(towelColliderA, gameSystem.ipadColliderFrontRight);
            Physics.IgnoreCollision(towelColliderA, gameSystem.ipadColliderFrontRightB);
            Physics.IgnoreCollision(towelColliderA, gameSystem.ipadColliderFrontRightC);
        }
        else
        {
            Physics.IgnoreCollision(collision, gameSystem.iphoneColliderFrontCenter);
            Physics.IgnoreCollision(collision, gameSystem.iphoneColliderFrontLeft);
            Physics.IgnoreCollision(collision, gameSystem.iphoneColliderFrontLeftB);
            Physics.IgnoreCollision(collision, gameSystem.iphoneColliderFrontRight);
            Physics.IgnoreCollision(collision, gameSystem.iphoneColliderFrontRightB);
            Physics.IgnoreCollision(collision, gameSystem.iphoneColliderFrontRightC);

            Physics.IgnoreCollision(towelColliderA, gameSystem.iphoneColliderFrontCenter);
            Physics.IgnoreCollision(towelColliderA, gameSystem.iphoneColliderFrontLeft);
            Physics.IgnoreCollision(towelColliderA, gameSystem.iphoneColliderFrontLeftB);
            Physics.IgnoreCollision(towelColliderA, gameSystem.iphoneColliderFrontRight);
            Physics.IgnoreCollision(towelColliderA, gameSystem.iphoneColliderFrontRightB);
            Physics.IgnoreCollision(towelColliderA, gameSystem.iphoneColliderFrontRightC);
        }
        // The shelf hint is turned off before the slot leaves the shelf list, and the towel then
        // joins the single-item list and both look-at lists.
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
        // A click throws the towel out with a shelfForce impulse and waits for it to settle. A
        // hold gives no push and no sleep check, because HoldItem takes over.
        FromShelf();
        shelfSystem.ToggleShelf();
        itemRigidbody.AddForce(shelfForce, ForceMode.Impulse);
        checkSleeping = true;
    }

    public override void OnShelfHold()
    {
        FromShelf();
        shelfSystem.ToggleShelf();
    }

    public override void HoldItem()
    {
        // The layer becomes 0 while dragged, and ReleaseItem puts it back to 8. The per-item
        // offsets and dog hitbox size are copied into inputSystem for the drag.
        gameObject.layer = 0;
        checkSleeping = false;
        StopItemIdle();
        inputSystem.mouseOffset = mouseOffset;
        inputSystem.holdItemInteraction = interactionItem;
        inputSystem.holdItemOffset = interactionOffset; 
        inputSystem.dogHitbox.height = dogHitboxHeight;
        inputSystem.dogHitbox.radius = dogHitboxRadius;
        // The dog responds only when input is ready and none of the blocking states is set. In any
        // other case, only the hold setup above runs.
        if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
        {
            if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || 
                EmotionClass.currentEmotionType == EmotionClass.emotion.happy || EmotionClass.currentEmotionType == 
                EmotionClass.emotion.angry || EmotionClass.currentEmotionType == EmotionClass.emotion.tired ||
                EmotionClass.currentEmotionType == EmotionClass.emotion.sad)
            {
                gameSystem.SetCurrentActivity(gameObject);
                dogLookAt.AddToLookAtList(gameObject.transform);
                dogLookAt.SetNewLookAtTarget(gameObject.transform);
                // A wet dog stops and turns toward the towel, flattened to y = 0, when CheckAngle
                // against 90 degrees returns true; otherwise it barks.
                if (dogMovement.isWet)
                {
                    dogMovement.StopMoving();
                    bool angle = dogMovement.CheckAngle(gameObject.transform.position, 90f);
                    if (angle)
                    {
                        Vector3 target = gameObject.transform.position;
                        target.y = 0f;
                        dogMovement.TurnTowards(target);
                    }
                    else
                    {
                        dogAnimation.ReactionBarkRandom();
                    }
                }
            }
        } 
    }

    public override void ActivateItem(bool clicked)
    {
        // This outer gate leaves out isVerySad, isScared and isHurt, so a click still flashes in
        // those states even though the dog does not react.
        if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
        {
            if (clicked)
            {
                ActivateFlash();
            }
            if (!dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt)
            {
                // For a wet dog, only excited, veryHappy, happy, angry and tired can lead to a
                // bark, and sad is not in this list, unlike in HoldItem. A dry dog always refuses.
                if (dogMovement.isWet)
                {
                    if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || 
                        EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || 
                        EmotionClass.currentEmotionType == EmotionClass.emotion.happy || EmotionClass.currentEmotionType 
                        == EmotionClass.emotion.angry || 
                        EmotionClass.currentEmotionType == EmotionClass.emotion.tired)
                    {
                        bool angle = dogMovement.CheckAngle(Camera.main.transform.position, 90f);
                        if (!angle)
                        {
                            dogMovement.ResetDog();
                            dogMovement.StopMoving();
                            dogAnimation.ReactionBarkRandom();
                        }
                    }
                }
                else
                {
                    dogMovement.ResetDog();
                    dogMovement.StopMoving();
                    dogAnimation.ReactionRefuse();
                }
            }
        }
        // Runs whether or not the gates passed, so physics and the sleep check are always
        // restored.
        ResetItem();
    }

    public override void ReleaseItem()
    {
        // Layer 8 is restored, releaseForce and releaseTorque are applied, and the dog's current
        // activity is cleared.
        gameObject.layer = 8;
        itemRigidbody.AddForce(releaseForce);
        itemRigidbody.AddRelativeTorque(releaseTorque);
        checkSleeping = true;
        gameSystem.ResetCurrentActivity(gameObject);
    }

    public override void ItemEmotionChange()
    {
        // Adds happyValue and clamps the result to the range 0 to 2; for example, a meter of 1.8
        // plus 0.5 gives 2.0.
        EmotionSystem.happyMeter = Mathf.Clamp(EmotionSystem.happyMeter = EmotionSystem.happyMeter +  happyValue, 0f, 2f);
        dogAnimation.SetAnimatorEmotionValues();
        Instantiate(destroyEffect, transform.position, Quaternion.identity);
        soundSystem.PlaySuccessSound();
    }

    public override void ItemReaction()
    {
        dogAnimation.ReactionBarkRandom();
    }

    public override void ReturnToShelf()
    {
        gameSystem.ResetCurrentActivity(gameObject);
        // All three colliders and physics are switched off so ReturningToShelf can move the towel
        // without collisions.
        collision.enabled = false;
        towelColliderA.enabled = false;
        trigger.enabled = false;
        itemRigidbody.isKinematic = true;
        itemRigidbody.useGravity = false;
        StartCoroutine("ReturningToShelf");
    }

    public override void DestroyItem()
    {
        // Undoes the look-at and single-item registrations made in FromShelf before the object is
        // destroyed.
        RemoveFromLookAtList();
        itemManagementSystem.RemoveFromSingleItemList(gameObject, itemSlot);
        Destroy(gameObject); 
    }

    public override void ResetItem()
    {
        // After an activation, physics comes back on and the sleep check restarts idle once the
        // towel settles.
        StopItemIdle();
        ActivatePhysics();
        checkSleeping = true;
    }

    public override void PlayHint()
    {
        // The coroutine is started by its string name, so renaming HintFlash would break the hint
        // silently.
        StartCoroutine("HintFlash");
        soundSystem.PlayHintSound();
    }

    IEnumerator HintFlash()
    {
        hintTimer = 0f;
        // Runs for about 1 second. PingPong over 0.25 pulses emission from 0 to 0.25 and back,
        // about two pulses. It ends once the timer is within 0.01 of 1 or past it, so a large
        // frame step cannot overshoot the end.
        while (1f - hintTimer > 0.01f)
        {
            float emission = Mathf.PingPong(hintTimer, 0.25f);
            Color finalColor = hintColor * Mathf.LinearToGammaSpace(emission);
            itemMaterial.SetColor("_EmissionColor", finalColor);
            hintTimer += Time.deltaTime;
            yield return null;
        }
        yield return null;
        // Whatever point the pulse reached, the emission ends at black.
        itemMaterial.SetColor("_EmissionColor", Color.black);
    }

    private void OnCollisionEnter(Collision other)
    {
        // A contact makes the impact sound only when the relative speed is above 3 and the other
        // collider is not tagged Player or PlayerHead.
        if (other.relativeVelocity.magnitude > 3f && other.collider.tag != "Player" && other.collider.tag != "PlayerHead")
        {
            PlayAudioImpact();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // The towel is destroyed on any Window contact. The dog laughs only if it is excited or
        // very happy, has no current activity or blocking state, and CheckAngle toward
        // thunderStormAim returns false.
        if (other.tag == "Window")
        {
            if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == 
                EmotionClass.emotion.veryHappy)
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
        // A Recycle trigger destroys the towel without any dog reaction.
        if (other.tag == "Recycle")
        {
            DestroyItem();
        }
    }

}
