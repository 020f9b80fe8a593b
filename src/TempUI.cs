/*
 * Debug overlay that writes a snapshot of the dog's and the game controller's state into a UI Text
 * every frame. Start caches the dog's components from the object tagged Player and the
 * controller's components from the object tagged GameController. Update then picks one panel by
 * checking the public flags in a fixed order and formats that panel's values into text. Only the
 * first set flag is shown, so toggling flags in the inspector switches panels at runtime.
 */
using UnityEngine;
using UnityEngine.UI;

public class TempUI : MonoBehaviour {

    /// <summary>
    /// Assigned in the inspector rather than found in Start; only the shelf panel reads it, so it
    /// may stay empty while that flag is off.
    /// </summary>
    public ShelfSystem shelfSystem;
    private GameObject dog;
    private UnityEngine.AI.NavMeshAgent dogNav;
    private Animator dogAnimator;
    private DogMovement dogMovement;
    private DogLookAt dogLookAt;
    private DogAnimation dogAnimation;
    private GameObject gameController;
    private GameSystem gameSystem;
    private InputSystem inputSystem;
    /// <summary>
    /// Holds animator parameter IDs that the animator panel passes to GetFloat(int).
    /// </summary>
    private HashIDs hash;

    /// <summary>
    /// Panel selectors, tested in declaration order by Update's else-if chain: with movement and
    /// shelf both on, only the movement panel shows.
    /// </summary>
    public bool movement;
    public bool movementSpeeds;
    public bool lookat;
    public bool emotions;
    public bool interactions;
    public bool bools;
    public bool shelf;
    public bool input;
    public bool animator;
    /// <summary>
    /// Consulted only when every panel flag is off: false blanks the text, true leaves its last
    /// content in place.
    /// </summary>
    public bool build;

    public Text text;
    public string buildnr;

    void Start()
    {
        // FindGameObjectWithTag returns null when no active object carries the tag, so the
        // GetComponent calls that follow throw if the scene lacks a Player or GameController.
        dog = GameObject.FindGameObjectWithTag("Player");
        // Components missing from the dog are stored as null and only fail later, when a panel
        // that reads them is shown.
        dogNav = dog.GetComponent<UnityEngine.AI.NavMeshAgent>();
        dogAnimator = dog.GetComponent<Animator>();
        dogMovement = dog.GetComponent<DogMovement>();
        dogLookAt = dog.GetComponent<DogLookAt>();
        dogAnimation = dog.GetComponent<DogAnimation>();

        gameController = GameObject.FindGameObjectWithTag("GameController");
        inputSystem = gameController.GetComponent<InputSystem>();
        gameSystem = gameController.GetComponent<GameSystem>();
        hash = gameController.GetComponent<HashIDs>();
    }



