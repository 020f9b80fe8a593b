/*
 * Runs a spinnable propeller. The player kicks or drags the rotor blade rigidbody, and once it
 * spins faster than 15 rad/s FixedUpdate switches it on. Automatic torque then keeps it turning in
 * its last spin direction until the five-second PropellerTimer switches it off. ActivateObject,
 * HoldRoomObject and HoldingRoomObject apply torque and set the checkStart/checkSleeping flags
 * that FixedUpdate watches. PropellerOnOff starts or stops the animation, air particles, audio and
 * room activity, and while the propeller runs, further activations restart the timer and may send
 * a happy dog to play with it.
 */
using System.Collections;
using UnityEngine;

public class RoomPropeller : RoomClass
{
    /// <summary>
    /// Distance from the propeller at which the dog stops to play; it is also the length used to
    /// build the dog's approach point in ActivateObject.
    /// </summary>
    public float dogOffset;

    public Rigidbody rotorBladeRigidbody;
    public Animator propellerAnimator;

    public float torque;
    public float holdTorque;
    public float automaticTorque;
    public float maxTorque;
    public bool isOn;
    public bool checkStart;
    public bool checkSleeping;

    /// <summary>
    /// Spin direction sign about the local z axis, +1 or -1. Every torque this class applies is
    /// multiplied by it, so kicks and the automatic torque follow the last observed direction.
    /// </summary>
    int leftRight;

    public Collider propellerCollider;

    public Collider ignoreColliderA;
    public Collider ignoreColliderB;
    public Collider ignoreColliderC;
    public Collider ignoreColliderD;
    public Collider ignoreColliderE;
    public Collider ignoreColliderF;
    public Collider ignoreColliderG;
    public Collider dogCollider;

    public AudioSource propellerAudioSource;
    public AudioSource propellerAudioStartSource;
    public AudioClip startFailClip;
    public AudioClip startClip;
    public AudioClip loopClip;
    public AudioClip stopClip;


    public ParticleSystem propellerAirParticle;

    public MeshRenderer[] propellerMeshRenderers;
    public SkinnedMeshRenderer[] propellerSkinnedMeshRenderers;
    public Material[] propellerMaterials;
    public Color hintColor;

    protected override void Awake()
    {
        base.Awake();

        // Caps the blade's spin rate: maxTorque is used here as an angular velocity limit in
        // radians per second, not as a torque.
        rotorBladeRigidbody.maxAngularVelocity = maxTorque;
        // Aligning the inertia tensor with the local axes keeps torque applied about local z
        // spinning the blade about that same axis.
        rotorBladeRigidbody.inertiaTensorRotation = Quaternion.identity;

        // The propeller collider is kept from hitting the listed colliders and the dog's, so
        // nothing stops or pushes the spinning blade.
        Physics.IgnoreCollision(propellerCollider, ignoreColliderA);
        Physics.IgnoreCollision(propellerCollider, ignoreColliderB);
        Physics.IgnoreCollision(propellerCollider, ignoreColliderC);
        Physics.IgnoreCollision(propellerCollider, ignoreColliderD);
        Physics.IgnoreCollision(propellerCollider, ignoreColliderE);
        Physics.IgnoreCollision(propellerCollider, ignoreColliderF);
        Physics.IgnoreCollision(propellerCollider, ignoreColliderG);
        Physics.IgnoreCollision(propellerCollider, dogCollider);

        leftRight = 1;

        // Takes one material from this object's child mesh renderers and two from the parent's
        // skinned renderers; Awake throws an index error if fewer than one mesh renderer or two
        // skinned renderers are found.
        propellerMeshRenderers = gameObject.GetComponentsInChildren<MeshRenderer>();
        propellerSkinnedMeshRenderers = gameObject.transform.parent.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        propellerMaterials = new Material[] { propellerMeshRenderers[0].material, propellerSkinnedMeshRenderers[0].material, propellerSkinnedMeshRenderers[1].material };

        foreach (Material mat in propellerMaterials)
        {
            // Enabling the emission keyword here lets the flash coroutines change _EmissionColor
            // later and have it show.
            mat.globalIlluminationFlags = MaterialGlobalIlluminationFlags.None;
            mat.EnableKeyword("_EMISSION");
        }

    }


