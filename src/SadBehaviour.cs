/*
 * Runs the sad emotion's animator states. GetSad mutes animator layers 1 and 2 and locks movement;
 * on exit it starts tears, the face blendshape change and the sad hint, then resumes travel or
 * starts idle. ComfortSad plays the comfort interaction: once it is 70% through, OnStateUpdate
 * stops the tears, ends the interaction and releases input, and its exit then resets the static
 * emotion meters to fully happy and asks EmotionSystem to re-evaluate. The comfortFinished flag
 * carries that result from the update callback to the exit callback.
 */
using UnityEngine;
using UnityEngine.AI;

public class SadBehaviour : StateMachineBehaviour
{
    private GameObject gameController;
    private GameSystem gameSystem;
    private InputSystem inputSystem;
    private HintSystem hintSystem;
    private GameObject emotionController;
    private EmotionSystem emotionSystem;
    private GameObject dog;
    private NavMeshAgent dogNav;
    private DogMovement dogMovement;
    private DogAnimation dogAnimation;
    private DogEmotionalState dogEmotionalState;
    private DogEffects dogEffects;

    /// <summary>
    /// Set once per comfort when the 70% point is passed and cleared on each GetSad entry; the
    /// ComfortSad exit resets the meters and input only when it is true.
    /// </summary>
    private bool comfortFinished;

    private void Awake()
    {
        gameController = GameObject.FindGameObjectWithTag("GameController");
        gameSystem = gameController.GetComponent<GameSystem>();
        inputSystem = gameController.GetComponent<InputSystem>();
        hintSystem = gameController.GetComponent<HintSystem>();

        emotionController = GameObject.FindGameObjectWithTag("EmotionController");
        emotionSystem = emotionController.GetComponent<EmotionSystem>();

        dog = GameObject.FindGameObjectWithTag("Player");
        dogNav = dog.GetComponent<NavMeshAgent>();
        dogMovement = dog.GetComponent<DogMovement>();
        dogAnimation = dog.GetComponent<DogAnimation>();
        dogEmotionalState = dog.GetComponent<DogEmotionalState>();
        dogEffects = dog.GetComponent<DogEffects>();
    }

    // OnStateEnter is called before OnStateEnter is called on any state inside this state machine
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsName("GetSad"))
        {
            // Layer weights of 0 mute layers 1 and 2 during the transition; the GetSad exit sets
            // them back to 1.
            animator.SetLayerWeight(1, 0);
            animator.SetLayerWeight(2, 0);
            inputSystem.dogMoveReady = false;
            dogMovement.hasEmotionChange = true;
            comfortFinished = false;
        }

        if (stateInfo.IsName("SadWalkStopLeft") || stateInfo.IsName("SadWalkStopRight"))
        {
            inputSystem.dogMoveReady = false;
        }

        if (stateInfo.IsName("ComfortSad"))
        {
            animator.SetLayerWeight(1, 0);
            animator.SetLayerWeight(2, 0);
        }

    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsName("ComfortSad"))
        {
            // normalizedTime counts loops plus the fraction played, so 0.7 is 70% of the first
            // pass; the flag makes this block run a single time even though the callback fires
            // every frame.
            if (stateInfo.normalizedTime > 0.7f && !comfortFinished)
            {
                comfortFinished = true;

                dogEffects.DogTearsFalling(false);
                // InteractFinished stays true until ComfortSad exits with the comfort finished.
                animator.SetBool("InteractFinished", true);
                hintSystem.HintSad(false);
                inputSystem.InputForceReleasePlayer();
                inputSystem.InputStopInteracting();
                
                inputSystem.HeartsExplosion();
            }
        }
    }

    // OnStateExit is called before OnStateExit is called on any state inside this state machine
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsName("GetSad"))
        {
            dogEffects.DogTearsFalling(true);
            emotionSystem.currentEmotion.StartChangeBlendshapes();
            animator.SetLayerWeight(1, 1);
            animator.SetLayerWeight(2, 1);
            dogNav.SetDestination(dog.transform.position);
            inputSystem.dogMoveReady = true;
            dogMovement.hasEmotionChange = false;
            hintSystem.HintSad(true);

            if (dogMovement.targetDestination != Vector3.zero) dogMovement.NewDestination(dogMovement.targetDestination);
            else dogEmotionalState.StartIdle();
        }

        if (stateInfo.IsName("SadWalkStopLeft") || stateInfo.IsName("SadWalkStopRight"))
        {
            dogNav.SetDestination(dog.transform.position);
            inputSystem.dogMoveReady = true;

            if (dogMovement.targetDestination != Vector3.zero)
            {
                dogMovement.NewDestination(dogMovement.targetDestination);
            }
        }

        if (stateInfo.IsName("ComfortSad"))
        {
            // The trigger is reset so a request left set during the comfort does not start it
            // again.
            animator.ResetTrigger("InteractComfortSad");

            dogNav.SetDestination(dog.transform.position);

            if (comfortFinished)
            {
                inputSystem.dogMoveReady = true;
                inputSystem.dogInputReady = true;
                animator.SetBool("InteractFinished", false);

                // The static meters are written first, so the two calls below run with happy at 1
                // and sad and angry at 0.
                EmotionSystem.happyMeter = 1;
                EmotionSystem.sadMeter = 0;
                EmotionSystem.angryMeter = 0;
                dogAnimation.SetAnimatorEmotionValues();
                emotionSystem.CheckForEmotionChange();
            }

            // Layers 1 and 2 are restored to full weight on exit whether or not the comfort finished.
            animator.SetLayerWeight(1, 1);
            animator.SetLayerWeight(2, 1);
        }
    }

    // OnStateMove is called before OnStateMove is called on any state inside this state machine
    override public void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsName("GetSad") || stateInfo.IsName("SadWalkStopLeft") || stateInfo.IsName("SadWalkStopRight"))
        {
            // Only the transition and the walk stops use root motion here; ComfortSad is not in
            // this list.
            dogNav.velocity = Vector3.zero;
            dog.transform.position = animator.rootPosition;
        }
    }
}
