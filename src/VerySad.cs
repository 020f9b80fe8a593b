/*
 * Switches the dog to the very sad emotion: hopping is turned off, the very sad blink is used,
 * both face layer flags are off, and the happy and angry meters are zero. It then plays the very
 * sad animation or first turns the dog toward the camera.
 */
using UnityEngine;

public class VerySad : EmotionClass
{
    // This function changes the emotion
    public override void ChangeEmotion()
    {
        base.ChangeEmotion();
        hintSystem.HintAngry(false);
        dogEffects.DogRage(false, 0, 0);
        dogMovement.hasEmotionChange = true;
        dogMovement.canHop = false;
        // This is set before PlayEmotion runs, unlike the sad, tired, very angry and very happy
        // changes, which write it after the camera check.
        currentEmotionType = emotion.verySad;
        blinkTrigger = hash.faceBlinkVerySad;
        dogAnimation.tailLayer = false;
        dogAnimation.jawLayer = false;
        dogAnimator.SetFloat(hash.jawType, 0f);
        dogAnimator.SetLayerWeight(5, 0.0f);
        dogAnimator.SetLayerWeight(7, 0.0f);
        EmotionSystem.happyMeter = 0.0f;
        EmotionSystem.angryMeter = 0.0f;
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
    }

    // This function plays a very sad animation.
    public override void PlayEmotion()
    {
        dogMovement.hasEmotionChange = false;
        dogAnimation.GetVerySad();
    }
}
