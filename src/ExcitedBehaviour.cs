/*
 * Locks the dog's navigation around the excited animation states. While the GetExcited transition
 * or an excited stop animation plays, the shared InputSystem.dogMoveReady flag is cleared and the
 * animator's root motion places the dog instead of the NavMeshAgent. When those states exit, the
 * agent's path is cleared, movement is re-enabled and a pending DogMovement.targetDestination is
 * resumed; only the GetExcited exit starts idle when no target is pending. Awake must find objects
 * tagged GameController and Player before any state callback runs.
 */
using UnityEngine;
using UnityEngine.AI;

public class ExcitedBehaviour : StateMachineBehaviour
{
    private GameObject gameController;
    private InputSystem inputSystem;
    private GameObject dog;
    private NavMeshAgent dogNav;
    private DogMovement dogMovement;
    private DogEmotionalState dogEmotionalState;

   

    /// <summary>
    /// References are cached by tag; if either tagged object is missing, the GetComponent call on
    /// the null result throws.
    /// </summary>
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
        if (stateInfo.IsName("GetExcited"))
        {
            inputSystem.dogMoveReady = false;
            // hasEmotionChange stays true until GetExcited exits, marking the transition as in
            // progress.
            dogMovement.hasEmotionChange = true;
        }
        if (stateInfo.IsName("ExcitedWalkStopLeft") || stateInfo.IsName("ExcitedWalkStopRight") || stateInfo.IsName("ExcitedHopStop"))
        {
            inputSystem.dogMoveReady = false;
        }
    }

    // OnStateExit is called before OnStateExit is called on any state inside this state machine
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsName("GetExcited"))
        {
            // Setting the destination to the dog's own position drops any path the agent held
            // before movement is re-enabled.
            dogNav.SetDestination(dog.transform.position);
            inputSystem.dogMoveReady = true;
            dogMovement.hasEmotionChange = false;

            // Vector3.zero stands for no pending target, so only then does the dog fall back to
            // idle.
            if (dogMovement.targetDestination != Vector3.zero)
            {
                dogMovement.NewDestination(dogMovement.targetDestination);
            }
            else dogEmotionalState.StartIdle();

        }

        if (stateInfo.IsName("ExcitedWalkStopLeft") || stateInfo.IsName("ExcitedWalkStopRight"))
        {
            dogNav.SetDestination(dog.transform.position);
            inputSystem.dogMoveReady = true;
            
            if (dogMovement.targetDestination != Vector3.zero)
            {
                dogMovement.NewDestination(dogMovement.targetDestination);
            }
        }

        if (stateInfo.IsName("ExcitedHopStop"))
        {
            dogNav.SetDestination(dog.transform.position);
            inputSystem.dogMoveReady = true;

            if (dogMovement.targetDestination != Vector3.zero)
            {
                float dist = Vector3.Distance(dog.transform.position, dogMovement.targetDestination);

                // A hop that stops within 0.5 units counts as arrival: 0.3 units away calls
                // ReachedDestination, while 0.8 units resumes the walk.
                if (dist > 0.5f)
                {
                    dogMovement.NewDestination(dogMovement.targetDestination);
                }
                else dogMovement.ReachedDestination();
            }
        }
    }

    // OnStateMove is called before OnStateMove is called on any state inside this state machine
    override public void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsName("GetExcited") || stateInfo.IsName("ExcitedWalkStopLeft") || stateInfo.IsName("ExcitedWalkStopRight") || stateInfo.IsName("ExcitedHopStop"))
        {
            // Zeroing the agent's velocity and copying rootPosition lets the animation, not the
            // agent, move the dog in these states.
            dogNav.velocity = Vector3.zero;
            dog.transform.position = animator.rootPosition;
        }
    }
}
