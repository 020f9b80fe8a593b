using UnityEngine;
using System.Collections;
using UnityEngine.AI;

/// <summary>
/// Base for every emotion script. Subclasses override ChangeEmotion, ChangeBackEmotion and
/// PlayEmotion; the ChangeTo... helpers force a fixed state and can be called on any instance,
/// because they read the values from emotionSystem rather than from this instance.
/// </summary>
public class EmotionClass : MonoBehaviour
{
    // This script is the parent script for all emotion scripts. Just attaching this script to a game object does nothing.
    // EmotionSystem attaches the proper script to the emotionController game object upon request.


    public enum emotion { indifferent, excited, veryHappy, bored, tired, sad, verySad, angry, veryAngry,
        // Other names the scripts use for the indifferent mood.
        happy = indifferent, neutral = indifferent, normal = indifferent, nothing = indifferent, content = indifferent, curious = indifferent, proud = indifferent }
    /// <summary>
    /// Static, so it is shared by every emotion instance. Subclasses often read it before
    /// overwriting it, to learn which emotion the dog is leaving.
    /// </summary>
    public static emotion currentEmotionType;
    /// <summary>
    /// Shared by all emotions. Whichever script ran ChangeEmotion, ChangeBackEmotion or a
    /// ChangeTo... helper last decides the current range.
    /// </summary>
    public static float blinkRateMin;
    public static float blinkRateMax;
    /// <summary>
    /// Animator hash of the blink trigger for the current face. It is static, so only the last
    /// emotion to set it takes effect.
    /// </summary>
    public static int blinkTrigger;

    // This variable sets the dog's movement speed.
    public float moveSpeed;
    // This variable lets the dog gradually speed up or slow down to a new moveSpeed. A value of 0.1 would be very slow, and a value of 2 would be quick.
    public float moveSpeedDamping;
    // This variable sets the dog's turn speed. A higher number lets the dog make tighter, faster turns.
    public float turnSpeed;
    // This variable lets the dog gradually speed up or slow down to a new turnSpeed. A value of 50 would be quick, and a value of 10 would be slow.
    public float turnSpeedDamping;
    // These variables let the dog blink faster or slower. A normal blink rate is between 0.08 and 0.1.
    public float thisBlinkRateMin;
    /// <summary>
    /// Copied into the static blinkRateMin and blinkRateMax only when this emotion applies itself.
    /// Editing these fields on an inactive emotion has no effect until then.
    /// </summary>
    public float thisBlinkRateMax;

    // These variables are the target weights for various blendshapes.
    public float neutralEyes;
    /// <summary>
    /// Each value is the weight that ChangeBlendshapes eases the matching animator float towards.
    /// The field name matches the hash used in StartChangeBlendshapes.
    /// </summary>
    public float happyEyes;
    public float happyMouth;
    public float sadEyes;
    public float sadMouth;
    public float angryEyes;
    public float angryMouth;
    public float surprisedEyes;
    public float surprisedMouth;

    [HideInInspector]
    public GameObject dog;
    [HideInInspector]
    public DogMovement dogMovement;
    [HideInInspector]
    public DogAnimation dogAnimation;
    [HideInInspector]
    public DogEmotionalState dogEmotionalState;
    [HideInInspector]
    public DogLookAt dogLookAt;
    [HideInInspector]
    public DogEffects dogEffects;
    [HideInInspector]
    public Animator dogAnimator;
    [HideInInspector]
    public NavMeshAgent dogNav;
    [HideInInspector]
    public GameObject gameController;
    [HideInInspector]
    public GameSystem gameSystem;
    [HideInInspector]
    public HintSystem hintSystem;
    [HideInInspector]
    public HashIDs hash;
    [HideInInspector]
    public GameObject emotionController;
    [HideInInspector]
    public EmotionSystem emotionSystem;

    // Used to detect when the blendshape weight has reached its target value.
    [HideInInspector]
    private float blendsThreshold = 0.005f;

