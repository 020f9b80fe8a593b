/*
 * Handles the tired states. The GetTired transition, the walk stops and sitting down clear
 * InputSystem.dogMoveReady, and while any of these or the sit-down idle plays, OnStateMove
 * positions the dog from the animator's root motion. Exits re-enable movement and resume a pending
 * target; after sitting or stopping, the walk resumes at a moveSpeed of 0.5.
 */
using UnityEngine;
using UnityEngine.AI;

public class TiredBehaviour : StateMachineBehaviour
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
        if (stateInfo.IsName("GetTired"))
        {
            inputSystem.dogMoveReady = false;
            // Marks the emotion change as in progress until GetTired exits.
            dogMovement.hasEmotionChange = true;
        }
        if (stateInfo.IsName("TiredWalkStopLeft") || stateInfo.IsName("TiredWalkStopRight"))
        {
            inputSystem.dogMoveReady = false;
        }
        if (stateInfo.IsName("TiredSitDownStart"))
        {
            inputSystem.dogMoveReady = false;
            animator.SetBool("TiredSitting", true);
        }
    }

    // OnStateExit is called before OnStateExit is called on any state inside this state machine
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsName("GetTired"))
        {
            dogNav.SetDestination(dog.transform.position);
            inputSystem.dogMoveReady = true;
            dogMovement.hasEmotionChange = false;

            // A zero target means nothing is pending, so idle starts instead.
            if (dogMovement.targetDestination != Vector3.zero)
            {
                dogMovement.NewDestination(dogMovement.targetDestination);
            }
            else dogEmotionalState.StartIdle();

        }

        // Movement returns only when the dog stands up again through TiredSitDownEnd;
        // TiredSitDownIdle has no exit handling, so the dog stays locked while sitting.
        if (stateInfo.IsName("TiredSitDownEnd") || stateInfo.IsName("TiredWalkStopLeft") || stateInfo.IsName("TiredWalkStopRight"))
        {
            dogNav.SetDestination(dog.transform.position);
            inputSystem.dogMoveReady = true;

            if (dogMovement.targetDestination != Vector3.zero)
            {
                dogMovement.NewDestination(dogMovement.targetDestination);
                // moveSpeed is changed only when a target is resumed, after NewDestination is
                // called; with no target the speed is left as it was.
                dogMovement.moveSpeed = 0.5f;
            }

        }
    }

    // OnStateMove is called before OnStateMove is called on any state inside this state machine
    override public void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsName("GetTired") || stateInfo.IsName("TiredSitDownStart") || stateInfo.IsName("TiredSitDownIdle") || stateInfo.IsName("TiredSitDownEnd") || stateInfo.IsName("TiredWalkStopLeft") || stateInfo.IsName("TiredWalkStopRight"))
        {
            // Zeroing the agent velocity keeps the agent from moving the dog while the root
            // position is copied.
            dogNav.velocity = Vector3.zero;
            dog.transform.position = animator.rootPosition;
        }
    }
}
