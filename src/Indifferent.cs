/*
 * Handles the switch into the indifferent mood and the return to it. Both paths zero the happy
 * meter, turn the tail and jaw layer flags on, and fade the face to this component's blendshape
 * targets. ChangeEmotion then either turns the dog toward the camera or plays the reaction
 * directly, and PlayEmotion picks that reaction from the emotion being left.
 */
using UnityEngine;

public class Indifferent : EmotionClass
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
        EmotionSystem.happyMeter = 0.0f;
        dogEffects.DogTearsFalling(false);
        dogEffects.DogRage(false, 0, 0);
        blinkTrigger = hash.faceBlinkNeutral;
        dogAnimation.tailLayer = true;
        dogAnimation.jawLayer = true;
        dogAnimator.SetFloat(hash.jawType, 0f);
        dogAnimator.SetLayerWeight(1, 1.0f);
        dogAnimator.SetLayerWeight(2, 1.0f);
        dogAnimator.SetLayerWeight(5, 0.0f);
        dogAnimator.SetLayerWeight(7, 0.0f);
        dogAnimation.SetAnimatorEmotionValues();
        StartChangeBlendshapes();

        // True sends the dog turning toward the camera with hasEmotionChange still set.
        // ChangeEmotion itself never writes currentEmotionType, so in that branch the previous
        // type stays recorded.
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

     // This function changes back the emotion after a change away from the current one.
    public override void ChangeBackEmotion()
    {
        base.ChangeBackEmotion();
        dogMovement.canHop = true;
        blinkTrigger = hash.faceBlinkNeutral;
        dogAnimator.SetFloat(hash.jawType, 0f);
        dogAnimator.SetLayerWeight(1, 1.0f);
        dogAnimator.SetLayerWeight(2, 1.0f);
        dogAnimator.SetLayerWeight(5, 0.0f);
        dogAnimator.SetLayerWeight(7, 0.0f);
        dogAnimation.tailLayer = true;
        dogAnimation.jawLayer = true;
        EmotionSystem.happyMeter = 0.0f;
        dogAnimation.SetAnimatorEmotionValues();
        StartChangeBlendshapes();
        currentEmotionType = emotion.indifferent;

    }

    // This function plays a deep breath animation (lets out a sigh)
    public override void PlayEmotion()
    {
        dogMovement.hasEmotionChange = false;
        // Reads the type before it is overwritten below. Leaving angry or very angry plays the
        // deep breath, while any other earlier emotion plays the general indifferent animation.
        if (currentEmotionType == emotion.angry || currentEmotionType == emotion.veryAngry)
        {
            dogAnimation.ReactionDeepBreath();
        }
        else
        {
            dogAnimation.GetIndifferent();
        }
        currentEmotionType = emotion.indifferent;
    }
}
