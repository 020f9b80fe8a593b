/*
 * Handles the dog's turn towards a target. Movement input is blocked on entry, and root motion
 * drives position and rotation while the agent's velocity is zeroed. On exit the turn parameters
 * are cleared, any path is cancelled and the gaze is updated. What follows depends on why the dog
 * turned: a pending emotion change plays, facing the shelf finishes as a reached destination, and
 * otherwise input returns and the dog resumes its destination or starts idling.
 */
using UnityEngine;
using UnityEngine.AI;

public class TurnTowardsBehaviour : StateMachineBehaviour
{
    private GameObject gameController;
    private GameSystem gameSystem;
    private InputSystem inputSystem;
    private GameObject emotionController;
    private EmotionSystem emotionSystem;
    private GameObject dog;
    private NavMeshAgent dogNav;
    private DogMovement dogMovement;
    private DogEmotionalState dogEmotionalState;
    private DogLookAt dogLookAt;
    
    void Awake()
    {
        gameController = GameObject.FindGameObjectWithTag("GameController");
        gameSystem = gameController.GetComponent<GameSystem>();
        inputSystem = gameController.GetComponent<InputSystem>();
        emotionController = GameObject.FindGameObjectWithTag("EmotionController");
        emotionSystem = emotionController.GetComponent<EmotionSystem>();
        dog = GameObject.FindGameObjectWithTag("Player");
        dogNav = dog.GetComponent<NavMeshAgent>();
        dogEmotionalState = dog.GetComponent<DogEmotionalState>();
        dogMovement = dog.GetComponent<DogMovement>();
        dogLookAt = dog.GetComponent<DogLookAt>();
    }

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        inputSystem.dogMoveReady = false;
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.ResetTrigger("TurnTowards");
        animator.ResetTrigger("TurnOnSpotTrigger");
        animator.SetFloat("TurnOnSpot", 0f);
        dogNav.SetDestination(dog.transform.position);
        dogLookAt.UpdateDogLooking();
        // The emotion-change and shelf branches both leave dogMoveReady false; only the last
        // branch restores it.
        if (dogMovement.hasEmotionChange)
        {
            emotionSystem.currentEmotion.PlayEmotion();
        }
        else if (dogMovement.faceShelf) 
        {
            // faceShelf is a one-time request, cleared here as it is handled.
            dogMovement.faceShelf = false;
            dogMovement.ReachedDestination();
        } 
        else
        {
            inputSystem.dogMoveReady = true;
            if (dogMovement.targetDestination != Vector3.zero)
            {
                dogMovement.NewDestination(dogMovement.targetDestination);
            }
            else if (!dogMovement.isIdling && inputSystem.grabbedRigidbody == null && !gameSystem.thunderstorm)
            {
                dogEmotionalState.StartIdle();
            }
            
        }
    }

    override public void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        dogNav.velocity = Vector3.zero;
        dog.transform.position = animator.rootPosition;
        dog.transform.rotation = animator.rootRotation;
    }
}
