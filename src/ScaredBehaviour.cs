/*
 * Runs the scared reaction. Entering GetScared locks movement, mutes animator layers 1 and 2, sets
 * the jaw values, stops hints and any tears or rage effect, and turns the dog's gaze to the
 * plugged-in hair dryer. Scared idle states look at the thunderstorm or the hair dryer, ScaredEnd
 * changes the emotion back, and exits from reaction states reset the scared triggers so stale ones
 * do not replay. Movement is re-enabled only when the animator leaves this sub-state machine
 * through its Exit node.
 */
using UnityEngine;
using UnityEngine.AI;

public class ScaredBehaviour : StateMachineBehaviour
{
    private GameObject gameController;
    private GameSystem gameSystem;
    private InputSystem inputSystem;
    private HintSystem hintSystem;
    private ItemManagementSystem itemManagementSystem;
    private GameObject emotionController;
    private EmotionSystem emotionSystem;
    private GameObject dog;
    private NavMeshAgent dogNav;
    private DogMovement dogMovement;
    private DogAnimation dogAnimation;
    private DogEmotionalState dogEmotionalState;
    private DogLookAt dogLookAt;
    private DogEffects dogEffects;

    private void Awake()
    {
        gameController = GameObject.FindGameObjectWithTag("GameController");
        gameSystem = gameController.GetComponent<GameSystem>();
        inputSystem = gameController.GetComponent<InputSystem>();
        hintSystem = gameController.GetComponent<HintSystem>();
        itemManagementSystem = gameController.GetComponent<ItemManagementSystem>();

        emotionController = GameObject.FindGameObjectWithTag("EmotionController");
        emotionSystem = emotionController.GetComponent<EmotionSystem>();

        dog = GameObject.FindGameObjectWithTag("Player");
        dogNav = dog.GetComponent<NavMeshAgent>();
        dogMovement = dog.GetComponent<DogMovement>();
        dogAnimation = dog.GetComponent<DogAnimation>();
        dogEmotionalState = dog.GetComponent<DogEmotionalState>();
        dogLookAt = dog.GetComponent<DogLookAt>();
        dogEffects = dog.GetComponent<DogEffects>();
    }

    // OnStateEnter is called before OnStateEnter is called on any state inside this state machine
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsName("GetScared"))
        {
            inputSystem.dogMoveReady = false;
            animator.SetLayerWeight(1, 0);
            animator.SetLayerWeight(2, 0);
            dogAnimation.jawLayer = true;
            animator.SetFloat("JawType", 2);
            hintSystem.StopDogHint();
            hintSystem.StopBedHintCheck();
            dogEffects.DogTearsFalling(false);
            dogEffects.DogRage(false, 0, 0);

            if (gameSystem.hairDryerPluggedIn)
            {
                // The hair dryer is looked up in singleItemList by its ItemTypes enum value cast
                // to an index.
                dogLookAt.SetNewLookAtTarget(itemManagementSystem.singleItemList[(int)ItemScript.ItemTypes.Hairdryer].transform);
            }
        }

        // IsTag matches every state tagged ScaredIdle, whatever its name.
        if (stateInfo.IsTag("ScaredIdle"))
        {
            // A thunderstorm takes precedence; the hair dryer hint check starts only when there is
            // no storm and the dryer is plugged in.
            if (gameSystem.thunderstorm)
            {
                dogLookAt.SetNewLookAtTarget(gameSystem.thunderStorm.transform);
            }
            else if (gameSystem.hairDryerPluggedIn)
            {
                hintSystem.StartHairdryerHintCheck();
                dogLookAt.SetNewLookAtTarget(itemManagementSystem.singleItemList[(int)ItemScript.ItemTypes.Hairdryer].transform);
            }
        }

        if (stateInfo.IsName("ScaredEnd"))
        {
            emotionSystem.currentEmotion.ChangeBackEmotion();
        }
    }

    // OnStateExit is called before OnStateExit is called on any state inside this state machine
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsName("GetScared"))
        {
            dogNav.SetDestination(dog.transform.position);
            // Triggers stay set until a transition consumes them or they are reset, so the scared
            // reaction triggers are cleared here and again after every Refuse, Hit or Poke state.
            animator.ResetTrigger("ReactionRefuseScared");
            animator.ResetTrigger("ReactionHitScared");
            animator.ResetTrigger("ReactionPokeScared");
        }

        if (stateInfo.IsName("ScaredComfort"))
        {
            dogNav.SetDestination(dog.transform.position);
            // Ends the comfort interaction in InputSystem as the comfort state is left.
            inputSystem.InputStopInteracting();
            animator.ResetTrigger("InteractComfortScared");
        }

        if (stateInfo.IsTag("Refuse"))
        {
            animator.ResetTrigger("ReactionPokeScared");
            animator.ResetTrigger("ReactionHitScared");
            animator.ResetTrigger("ReactionRefuseScared");
        }
        if (stateInfo.IsTag("Hit"))
        {
            animator.ResetTrigger("ReactionPokeScared");
            animator.ResetTrigger("ReactionHitScared");
            animator.ResetTrigger("ReactionRefuseScared");
        }
        if (stateInfo.IsTag("Poke"))
        {
            animator.ResetTrigger("ReactionPokeScared");
            animator.ResetTrigger("ReactionHitScared");
            animator.ResetTrigger("ReactionRefuseScared");
        }

        if (stateInfo.IsName("ScaredEnd"))
        {
            // With a pending target the dog walks on; otherwise idle starts and the agent's path
            // is cleared by aiming it at the dog's current position.
            if (dogMovement.targetDestination != Vector3.zero) dogMovement.NewDestination(dogMovement.targetDestination);
            else
            {
                dogEmotionalState.StartIdle();
                dogNav.SetDestination(dog.transform.position);
            }
            // All four scared triggers are cleared so none carries over to the next time this
            // machine is entered.
            animator.ResetTrigger("InteractComfortScared");
            animator.ResetTrigger("ReactionRefuseScared");
            animator.ResetTrigger("ReactionHitScared");
            animator.ResetTrigger("ReactionPokeScared");
        }
    }

    // OnStateMove is called before OnStateMove is called on any state inside this state machine
    override public void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsName("GetScared") || stateInfo.IsName("ScaredEnd"))
        {
            dogNav.velocity = Vector3.zero;
            dog.transform.position = animator.rootPosition;
        }
    }

    // OnStateMachineExit is called when exiting a state machine via its Exit Node
    override public void OnStateMachineExit(Animator animator, int stateMachinePathHash)
    {
        // In these callbacks, this is the only place that sets dogMoveReady back to true after
        // GetScared cleared it.
        inputSystem.dogMoveReady = true;
    }
}
