/*
 * Locks the dog's navigation around the indifferent states. Entering GetIndifferent or an
 * indifferent walk stop clears InputSystem.dogMoveReady, and OnStateMove hands positioning to the
 * animator's root motion. On exit the agent's path is cleared, movement is re-enabled and a
 * pending DogMovement.targetDestination is resumed; only the GetIndifferent exit falls back to
 * idle when none is pending.
 */
using UnityEngine;
using UnityEngine.AI;

public class IndifferentBehaviour : StateMachineBehaviour
{

    private GameObject gameController;
    private InputSystem inputSystem;
    private GameObject dog;
    private NavMeshAgent dogNav;
    private DogMovement dogMovement;
    private DogEmotionalState dogEmotionalState;

    private void Awake()
    {
        gameController = GameObject.FindGameObjectWithTag("GameController");
        inputSystem = gameController.GetComponent<InputSystem>();

        dog = GameObject.FindGameObjectWithTag("Player");
        dogNav = dog.GetComponent<NavMeshAgent>();
        dogMovement = dog.GetComponent<DogMovement>();
        dogEmotionalState = dog.GetComponent<DogEmotionalState>();
    }

    // OnStateEnter is called before OnStateEnter is called on any state inside this state machine
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsName("GetIndifferent"))
        {
            inputSystem.dogMoveReady = false;
            // Marks the emotion change as in progress until GetIndifferent exits.
            dogMovement.hasEmotionChange = true;
        }
        if (stateInfo.IsName("IndifferentWalkStopLeft") || stateInfo.IsName("IndifferentWalkStopRight"))
        {
            inputSystem.dogMoveReady = false;
        }
    }

    // OnStateExit is called before OnStateExit is called on any state inside this state machine
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsName("GetIndifferent"))
        {
            dogNav.SetDestination(dog.transform.position);
            inputSystem.dogMoveReady = true;
            dogMovement.hasEmotionChange = false;

            // A zero targetDestination means nothing is pending, so the dog starts idling instead.
            if (dogMovement.targetDestination != Vector3.zero) dogMovement.NewDestination(dogMovement.targetDestination);
            else dogEmotionalState.StartIdle();
        }

        if (stateInfo.IsName("IndifferentWalkStopLeft") || stateInfo.IsName("IndifferentWalkStopRight"))
        {
            // Clears the agent's old path by targeting its current position before movement is
            // allowed again.
            dogNav.SetDestination(dog.transform.position);
            inputSystem.dogMoveReady = true;
            
            // Unlike the GetIndifferent exit, a walk stop with no target leaves the dog where it
            // is without starting idle.
            if (dogMovement.targetDestination != Vector3.zero)
            {
                dogMovement.NewDestination(dogMovement.targetDestination);
            }
        }
    }

    // OnStateMove is called before OnStateMove is called on any state inside this state machine
    override public void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsName("GetIndifferent") || stateInfo.IsName("IndifferentWalkStopLeft") || stateInfo.IsName("IndifferentWalkStopRight"))
        {
            // Agent velocity is zeroed so the agent does not fight the root-motion position copied
            // next.
            dogNav.velocity = Vector3.zero;
            dog.transform.position = animator.rootPosition;
        }
    }
}