    private void FixedUpdate()
    {
        // Spin-up logic runs only while checkSleeping is set by a touch or hold, and stops once
        // the rigidbody falls asleep.
        if (checkSleeping == true)
        {
            // Below 1 rad/s the direction is left alone, so a blade wobbling near rest keeps its
            // last direction. Example: z = -4 gives leftRight = -1, while a total speed of 0.5
            // changes nothing.
            if (rotorBladeRigidbody.angularVelocity.magnitude > 1)
            {
                if (rotorBladeRigidbody.angularVelocity.z > 0)
                {
                    leftRight = 1;
                }
                else if (rotorBladeRigidbody.angularVelocity.z < 0)
                {
                    leftRight = -1;
                }
            }

            // Clearing checkStart makes this a one-time switch-on per arming, so later frames
            // above 15 rad/s do not call PropellerOnOff again.
            if (rotorBladeRigidbody.angularVelocity.magnitude > 15 && checkStart == true)
            {
                checkStart = false;
                isOn = true;
                PropellerOnOff();
            }

            if (isOn == true)
            {
                // In FixedUpdate, Time.deltaTime is the fixed step, so automaticTorque acts as a
                // per-second acceleration spread over the physics steps.
                rotorBladeRigidbody.AddRelativeTorque(new Vector3(0, 0, leftRight) * automaticTorque * Time.deltaTime, ForceMode.Acceleration);
            }

            // A sleeping blade ends monitoring; a new touch or hold must set the flags again
            // before it can switch on.
            if (rotorBladeRigidbody.IsSleeping())
            {
                checkSleeping = false;
                checkStart = false;
            }
        }
    }


