/*
 * Lets the player send the dog to bed by activating the bed, with the request gated on input
 * readiness, the dog's current state, the sun's orientation and the current emotion. An accepted
 * request runs GoToBed, which cancels what the dog is doing, paths it to sleepPosition and
 * suspends hint checks and the thunderstorm idle. A refused request plays the bed's hint animation
 * and, in most cases, the dog's refusal reaction. While the dog is happy or excited, repeated
 * requests raise the shared tired meter at most once per second, using tiredSpamming and its reset
 * coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoomBed : RoomClass
{   
    public Animator bedAnimator;
    public AudioSource bedAudioSource;
    public AudioClip bedHintClip;
    public AudioClip bedHugClip;
    public AudioClip bedUnHugClip;
    public bool bedHug;
    public Transform sleepPosition;
    public GameObject sun;
    public bool tiredSpamming;

    void Start()
    {
        roomMaterial = gameObject.GetComponentInChildren<SkinnedMeshRenderer>().material;
        // Enabling _EMISSION lets the later _EmissionColor changes in HintFlash and StopHint show
        // on the bed.
        roomMaterial.globalIlluminationFlags = MaterialGlobalIlluminationFlags.None;
        roomMaterial.EnableKeyword("_EMISSION");
    }

    public override void ActivateObject(bool clicked)
    {
        // The first gate requires input to be ready and the dog not to be busy with an emotion
        // change, going to bed, jumping out the window or carrying a stick.
        if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick)
        {
            if (!dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt)
            {
                dogEmotionalState.StopIdle();
                float timeOfDay = GetTimeOfDay();
                // This is the dot product of the sun's up axis with world up. Below -0.1 the axis
                // points downward, and the dog goes to bed unless it is very sad, angry or very
                // angry.
                if (timeOfDay < -0.1) 
                {
                    if (EmotionClass.currentEmotionType == EmotionClass.emotion.verySad || EmotionClass.currentEmotionType == EmotionClass.emotion.angry || EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry) 
                    {
                        if (clicked) 
                        {
                            ActivateFlash(false);
                        }
                        PlayHint(false);
                        dogAnimation.ReactionRefuse();
                    }
                    else 
                    {
                        if (clicked) 
                        {
                            ActivateFlash(true);
                        }
                        GoToBed();
                    }
                }
                else
                {
                    // Emotion types that no branch in this chain names take no action at all.
                    if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired)
                    {
                        if (clicked) 
                        {
                            ActivateFlash(true);
                        }
                        GoToBed();
                    }
                    else if (EmotionClass.currentEmotionType == EmotionClass.emotion.sad)
                    {
                        // A sad dog accepts bed only once tiredMeter is above 1.75.
                        if (EmotionSystem.tiredMeter > 1.75f)
                        {
                            if (clicked) 
                            {
                                ActivateFlash(true);
                            }
                            GoToBed();
                        }
                        else
                        {
                            if (clicked) 
                            {
                                ActivateFlash(false);
                            }
                            PlayHint(false);
                            dogAnimation.ReactionRefuse();
                        }
                    }
                    else if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || EmotionClass.currentEmotionType == EmotionClass.emotion.happy)
                    {
                        if (clicked) 
                        {
                            ActivateFlash(false);
                        }
                        PlayHint(false);
                        // The first request in a one-second window adds 0.1 to tiredMeter, clamped
                        // to [0, 2], so 1.95 becomes 2.0. The refusal plays only when
                        // CheckForEmotionChange returns false. Later requests in the same window
                        // just refuse.
                        if (!tiredSpamming) 
                        {
                            tiredSpamming = true;
                            EmotionSystem.tiredMeter = Mathf.Clamp(EmotionSystem.tiredMeter += 0.1f, 0f, 2f);
                            dogAnimation.SetAnimatorEmotionValues();
                            if (!emotionSystem.CheckForEmotionChange())
                            {
                                dogAnimation.ReactionRefuse();
                            }
                            StartCoroutine("ResetTiredSpamming");
                        }
                        else
                        {
                            dogAnimation.ReactionRefuse();
                        }
                    }
                    else if (EmotionClass.currentEmotionType == EmotionClass.emotion.verySad || EmotionClass.currentEmotionType == EmotionClass.emotion.angry || EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry) 
                    {
                        if (clicked) 
                        {
                            ActivateFlash(false);
                        }
                        PlayHint(false);
                        dogAnimation.ReactionRefuse();
                    }
                }
            }
            else
            {
                if (clicked) 
                {
                    ActivateFlash(false);
                }
                PlayHint(false);
                dogAnimation.ReactionRefuse();
            }
        }
        else
        {
            // When input is blocked or the dog is busy, only the bed hint runs, with no refusal
            // animation.
            if (clicked) 
            {
                ActivateFlash(false);
            }
            PlayHint(false);
        }      
    }

    public override void PlayHint(bool flash)
    {
        // The bed hint only starts from an Idle-tagged bed state, so repeated requests don't
        // restart it partway through.
        if (bedAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Idle")) 
        {
            bedAnimator.SetTrigger("BedHint");
            bedAudioSource.pitch = 2.5f + UnityEngine.Random.Range(-0.2f, 0.2f);
            bedAudioSource.clip = bedHintClip;
            bedAudioSource.Play();
        }
        if (flash) 
        {
            // Stopping first means the flash restarts from the beginning instead of two running at
            // once.
            StopCoroutine("HintFlash");
            StartCoroutine("HintFlash");
            soundSystem.PlayHintSound();
        }
    }

    public override void StopHint() 
    {
        roomMaterial.SetColor("_EmissionColor", Color.black);
        StopCoroutine("HintFlash");
    }

    IEnumerator HintFlash()
    {
        hintTimer = 0;
        // Runs for one second. PingPong over 0.25 cycles emission 0→0.25→0 every 0.5 s, giving two
        // pulses before the emission returns to black.
        while (hintTimer - 1f < 0f) 
        {   
            float emission = Mathf.PingPong (hintTimer, .25f);
            Color finalColor = Color.white * Mathf.LinearToGammaSpace (emission);
            roomMaterial.SetColor("_EmissionColor", finalColor);
            hintTimer += Time.deltaTime;
            yield return null;
        }
        yield return null;
        roomMaterial.SetColor("_EmissionColor", Color.black);
    }

    private void GoToBed()
    {
        // Input is disabled first. Setting isGoingToBed below also closes ActivateObject's first
        // gate, so further clicks only hint.
        inputSystem.inputReady = false;
        if (dogMovement.isReacting)
        {
            dogAnimation.CancelReaction();
        }
        dogMovement.ClearFollowSomething();
        dogMovement.StopMoving();
        gameSystem.ResetCurrentActivity();
        dogMovement.isGoingToBed = true;
        dogMovement.NewDestination(sleepPosition.position);
        dogLookAt.SetNewLookAtTarget(gameObject.transform.position);
        if (!shelfSystem.shelfUp) 
        {
            shelfSystem.ToggleShelf();
        }
        // Bed, general, lamp and shelf hint checks and the thunderstorm idle are all stopped for
        // the trip to bed.
        hintSystem.StopBedHintCheck();
        hintSystem.StopHintCheck();
        hintSystem.StopLampHintCheck();
        shelfSystem.StopShelfHintCheck();
        gameSystem.StopThunderStormIdle();
    }

    public override void BedHug()
    {
        // Each call flips bedHug, sets the matching animator bool and plays either the hug clip or
        // the release clip.
        if (!bedHug) 
        {
            bedAnimator.SetBool("BedHug", true);
            bedHug = true;
            bedAudioSource.clip = bedHugClip;
            bedAudioSource.Play();
        }
        else 
        {
            bedAnimator.SetBool("BedHug", false);
            bedHug = false;
            bedAudioSource.clip = bedUnHugClip;
            bedAudioSource.Play();
        }
    }

    private float GetTimeOfDay() 
    {
        float dot = Vector3.Dot(sun.transform.up, Vector3.up);
        return dot;
    }

    IEnumerator ResetTiredSpamming() 
    {
        // After one second, requests can raise tiredMeter again.
        yield return new WaitForSeconds(1f);
        tiredSpamming = false;
    }
}