    /// <summary>
    /// Rebuilds the whole string each frame from live fields; nothing is kept between frames, so a
    /// panel shows only current values.
    /// </summary>
    void Update()
    {
        // Movement
        if(movement)
        {
            // Each line starts with a newline, so this panel opens with a blank first line; input
            // readiness flags sit above the dog's movement flags.
            text.text = "" +
                "\ndogInputReady " + inputSystem.dogInputReady +
                "\ndogMoveReady " + inputSystem.dogMoveReady +
                "\ndogPosition " + dog.transform.position +
                "\ndogNavDestination " + dogNav.destination +
                "\ntargetDestination " + dogMovement.targetDestination +
                "\ntargetRotation " + dogMovement.targetRotation +
                "\nhasReachedDestination " + dogMovement.hasReachedDestination +
                "\nhasActivity " + dogMovement.hasActivity +
                "\nisIdling " + dogMovement.isIdling +
                "\nisMoving " + dogMovement.isMoving +
                "\nisHopping " + dogMovement.isHopping +
                "\nisReacting " + dogMovement.isReacting +
                "\nisFollowing " + dogMovement.isFollowing +
                "\nfollowTimerGlobal " + dogMovement.followTimerGlobal +
                "\nfollowTimer " + dogMovement.followTimer;

        }

        else if(movementSpeeds)
        {
            text.text = "" +
                "\nmoveSpeed " + dogMovement.moveSpeed +
                "\ntargetMoveSpeed " + dogMovement.targetMoveSpeed +
                "\nmoveSpeedDamping " + dogMovement.moveSpeedDamping +
                "\nturnSpeed " + dogMovement.turnSpeed +
                "\ntargetTurnSpeed " + dogMovement.targetTurnSpeed +
                "\nturnSpeedDamping " + dogMovement.turnSpeedDamping;
        }

        else if(lookat)
        {
            // Reads the weight straight from the look-at solver and the list size via Count, so
            // dogLookAt.lookAt and lookAtList must be non-null while this panel is on.
            text.text = "" +
                "\nLookAtWeight " + dogLookAt.lookAt.solver.IKPositionWeight +
                "\nCurrentActivity " + gameSystem.currentActivity +
                "\nIsUpdatingLookAt " + dogLookAt.isUpdatingLookAt +
                "\nLookAtList " + dogLookAt.lookAtList.Count +
                "\nLookCount " + dogLookAt.lookCount +
                "\nCurrentLookAtTarget " + dogLookAt.newLookAtTarget +
                "\nLookAtWaypoint " + dogLookAt.lookAtWaypoint;
        }


        else if(emotions)
        {
            // Reads static members of EmotionClass and EmotionSystem, so this panel needs none of
            // the references cached in Start.
            text.text = "" + 
                "\nCurrentEmotion " + EmotionClass.currentEmotionType+
                "\nhappyMeter " + EmotionSystem.happyMeter +
                "\ntiredMeter " + EmotionSystem.tiredMeter +
                "\nsadMeter " + EmotionSystem.sadMeter +
                "\nangryMeter " + EmotionSystem.angryMeter;
        }


        else if(interactions)
        {
            // Pairs each inputSystem value with the animator parameter of the same role, read by
            // string name, so a mismatch between script state and animator state shows as adjacent
            // lines.
            text.text = "" +
    "isIdling " + dogMovement.isIdling +
    "\nstartedInteractionHold " + inputSystem.startedInteractionHold +
    "\nholdItemInteraction " + inputSystem.holdItemInteraction +
    "\nisInteracting " + inputSystem.isInteracting +
    "\nanimInteracting " + dogAnimator.GetBool("Interacting") +
    "\ninteractTime " + inputSystem.interactTime +
    "\nanimInteractTime " + dogAnimator.GetFloat("InteractTime") +
    "\ninteractAmount " + inputSystem.interactAmount +
    "\nanimInteractAmount " + dogAnimator.GetFloat("InteractAmount") +
    "\n\ninteractionTrail " + inputSystem.interactionTrail +
    "\nheartsTimer " + inputSystem.heartsTimer +
    "\nrainbowTimer " + inputSystem.rainbowTimer;
        }


        else if(bools)
        {
            // Groups activity state, movement state and condition flags, with blank lines between
            // the groups.
            text.text = "" +
                "\ninputReady " + inputSystem.inputReady +
                "\ndogInputReady " + inputSystem.dogInputReady +
                "\ndogMoveReady " + inputSystem.dogMoveReady +
                "\n\nhasActivity " + dogMovement.hasActivity +
                "\ncurrentActivity " + gameSystem.currentActivity +
                "\ncurrentActivityType " + gameSystem.currentActivityType +
                "\nhasRoomActivity " + dogMovement.hasRoomActivity +
                "\nroomActivity " + gameSystem.currentRoomActivityType +
                "\nhasEmotionChange " + dogMovement.hasEmotionChange +
                "\n\nisIdling " + dogMovement.isIdling +
                "\nisMoving " + dogMovement.isMoving +
                "\nisReacting " + dogMovement.isReacting +
                "\nisFollowing " + dogMovement.isFollowing +
                "\nfollowTransform " + dogMovement.followTransform +
                "\n\nisVerySad " + dogMovement.isVerySad +
                "\nisHurt " + dogMovement.isHurt +
                "\nisScared " + dogMovement.isScared +
                "\nisGoingToBed " + dogMovement.isGoingToBed +
                "\nisJumpingOutWindow " + dogMovement.isJumpingOutWindow +
                "\nhasStick " + dogMovement.hasStick +
                "\nisWet " + dogMovement.isWet +
                "\nisThirsty " + dogMovement.isThirsty +
                "\nisFull " + dogMovement.isFull +
                "\neatCount " + dogMovement.eatCount +
                "\nfaceShelf " + dogMovement.faceShelf;
        }

        else if(shelf)
        {
            // Dereferences shelfPlanesRigidbody to show isKinematic, so both shelfSystem and its
            // rigidbody must be set for this panel.
            text.text = "" +
                "\nshelfDownIdle " + shelfSystem.shelfIdle +
                "\nshelfUp " + shelfSystem.shelfUp +
                "\nshelfHint " + shelfSystem.shelfHint +
                "\n\nshelfInputReady " + inputSystem.shelfInputReady +
                "\nshelfSwipe " + inputSystem.shelfSwipe +
                "\nshelfPlanesSwipe " + inputSystem.shelfPlanesSwipe +
                "\nshelfPlanesRigidbody " + shelfSystem.shelfPlanesRigidbody.isKinematic +
                "\n\ndogFaceShelf " + dogMovement.faceShelf;
        }

        else if(input)
        {
            // primaryTouch is read through the InputSystem type rather than the cached instance,
            // and only its fingerId is printed; the delta position shows as a magnitude, not a
            // vector.
            text.text = "" +
                "primaryTouch " + InputSystem.primaryTouch.fingerId +
                "\nprimaryInputPos " + inputSystem.primaryInputPos +
                "\nprimaryInputDeltaPos " + inputSystem.primaryInputDeltaPos.magnitude +
                "\nprimaryInputPressure " + inputSystem.primaryInputPressure +
                "\n\nhasMouseTouch " + inputSystem.hasMouseTouch +
                "\nstartedInteractionHold " + inputSystem.startedInteractionHold +
                "\ninputReady " + inputSystem.inputReady +
                "\ncheckForShelfPlanesSwipe " + inputSystem.checkForShelfPlanesSwipe +
                "\nshelfPlanesSwipe " + inputSystem.shelfPlanesSwipe;
        }

        else if(animator)
        {
            // Layer weights are fetched by fixed index (1 to 5 and 7), so the labels only match if
            // the dog's animator keeps its layers in that order; tailLayer and jawLayer print the
            // DogAnimation fields next to the weights of layers 5 and 7.
            text.text = "" +
    "faceEyesWeight " + dogAnimator.GetLayerWeight(1) +
    "\nfaceMouthWeight " + dogAnimator.GetLayerWeight(2) +
    "\nfaceEyesOverrideWeight " + dogAnimator.GetLayerWeight(3) +
    "\nfaceMouthOverrideWeight " + dogAnimator.GetLayerWeight(4) +

    "\ntailLayer " + dogAnimation.tailLayer +
    "\ntailLayerWeight " + dogAnimator.GetLayerWeight(5) +
    "\njawLayer " + dogAnimation.jawLayer +
    "\njawLayerWeight " + dogAnimator.GetLayerWeight(7) +

    "\n\nfaceNeutralEyes " + dogAnimator.GetFloat(hash.faceNeutralEyes) +
    "\nfaceHappyEyes " + dogAnimator.GetFloat(hash.faceHappyEyes) +
    "\nfaceHappyMouth " + dogAnimator.GetFloat(hash.faceHappyMouth) +
    "\nfaceSadEyes " + dogAnimator.GetFloat(hash.faceSadEyes) +
    "\nfaceSadMouth " + dogAnimator.GetFloat(hash.faceSadMouth) +
    "\nfaceAngryEyes " + dogAnimator.GetFloat(hash.faceAngryEyes) +
    "\nfaceAngryMouth " + dogAnimator.GetFloat(hash.faceAngryMouth) +
    "\nfaceSurprisedEyes " + dogAnimator.GetFloat(hash.faceSurprisedEyes) +
    "\nfaceSurprisedMouth " + dogAnimator.GetFloat(hash.faceSurprisedMouth) +

    "\ntemp ";
        }



        else if(!build)
        {
            // Clearing each frame keeps the last selected panel's text off screen after its flag
            // is turned off.
            text.text = "";
        }
    }
}
