using UnityEngine;

public class Angry : EmotionClass
{
    /// <summary>
    /// Entering the angry emotion. The dog turns to the camera first if it is facing too far away;
    /// otherwise the reaction plays now.
    /// </summary>
    public override void ChangeEmotion()
    {
        base.ChangeEmotion();

        // The flag marks an emotion change still waiting to play; PlayEmotion clears it.
        dogMovement.hasEmotionChange = true;
        dogMovement.canHop = false;

        // Stop any effects
        dogEffects.DogTearsFalling(false);

        // Change blinking
        blinkTrigger = hash.faceBlinkAngry;

        // Change animation layers
        dogAnimation.tailLayer = false;
        dogAnimation.jawLayer = true;

        // Set jaw value for Angry type
        dogAnimator.SetFloat(hash.jawType, 1);

        // Check the layers fine
        dogAnimator.SetLayerWeight(5, 0f);
        dogAnimator.SetLayerWeight(7, 0f);

        // Getting angry clears any built-up happiness.
        EmotionSystem.happyMeter = 0;

        // Set values in animator for floats, integers and booleans
        dogAnimation.SetAnimatorEmotionValues();

        // Check angle
        bool lookAtCamera = dogMovement.CheckAngle(Camera.main.transform.position, 90);
        if (lookAtCamera)
        {
            dogMovement.TurnTowardsCamera();
        }
        else
        {
            PlayEmotion();
        }
    }

    /// <summary>
    /// Returning to angry from another emotion. This path sets the rage effect, the hint and
    /// blendshapes directly, and plays no turn-around.
    /// </summary>
    public override void ChangeBackEmotion()
    {
        base.ChangeBackEmotion();

        dogMovement.canHop = false;

        dogEffects.DogRage(true, 0.4f, 0.5f);

        // Change blinking
        blinkTrigger = hash.faceBlinkAngry;

        // Change animation layers
        dogAnimation.tailLayer = false;
        dogAnimation.jawLayer = true;

        // Set jaw value for Angry type
        dogAnimator.SetFloat(hash.jawType, 1);

        // Check the layers are fine
        dogAnimator.SetLayerWeight(1, 1f);
        dogAnimator.SetLayerWeight(2, 1f);
        dogAnimator.SetLayerWeight(5, 0f);
        dogAnimator.SetLayerWeight(7, 0f);

        hintSystem.HintAngry(true);

        StartChangeBlendshapes();

        // Set last, so that PlayEmotion later sees angry and not veryAngry.
        currentEmotionType = emotion.angry;
    }

    public override void PlayEmotion()
    {
        dogMovement.hasEmotionChange = false;

        //Play animation
        if (currentEmotionType == emotion.veryAngry)
        {

            dogAnimation.ReactionDeepBreath();

            StartChangeBlendshapes();

            hintSystem.HintAngry(true);
        }
        else
        {
            dogAnimation.GetAngry();
        }

        currentEmotionType = emotion.angry;
    }
}
