/*
 * Drives the dog's angry animation states by locking player movement while an angry transition
 * plays and handing control back when it ends. Awake caches the input, hint and emotion systems
 * and the dog's components, looked up by the GameController, EmotionController and Player tags.
 * OnStateEnter blocks movement input, and OnStateMove pins the NavMeshAgent to the animator's root
 * motion. OnStateExit re-enables input and either resumes the stored destination or starts idling.
 */
using UnityEngine;

public class AngryBehaviour : StateMachineBehaviour
{
    GameObject gameController;
    InputSystem inputSystem;
    HintSystem hintSystem;
    GameObject emotionController;
    EmotionSystem emotionSystem;
    GameObject dog;
    UnityEngine.AI.NavMeshAgent dogNav;
    DogMovement dogMovement;
    DogEmotionalState dogEmotionalState;
    DogEffects dogEffects;
    private void Awake()
    {
        // If any of these tags is missing, FindGameObjectWithTag returns null and the GetComponent
        // call that follows throws.
        gameController = GameObject.FindGameObjectWithTag("GameController");
        inputSystem = gameController.GetComponent<InputSystem>();
        hintSystem = gameController.GetComponent<HintSystem>();
        emotionController = GameObject.FindGameObjectWithTag("EmotionController");
        emotionSystem = emotionController.GetComponent<EmotionSystem>();
        dog = GameObject.FindGameObjectWithTag("Player");
        dogNav = dog.GetComponent<UnityEngine.AI.NavMeshAgent>();
        dogMovement = dog.GetComponent<DogMovement>();
        dogEmotionalState = dog.GetComponent<DogEmotionalState>();
        dogEffects = dog.GetComponent<DogEffects>();
    }

    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsName("GetAngry"))
        {
            // Zeroing layers 1 and 2 leaves the GetAngry clip on the base layer alone;
            // hasEmotionChange is one of the flags the item code checks before letting the dog
            // respond.
            animator.SetLayerWeight(1, 0f);
            animator.SetLayerWeight(2, 0f);
            inputSystem.dogMoveReady = false;
            dogMovement.hasEmotionChange = true;
            dogEffects.DogRage(true, 0.4f, 0.5f);
        }
        // The angry walk-stop states only block movement and do not touch layers, effects or the
        // emotion flag.
        if (stateInfo.IsName("AngryWalkStopLeft") || stateInfo.IsName("AngryWalkStopRight"))
        {
            inputSystem.dogMoveReady = false;
        }
    }

    // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsName("GetAngry"))
        {
            // Layer weights go back to 1 here. Setting the destination to the dog's own position
            // clears any path left from before the animation.
            emotionSystem.currentEmotion.StartChangeBlendshapes();
            animator.SetLayerWeight(1, 1f);
            animator.SetLayerWeight(2, 1f);
            dogNav.SetDestination(dog.transform.position);
            inputSystem.dogMoveReady = true;
            dogMovement.hasEmotionChange = false;
            hintSystem.HintAngry(true);
            // Vector3.zero means no pending destination, so in that case the dog starts idling
            // instead of walking.
            if (dogMovement.targetDestination != Vector3.zero)
            {
                dogMovement.NewDestination(dogMovement.targetDestination);
            }
            else
            {
                dogEmotionalState.StartIdle();
            }
        }
        // Same hand-back as GetAngry, but with no blendshape change, no hint and no idle fallback.
        if (stateInfo.IsName("AngryWalkStopLeft") || stateInfo.IsName("AngryWalkStopRight"))
        {
            dogNav.SetDestination(dog.transform.position);
            inputSystem.dogMoveReady = true;
            if (dogMovement.targetDestination != Vector3.zero)
            {
                dogMovement.NewDestination(dogMovement.targetDestination);
            }
        }
    }

    // OnStateMove is called after Animator.OnAnimatorMove(). Code that processes and affects root motion should be implemented here
    override public void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsName("GetAngry") || stateInfo.IsName("AngryWalkStopLeft") || stateInfo.IsName("AngryWalkStopRight"))
        {
            // While these states play, the agent's velocity is zeroed and the transform follows
            // animator.rootPosition, so the animation moves the dog rather than the NavMeshAgent.
            dogNav.velocity = Vector3.zero;
            dog.transform.position = animator.rootPosition;
        }
    }
}
