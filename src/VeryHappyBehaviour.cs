/*
 * Handles the dog's very-happy transitions and its injury sequence from Animator state callbacks.
 * Very-happy states freeze movement input on entry and, on exit, park the NavMeshAgent and resume
 * any pending destination. GetInjured resets animator flags, zeroes layers 1 and 2 and, without a
 * helmet, picks a turn from the camera angle. OnStateUpdate then drops the hat, shows the bump and
 * steers the turn at set clip fractions. The injury ends through InjuredComfort or an
 * EndInjured-tagged state, each restoring input, layer weights and IsHurt, while OnStateMove lets
 * root motion place the dog in the listed states.
 */
using UnityEngine;
using UnityEngine.AI;

public class VeryHappyBehaviour : StateMachineBehaviour
{
    private GameObject gameController;
    private GameSystem gameSystem;
    private InputSystem inputSystem;
    private HintSystem hintSystem;

    private GameObject emotionController;
    private EmotionSystem emotionSystem;

    private GameObject dog;
    private NavMeshAgent dogNav;
    private DogMovement dogMovement;
    private DogAnimation dogAnimation;
    private DogEmotionalState dogEmotionalState;
    private DogLookAt dogLookAt;
    private DogEffects dogEffects;

    /// <summary>
    /// bump and dropHat arm one-shot effects during GetInjured. comfortFinished makes the comfort
    /// payoff run once and tells the InjuredComfort exit whether to end the injury.
    /// </summary>
    private bool bump;
    /// <summary>
    /// Set from the camera angle on GetInjured entry; it enables the scripted rotation in
    /// OnStateUpdate during GetInjured or InjuredTurn-tagged states.
    /// </summary>
    private bool turnHelp;
    private bool comfortFinished;

    private bool dropHat;

