/*
 * Runs the very-sad sequence from Animator state callbacks. GetVerySad locks input and silences
 * layers 1 and 2, then on exit starts tears, restores the layers and idles the dog. Lying down
 * decides from the camera angle whether to help the turn and, once down, silences the layers again
 * and reopens input for comforting. Past 70% of ComfortVerySad the comfort payoff runs once, and
 * the comfort exit then resets the emotion meters and clears the very-sad flag.
 */
using UnityEngine;
using UnityEngine.AI;

public class VerySadBehaviour : StateMachineBehaviour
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
    /// comfortFinished makes the comfort payoff run once and tells the ComfortVerySad exit whether
    /// to end the sad state. turnHelp enables the early scripted rotation.
    /// </summary>
    private bool comfortFinished;
    private bool turnHelp;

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
 
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
    {
        if(stateInfo.IsName("GetVerySad"))
        {
            animator.SetLayerWeight(1, 0);
            animator.SetLayerWeight(2, 0);
            inputSystem.dogMoveReady = false;
            inputSystem.dogInputReady = false;
            dogMovement.hasEmotionChange = true;
            hintSystem.StopBedHintCheck();

            dogEffects.DogRage(false, 0, 0);
        }

        if(stateInfo.IsName("VerySadLyingDownStart"))
        {
            turnHelp = false;
            comfortFinished = false;
            inputSystem.dogMoveReady = false;
            animator.SetBool("InteractFinished", false);

            float angle = dogMovement.CheckExactAngle(Camera.main.transform.position);

            // Only angles strictly between 0 and 90 need no help: 45 gives none, while 90, 0 or
            // -30 turn on turnHelp.
            if(angle > 0 && angle < 90)
            {
                turnHelp = false;
            }
            else
            {
                turnHelp = true;
            }
        }
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Help turning from wrong angle//
        if(stateInfo.IsName("VerySadLyingDownStart") && stateInfo.normalizedTime < 0.2f && turnHelp)
        {
            // Here the target is the world point (3, 0, -1), not a fixed direction. The dog eases
            // toward it at 4 × deltaTime per frame during the first 20% of the clip, with y
            // flattened so it turns only around the vertical axis.
            Vector3 targetDir = new Vector3(3, 0, -1) - dog.transform.position;
            targetDir.y = 0;
            Quaternion rotateTowardsCam = Quaternion.LookRotation(targetDir, dog.transform.up);
            dog.transform.rotation = Quaternion.Lerp(dog.transform.rotation, rotateTowardsCam, 4f * Time.deltaTime);

        }

        // normalizedTime also exceeds 0.7 on later loops; comfortFinished limits the payoff to one
        // run.
        if(stateInfo.IsName("ComfortVerySad") && stateInfo.normalizedTime > 0.7f && !comfortFinished)
        {
            comfortFinished = true;

            animator.SetBool("InteractFinished", true);
            dogEffects.DogTearsFalling(false);
            hintSystem.HintSad(false);
            inputSystem.InputForceReleasePlayer();
            inputSystem.InputStopInteracting();

            inputSystem.HeartsExplosion();
            emotionSystem.currentEmotion.ChangeToExcitedBlendshapes();
        }
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
    {   
        if(stateInfo.IsName("GetVerySad"))
        {
            dogEffects.DogTearsFalling(true);
            emotionSystem.currentEmotion.StartChangeBlendshapes();
            animator.SetLayerWeight(1, 1);
            animator.SetLayerWeight(2, 1);

            dogNav.SetDestination(dog.transform.position);
            dogEmotionalState.StartIdle();
            inputSystem.dogMoveReady = true;
            dogMovement.hasEmotionChange = false;
        }

        if(stateInfo.IsName("VerySadLyingDownStart"))
        {
            // Once the dog is lying down the player can interact again, but layers 1 and 2 drop
            // back to 0 while it lies.
            inputSystem.dogInputReady = true;
            animator.SetLayerWeight(1, 0);
            animator.SetLayerWeight(2, 0);
            hintSystem.HintSad(true);
        }

        if(stateInfo.IsName("ComfortVerySad"))
        {
            // All four very-sad triggers are cleared on every exit of the comfort state, finished
            // or not.
            animator.ResetTrigger("InteractComfortVerySad");
            animator.ResetTrigger("ReactionRefuseVerySad");
            animator.ResetTrigger("ReactionHitVerySad");
            animator.ResetTrigger("ReactionPokeVerySad");

            dogNav.SetDestination(dog.transform.position);
            // Only a completed comfort ends the state: input and layers return, isVerySad clears,
            // and the meters reset to happy 1, sad 0 and angry 0 before the emotion is
            // re-evaluated.
            if(comfortFinished)
            {
                inputSystem.dogMoveReady = true;
                inputSystem.dogInputReady = true;

                animator.SetBool("InteractFinished", false);
                animator.SetLayerWeight(1, 1);
                animator.SetLayerWeight(2, 1);

                dogMovement.isVerySad = false;
                EmotionSystem.happyMeter = 1f;
                EmotionSystem.sadMeter = 0;
                EmotionSystem.angryMeter = 0f;
                dogAnimation.SetAnimatorEmotionValues();
                emotionSystem.CheckForEmotionChange();

                animator.ResetTrigger("ReactionRefuseVerySad");
                animator.ResetTrigger("ReactionHitVerySad");
                animator.ResetTrigger("ReactionPokeVerySad");
            }
        }


        if(stateInfo.IsTag("Refuse"))
        {
            animator.ResetTrigger("ReactionRefuseVerySad");
        }

        if(stateInfo.IsTag("Hit"))
        {
            animator.ResetTrigger("ReactionHitVerySad");
        }

        if(stateInfo.IsTag("Poke"))
        {
            animator.ResetTrigger("ReactionPokeVerySad");
        }
    }

    override public void OnStateMove (Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
    {
        // Root motion places the dog in every state except VerySadIdle and VerySadMovement, where
        // velocity and position are left untouched.
        if(!(stateInfo.IsName("VerySadIdle")|| stateInfo.IsName("VerySadMovement")))
        {
            dogNav.velocity = Vector3.zero;
            dog.transform.position = animator.rootPosition;
        }
    }
}
