/*
 * Runs the very angry states. GetVeryAngry mutes animator layers 1 and 2, locks movement and
 * starts the rage effect. On exit it starts the face blendshape change, restores the layers, shows
 * the angry hint and resumes a pending target or starts idle. Walk stops lock and unlock movement
 * the same way. During the transition, the walk stops and VeryAngryIdle, the animator's root
 * motion, not the NavMeshAgent, positions the dog.
 */
using UnityEngine;
using UnityEngine.AI;

public class VeryAngryBehaviour : StateMachineBehaviour
{
    private GameObject gameController;
    private InputSystem inputSystem;
    private HintSystem hintSystem;
    private GameObject emotionController;
    private EmotionSystem emotionSystem;
    private GameObject dog;
    private NavMeshAgent dogNav;
    private DogMovement dogMovement;
    private DogEmotionalState dogEmotionalState;
    private DogEffects dogEffects;

    private void Awake()
    {
        gameController = GameObject.FindGameObjectWithTag("GameController");
        inputSystem = gameController.GetComponent<InputSystem>();
        hintSystem = gameController.GetComponent<HintSystem>();

        emotionController = GameObject.FindGameObjectWithTag("EmotionController");
        emotionSystem = emotionController.GetComponent<EmotionSystem>();

        dog = GameObject.FindGameObjectWithTag("Player");
        dogNav = dog.GetComponent<NavMeshAgent>();
        dogMovement = dog.GetComponent<DogMovement>();
        dogEmotionalState = dog.GetComponent<DogEmotionalState>();
        dogEffects = dog.GetComponent<DogEffects>();
    }

    // OnStateEnter is called before OnStateEnter is called on any state inside this state machine
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsName("GetVeryAngry"))
        {
            animator.SetLayerWeight(1, 0);
            animator.SetLayerWeight(2, 0);
            inputSystem.dogMoveReady = false;
            // hasEmotionChange marks the transition as running until GetVeryAngry exits.
            dogMovement.hasEmotionChange = true;

            dogEffects.DogRage(true, 0.4f, 0.6f);
        }

        if (stateInfo.IsName("VeryAngryWalkStopLeft") || stateInfo.IsName("VeryAngryWalkStopRight"))
        {
            inputSystem.dogMoveReady = false;
        }

    }

    // OnStateExit is called before OnStateExit is called on any state inside this state machine
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsName("GetVeryAngry"))
        {
            // Layers 1 and 2 return to full weight only after the transition ends, in the same
            // step that starts the blendshape change.
            emotionSystem.currentEmotion.StartChangeBlendshapes();
            animator.SetLayerWeight(1, 1);
            animator.SetLayerWeight(2, 1);
            // Aiming the agent at its own position drops any old path before dogMoveReady is set
            // again.
            dogNav.SetDestination(dog.transform.position);
            inputSystem.dogMoveReady = true;
            dogMovement.hasEmotionChange = false;
            hintSystem.HintAngry(true);

            // Vector3.zero serves as no pending target, so only then does the dog start idling.
            if (dogMovement.targetDestination != Vector3.zero) dogMovement.NewDestination(dogMovement.targetDestination);
            else dogEmotionalState.StartIdle();
        }

        if (stateInfo.IsName("VeryAngryWalkStopLeft") || stateInfo.IsName("VeryAngryWalkStopRight"))
        {
            dogNav.SetDestination(dog.transform.position);
            inputSystem.dogMoveReady = true;
            
            // A walk stop with no target just unlocks movement and leaves the dog standing.
            if (dogMovement.targetDestination != Vector3.zero)
            {
                dogMovement.NewDestination(dogMovement.targetDestination);
            }
        }
    }

    // OnStateMove is called before OnStateMove is called on any state inside this state machine
    override public void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsName("GetVeryAngry") || stateInfo.IsName("VeryAngryIdle") || stateInfo.IsName("VeryAngryWalkStopLeft") || stateInfo.IsName("VeryAngryWalkStopRight"))
        {
            // VeryAngryIdle is included, so the animation keeps placing the dog while it idles
            // angrily.
            dogNav.velocity = Vector3.zero;
            dog.transform.position = animator.rootPosition;
        }
    }
}