    /// <summary>
    /// Every lookup depends on tags. If there is no object tagged Player, GameController or
    /// EmotionController, the next GetComponent call throws, and all later calls on this emotion
    /// fail as well.
    /// </summary>
    void Awake()
    {
        // Store variables for dog, gameController, and emotionController game objects
        dog = GameObject.FindGameObjectWithTag("Player");
        dogMovement = dog.GetComponent<DogMovement>();
        dogAnimation = dog.GetComponent<DogAnimation>();
        dogEmotionalState = dog.GetComponent<DogEmotionalState>();
        dogLookAt = dog.GetComponent<DogLookAt>();
        dogAnimator = dog.GetComponent<Animator>();
        dogNav = dog.GetComponent<NavMeshAgent>();
        dogEffects = dog.GetComponent<DogEffects>();

        gameController = GameObject.FindGameObjectWithTag("GameController");
        gameSystem = gameController.GetComponent<GameSystem>();
        hintSystem = gameController.GetComponent<HintSystem>();
        hash = gameController.GetComponent<HashIDs>();
        emotionController = GameObject.FindGameObjectWithTag("EmotionController");
        emotionSystem = emotionController.GetComponent<EmotionSystem>();
    }

    /// <summary>
    /// Empty in the base class. Only emotions that can be the first state at game start need to
    /// override it.
    /// </summary>
    public virtual void StartingEmotion()
    {

    }

    // This function changes the emotion to one we can see.
    public virtual void ChangeEmotion()
    {
        // Layer 5 is the bored animation layer. It runs regardless of emotion.
        dogAnimator.SetLayerWeight(5, 0.0f);
        // Layer 7 is the squatting (peeing) layer. It runs regardless of dog emotion.
        dogAnimator.SetLayerWeight(7, 0.0f);
        // Turns off the angry and sad hints on every change. Subclasses that need a hint shown
        // turn it back on after calling base.
        hintSystem.HintAngry(false);
        hintSystem.HintSad(false);
        // Resets all the timers for the dog's state based on the idle timer.
        dogEmotionalState.ResetIdleTimers();
        // The targets and damping are handed to DogMovement, which eases towards them. The dog
        // does not change speed instantly.
        dogMovement.emotionTargetMoveSpeed = moveSpeed;
        dogMovement.emotionMoveSpeedDamping = moveSpeedDamping;
        dogMovement.emotionTargetTurnSpeed = turnSpeed;
        dogMovement.emotionTurnSpeedDamping = turnSpeedDamping;
        blinkRateMin = thisBlinkRateMin;
        blinkRateMax = thisBlinkRateMax;
    }

    // This function changes back the emotion after a change away from the current one.
    public virtual void ChangeBackEmotion()
    {
        dogMovement.emotionTargetMoveSpeed = moveSpeed;
        dogMovement.emotionMoveSpeedDamping = moveSpeedDamping;
        dogMovement.emotionTargetTurnSpeed = turnSpeed;
        dogMovement.emotionTurnSpeedDamping = turnSpeedDamping;
        blinkRateMin = thisBlinkRateMin;
        blinkRateMax = thisBlinkRateMax;
    }

    // This function plays the animation for the emotion.
    public virtual void PlayEmotion()
    {

    }

