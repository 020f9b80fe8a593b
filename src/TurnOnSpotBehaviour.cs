/*
 * Handles the dog's turn on the spot. Movement input is blocked while the turn plays, and root
 * motion moves and rotates the dog while the NavMeshAgent's velocity is zeroed. On exit the turn
 * parameters are cleared, any path is cancelled and a pending destination is resumed. Then the
 * first matching case runs: a scared dog plays its scared reaction, a room activity is activated,
 * an item activity is activated or only unblocks input, and otherwise the dog updates its gaze and
 * gets input back.
 */
using UnityEngine;
using UnityEngine.AI;

public class TurnOnSpotBehaviour : StateMachineBehaviour
{
    private GameObject gameController;
    private GameSystem gameSystem;
    private InputSystem inputSystem;
    private GameObject dog;
    private NavMeshAgent dogNav;
    private DogMovement dogMovement;
    private DogAnimation dogAnimation;
    private DogLookAt dogLookAt;

    void Awake()
    {
        gameController = GameObject.FindGameObjectWithTag("GameController");
        gameSystem = gameController.GetComponent<GameSystem>();
        inputSystem = gameController.GetComponent<InputSystem>();
        dog = GameObject.FindGameObjectWithTag("Player");
        dogNav = dog.GetComponent<NavMeshAgent>();
        dogMovement = dog.GetComponent<DogMovement>();
        dogAnimation = dog.GetComponent<DogAnimation>();
        dogLookAt = dog.GetComponent<DogLookAt>();
    }

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        dogMovement.isHopping = false;
        inputSystem.dogMoveReady = false;
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Clearing both turn triggers and the TurnOnSpot float keeps the turn from starting again
        // on the next transition check.
        animator.ResetTrigger("TurnOnSpotTrigger");
        animator.ResetTrigger("TurnTowards");
        animator.SetFloat("TurnOnSpot", 0);
        dogNav.SetDestination(dog.transform.position);
        if (dogMovement.targetDestination != Vector3.zero)
        {
            dogMovement.NewDestination(dogMovement.targetDestination);
        }
        // The scared branch is the only one that leaves dogMoveReady false.
        if (dogMovement.isScared)
        {
            dogAnimation.GetScared();
        }
        else if (dogMovement.hasRoomActivity) 
        {
            inputSystem.dogMoveReady = true;
            dogMovement.StopMoving();
            gameSystem.currentActivity.GetComponent<RoomClass>().ActivateObject(false);
        }
        else if (dogMovement.hasActivity && !dogMovement.hasRoomActivity && !dogMovement.isFollowing) 
        {
            // These seven item types are activated on arrival. Hairdryer only re-enables input,
            // and any other activity type updates the dog's gaze first.
            if (gameSystem.currentActivityType == ActivityClass.activityType.cracker || gameSystem.currentActivityType == ActivityClass.activityType.cushion ||
                gameSystem.currentActivityType == ActivityClass.activityType.football || gameSystem.currentActivityType == ActivityClass.activityType.pillow ||
                gameSystem.currentActivityType == ActivityClass.activityType.sausage || gameSystem.currentActivityType == ActivityClass.activityType.stick ||
                gameSystem.currentActivityType == ActivityClass.activityType.squeakytoy)
            {
                inputSystem.dogMoveReady = true;
                gameSystem.currentActivity.GetComponent<ItemClass>().ActivateItem(false);
            }
            else if (gameSystem.currentActivityType == ActivityClass.activityType.hairdryer)
            {
                inputSystem.dogMoveReady = true;
            }
            else
            {
                dogLookAt.UpdateDogLooking();
                inputSystem.dogMoveReady = true;
            }
        }
        else
        {
            dogLookAt.UpdateDogLooking();
            inputSystem.dogMoveReady = true;
        }
    }

    override public void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Unlike the reaction states, both position and rotation come from root motion here.
        dogNav.velocity = Vector3.zero;
        dog.transform.position = animator.rootPosition;
        dog.transform.rotation = animator.rootRotation;
    }
}
