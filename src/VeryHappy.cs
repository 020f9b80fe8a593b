/*
 * Applies the very happy emotion, the only one here that turns on stumbling as well as hopping. It
 * uses the very happy blink and jaw type 0, turns the tail and jaw layers off, sets the sad and
 * angry meters to zero and fades the face to this component's targets. ChangeEmotion then plays
 * the wobble animation or turns the dog to the camera first.
 */
using UnityEngine;

public class VeryHappy : EmotionClass
{
    // This function changes the emotion
    public override void ChangeEmotion()
    {
        base.ChangeEmotion();
        hintSystem.HintAngry(false);
        dogMovement.hasEmotionChange = true;
        dogMovement.canHop = true;
        dogMovement.canStumble = true;
        dogEffects.DogTearsFalling(false);
        dogEffects.DogRage(false, 0, 0);
        blinkTrigger = hash.faceBlinkVeryHappy;
        dogAnimation.tailLayer = false;
        dogAnimation.jawLayer = false;
        dogAnimator.SetFloat(hash.jawType, 0f);
        dogAnimator.SetLayerWeight(1, 1.0f);
        dogAnimator.SetLayerWeight(2, 1.0f);
        dogAnimator.SetLayerWeight(5, 0.0f);
        dogAnimator.SetLayerWeight(7, 0.0f);
        EmotionSystem.sadMeter = 0.0f;
        EmotionSystem.angryMeter = 0.0f;
        dogAnimation.SetAnimatorEmotionValues();
        StartChangeBlendshapes();

        bool isLookingAway = dogMovement.CheckAngle(Camera.main.transform.position, 90);
        if (isLookingAway == true)
        {
            dogMovement.TurnTowardsCamera();
        }
        else
        {
            PlayEmotion();
        }
        // This is set after PlayEmotion, so when the Excited class next changes the emotion it
        // sees very happy as the previous type and barks instead.
        currentEmotionType = emotion.veryHappy;
    }

    // This function changes back the emotion after a change away from the current one.
    public override void ChangeBackEmotion()
    {
        // The base ChangeEmotion also resets the idle timers, clears layers 5 and 7 and hides the
        // angry and sad hints, on top of copying the movement and blink values.
        base.ChangeEmotion();
        dogMovement.canHop = true;
        dogMovement.canStumble = true;
        blinkTrigger = hash.faceBlinkVeryHappy;
        dogAnimation.tailLayer = false;
        dogAnimation.jawLayer = false;
        dogAnimator.SetFloat(hash.jawType, 0f);
        dogAnimator.SetLayerWeight(1, 1.0f);
        dogAnimator.SetLayerWeight(2, 1.0f);
        dogAnimator.SetLayerWeight(5, 0.0f);
        dogAnimator.SetLayerWeight(7, 0.0f);
        EmotionSystem.sadMeter = 0.0f;
        EmotionSystem.angryMeter = 0.0f;
        dogAnimation.SetAnimatorEmotionValues();
        StartChangeBlendshapes();
    }

    // This function plays an animation of the dog wobbling and being really happy.
    public override void PlayEmotion()
    {
        dogAnimation.GetVeryHappy();
    }
}