    // This function changes all values to excited. This is used to initially set the emotion when the game loads.
    public void ChangeToExcited()
    {
        // Sets the meters for equilibrium between emotions
        EmotionSystem.happyMeter = 1.0f;
        EmotionSystem.sadMeter = 0.0f;
        EmotionSystem.angryMeter = 0.0f;

        // Updates the animator emotion values from the meters set just above, so it has to run
        // after them.
        dogAnimation.SetAnimatorEmotionValues();
        // Changes facial blendshapes.
        StopAllCoroutines();
        // StopAllCoroutines comes first so that fades still running towards an older face cannot
        // fight these nine. Each blendshape gets its own coroutine, so all of them fade at the
        // same time.
        StartCoroutine(ChangeBlendshapes(hash.faceNeutralEyes, emotionSystem.excited.neutralEyes));
        StartCoroutine(ChangeBlendshapes(hash.faceHappyEyes, emotionSystem.excited.happyEyes));
        StartCoroutine(ChangeBlendshapes(hash.faceHappyMouth, emotionSystem.excited.happyMouth));
        StartCoroutine(ChangeBlendshapes(hash.faceSadEyes, emotionSystem.excited.sadEyes));
        StartCoroutine(ChangeBlendshapes(hash.faceSadMouth, emotionSystem.excited.sadMouth));
        StartCoroutine(ChangeBlendshapes(hash.faceAngryEyes, emotionSystem.excited.angryEyes));
        StartCoroutine(ChangeBlendshapes(hash.faceAngryMouth, emotionSystem.excited.angryMouth));
        StartCoroutine(ChangeBlendshapes(hash.faceSurprisedEyes, emotionSystem.excited.surprisedEyes));
        StartCoroutine(ChangeBlendshapes(hash.faceSurprisedMouth, emotionSystem.excited.surprisedMouth));

        dogMovement.emotionTargetMoveSpeed = emotionSystem.excited.moveSpeed;
        dogMovement.emotionMoveSpeedDamping = emotionSystem.excited.moveSpeedDamping;
        dogMovement.emotionTargetTurnSpeed = emotionSystem.excited.turnSpeed;
        dogMovement.emotionTurnSpeedDamping = emotionSystem.excited.turnSpeedDamping;
        blinkRateMin = emotionSystem.excited.thisBlinkRateMin;
        blinkRateMax = emotionSystem.excited.thisBlinkRateMax;
        // Resets the whole excited state, including layers, effects and hints. Use this on load,
        // where no earlier state can be relied on.
        blinkTrigger = hash.faceBlinkNeutral;
        dogAnimation.tailLayer = false;
        dogAnimation.jawLayer = false;
        dogAnimator.SetFloat(hash.jawType, 0f);
        dogAnimator.SetLayerWeight(5, 0.0f);
        dogAnimator.SetLayerWeight(7, 0.0f);
        dogMovement.canHop = true;
        dogEffects.DogTearsFalling(false);
        dogEffects.DogRage(false, 0, 0);
        hintSystem.HintAngry(false);
        hintSystem.HintInjured(false);
        hintSystem.HintSad(false);

        // Sets the EmotionSystem's currentEmotion variable to the current emotion. This is also set in the excited emotion script, but we're setting it here to
        // ensure that it's accurate.
        emotionSystem.currentEmotion = emotionSystem.excited;

        // Sets a general emotion type enum for other scripts to check.
        currentEmotionType = emotion.excited;
    }

    /// <summary>
    /// Changes only the face to excited, leaving movement, blink rate and emotion type as they are.
    /// </summary>
    public void ChangeToExcitedBlendshapes()
    {
        // Changes facial blendshapes.
        StopAllCoroutines();
        StartCoroutine(ChangeBlendshapes(hash.faceNeutralEyes, emotionSystem.excited.neutralEyes));
        StartCoroutine(ChangeBlendshapes(hash.faceHappyEyes, emotionSystem.excited.happyEyes));
        StartCoroutine(ChangeBlendshapes(hash.faceHappyMouth, emotionSystem.excited.happyMouth));
        StartCoroutine(ChangeBlendshapes(hash.faceSadEyes, emotionSystem.excited.sadEyes));
        StartCoroutine(ChangeBlendshapes(hash.faceSadMouth, emotionSystem.excited.sadMouth));
        StartCoroutine(ChangeBlendshapes(hash.faceAngryEyes, emotionSystem.excited.angryEyes));
        StartCoroutine(ChangeBlendshapes(hash.faceAngryMouth, emotionSystem.excited.angryMouth));
        StartCoroutine(ChangeBlendshapes(hash.faceSurprisedEyes, emotionSystem.excited.surprisedEyes));
        StartCoroutine(ChangeBlendshapes(hash.faceSurprisedMouth, emotionSystem.excited.surprisedMouth));
    }

