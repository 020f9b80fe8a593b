/*
 * Drives the dog through reaction animation states, using each state's tag to decide what happens
 * on entry, partway through and on exit. Entering a reaction blocks movement input, halts the dog
 * and marks it as reacting. Exiting resumes a pending destination or restarts idling. Root motion
 * is copied onto the dog while the NavMeshAgent's velocity is zeroed, and leaving the whole
 * sub-state machine gives movement input back. The Radio state defers its emotion change through
 * the changeEmotion flag, which is set on entry and used in OnStateUpdate.
 */
using UnityEngine;
using UnityEngine.AI;

public class ReactionsBehaviour : StateMachineBehaviour
{
    private GameObject gameController;
    private GameSystem gameSystem;
    private InputSystem inputSystem;
    private GameObject emotionController;
    private EmotionSystem emotionSystem;
    private GameObject dog;
    private NavMeshAgent dogNav;
    private DogMovement dogMovement;
    private DogAnimation dogAnimation;
    private DogEmotionalState dogEmotionalState;
    private DogEffects dogEffects;
    private GameObject activatedGameObject;
    private Transform activatedTransform;
    private ItemClass itemClass;
    /// <summary>
    /// Set on entering a Radio state while happy and used once past the midpoint; sub-state machine
    /// exit clears it, so a stale request can't carry into the next reaction.
    /// </summary>
    private bool changeEmotion;

    void Awake()
    {
        gameController = GameObject.FindGameObjectWithTag("GameController");
        gameSystem = gameController.GetComponent<GameSystem>();
        inputSystem = gameController.GetComponent<InputSystem>();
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
        inputSystem.dogMoveReady = false;
        dogMovement.isHopping = false;
        dogMovement.isReacting = true;
        dogMovement.StopMoving();
        // Yawning and VeryHappy reactions leave the idle routine running; every other reaction
        // stops it.
        if (!stateInfo.IsTag("Yawning") && !stateInfo.IsTag("VeryHappy"))
        {
            dogEmotionalState.StopIdle();
        }
        // DeepBreath drops the reacting flag at once but blocks all dog input until its own exit
        // restores it.
        if (stateInfo.IsTag("DeepBreath"))
        {
            dogMovement.isReacting = false;
            inputSystem.dogInputReady = false;
            dogEffects.DogRage(false, 0, 0);
        }
        if (stateInfo.IsTag("Laugh") && EmotionClass.currentEmotionType == EmotionClass.emotion.happy)
        {
            emotionSystem.currentEmotion.ChangeToExcited();
        }
        if (stateInfo.IsTag("Hit"))
        {
            dogMovement.isReacting = false;
        }
        if (stateInfo.IsTag("Radio") && EmotionClass.currentEmotionType == EmotionClass.emotion.happy)
        {
            changeEmotion = true;
        }
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // normalizedTime holds completed loops in its integer part, so 0.5 is halfway through the
        // first pass. At 0.52 the switch fires and clears the flag, so at 0.6 nothing more
        // happens.
        if (stateInfo.IsTag("Radio") && stateInfo.normalizedTime > 0.5f) 
        {
            if (changeEmotion)
            {
                emotionSystem.currentEmotion.ChangeToExcited();
                changeEmotion = false;
            }
        }
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Setting the agent's destination to the dog's own position cancels any path left over
        // from before the reaction.
        dogNav.SetDestination(dog.transform.position);
        if (stateInfo.IsTag("DeepBreath"))
        {
            inputSystem.dogInputReady = true;
        }
        if (stateInfo.IsTag("Hit"))
        {
            // Resetting every hit trigger keeps a trigger set during this reaction from starting
            // another hit straight away.
            dogAnimation.HitReaction();
            animator.ResetTrigger("ReactionHitExcited");
            animator.ResetTrigger("ReactionHitIndifferent");
            animator.ResetTrigger("ReactionHitSad");
            animator.ResetTrigger("ReactionHitScared");
            animator.ResetTrigger("ReactionHitVeryAngry");
        }
        if (stateInfo.IsTag("Radio") && dogMovement.targetDestination != Vector3.zero)
        {
            dogMovement.NewDestination(dogMovement.targetDestination);
        }
        if (stateInfo.IsTag("Refuse"))
        {
            animator.ResetTrigger("ReactionRefuse");
            animator.ResetTrigger("ReactionRefuseIndifferent");
            animator.ResetTrigger("ReactionRefuseSad");
            animator.ResetTrigger("ReactionRefuseAngry");
            animator.ResetTrigger("ReactionRefuseVeryAngry");
        }
        // Hit and Radio are excluded: Radio already resumed its destination above, and Hit only
        // runs HitReaction. A nonzero targetDestination is resumed (zero means none is set).
        // Otherwise idling starts only when no emotion change, activity, room activity, follow or
        // thunderstorm is pending.
        if (!stateInfo.IsTag("Hit") && !stateInfo.IsTag("Radio")) 
        {
            if (dogMovement.targetDestination != Vector3.zero)
            {
                dogMovement.NewDestination(dogMovement.targetDestination);
            }
            else if (!dogMovement.hasEmotionChange && !dogMovement.hasActivity && !dogMovement.hasRoomActivity && dogMovement.targetDestination == Vector3.zero && !dogMovement.isFollowing && !gameSystem.thunderstorm)
            {
                dogEmotionalState.StartIdle();
            }
            dogMovement.isReacting = false;
        }
    }

    override public void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The animation, not the agent, moves the dog here; only position is copied, rotation is
        // left alone.
        dogNav.velocity = Vector3.zero;
        dog.transform.position = animator.rootPosition;
    }

    override public void OnStateMachineExit(Animator animator, int stateMachinePathHash)
    {
        dogNav.SetDestination(dog.transform.position);
        dogMovement.isReacting = false;
        changeEmotion = false;
        inputSystem.dogMoveReady = true;
    }
}