    public override void ActivateObject(bool clicked)
    {
        // Only direct player activations flash; collisions pass false.
        if (clicked == true)
        {
            ActivateFlash(false);
        }
        // When the propeller is off, a touch only arms FixedUpdate; whether it switches on depends
        // on the kick at the end of this method reaching 15 rad/s.
        if (isOn == false)
        {
            checkStart = true;
            checkSleeping = true;
        }
        else
        {
            // Stopping by name before starting again keeps a single timer and restarts its five
            // seconds from this touch. The string form is needed because StopCoroutine by name
            // only stops coroutines that were started by name.
            StopCoroutine("PropellerTimer");
            StartCoroutine("PropellerTimer");

            // The dog is only recruited when it is not already in a Propeller-tagged animation
            // state, is free of all the listed conditions, and is excited, very happy or happy.
            if (dogAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Propeller") == false)
            {
                if (inputSystem.dogInputReady == true
                     && dogMovement.hasEmotionChange == false
                    && dogMovement.isVerySad == false && dogMovement.isScared == false && dogMovement.isHurt == false
                   && dogMovement.isGoingToBed == false && dogMovement.isJumpingOutWindow == false && dogMovement.hasStick == false)
                {
                    if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || EmotionClass.currentEmotionType == EmotionClass.emotion.happy)
                    {
                        if (dogMovement.isReacting == true)
                        {
                            dogAnimation.CancelReaction();
                        }
                        dogMovement.ResetDog();
                        gameSystem.SetRoomActivity(gameObject);
                        dogLookAt.SetNewLookAtTarget(gameObject.transform);
                        // A merely happy dog is set to a full happy meter with sad and angry at
                        // zero, and the emotion system re-evaluates before the dog plays.
                        if (EmotionClass.currentEmotionType == EmotionClass.emotion.happy)
                        {
                            dogMovement.StopMoving();
                            EmotionSystem.happyMeter = 1;
                            EmotionSystem.sadMeter = 0;
                            EmotionSystem.angryMeter = 0;
                            dogAnimation.SetAnimatorEmotionValues();
                            emotionSystem.CheckForEmotionChange();
                        }
                        // Raises the shelf if it is down before the dog is sent to the propeller.
                        if (shelfSystem.shelfUp == false)
                        {
                            shelfSystem.ToggleShelf();
                        }
                        float dogDistance = Vector3.Distance(gameObject.transform.position, dog.transform.position);

                        // Inside dogOffset the dog plays where it stands. It turns on the spot
                        // toward the propeller's ground point when CheckAngle returns true for 30
                        // degrees; otherwise it starts playing at once.
                        if (dogDistance < dogOffset)
                        {
                            bool rotateTowardsItem = dogMovement.CheckAngle(gameObject.transform.position, 30);
                            if (rotateTowardsItem == true)
                            {
                                Vector3 targetPoint = gameObject.transform.position;
                                targetPoint.y = 0;
                                dogMovement.TurnOnSpot(targetPoint);
                            }
                            else
                            {
                                dogAnimation.PlayWithRoom();
                            }
                        }
                        else
                        {
                            // Builds a point dogOffset away from the propeller, on the side facing
                            // the dog. Example: propeller (0,2,0), dog (6,0,0), dogOffset 2: the
                            // difference (-6,2,0) is clamped to length 2, giving (-1.90,0.63,0),
                            // and the approach point (1.90,1.37,0) is flattened to (1.90,0,0).
                            Vector3 newPoint = gameObject.transform.position - dog.transform.position;
                            Vector3 approachPoint = gameObject.transform.position - Vector3.ClampMagnitude(newPoint, dogOffset);
                            approachPoint.y = 0;
                            dogMovement.NewDestination(approachPoint);
                            // Stores the target position and offset on dogMovement, flattened to y
                            // = 0 like the approach point.
                            dogMovement.activatedItemPosition = gameObject.transform.position;
                            dogMovement.activatedItemPosition.y = 0;
                            dogMovement.activatedItemOffset = dogOffset;
                        }
                    }
                }
            }
        }


        // Every activation, on or off, plays the start sound and gives the blade a single kick in
        // the current direction, scaled by the value from inputSystem.MyInputPressure. No
        // deltaTime is applied because the kick happens once.
        propellerAudioStartSource.Play();
        propellerAnimator.SetTrigger("Start");
        float inputPressure = inputSystem.MyInputPressure(1f, 1f, 3f);
        rotorBladeRigidbody.AddRelativeTorque(new Vector3(0, 0, leftRight) * torque * inputPressure, ForceMode.Acceleration);
    }

    public override void HoldRoomObject()
    {
        if (isOn == false)
        {
            // Grabbing a stopped propeller halts any leftover spin and arms the start check so the
            // drag can spin it up.
            rotorBladeRigidbody.angularVelocity = Vector3.zero;
            checkStart = true;
            checkSleeping = true;
        }

        // Sets the baseline for the drag delta in HoldingRoomObject.
        prevRoomInputPos = RoomInputPos();
    }

    public override void HoldingRoomObject()
    {
        Vector3 roomInputPos = RoomInputPos();
        // A harder press speeds up the drag, clamped to between 1x and 2x.
        float holdMultiplier = Mathf.Clamp(inputSystem.primaryInputPressure, 1f, 2f);

        // Only horizontal movement spins the blade. Example: input x going from 0.5 to 0.3 gives
        // xDelta = 0.2 and a positive z velocity change; dragging the other way gives a negative
        // one.
        float xDelta = prevRoomInputPos.x - roomInputPos.x;
        rotorBladeRigidbody.AddRelativeTorque(Vector3.forward * xDelta * holdTorque * holdMultiplier * Time.deltaTime, ForceMode.VelocityChange);
        // Moving the baseline forward makes each frame add only that frame's movement.
        prevRoomInputPos = roomInputPos;
    }

    public override void ReleaseRoomObject()
    {
        // Letting go counts as a click, so a drag ends with a flash and a kick, just like a tap.
        ActivateObject(true);
    }