    // This function changes all values for the sad emotion.
    public void ChangeToSad()
    {
        // Sets the meters for the sad emotion
        EmotionSystem.happyMeter = 0.0f;
        // Sad meter set to 1 with the others at 0, so SetAnimatorEmotionValues below sees a purely
        // sad mix.
        EmotionSystem.sadMeter = 1.0f;
        EmotionSystem.angryMeter = 0.0f;

        dogAnimation.SetAnimatorEmotionValues();

        // Changes facial expressions.
        StopAllCoroutines();
        StartCoroutine(ChangeBlendshapes(hash.faceNeutralEyes, emotionSystem.sad.neutralEyes));
        StartCoroutine(ChangeBlendshapes(hash.faceHappyEyes, emotionSystem.sad.happyEyes));
        StartCoroutine(ChangeBlendshapes(hash.faceHappyMouth, emotionSystem.sad.happyMouth));
        StartCoroutine(ChangeBlendshapes(hash.faceSadEyes, emotionSystem.sad.sadEyes));
        StartCoroutine(ChangeBlendshapes(hash.faceSadMouth, emotionSystem.sad.sadMouth));
        StartCoroutine(ChangeBlendshapes(hash.faceAngryEyes, emotionSystem.sad.angryEyes));
        StartCoroutine(ChangeBlendshapes(hash.faceAngryMouth, emotionSystem.sad.angryMouth));
        StartCoroutine(ChangeBlendshapes(hash.faceSurprisedEyes, emotionSystem.sad.surprisedEyes));
        StartCoroutine(ChangeBlendshapes(hash.faceSurprisedMouth, emotionSystem.sad.surprisedMouth));

        dogMovement.emotionTargetMoveSpeed = emotionSystem.sad.moveSpeed;
        dogMovement.emotionMoveSpeedDamping = emotionSystem.sad.moveSpeedDamping;
        dogMovement.emotionTargetTurnSpeed = emotionSystem.sad.turnSpeed;
        dogMovement.emotionTurnSpeedDamping = emotionSystem.sad.turnSpeedDamping;
        blinkRateMin = emotionSystem.sad.thisBlinkRateMin;
        blinkRateMax = emotionSystem.sad.thisBlinkRateMax;
        blinkTrigger = hash.faceBlinkSad;
        dogAnimator.SetLayerWeight(5, 0.0f);
        dogAnimation.tailLayer = false;
        dogAnimation.jawLayer = true;
        // Jaw type 3 is the value sad uses in this file, and it takes effect only because jawLayer
        // is set to true just above.
        dogAnimator.SetFloat(hash.jawType, 3f);
        dogEffects.DogTearsFalling(true);
        dogEffects.DogRage(false, 0, 0);
        hintSystem.HintAngry(false);

        // Sets a general emotion type enum for other scripts to check.
        currentEmotionType = emotion.sad;
    }

    // This function changes the facial expression to scared.
    public void ChangeToScared()
    {
        // Changes facial blendshapes.
        StopAllCoroutines();
        // The scared face uses fixed weights instead of a stored emotion. It changes only the
        // face, effects, the bored layer and the blink; movement and emotion type stay the same.
        StartCoroutine(ChangeBlendshapes(hash.faceNeutralEyes, 0.0f));
        StartCoroutine(ChangeBlendshapes(hash.faceHappyEyes, 0.0f));
        StartCoroutine(ChangeBlendshapes(hash.faceHappyMouth, 0.0f));
        StartCoroutine(ChangeBlendshapes(hash.faceSadEyes, 0.1f));
        StartCoroutine(ChangeBlendshapes(hash.faceSadMouth, 0.5f));
        StartCoroutine(ChangeBlendshapes(hash.faceAngryEyes, 0.0f));
        StartCoroutine(ChangeBlendshapes(hash.faceAngryMouth, 0.0f));
        StartCoroutine(ChangeBlendshapes(hash.faceSurprisedEyes, 0.1f));
        StartCoroutine(ChangeBlendshapes(hash.faceSurprisedMouth, 0.8f));
        dogEffects.DogTearsFalling(false);
        dogEffects.DogRage(false, 0, 0);
        // Gets rid of bored animation, if necessary.
        dogAnimator.SetLayerWeight(5, 0.0f);
        blinkTrigger = hash.faceBlinkScared;
    }

