/*
 * Drives the very angry emotion: hopping is turned off, the very angry blink and jaw type 1 are
 * set, tears stop, and the happy and sad meters drop to zero before the animator values are
 * refreshed. ChangeEmotion plays the barking animation or first turns the dog toward the camera.
 * ChangeBackEmotion also starts the rage effect and shows the angry hint.
 */
using UnityEngine;

public class VeryAngry : EmotionClass
{
    // This function changes the emotion
    public override void ChangeEmotion()
    {
        base.ChangeEmotion();

        dogMovement.hasEmotionChange = true;
        dogMovement.canHop = false;
        blinkTrigger = hash.faceBlinkVeryAngry;
        dogEffects.DogTearsFalling(false);
        dogAnimation.tailLayer = false;
        dogAnimation.jawLayer = false;
        // Jaw type 1 is used only by this emotion in these files; the others set 0, except sad,
        // which sets 3.
        dogAnimator.SetFloat(hash.jawType, 1);
        dogAnimator.SetLayerWeight(5, 0.0f);
        dogAnimator.SetLayerWeight(7, 0.0f);
        EmotionSystem.happyMeter = 0.0f;
        EmotionSystem.sadMeter = 0.0f;
        dogAnimation.SetAnimatorEmotionValues();

        bool isLookingAway = dogMovement.CheckAngle(Camera.main.transform.position, 90);
        if (isLookingAway == true)
        {
            dogMovement.TurnTowardsCamera();
        }
        else
        {
            PlayEmotion();
        }
        currentEmotionType = emotion.veryAngry;
    }

    // This function changes back the emotion after a change away from the current one.
    public override void ChangeBackEmotion()
    {
        base.ChangeBackEmotion();
        dogMovement.canHop = false;
        // Rage is switched on only on the return path; neither this ChangeEmotion nor the base one
        // calls DogRage.
        dogEffects.DogRage(true, 0.4f, 0.6f);
        blinkTrigger = hash.faceBlinkVeryAngry;
        dogAnimation.tailLayer = false;
        dogAnimation.jawLayer = false;
        dogAnimator.SetFloat(hash.jawType, 1);
        dogAnimator.SetLayerWeight(5, 0.0f);
        dogAnimator.SetLayerWeight(7, 0.0f);
        EmotionSystem.happyMeter = 0.0f;
        EmotionSystem.sadMeter = 0.0f;
        dogAnimation.SetAnimatorEmotionValues();
        hintSystem.HintAngry(true);
        currentEmotionType = emotion.veryAngry;
    }

    // This function plays an angry animation (barks at something)
    public override void PlayEmotion()
    {
        dogMovement.hasEmotionChange = false;
        dogAnimation.GetVeryAngry();
    }
}