    public void PropellerOnOff()
    {
        // Turning on restarts the five-second timer and the start-then-loop audio. Turning off
        // stops the effects, plays the stop clip, ends the dog's propeller play and clears the
        // room activity.
        if (isOn == true)
        {
            propellerAnimator.SetBool("Running", true);
            propellerAirParticle.Play();
            StopCoroutine("PropellerTimer");
            StartCoroutine("PropellerTimer");
            StartCoroutine("AudioStart");
        }
        else
        {
            propellerAnimator.SetBool("Running", false);
            propellerAirParticle.Stop();
            AudioStop();
            dogAnimation.StopPlayPropeller();
            gameSystem.ResetRoomActivity(gameObject);
        }

    }

    IEnumerator PropellerTimer()
    {
        // Switches the propeller off five seconds after the last restart, whatever the spin speed.
        yield return new WaitForSeconds(5);
        isOn = false;
        PropellerOnOff();
    }


    public override void ResetRoomObject()
    {
        dogAnimation.StopPlayPropeller();
    }


    public override void PlayHint(bool flash)
    {
        // A hint kicks the blade only when it is off and not held by the player, so it never
        // fights a drag.
        if (isOn == false)
        {
            if (inputSystem.grabbedRoomRigidbody != rotorBladeRigidbody)
            {
                propellerAudioStartSource.Play();
                propellerAnimator.SetTrigger("Start");
                rotorBladeRigidbody.AddRelativeTorque(new Vector3(0, 0, leftRight) * torque, ForceMode.Acceleration);
            }
        }
        if (flash == true)
        {
            StartCoroutine("HintFlash");
        }
    }

    IEnumerator HintFlash()
    {
        hintTimer = 0f;
        while (hintTimer - hintDuration < 0)
        {
            // PingPong moves emission between 0 and half of hintLoopDuration and back. With
            // hintLoopDuration 1, brightness rises from 0 to 0.5 over 0.5 s and falls back over
            // the next 0.5 s.
            float emission = Mathf.PingPong(hintTimer, hintLoopDuration * 0.5f);
            Color finalColor = hintColor * Mathf.LinearToGammaSpace(emission);

            foreach (Material mat in propellerMaterials)
            {
                mat.SetColor("_EmissionColor", finalColor);
            }

            hintTimer += Time.deltaTime;
            yield return null;
        }

        // After hintDuration, one more frame passes and then emission is cleared to black.
        yield return null;

        foreach (Material mat in propellerMaterials)
        {
            mat.SetColor("_EmissionColor", Color.black);
        }

    }


    public override void ActivateFlash(bool effect)
    {
        // isFlashing blocks a second flash until the running one finishes and clears it.
        if (isFlashing == false)
        {
            isFlashing = true;
            StartCoroutine("PropellerActivationFlash");
        }
    }

    IEnumerator PropellerActivationFlash()
    {
        float activateTimer = 0f;
        while (activateTimer - activateDuration < 0)
        {
            float emission = Mathf.PingPong(activateTimer, activateLoopDuration * 0.5f);
            Color finalColor = activateColor * Mathf.LinearToGammaSpace(emission);

            foreach (Material mat in propellerMaterials)
            {
                mat.SetColor("_EmissionColor", finalColor);
            }

            activateTimer += Time.deltaTime;
            yield return null;
        }

        yield return null;

        foreach (Material mat in propellerMaterials)
        {
            mat.SetColor("_EmissionColor", Color.black);
        }
        isFlashing = false;
    }

    IEnumerator AudioStart()
    {
        propellerAudioSource.clip = startClip;
        propellerAudioSource.Play();
        // The start clip plays once in full before the loop clip takes over with looping on.
        yield return new WaitForSeconds(startClip.length);
        propellerAudioSource.clip = loopClip;
        propellerAudioSource.Play();
        propellerAudioSource.loop = true;
    }

    void AudioStop()
    {
        // Looping is turned off before playing so the stop clip plays only once.
        propellerAudioSource.clip = stopClip;
        propellerAudioSource.loop = false;
        propellerAudioSource.Play();
    }

    private void OnCollisionEnter(Collision other)
    {
        if (other.collider.CompareTag("Item"))
        {
            // Only items hitting faster than 2 units per second relative to the propeller activate
            // it, and without the click flash.
            if (other.relativeVelocity.magnitude > 2)
            {
                ActivateObject(false);
            }
        }
    }

}
