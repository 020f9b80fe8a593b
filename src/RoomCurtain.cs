/*
 * Moves a curtain through an animator blend parameter, MoveCurtain, kept between -1 and 0.5,
 * rather than through physics. While the curtain is held, each frame shifts the blend by the
 * pointer's horizontal movement. An activation starts the Hint coroutine, which nudges the blend
 * forward, back and home; isHinting prevents overlapping hints, and grabbing the curtain cancels
 * one. A slide sound with varied pitch plays for fast drags and for hints.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoomCurtain : RoomClass
{
    // Attached to curtain
    private Rigidbody curtainRigidbody;
    public Animator curtainAnimator;

    public AudioSource curtainAudioSource;
    
    // Hinting system
    private bool isHinting;

    // Start is called before the first frame update
    void Start()
    {
        // Setup rigidbody
        curtainRigidbody = gameObject.GetComponent<Rigidbody>();        

        curtainAnimator.SetFloat("MoveCurtain", -0.8f);

        // Takes the skinned mesh's instance material and enables its emission keyword, so that the
        // inherited ActivationFlash can write _EmissionColor.
        roomMaterial = gameObject.GetComponentInChildren<SkinnedMeshRenderer>().material;
        roomMaterial.globalIlluminationFlags = MaterialGlobalIlluminationFlags.None;
        roomMaterial.EnableKeyword("_EMISSION");
    }

    public override void ActivateObject(bool clicked)
    {
        if (clicked)
        {
            ActivateFlash(false);
        }
        
        // Stop idle if not dragging
        if (!isHinting)
        {
            PlayHint(false);
        }
    }

    public override void HoldRoomObject()
    {
        // Stop idle if dragging
        StopCoroutine("Hint");
        // Cleared here because a stopped Hint never reaches its own reset of isHinting.
        isHinting = false;

        prevRoomInputPos = RoomInputPos();
    }

    public override void HoldingRoomObject()
    {
        // This is where all the dragging is happening
        Vector3 currRoomInputPos = RoomInputPos();

        float dif = currRoomInputPos.x - prevRoomInputPos.x;
        
        // If moving faster than a certain speed, play a sound effect
        if (Mathf.Abs(dif) > 0.05f)
        {
            PlaySlideSound();
        }

        // The per-frame x change is scaled by 4 and clamped to the blend range. Starting from
        // -0.8, a 0.1 move to the right targets -0.4, and the 0.03 damp time eases the parameter
        // toward that value.
        float newBlend = Mathf.Clamp(curtainAnimator.GetFloat("MoveCurtain") + dif * 4, -1, 0.5f);
        curtainAnimator.SetFloat("MoveCurtain", newBlend, 0.03f, Time.deltaTime);

        prevRoomInputPos = currRoomInputPos;
    }

    public override void ReleaseRoomObject()
    {
        
    }

    // Hint by moving back and forth
    public override void PlayHint(bool flash)
    {
        if (inputSystem.grabbedRoomRigidbody != curtainRigidbody)
        {
            isHinting = true;
            StartCoroutine("Hint");
            PlaySlideSound();
        }
    }
    IEnumerator Hint()
    {
        float blendValue = curtainAnimator.GetFloat("MoveCurtain");
        // The targets come from the blend value at the start. From -0.8 the hint goes to -0.55,
        // then -0.95, then back to -0.8. At a clamped end such as 0.5, a target equals the start
        // and its loop ends at once.
        float blendMax = Mathf.Clamp(blendValue + 0.25f, -1, 0.5f);
        float blendMin = Mathf.Clamp(blendValue - 0.15f, -1, 0.5f);

        // Move to max position
        while (Mathf.Abs(curtainAnimator.GetFloat("MoveCurtain") - blendMax) > 0.01f)
        {
            curtainAnimator.SetFloat("MoveCurtain", blendMax, 0.12f, Time.deltaTime);

            yield return null;
        }

        // Move to min position
        while (Mathf.Abs(curtainAnimator.GetFloat("MoveCurtain") - blendMin) > 0.01f)
        {
            curtainAnimator.SetFloat("MoveCurtain", blendMin, 0.08f, Time.deltaTime);

            yield return null;
        }

        // Move to back to orig position
        while (Mathf.Abs(curtainAnimator.GetFloat("MoveCurtain") - blendValue) > 0.01f)
        {
            curtainAnimator.SetFloat("MoveCurtain", blendValue, 0.15f, Time.deltaTime);

            yield return null;
        }

        isHinting = false;
        yield return null;

    }

    private void PlaySlideSound()
    {
        if (!curtainAudioSource.isPlaying)
        {
            // Pitch falls between 0.8 and 1.2, and no new sound starts while one is still playing.
            curtainAudioSource.pitch = 1 + UnityEngine.Random.Range(-0.2f, 0.2f);
            curtainAudioSource.Play();
        }
    }
}
