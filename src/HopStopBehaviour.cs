/*
 * When the hop-stop state ends, this either sends the dog on to its pending target and re-enables
 * movement input, or marks the trip finished. Vector3.zero in targetDestination stands for "no
 * pending target".
 */
using UnityEngine;
using UnityEngine.AI;

public class HopStopBehaviour : StateMachineBehaviour
{
    private GameObject gameController;
    private InputSystem inputSystem;

    private GameObject dog;
    private DogMovement dogMovement;

    private void Awake()
    {
        gameController = GameObject.FindGameObjectWithTag("GameController");
        inputSystem = gameController.GetComponent<InputSystem>();

        dog = GameObject.FindGameObjectWithTag("Player");
        dogMovement = dog.GetComponent<DogMovement>();
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // dogMoveReady is only reopened on the resume branch. The ReachedDestination branch sets
        // no input flag here.
        if(dogMovement.targetDestination != Vector3.zero)
        {
            dogMovement.NewDestination(dogMovement.targetDestination);
            
            inputSystem.dogMoveReady = true;
        }
        else
        {
            dogMovement.ReachedDestination();
        }
    }
}