    private void Awake()
    {
        gameController = GameObject.FindGameObjectWithTag("GameController");
        gameSystem = gameController.GetComponent<GameSystem>();
        inputSystem = gameController.GetComponent<InputSystem>();
        hintSystem = gameController.GetComponent<HintSystem>();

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
 
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
    {   
        if(stateInfo.IsName("GetVeryHappy"))
        {
            inputSystem.dogMoveReady = false;
            // hasEmotionChange stays true until GetVeryHappy exits.
            dogMovement.hasEmotionChange = true;
        }

        if(stateInfo.IsName("VeryHappyWalkStopLeft") || stateInfo.IsName("VeryHappyWalkStopRight") || stateInfo.IsName("VeryHappyHopStop"))
        {
            inputSystem.dogMoveReady = false;
        }

        if(stateInfo.IsName("GetInjured"))
        {
            // All one-shot flags are cleared first, so a helmeted dog, which skips the block
            // below, gets no hat drop, bump or turn help.
            comfortFinished = false;
            turnHelp = false;
            dropHat = false;

            bump = false;

            inputSystem.dogMoveReady = false;
            inputSystem.dogInputReady = false;
            dogMovement.isJumpingOutWindow = false;
            dogMovement.isHurt = true;

            // Clears animator bools left over from an earlier injury before the turn is chosen
            // anew.
            animator.SetBool("InteractFinished", false);
            animator.SetBool("Stumble", false);
            animator.SetBool("InjuredTurn", false);
            animator.SetBool("InjuredTurnRight", false);

            // Layers 1 and 2 are silenced for the whole injury; the InjuredComfort or EndInjured
            // exit restores them to 1.
            animator.SetLayerWeight(1, 0f);
            animator.SetLayerWeight(2, 0f);

            dogMovement.ClearFollowSomething();
            dogMovement.StopMoving();
            gameSystem.ResetCurrentActivity();
            dogLookAt.ResetLookAtTarget();

            // With a helmet the dog skips the hat drop, the bump, the IsHurt bool and the turn
            // choice.
            if(!dogMovement.hasHelmet)
            {
                if(dogMovement.hasHat)
                {
                    dropHat = true;
                }

                bump = true;
                animator.SetBool("IsHurt", true);
                float angle = dogMovement.CheckExactAngle(Camera.main.transform.position);

                // Angle bands are checked in order. Between -160 and -70 gives InjuredTurn without
                // help; above 120 or below -160 gives InjuredTurn with help; 45..120 gives
                // InjuredTurnRight; -70..0 gives no turn and no help. Anything else, such as 30 or
                // exactly 120, gives no turn but scripted help. For example, -100 takes the first
                // branch and 150 the second.
                if(angle < -70 && angle > -160)
                {
                    turnHelp = false;
                    animator.SetBool("InjuredTurn", true);
                }
                else if(angle > 120 || angle < -160)
                {
                    turnHelp = true;
                    animator.SetBool("InjuredTurn", true);
                }
                else if(angle > 45 && angle < 120)
                {
                    animator.SetBool("InjuredTurnRight", true);
                }
                else if(angle < 0 && angle > -70)
                {
                    turnHelp = false;
                    animator.SetBool("InjuredTurn", false);
                }
                else
                {
                    turnHelp = true;
                    animator.SetBool("InjuredTurn", false);
                }
            }
        }

        if(stateInfo.IsName("InjuredLoop"))
        {
            inputSystem.dogInputReady = true;
            hintSystem.HintInjured(true);
        }

        // This is a tag check, so every state tagged EndInjured hides the injured hint on entry.
        if(stateInfo.IsTag("EndInjured"))
        {
            hintSystem.HintInjured(false);
        }
    }


    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(stateInfo.IsName("GetInjured"))
        {   
            // normalizedTime thresholds order the effects: the hat drops after 10% of GetInjured
            // and the bump effect shows after 25%, each once via its flag.
            if(stateInfo.normalizedTime > 0.1f && dropHat)
            {
                dropHat = false;
                dogMovement.hatClass.DropHat(new Vector3(0, 1, -1), 50);
            }

            if(stateInfo.normalizedTime > 0.25f && bump)
            {
                dogEffects.DogBump(true);
                bump = false;
            }

            // Help turning from wrong angle//
            if(turnHelp && stateInfo.normalizedTime > 0.55f && stateInfo.normalizedTime < 0.9f && !animator.GetBool("InjuredTurn") && animator.GetBool("IsHurt"))
            {
                // The position terms cancel, so targetDir is always (-1, 0, -1). Between 55% and
                // 90% of the clip, and only when no InjuredTurn was chosen, the dog eases toward
                // that direction by 3 × deltaTime per frame, about 5% at 60 fps.
                Vector3 targetDir = dog.transform.position + new Vector3(-1, 0, -1) - dog.transform.position;
                Debug.DrawRay(dog.transform.position, targetDir, Color.red, 2f);
                targetDir.y = 0;
                Quaternion rotateTowardsCam = Quaternion.LookRotation(targetDir, dog.transform.up);
                dog.transform.rotation = Quaternion.Lerp(dog.transform.rotation, rotateTowardsCam, 3f * Time.deltaTime);
            }

        }

        // Applies the same fixed-direction easing in InjuredTurn-tagged states; this covers the
        // angles above 120 or below -160, where a turn was chosen together with help.
        if(stateInfo.IsTag("InjuredTurn") && animator.GetBool("IsHurt") && turnHelp && stateInfo.normalizedTime > 0.4f && stateInfo.normalizedTime < 0.9f)
        {
            Vector3 targetDir = dog.transform.position + new Vector3(-1, 0, -1) - dog.transform.position;
            Debug.DrawRay(dog.transform.position, targetDir, Color.blue, 2f);
            targetDir.y = 0;
            Quaternion rotateTowardsCam = Quaternion.LookRotation(targetDir, dog.transform.up);
            dog.transform.rotation = Quaternion.Lerp(dog.transform.rotation, rotateTowardsCam, 3f * Time.deltaTime);
        }

        // Past 70% of the comfort clip the payoff runs once: InteractFinished is set, the bump is
        // removed, the player is released, the hint is hidden and hearts play.
        if(stateInfo.IsName("InjuredComfort") && stateInfo.normalizedTime > 0.7f && !comfortFinished)
        {
            comfortFinished = true;

            animator.SetBool("InteractFinished", true);
            dogEffects.DogBump(false);
            inputSystem.InputForceReleasePlayer();
            inputSystem.InputStopInteracting();

            hintSystem.HintInjured(false);

            inputSystem.HeartsExplosion();
        }
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
    {  
        if(stateInfo.IsName("GetVeryHappy"))
        {
            // SetDestination to the current position parks the agent, so it does not continue a
            // path from before the animation.
            dogNav.SetDestination(dog.transform.position);
            inputSystem.dogMoveReady = true;
            dogMovement.hasEmotionChange = false;
            if(dogMovement.targetDestination != Vector3.zero)
            {
                dogMovement.NewDestination(dogMovement.targetDestination);
            }
            else
            {
                dogEmotionalState.StartIdle();
            }
        }

        if(stateInfo.IsName("VeryHappyWalkStopLeft") || stateInfo.IsName("VeryHappyWalkStopRight"))
        {
            dogNav.SetDestination(dog.transform.position);
            inputSystem.dogMoveReady = true;
            if(dogMovement.targetDestination != Vector3.zero)
            {
                dogMovement.NewDestination(dogMovement.targetDestination);
            }
        }

        if(stateInfo.IsName("VeryHappyHopStop"))
        {
            dogNav.SetDestination(dog.transform.position);
            inputSystem.dogMoveReady = true;
            if(dogMovement.targetDestination != Vector3.zero)
            {
                // Being close enough counts as arrived: at 0.3 units away ReachedDestination is
                // called, while at 0.8 units away the dog resumes walking.
                float distance = Vector3.Distance(dog.transform.position, dogMovement.targetDestination);

                if(distance > 0.5f)
                {
                    dogMovement.NewDestination(dogMovement.targetDestination);
                }
                else
                {
                    dogMovement.ReachedDestination();
                }
            }
        }

        if(stateInfo.IsName("GetInjured") || stateInfo.IsName("InjuredTurn"))
        {
            dogNav.SetDestination(dog.transform.position);
        }
        
        if(stateInfo.IsName("InjuredComfort"))
        {
            // The trigger is cleared on every exit, finished or not; the injury only ends here
            // when comfortFinished was reached.
            animator.ResetTrigger("InteractComfortInjured");

            dogNav.SetDestination(dog.transform.position);
            if(comfortFinished)
            {
                inputSystem.dogMoveReady = true;
                inputSystem.dogInputReady = true;

                dogMovement.isHurt = false;

                animator.SetBool("IsHurt", false);
                animator.SetBool("InteractFinished", false);
                animator.SetLayerWeight(1, 1);
                animator.SetLayerWeight(2, 1);

                dogAnimation.ReactionBarkRandom();
            }
        }

        // These tag-based resets clear the reaction triggers once their reaction state exits.
        if(stateInfo.IsTag("Refuse"))
        {
            animator.ResetTrigger("ReactionRefuseInjured");
        }

        if(stateInfo.IsTag("Poke"))
        {
            animator.ResetTrigger("ReactionPokeInjured");
        }

        if(stateInfo.IsTag("EndInjured"))
        {
            dogNav.SetDestination(dog.transform.position);
            inputSystem.dogMoveReady = true;
            inputSystem.dogInputReady = true;

            dogMovement.isHurt = false;

            animator.SetBool("IsHurt", false);
            animator.SetBool("Stumble", false);
            animator.SetBool("InjuredTurn", false);
            animator.SetBool("InjuredTurnRight", false);

            animator.ResetTrigger("ReactionRefuseInjured");
            animator.ResetTrigger("ReactionPokeInjured");

            animator.SetLayerWeight(1, 1);
            animator.SetLayerWeight(2, 1);

            
            // Without a helmet the meters are reset to happy 1, sad 0 and angry 0, and the emotion
            // is re-evaluated; with a helmet the dog only barks.
            if(!dogMovement.hasHelmet)
            {
                EmotionSystem.happyMeter = 1f;
                EmotionSystem.sadMeter = 0;
                EmotionSystem.angryMeter = 0f;
                
                dogAnimation.SetAnimatorEmotionValues();
                emotionSystem.CheckForEmotionChange();
            }
            else
            {
                dogAnimation.ReactionBarkRandom();
            }
        }
    }

    override public void OnStateMove (Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
    {
        // The very-happy and injury states copy root motion onto the transform with nav velocity
        // zeroed. InjuredTurn-tagged states also take the root rotation, so the animated turn
        // rotates the dog.
        if(stateInfo.IsName("GetVeryHappy") || stateInfo.IsName("VeryHappyWalkStopLeft") || stateInfo.IsName("VeryHappyWalkStopRight") || stateInfo.IsName("VeryHappyHopStop"))
        {
            dogNav.velocity = Vector3.zero;
            dog.transform.position = animator.rootPosition;
        }

        if(stateInfo.IsName("GetInjured") || stateInfo.IsName("InjuredBandaid"))
        {
           dogNav.velocity = Vector3.zero;
           dog.transform.position = animator.rootPosition;
        }

        if(stateInfo.IsTag("InjuredTurn"))
        {
            dogNav.velocity = Vector3.zero;
            dog.transform.position = animator.rootPosition;
            dog.transform.rotation = animator.rootRotation;
        }
    }
}
