/*
 * Drives the dog's side of the feather, hairdryer, tickle and towel interactions from Animator
 * state callbacks, telling states apart by name. Start states lock movement or input and arm
 * one-shot flags. OnStateUpdate fires each armed action once the clip passes a set fraction. End
 * states add happiness, reopen input and either resume a pending destination or bark.
 * changeEmotion and dropHat carry decisions from entry to later callbacks, and root motion sets
 * the dog's position in every state using this behaviour.
 */
using UnityEngine;
using UnityEngine.AI;

public class InteractionsBehaviour : StateMachineBehaviour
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
    private DogLookAt dogLookAt;
    private DogEffects dogEffects;

    /// <summary>
    /// Holds the activity that was current when a state was entered. It is handed to
    /// FinishedCurrentActivity when TowelThanks exits, even if gameSystem.currentActivity has
    /// changed since.
    /// </summary>
    private GameObject activatedGameObject;

    /// <summary>
    /// Armed flag whose meaning depends on the state. For the feather it requests a switch to
    /// excited; for tickling it records that TickledReaction was reached, so the end gives hearts
    /// and happiness.
    /// </summary>
    private bool changeEmotion;

    /// <summary>
    /// Set on a start state's entry when the dog has a hat, and cleared as soon as the hat is
    /// dropped, so it falls only once per start.
    /// </summary>
    private bool dropHat;

    private void Awake()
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
        dogLookAt = dog.GetComponent<DogLookAt>();
        dogEffects = dog.GetComponent<DogEffects>();
    }
 
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
    {
        // Captured unconditionally on each state entry, so the towel exit finishes whichever
        // activity was current at the latest entry.
        activatedGameObject = gameSystem.currentActivity;

        if(stateInfo.IsName("FeatherLoop"))
        {
            changeEmotion = false;
            inputSystem.dogMoveReady = false;
            // Only neutral or angry moods get switched to excited, and the switch happens later in
            // OnStateUpdate, not here.
            if((EmotionClass.currentEmotionType == EmotionClass.emotion.neutral || EmotionClass.currentEmotionType == EmotionClass.emotion.angry))
            {
               changeEmotion = true;
            }

        }

        if(stateInfo.IsName("HairdryerStart"))
        {
            inputSystem.dogMoveReady = false;
            dropHat = false;

            if(dogMovement.hasHelmet)
            {
                dogMovement.helmetClass.HelmetFlapping(true);
            }

            if(dogMovement.hasHat)
            {
                dropHat = true;
            }
        }

        if(stateInfo.IsName("HairdryerThanks"))
        {
            inputSystem.dogMoveReady = false;
            dogEffects.ToggleWetParticle(false);

            if((EmotionClass.currentEmotionType == EmotionClass.emotion.neutral || EmotionClass.currentEmotionType == EmotionClass.emotion.sad || EmotionClass.currentEmotionType == EmotionClass.emotion.angry))
            {
                emotionSystem.currentEmotion.ChangeToExcited();
            }
        }

        // Clears both flags so a previous tickle or hairdryer run cannot carry into this one. A
        // neutral dog turns excited at once, unlike the delayed feather switch.
        if(stateInfo.IsName("TickledStart"))
        {
            dropHat = false;
            changeEmotion = false;
            inputSystem.dogMoveReady = false;

            if(EmotionClass.currentEmotionType == EmotionClass.emotion.neutral)
            {
                emotionSystem.currentEmotion.ChangeToExcited();
            }

            if(dogMovement.hasHat)
            {
                dropHat = true;
            }
        }


        // The !changeEmotion test makes this a one-time set per tickle; TickledStart clears it
        // again.
        if(stateInfo.IsName("TickledReaction") && !changeEmotion)
        {
            changeEmotion = true;
        }

        if(stateInfo.IsName("TickledEnd") && changeEmotion)
        {
            inputSystem.HeartsExplosion();
        }

        if(stateInfo.IsName("TowelStart"))
        {
            inputSystem.dogMoveReady = false;
        }

        if(stateInfo.IsName("TowelThanks"))
        {
            // Here all dog input is closed, not only movement; the TowelThanks exit reopens both.
            inputSystem.dogInputReady = false;
            dogEffects.ToggleWetParticle(false);

            if((EmotionClass.currentEmotionType == EmotionClass.emotion.neutral || EmotionClass.currentEmotionType == EmotionClass.emotion.sad  || EmotionClass.currentEmotionType == EmotionClass.emotion.angry))
            {
                emotionSystem.currentEmotion.ChangeToExcited();
            }
            inputSystem.InputStopInteracting();
        }
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // normalizedTime counts loops in its integer part, so 0.15 is also exceeded on every later
        // loop. Clearing changeEmotion limits the switch to one call.
        if(stateInfo.IsName("FeatherLoop") && stateInfo.normalizedTime > 0.15f && changeEmotion)
        {
            emotionSystem.currentEmotion.ChangeToExcited();
            changeEmotion = false;
        }

        if(stateInfo.IsName("HairdryerStart") && stateInfo.normalizedTime > 0.75f && dropHat)
        {
            dropHat = false;
            // Each start animation passes its own direction and value to DropHat: (0,1,1) with 75
            // here, and (1,0.25,0.5) with 30 for tickling.
            dogMovement.hatClass.DropHat(new Vector3(0, 1, 1), 75);
        }
        if(stateInfo.IsName("TickledStart") && stateInfo.normalizedTime > 0.3f && dropHat)
        {
            dropHat = false;
            dogMovement.hatClass.DropHat(new Vector3(1, 0.25f, 0.5f), 30);
        }
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
    {
        if(stateInfo.IsName("FeatherLoop"))
        {
            // The += writes the raised value, then Clamp stores it capped to 0..2. For example,
            // 1.9 becomes 2.0 and 0.5 becomes 0.7.
            EmotionSystem.happyMeter = Mathf.Clamp(EmotionSystem.happyMeter += 0.2f, 0, 2f);
            dogAnimation.SetAnimatorEmotionValues();
            inputSystem.dogMoveReady = true;
            dogLookAt.ResetLookAtTarget();

            // A pending emotion change takes priority. Only without one does the dog resume its
            // target, or bark if none is set.
            if(!emotionSystem.CheckForEmotionChange())
            {
                if(dogMovement.targetDestination != Vector3.zero)
                {
                    dogMovement.NewDestination(dogMovement.targetDestination);
                }
                else
                {
                    dogAnimation.ReactionBarkRandom();
                }
            }
        }


        if(stateInfo.IsName("HairdryerLoop"))
        {
            // Movement reopens here only for a scared dog; otherwise HairdryerEnd or
            // HairdryerThanks reopen it.
            if(dogMovement.isScared)
            {
                inputSystem.dogMoveReady = true;
            }

            if(dogMovement.hasHelmet)
            {
                dogMovement.helmetClass.HelmetFlapping(false);
            }
        }

        if(stateInfo.IsName("HairdryerEnd") || stateInfo.IsName("HairdryerThanks"))
        {
            inputSystem.dogMoveReady = true;
        }

        if(stateInfo.IsName("TickledEnd"))
        {
            if(changeEmotion)
            {
                EmotionSystem.happyMeter = Mathf.Clamp(EmotionSystem.happyMeter += 0.2f, 0, 2f);
                dogAnimation.SetAnimatorEmotionValues();
                changeEmotion = false;
            }
            inputSystem.dogMoveReady = true;
            dogLookAt.ResetLookAtTarget();

            if(!emotionSystem.CheckForEmotionChange())
            {
                if(dogMovement.targetDestination != Vector3.zero)
                {
                    dogMovement.NewDestination(dogMovement.targetDestination);
                }
                else
                {
                    dogAnimation.ReactionBarkRandom();
                }
            }
        }

        if(stateInfo.IsName("TowelEnd"))
        {
            inputSystem.dogMoveReady = true;

            // Unlike the feather and tickle ends, there is no bark when no destination is pending.
            if(dogMovement.targetDestination != Vector3.zero)
            {
                dogMovement.NewDestination(dogMovement.targetDestination);
            }
        }

        if(stateInfo.IsName("TowelThanks"))
        {
            inputSystem.dogInputReady = true;
            inputSystem.dogMoveReady = true;
            gameSystem.FinishedCurrentActivity(activatedGameObject);
            // If the interaction is still active, it is ended and the held item is released.
            if(inputSystem.isInteracting)
            {
                inputSystem.InputStopInteracting();
                inputSystem.InputForceReleaseItem();
            }
        }
    }

    /// <summary>
    /// Velocity is zeroed so the NavMeshAgent adds no movement of its own, and the transform
    /// follows animator.rootPosition in every state using this behaviour.
    /// </summary>
    override public void OnStateMove (Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
    {
        dogNav.velocity = Vector3.zero;
        dog.transform.position = animator.rootPosition;
    }
}
