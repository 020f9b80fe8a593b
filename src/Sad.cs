/*
 * Applies the sad emotion: hopping is turned off, the sad blink is used, and jaw type 3 is set
 * with the jaw layer on. ChangeEmotion zeroes the happy and angry meters, then plays the lie-down
 * animation or first turns the dog toward the camera. ChangeBackEmotion also starts the tears
 * effect, shows the sad hint and fades the face to this component's blendshape targets.
 */
using UnityEngine;

public class Sad : EmotionClass
{
    // This function changes the emotion
    public override void ChangeEmotion()
    {
        base.ChangeEmotion();
        dogMovement.hasEmotionChange = true;
        // Sad, very sad and very angry all turn hopping off; the other emotions in these files
        // turn it back on.
        dogMovement.canHop = false;
        EmotionSystem.happyMeter = 0.0f;
        blinkTrigger = hash.faceBlinkSad;
        dogEffects.DogRage(false, 0, 0);
        dogAnimation.tailLayer = false;
        dogAnimation.jawLayer = true;
        dogAnimator.SetFloat(hash.jawType, 3f);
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
        currentEmotionType = emotion.sad;
    }

    // This function changes back the emotion after a change away from the current one.
    public override void ChangeBackEmotion()
    {
        base.ChangeBackEmotion();
        dogMovement.canHop = false;
        EmotionSystem.happyMeter = 0.0f;
        blinkTrigger = hash.faceBlinkSad;
        dogAnimation.tailLayer = false;
        dogAnimation.jawLayer = true;
        dogAnimator.SetFloat(hash.jawType, 3f);
        dogAnimator.SetLayerWeight(1, 1.0f);
        dogAnimator.SetLayerWeight(2, 1.0f);
        dogAnimator.SetLayerWeight(5, 0.0f);
        dogAnimator.SetLayerWeight(7, 0.0f);
        dogAnimation.SetAnimatorEmotionValues();
        // Tears and the sad hint are switched on only on the way back to sad. ChangeEmotion leaves
        // both as they were after base.ChangeEmotion, which hides the sad hint.
        dogEffects.DogTearsFalling(true);
        dogEffects.DogRage(false, 0, 0);
        hintSystem.HintSad(true);
        StartChangeBlendshapes();
        currentEmotionType = emotion.sad;
    }

    // This function plays a sad animation (lies down)
    public override void PlayEmotion()
    {
        dogMovement.hasEmotionChange = false;
        dogAnimation.GetSad();
    }
}
