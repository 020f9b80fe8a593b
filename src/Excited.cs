/*
 * Sets the dog up for the excited emotion in three situations: the game-start setup, a fresh
 * switch into excited, and a return to it after another emotion. Each path copies this component's
 * movement and blink values onto the shared dog components and static fields, clears sad and angry
 * state, and records excited as the current type. ChangeEmotion then either plays the excited
 * animation at once or, when the camera check returns true, turns the dog first and leaves the
 * animation flag set.
 */
using UnityEngine;

public class Excited : EmotionClass
{
    // This is called when this emotion is first loaded for the game start.
    public override void StartingEmotion()
    {
        // Unlike ChangeEmotion, this does not call the base class, so idle timers and hints are
        // left as they are and no blendshape fade is started.
        dogMovement.canHop = true;
        dogMovement.emotionTargetMoveSpeed = moveSpeed;
        dogMovement.emotionMoveSpeedDamping = moveSpeedDamping;
        dogMovement.emotionTargetTurnSpeed = turnSpeed;
        dogMovement.emotionTurnSpeedDamping = turnSpeedDamping;
        blinkRateMin = thisBlinkRateMin;
        blinkRateMax = thisBlinkRateMax;
        currentEmotionType = emotion.excited;
        blinkTrigger = hash.faceBlinkNeutral;
        dogAnimation.tailLayer = false;
        dogAnimation.jawLayer = false;
        dogAnimator.SetFloat(hash.jawType, 0f);
        dogAnimator.SetLayerWeight(1, 1.0f);
        dogAnimator.SetLayerWeight(2, 1.0f);
        dogAnimator.SetLayerWeight(5, 0.0f);
        dogAnimator.SetLayerWeight(7, 0.0f);
    }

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
        blinkTrigger = hash.faceBlinkNeutral;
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

        // This must run before the assignment at the end, because currentEmotionType still holds
        // the emotion being left. Coming down from very happy gives a random bark instead of the
        // full excited routine, and the flag is cleared right away.
        if (currentEmotionType == emotion.veryHappy)
        {
            dogMovement.hasEmotionChange = false;
            dogAnimation.ReactionBarkRandom();
        }
        else
        {
            // Checks the angle to the camera with a limit of 90. When it returns true, the dog
            // turns toward the camera and hasEmotionChange stays true; otherwise PlayEmotion runs
            // now and clears it.
            bool isLookingAway = dogMovement.CheckAngle(Camera.main.transform.position, 90);
            if (isLookingAway == true)
            {
                dogMovement.hasEmotionChange = true;
                dogMovement.TurnTowardsCamera();
            }
            else
            {
                PlayEmotion();
            }
        }
        currentEmotionType = emotion.excited;

    }


    public override void ChangeBackEmotion()
    {
        base.ChangeBackEmotion();
        dogMovement.canHop = true;
        blinkTrigger = hash.faceBlinkNeutral;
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
        currentEmotionType = emotion.excited;
    }

    // This function lets the dog raise his hands in the air and eventually start barking.
    public override void PlayEmotion()
    {
        dogMovement.hasEmotionChange = false;
        dogAnimation.GetExcited();
    }

}
