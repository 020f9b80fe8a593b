/*
 * Puts the dog into the tired emotion. Movement and blink values come from this component through
 * the base class, the tired blink trigger and the tail and jaw layer flags are set, the happy
 * meter is zeroed, and the face fades to this component's targets. ChangeEmotion then either plays
 * the yawn or turns the dog to the camera first, and ChangeBackEmotion also starts the bed hint
 * check.
 */
using UnityEngine;

public class Tired : EmotionClass
{
    // This function changes the emotion
    public override void ChangeEmotion()
    {
        base.ChangeEmotion();
        hintSystem.HintAngry(false);
        hintSystem.HintInjured(false);
        hintSystem.HintSad(false);
        dogMovement.hasEmotionChange = true;
        dogMovement.canHop = true;
        dogEffects.DogTearsFalling(false);
        dogEffects.DogRage(false, 0, 0);
        blinkTrigger = hash.faceBlinkTired;
        dogAnimator.SetLayerWeight(1, 1.0f);
        dogAnimator.SetLayerWeight(2, 1.0f);
        dogAnimator.SetLayerWeight(5, 0.0f);
        dogAnimator.SetLayerWeight(7, 0.0f);
        dogAnimation.tailLayer = true;
        dogAnimation.jawLayer = true;
        dogAnimator.SetFloat(hash.jawType, 0f);
        EmotionSystem.happyMeter = 0.0f;
        dogAnimation.SetAnimatorEmotionValues();
        StartChangeBlendshapes();

        // When this returns true, the yawn is deferred: the dog turns toward the camera and
        // hasEmotionChange stays true, because only PlayEmotion clears it.
        bool isLookingAway = dogMovement.CheckAngle(Camera.main.transform.position, 90);
        if (isLookingAway == true)
        {
            dogMovement.TurnTowardsCamera();
        }
        else
        {
            PlayEmotion();
        }
        currentEmotionType = emotion.tired;
    }

    // This function changes back the emotion after a change away from the current one.
    public override void ChangeBackEmotion()
    {
        base.ChangeBackEmotion();
        dogMovement.canHop = true;
        blinkTrigger = hash.faceBlinkTired;
        dogAnimator.SetLayerWeight(1, 1.0f);
        dogAnimator.SetLayerWeight(2, 1.0f);
        dogAnimator.SetLayerWeight(5, 0.0f);
        dogAnimator.SetLayerWeight(7, 0.0f);
        dogAnimation.tailLayer = true;
        dogAnimation.jawLayer = true;
        dogAnimator.SetFloat(hash.jawType, 0f);
        EmotionSystem.happyMeter = 0.0f;
        // The bed hint check starts only on the return path, not on the first change into tired.
        hintSystem.StartBedHintCheck();
        dogAnimation.SetAnimatorEmotionValues();
        StartChangeBlendshapes();
        currentEmotionType = emotion.tired;
    }

    // This function plays a tired animation (yawns)
    public override void PlayEmotion()
    {
        dogMovement.hasEmotionChange = false;
        dogAnimation.GetTired();
    }
}