    // This function uses the excited face and movement values while the dog runs away scared.
    public void ChangeToScaredRun()
    {
        // Changes facial blendshapes.
        StopAllCoroutines();
        // Borrows the excited face and movement so the fleeing dog runs fast. currentEmotionType
        // and the blink rate are left unchanged.
        StartCoroutine(ChangeBlendshapes(hash.faceNeutralEyes, emotionSystem.excited.neutralEyes));
        StartCoroutine(ChangeBlendshapes(hash.faceHappyEyes, emotionSystem.excited.happyEyes));
        StartCoroutine(ChangeBlendshapes(hash.faceHappyMouth, emotionSystem.excited.happyMouth));
        StartCoroutine(ChangeBlendshapes(hash.faceSadEyes, emotionSystem.excited.sadEyes));
        StartCoroutine(ChangeBlendshapes(hash.faceSadMouth, emotionSystem.excited.sadMouth));
        StartCoroutine(ChangeBlendshapes(hash.faceAngryEyes, emotionSystem.excited.angryEyes));
        StartCoroutine(ChangeBlendshapes(hash.faceAngryMouth, emotionSystem.excited.angryMouth));
        StartCoroutine(ChangeBlendshapes(hash.faceSurprisedEyes, emotionSystem.excited.surprisedEyes));
        StartCoroutine(ChangeBlendshapes(hash.faceSurprisedMouth, emotionSystem.excited.surprisedMouth));

        dogMovement.emotionTargetMoveSpeed = emotionSystem.excited.moveSpeed;
        dogMovement.emotionMoveSpeedDamping = emotionSystem.excited.moveSpeedDamping;
        dogMovement.emotionTargetTurnSpeed = emotionSystem.excited.turnSpeed;
        dogMovement.emotionTurnSpeedDamping = emotionSystem.excited.turnSpeedDamping;
        dogMovement.canHop = true;
        dogEffects.DogTearsFalling(false);
        dogEffects.DogRage(false, 0, 0);
    }

    // This function is called to initiate the slow changing of a blendshape.
    public void StartChangeBlendshapes()
    {
        // Stops all running coroutines on this component, not only blendshape fades, and then
        // fades the face to this emotion's fields.
        StopAllCoroutines();
        StartCoroutine(ChangeBlendshapes(hash.faceNeutralEyes, neutralEyes));
        StartCoroutine(ChangeBlendshapes(hash.faceHappyEyes, happyEyes));
        StartCoroutine(ChangeBlendshapes(hash.faceHappyMouth, happyMouth));
        StartCoroutine(ChangeBlendshapes(hash.faceSadEyes, sadEyes));
        StartCoroutine(ChangeBlendshapes(hash.faceSadMouth, sadMouth));
        StartCoroutine(ChangeBlendshapes(hash.faceAngryEyes, angryEyes));
        StartCoroutine(ChangeBlendshapes(hash.faceAngryMouth, angryMouth));
        StartCoroutine(ChangeBlendshapes(hash.faceSurprisedEyes, surprisedEyes));
        StartCoroutine(ChangeBlendshapes(hash.faceSurprisedMouth, surprisedMouth));
    }

    // This function is called from StartChangeBlendshapes().
    public IEnumerator ChangeBlendshapes(int hash, float targetWeight)
    {
        // while the new weight is greater than blendsThreshold...
        while (Mathf.Abs(dogAnimator.GetFloat(hash) - targetWeight) > blendsThreshold)
        {
            //... change the weight by the amount damping (0.05) times the amount of time that's passed since the last update.
            dogAnimator.SetFloat(hash, targetWeight, 0.05f, Time.deltaTime);

            // ... and wait until the next frame before continuing the loop
            yield return null;
        }

        // Once the weight is near our target weight, ensures we've hit our target weight.
        dogAnimator.SetFloat(hash, targetWeight);
        // ... and wait until the next frame before continuing the loop (this just ensures we don't start detecting when an emotion ends
        // before the change finishes)
        yield return null;
    }
}
