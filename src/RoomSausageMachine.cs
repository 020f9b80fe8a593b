/*
 * Drives a sausage-firing machine whose animator Fire and Reload bools start each shot.
 * SpawnSausage creates the projectile at the named arm, launches it through its ItemClass, and
 * plays particles and sound. FunnelReloadSpecial stores an item type so the next shot spawns that
 * item's prefab instead of a sausage. Clicks and item impacts fire the machine, and the dog may
 * react with surprise. Five materials pulse for the activation flash, and small helpers play the
 * button, fire and funnel sounds at random pitches.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoomSausageMachine : RoomClass
{
    Animator sausageMachineAnimator;
    ItemClass sausageItemClass;
    /// <summary>
    /// Set by FunnelReloadSpecial and consumed by the next SpawnSausage, so a special item replaces
    /// exactly one shot.
    /// </summary>
    bool fireSpecial;
    ActivityClass.activityType fireSpecialType;

    public Animator sausageDropperAnimator;

    public AudioSource buttonAudioSource;
    public AudioSource fireAudioSource;
    public AudioSource fireEffectAudioSource;
    public AudioSource funnelReloadAudioSource;
    public AudioSource funnelSuckAudioSource;
    public AudioClip funnelReloadClip;
    public AudioClip funnelSuckClip;

    public Transform leftArmFirePosition;
    public Transform rightArmFirePosition;

    public GameObject sausagePrefab;
    public GameObject airplanePrefab;
    public GameObject bandaidPrefab;
    public GameObject bouncingBallPrefab;
    public GameObject crackerPrefab;
    public GameObject cushionPrefab;
    public GameObject footballPrefab;
    public GameObject hairDryerPrefab;
    public GameObject helmetPrefab;
    public GameObject pillowPrefab;
    public GameObject piratehatPrefab;
    public GameObject stickPrefab;
    public GameObject squeakyToyPrefab;
    public GameObject waterballoonPrefab;
    /// <summary>
    /// The prefab chosen for the current shot; it keeps its value between shots.
    /// </summary>
    GameObject spawnNextPrefab;
    public RoomClass sausageDropperClass;

    public ParticleSystem fireLeftParticle;
    public ParticleSystem fireRightParticle;

    public SkinnedMeshRenderer[] sausageMachineSkinnedMeshRenderers;
    public Material[] sausageMachineMaterials;

    protected override void Awake()
    {
        base.Awake();
        sausageMachineAnimator = gameObject.GetComponent<Animator>();

        // Needs at least five skinned renderers among the children; with fewer, Awake throws an
        // index error.
        sausageMachineSkinnedMeshRenderers = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        sausageMachineMaterials = new Material[] { sausageMachineSkinnedMeshRenderers[0].material, sausageMachineSkinnedMeshRenderers[1].material,
                                                   sausageMachineSkinnedMeshRenderers[2].material,sausageMachineSkinnedMeshRenderers[3].material,sausageMachineSkinnedMeshRenderers[4].material};

        foreach (Material mat in sausageMachineMaterials)
        {
            mat.globalIlluminationFlags = MaterialGlobalIlluminationFlags.None;
            mat.EnableKeyword("_EMISSION");
        }
    }

    public override void ActivateObject(bool clicked)
    {
        // The dog only gives a surprised reaction if it is free and already looking toward
        // thunderStormAim within 100 degrees.
        if (inputSystem.dogInputReady == true && dogMovement.isReacting == false
                && dogMovement.hasRoomActivity == false && dogMovement.hasEmotionChange == false
                && dogMovement.isVerySad == false && dogMovement.isScared == false && dogMovement.isHurt == false
               && dogMovement.isGoingToBed == false && dogMovement.isJumpingOutWindow == false)
        {
            bool lookingAway = dogMovement.CheckAngle(gameSystem.thunderStormAim.position, 100);
            if (lookingAway == false)
            {
                dogMovement.ResetDog();
                dogMovement.StopMoving();
                dogAnimation.ReactionSurprisedRandom();
            }
        }

        if (clicked == true)
        {
            ActivateFlash(false);
        }
        // Only the animator is told to fire here; projectiles are created in SpawnSausage.
        sausageMachineAnimator.SetBool("Fire", true);
        ButtonSound();
    }

    public override void SpawnSausage(string arm)
    {

        if (fireSpecial == true)
        {
            // The type none changes nothing, so spawnNextPrefab keeps the previous shot's prefab.
            switch (fireSpecialType)
            {
                case ActivityClass.activityType.none:
                    break;
                case ActivityClass.activityType.airplane:
                    spawnNextPrefab = airplanePrefab;
                    break;
                case ActivityClass.activityType.bandaid:
                    spawnNextPrefab = bandaidPrefab;
                    break;
                case ActivityClass.activityType.bouncingball:
                    spawnNextPrefab = bouncingBallPrefab;
                    break;
                case ActivityClass.activityType.cracker:
                    spawnNextPrefab = crackerPrefab;
                    break;
                case ActivityClass.activityType.cushion:
                    spawnNextPrefab = cushionPrefab;
                    break;
                case ActivityClass.activityType.football:
                    spawnNextPrefab = footballPrefab;
                    break;
                case ActivityClass.activityType.hairdryer:
                    spawnNextPrefab = hairDryerPrefab;
                    break;
                case ActivityClass.activityType.helmet:
                    spawnNextPrefab = helmetPrefab;
                    break;
                case ActivityClass.activityType.pillow:
                    spawnNextPrefab = pillowPrefab;
                    break;
                case ActivityClass.activityType.piratehat:
                    spawnNextPrefab = piratehatPrefab;
                    break;
                case ActivityClass.activityType.stick:
                    spawnNextPrefab = stickPrefab;
                    break;
                case ActivityClass.activityType.squeakytoy:
                    spawnNextPrefab = squeakyToyPrefab;
                    break;
                case ActivityClass.activityType.waterballoon:
                    spawnNextPrefab = waterballoonPrefab;
                    break;
            }

            // Cleared after one use, so the next shot is a sausage again unless another special
            // reload arrives.
            fireSpecial = false;
        }
        else
        {
            spawnNextPrefab = sausagePrefab;
        }

        // arm must be exactly "right" or "left"; any other value spawns nothing. The spawned
        // object is parented to that arm's fire point, and FireFromSausageMachine receives 0 for
        // right and 1 for left.
        if (arm == "right")
        {
            GameObject sausage = Instantiate(spawnNextPrefab, rightArmFirePosition.position, rightArmFirePosition.rotation);
            sausage.transform.SetParent(rightArmFirePosition);
            sausage.GetComponentInChildren<ItemClass>().FireFromSausageMachine(0);
            fireRightParticle.Play();
            FireSound();
        }
        else if (arm == "left")
        {
            GameObject sausage = Instantiate(spawnNextPrefab, leftArmFirePosition.position, leftArmFirePosition.rotation);
            sausage.transform.SetParent(leftArmFirePosition);
            sausage.GetComponentInChildren<ItemClass>().FireFromSausageMachine(1);
            fireLeftParticle.Play();
            FireSound();
        }
    }

    public override void DropFakeSausage()
    {
        sausageDropperClass.DropFakeSausage();
    }

    void FireSound()
    {
        fireAudioSource.pitch = 1f;
        fireAudioSource.pitch += Random.Range(-0.1f, 0.1f);
        fireAudioSource.Play();

        fireEffectAudioSource.pitch = 1f;
        fireEffectAudioSource.pitch += Random.Range(-0.1f, 0.1f);
        fireEffectAudioSource.Play();
    }

    public override void FunnelReload()
    {
        // From an Idle-tagged state both Reload and Fire are set; from any other state only Fire
        // is set.
        if (sausageMachineAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Idle") == true)
        {
            sausageMachineAnimator.SetBool("Reload", true);
            sausageMachineAnimator.SetBool("Fire", true);
        }
        else
        {
            sausageMachineAnimator.SetBool("Fire", true);
        }
    }

    public override void FunnelReloadSpecial(ActivityClass.activityType itemType)
    {
        // The type is stored before the animator is touched, so it is ready for the next
        // SpawnSausage.
        fireSpecialType = itemType;
        fireSpecial = true;

        if (sausageMachineAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Idle") == true)
        {
            sausageMachineAnimator.SetBool("Reload", true);
            sausageMachineAnimator.SetBool("Fire", true);
        }
        else
        {
            sausageMachineAnimator.SetBool("Fire", true);
        }
    }

    public override void PlayHint(bool flash)
    {
        if (sausageMachineAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Idle") == true)
        {
            // Random.Range with ints excludes the upper bound, so this picks 1 or 2 with equal
            // chance.
            switch (Random.Range(1, 3))
            {
                case 1:
                    sausageMachineAnimator.SetTrigger("HintLeft");
                    break;
                case 2:
                    sausageMachineAnimator.SetTrigger("HintRight");
                    break;
            }
        }
    }

    public void PlayHintParticle(string arm)
    {
        // Plays the fire sound and particle for one arm without spawning anything, reusing the
        // pitch left by the last FireSound.
        if (arm == "right")
        {
            fireAudioSource.Play();
            fireRightParticle.Play();
        }
        if (arm == "left")
        {
            fireAudioSource.Play();
            fireLeftParticle.Play();
        }
    }


    public override void ActivateFlash(bool effect)
    {
        // isFlashing blocks overlapping flashes until the coroutine clears it.
        if (isFlashing == false)
        {
            isFlashing = true;
            StartCoroutine("SausageMachineActivationFlash");
        }
    }

    IEnumerator SausageMachineActivationFlash()
    {
        float activateTimer = 0f;
        while (activateTimer - activateDuration < 0)
        {
            // Emission runs from 0 to half of activateLoopDuration and back, and is set to black
            // one frame after activateDuration ends.
            float emission = Mathf.PingPong(activateTimer, activateLoopDuration * 0.5f);
            Color finalColor = activateColor * Mathf.LinearToGammaSpace(emission);

            foreach (Material mat in sausageMachineMaterials)
            {
                mat.SetColor("_EmissionColor", finalColor);
            }

            activateTimer += Time.deltaTime;
            yield return null;
        }

        yield return null;

        foreach (Material mat in sausageMachineMaterials)
        {
            mat.SetColor("_EmissionColor", Color.black);
        }
        isFlashing = false;
    }

    void ButtonSound()
    {
        // Pitch falls between 0.9 and 1.1.
        buttonAudioSource.pitch = 1f + Random.Range(-0.1f, 0.1f);
        buttonAudioSource.Play();
    }

    public override void FunnelSuck()
    {
        // Pitch falls between 0.8 and 1.0, a little lower than the other sounds.
        funnelSuckAudioSource.pitch = 0.9f;
        funnelSuckAudioSource.pitch += Random.Range(-0.1f, 0.1f);
        funnelSuckAudioSource.Play();
    }
    public override void FunnelReloadSound()
    {
        funnelReloadAudioSource.pitch = 1f;
        funnelReloadAudioSource.pitch += Random.Range(-0.1f, 0.1f);
        funnelReloadAudioSource.Play();
    }

    private void OnCollisionEnter(Collision other)
    {
        if (other.collider.CompareTag("Item"))
        {
            // Item impacts faster than 1 unit per second fire the machine, a lower threshold than
            // the propeller's.
            if (other.relativeVelocity.magnitude > 1)
            {
                ActivateObject(false);
            }
        }
    }
}
