/*
 * Turns the first screen touch into taps, holds and drags in the dog scene, and passes them to the
 * dog, item, room-object and shelf components that Awake finds by tag. Each frame, Update reads
 * Input.touches[0]. On Began it raycasts the Clickable layer. On Moved and Stationary it times the
 * touch and, once the touch counts as a hold, picks a hold mode from the hit collider's tag and
 * runs that mode's per-frame step. On Ended it fires either a click or the matching release, then
 * clears the per-touch flags. The hold modes share state through fields such as grabbedRigidbody,
 * shelfSwipe, shelfPlanesSwipe and isInteracting, and whichever of these is set decides both the
 * per-frame work and the release; the public InputForceRelease methods switch input off until the
 * finger lifts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InputSystem : MonoBehaviour
{
    /// <summary>
    /// The first touch of the frame, copied in Update. It is static so other components can read
    /// it, and it keeps the last touch once all fingers lift, because it is only assigned while
    /// touchCount is above zero.
    /// </summary>
    public static Touch primaryTouch;

    /// <summary>
    /// World point at the shelf depth of InputPositionShelf. Shelf swipes and shelf-item holds
    /// measure finger movement against it: InputHoldingShelf updates it every frame, while
    /// InputHoldingShelfItem keeps the value stored when the hold began.
    /// </summary>
    private Vector3 prevPrimaryInputPos;

    /// <summary>
    /// Screen position of the touch in pixels, with z left at 0, and reset to zero when the touch
    /// ends. Every ScreenPointToRay and ScreenToWorldPoint call in this class starts from it.
    /// </summary>
    public Vector3 primaryInputPos = Vector3.zero;
    /// <summary>
    /// Pixel movement of the touch since the last frame. Its magnitude is tested against 5 for a
    /// drag, clamped to 10 for the interaction amount, and tested against 20 for the rainbow
    /// special.
    /// </summary>
    public Vector2 primaryInputDeltaPos = Vector2.zero;
    /// <summary>
    /// Touch pressure clamped to 0..5, with 1 as the resting value between touches. Above 1.5 it
    /// kicks a dragged item sideways, and the trails and MyInputPressure scale with it.
    /// </summary>
    public float primaryInputPressure = 1;

    //checks
    public bool inputReady;
    /// <summary>
    /// Set together with clearing inputReady by each InputForceRelease method. When the finger then
    /// lifts, Update's not-ready branch sees it and turns inputReady back on, so input resumes with
    /// the next touch.
    /// </summary>
    public bool inputReadyForced;
    public bool dogInputReady;
    public bool dogMoveReady;
    /// <summary>
    /// Gates the shelf gestures: the ShelfToggle click, shelf and shelf-plane holds, and clicking
    /// or grabbing items that sit on the shelf. InputHoldShelf clears it when a shelf swipe starts.
    /// </summary>
    public bool shelfInputReady;
    /// <summary>
    /// True while the finger or a held item is working on the dog. InputStartInteracting sets it,
    /// and the release and air paths clear it, each followed by a dogAnimation.Interacting call.
    /// </summary>
    public bool isInteracting;
    public bool isHoldingFringe;
    /// <summary>
    /// Pending state for a hold that began on an on-shelf item. Until the finger moves more than
    /// 0.05 world units, InputHoldingShelfItem runs every frame to choose between grabbing the item
    /// and swiping the planes.
    /// </summary>
    public bool checkForShelfPlanesSwipe;
    public bool shelfPlanesSwipe;
    /// <summary>
    /// True from InputHoldShelf until release or a forced release. While set, InputHoldingShelf
    /// drives the shelf animation and air holds are not started.
    /// </summary>
    public bool shelfSwipe;
    /// <summary>
    /// Seconds a touch must last before its Moved or Stationary frames count as a hold. It is
    /// compared against clickTimer, which Update accumulates and zeroes when the touch ends.
    /// </summary>
    public float clickTime;
    public float clickTimer;
    /// <summary>
    /// Hold time on the dog before the hearts trail appears, with a threshold of 0.1. InputHoldAir
    /// zeroes it, so returning to the dog waits again.
    /// </summary>
    public float heartsTimer;
    /// <summary>
    /// Air-hold time before the rainbow trail appears, with a threshold of 0.3. InputHoldPlayer and
    /// the end of a touch zero it.
    /// </summary>
    public float rainbowTimer;
    /// <summary>
    /// No code reads or writes this field.
    /// </summary>
    public float holdDist;
    /// <summary>
    /// Set at touch start and cleared once InputCheckForHold sees a fast drag. While set, each hold
    /// frame tests for one.
    /// </summary>
    public bool checkForHold;
    /// <summary>
    /// Marks the touch as a hold before clickTime runs out, either after a drag of more than 5
    /// pixels in one frame or when the touch starts on the shelf planes. It also sends the end of
    /// the touch down the release path instead of the click path.
    /// </summary>
    public bool startHold;
    /// <summary>
    /// Set by InputHoldPlayer and InputHoldAir. Once set, the hold dispatch in Update won't start
    /// item, shelf-plane, shelf or room holds for the rest of the touch, so sliding from the dog or
    /// through the air onto an item does not grab it.
    /// </summary>
    public bool startedInteractionHold;

    /// <summary>
    /// Last frame's shelf swipe step: the previous finger y minus the current finger y at shelf
    /// depth. Its sign chooses the animator trigger on release.
    /// </summary>
    private float shelfDirection;
    /// <summary>
    /// Animator ShelfPosition after adding the step, kept within 0..1.
    /// </summary>
    private float shelfPosition;

    /// <summary>
    /// Armed when a hold starts on an on-shelf item, so that the first InputHoldingShelfItem frame
    /// over an item pops that item forward once.
    /// </summary>
    public bool shelfItemHold;
    /// <summary>
    /// True while a shelf item is popped forward and no gesture has been chosen yet. Releasing in
    /// that state snaps the item back to its local origin.
    /// </summary>
    public bool shelfItemReset;
    /// <summary>
    /// When true, an item held away from the dog follows the finger at a fixed distance of 3.3 and
    /// at half the eased speed, instead of at the dog's depth.
    /// </summary>
    public bool shelfIsDownItemInteraction;
    /// <summary>
    /// The item popped forward by InputHoldingShelfItem, which later puts it back to local zero.
    /// </summary>
    private Transform shelfItemTransform;

    /// <summary>
    /// Chooses how InputHoldingItem moves the held item: true aims it at the dog for an item
    /// interaction, false drags it over the InputPlane layer. It also keeps InputStartInteracting
    /// from widening the hitbox, and InputResetHoldItemInteraction clears it.
    /// </summary>
    public bool holdItemInteraction;
    /// <summary>
    /// Largest distance, in world units, that the held item keeps from the point where the finger
    /// ray meets the dog.
    /// </summary>
    public float holdItemOffset;
    /// <summary>
    /// Current velocity gain for a dragged item. It is zeroed on grab and eased toward
    /// holdItemTargetSpeed every frame, so the item starts slowly.
    /// </summary>
    public float holdItemSpeed;
    public float holdItemTargetSpeed;
    public float holdItemDampingSpeed;
    /// <summary>
    /// Finger movement in the current frame, clamped to 0..10. It is passed to the dog animation
    /// and to the hearts sound.
    /// </summary>
    public float interactAmount;
    /// <summary>
    /// Seconds of interaction so far. It is accumulated by InputIsInteracting and zeroed only by
    /// InputStopInteracting.
    /// </summary>
    public float interactTime;
    /// <summary>
    /// World offset added to every target point computed for a held item.
    /// </summary>
    public Vector3 mouseOffset;
    private Vector3 releaseItemForce;
    private Vector3 releaseItemTorque;
    /// <summary>
    /// Default and interaction sizes of the dog's capsule hitbox. A hand interaction swaps in the
    /// interaction pair, and InputStopInteracting or InputResetHoldItemInteraction restores the
    /// defaults.
    /// </summary>
    public float dogHitboxDefaultRadius;
    public float dogHitboxDefaultHeight;
    public float dogHitboxInteractionRadius;
    public float dogHitboxInteractionHeight;
    public float dogHeadHitboxDefaultRadius;
    public bool rainbowTrail;
    /// <summary>
    /// Limits the fast-swipe reaction in InputHoldAir to once per three seconds; ResetRainbow
    /// clears it.
    /// </summary>
    public bool rainbowSpecial;
    /// <summary>
    /// True while the hearts trail is showing. Every place that clears it also fades the trail and
    /// turns off its sound.
    /// </summary>
    public bool interactionTrail;

    /// <summary>
    /// While set, ResetMouseTouch clears it and drops VTouches once neither mouse button 0 nor
    /// button 1 is held.
    /// </summary>
    public bool hasMouseTouch;
    private Vector3 prevMousePos;
    private Vector3 prevSecondMousePos;

    //my own pseudo touch
    public class VTouch
    {
        /// <summary>
        /// Position and RawPosition both come from the same touch position, so z is 0 when built
        /// from a Touch.
        /// </summary>
        public Vector3 Position;
        public Vector3 RawPosition;
        public Vector2 DeltaPosition;
        public float DeltaTime;
        public TouchPhase Phase;
        /// <summary>
        /// Copied from fingerId; HasTouchIndex looks touches up by this value.
        /// </summary>
        public int TouchIndex;

        /// <summary>
        /// Copies position, movement, timing, phase and finger id from a Unity Touch.
        /// </summary>
        public VTouch(Touch value)
        {
            Position = value.position;
            RawPosition = value.position;
            DeltaPosition = value.deltaPosition;
            DeltaTime = value.deltaTime;
            Phase = value.phase;
            TouchIndex = value.fingerId;
        }

        /// <summary>
        /// An empty touch: origin position, phase Canceled and index -1.
        /// </summary>
        public VTouch()
        {
            Position = Vector3.zero;
            RawPosition = Vector3.zero;
            DeltaPosition = Vector3.zero;
            DeltaTime = 0;
            Phase = TouchPhase.Canceled;
            TouchIndex = -1;
        }

        /// <summary>
        /// Lets a Touch be passed wherever a VTouch is expected; each conversion allocates a new
        /// VTouch.
        /// </summary>
        public static implicit operator VTouch(Touch value)
        {
            return new VTouch(value);
        }
    }

    /// <summary>
    /// Shared pseudo touches. Slots may be null, and ResetMouseTouch sets the whole array to null.
    /// </summary>
    public static VTouch[] VTouches;

    /// <summary>
    /// Checks every slot of VTouches, skipping null slots, and returns true at the first one whose
    /// TouchIndex matches. The array itself has to be assigned before this is called, because
    /// foreach reads it directly.
    /// </summary>
    public static bool HasTouchIndex(int touchIndexTest)
    {
        foreach (var VTouch in VTouches)
        {
            if (VTouch != null &&
                VTouch.TouchIndex == touchIndexTest)
            {
                return (true);
            }
        }

        return (false);
    }

    /// <summary>
    /// Called from Update every frame, whether or not a touch exists.
    /// </summary>
    private void ResetMouseTouch()
    {
        if (hasMouseTouch == true)
        {
            if ((Input.GetMouseButton(0) == false) && (Input.GetMouseButton(1) == false))
            {
                hasMouseTouch = false;
                VTouches = null;
            }
        }
    }


    //effects
    public GameObject effectClickFloor;
    public GameObject effectClickActivate;
    public GameObject effectStartHold;
    public GameObject effectFingerTrail;
    /// <summary>
    /// Trail components fetched in Awake. The effect objects must carry InputTrailScripts, and the
    /// item trail must carry a TrailRenderer.
    /// </summary>
    private InputTrailScripts rainbowTrailScript;
    public GameObject effectInteractionTickle;
    private InputTrailScripts interactionTrailScript;
    public GameObject effectItemTrail;
    private TrailRenderer effectItemTrailRenderer;
    /// <summary>
    /// Played only when not already playing; see HeartsExplosion.
    /// </summary>
    public ParticleSystem effectHeartsExplosion;

    //references
    private GameObject gameController;
    private GameSystem gameSystem;
    private GameObject emotionController;
    private EmotionSystem emotionSystem;
    private GameObject soundController;
    private SoundSystem soundSystem;
    private GameObject gameCamera;
    private CameraSystem cameraSystem;
    private GameObject dog;
    /// <summary>
    /// Head transform. It sets the look depth for hand interactions and the aim of feather, towel,
    /// hairdryer and bandaid.
    /// </summary>
    public Transform dogHead;
    public CapsuleCollider dogHitbox;
    public SphereCollider dogHeadHitbox;
    public Transform dogCenterOfGravity;
    private DogMovement dogMovement;
    private DogAnimation dogAnimation;
    private DogLookAt dogLookAt;
    private DogEmotionalState dogEmotionalState;
    private GameObject shelf;
    private Rigidbody shelfRigidbody;
    private ShelfSystem shelfSystem;
    private Animator shelfAnimator;
    private GameObject shelfPlanes;
    private Rigidbody shelfPlanesRigidbody;
    public GameObject backButton;

    //raycastingStuff
    private int inputPlaneMask;
    private Ray inputPlaneRay;
    /// <summary>
    /// Last InputPlane hit. InputHoldItem reuses its point as a spring anchor, so that point may
    /// come from an earlier drag.
    /// </summary>
    private RaycastHit inputPlaneHit;
    private Ray inputPlaneItemRay;
    private RaycastHit inputPlaneItemHit;
    /// <summary>
    /// Mask for the Clickable layer, the only layer the start, hold, interaction and put-on rays
    /// test.
    /// </summary>
    private int clickableMask;
    private Ray startRay;
    /// <summary>
    /// Cast once when the touch begins. The click methods and InputHoldItem read it, so a click or
    /// grab acts on whatever was under the finger at touch-down.
    /// </summary>
    private RaycastHit startRayHit;
    private Ray holdRay;
    /// <summary>
    /// The same ray at touch start. InputHoldPlayer and InputHoldAir cast it again every frame, so
    /// the hold dispatch in Update follows the finger as it moves between the dog and the air.
    /// </summary>
    private RaycastHit holdRayHit;
    private Ray holdPlayerRay;
    private RaycastHit holdPlayerHit;
    private Ray holdItemRay;
    private RaycastHit holdItemRayHit;
    private Ray holdShelfItemRay;
    private RaycastHit holdShelfItemRayHit;
    private Ray shelfReturnRay;
    private RaycastHit shelfReturnRayHit;
    /// <summary>
    /// Mask for the ShelfReturn layer; releasing an item over it sends the item back to the shelf.
    /// </summary>
    private int shelfReturnMask;

    //others
    public Rigidbody grabbedRigidbody;
    /// <summary>
    /// Optional. When assigned, a drag moves its connectedAnchor instead of setting the item's
    /// velocity, and InputForceReleaseItem destroys the SpringJoint on its GameObject.
    /// </summary>
    public SpringJoint grabbedSpringJoint;
    public ItemClass grabbedItemClass;
    /// <summary>
    /// Room object being held. While set, the hold dispatch stops and the release goes to
    /// InputReleaseRoom.
    /// </summary>
    public Rigidbody grabbedRoomRigidbody;
    private RoomClass grabbedRoomClass;
    public Collider inputPlaneWaterB;
    public Transform hairDryerPosition;

    //TEMP
    public Transform TempPos;

    /// <summary>
    /// Looks up each collaborator by tag and then by component. Every tagged object has to exist
    /// when Awake runs, or the GetComponent call on the null result throws. The layer masks are
    /// built from layer names.
    /// </summary>
    private void Awake()
    {
        gameController = GameObject.FindGameObjectWithTag("GameController");
        gameSystem = gameController.GetComponent<GameSystem>();
        emotionController = GameObject.FindGameObjectWithTag("EmotionController");
        emotionSystem = emotionController.GetComponent<EmotionSystem>();
        soundController = GameObject.FindGameObjectWithTag("SoundController");
        soundSystem = soundController.GetComponent<SoundSystem>();
        gameCamera = GameObject.FindGameObjectWithTag("GameCamera");
        cameraSystem = gameCamera.GetComponent<CameraSystem>();
        clickableMask = LayerMask.GetMask("Clickable");
        inputPlaneMask = LayerMask.GetMask("InputPlane");
        shelfReturnMask = LayerMask.GetMask("ShelfReturn");

        shelf = GameObject.FindGameObjectWithTag("Shelf");
        shelfSystem = shelf.GetComponent<ShelfSystem>();
        shelfAnimator = shelf.GetComponent<Animator>();

        shelfPlanes = GameObject.FindGameObjectWithTag("ShelfPlanes");
        shelfPlanesRigidbody = shelfPlanes.GetComponent<Rigidbody>();

        dog = GameObject.FindGameObjectWithTag("Player");
        dogMovement = dog.GetComponent<DogMovement>();
        dogAnimation = dog.GetComponent<DogAnimation>();
        dogLookAt = dog.GetComponent<DogLookAt>();
        dogEmotionalState = dog.GetComponent<DogEmotionalState>();

        rainbowTrailScript = effectFingerTrail.GetComponent<InputTrailScripts>();
        interactionTrailScript = effectInteractionTickle.GetComponent<InputTrailScripts>();
        effectItemTrailRenderer = effectItemTrail.GetComponent<TrailRenderer>();
    }

    /// <summary>
    /// Restores the neutral input values, with pressure 1 as the resting value.
    /// </summary>
    private void Start()
    {
        primaryInputPos = Vector3.zero;
        primaryInputDeltaPos = Vector2.zero;
        primaryInputPressure = 1f;
    }

    //input for code logic
    private void Update()
    {
        // Only the first touch is read and further fingers are ignored; with no touch, none of the
        // per-touch logic runs.
        if (Input.touchCount > 0)
        {
            primaryTouch = Input.touches[0];
            primaryInputPos = primaryTouch.position;
            primaryInputDeltaPos = primaryTouch.deltaPosition;

            // Gestures run only while input is enabled and the dog is not going to bed. Otherwise
            // only the end of a touch is handled, to clear state.
            if ((inputReady == true) && (dogMovement.isGoingToBed == false))
            {
                if (primaryTouch.phase == TouchPhase.Began)
                {
                    InputStart();
                }

                // Both Moved and Stationary frames advance the hold timer, so a finger held still
                // becomes a hold once clickTimer passes clickTime.
                if ((primaryTouch.phase == TouchPhase.Moved) || (primaryTouch.phase == TouchPhase.Stationary))
                {
                    clickTimer += Time.deltaTime;

                    if (checkForHold == true)
                    {
                        InputCheckForHold();
                    }

                    // The touch counts as a hold once clickTimer passes clickTime, or earlier if
                    // InputCheckForHold saw a fast drag or the touch began on the shelf planes.
                    if ((clickTimer > clickTime) || (startHold == true))
                    {
                        // While nothing is grabbed and no shelf-plane gesture is pending, a hold
                        // mode is picked from holdRayHit's tag every frame. Dog and air holds grab
                        // nothing and so come back here each frame, whereas grabbing an item or
                        // room object stops this dispatch.
                        if ((grabbedRigidbody == null) && (grabbedRoomRigidbody == null) && (checkForShelfPlanesSwipe == false) && (shelfPlanesSwipe == false))
                        {
                            // holdRayHit comes from InputStart, or from a hold that refreshes it.
                            // Over nothing on the Clickable layer collider is null: an air hold.
                            if (holdRayHit.collider == null)
                            {
                                if (shelfSwipe == false)
                                {
                                    InputHoldAir();
                                }
                            }
                            else if ((holdRayHit.collider.tag == "Item") && (startedInteractionHold == false))
                            {
                                // An on-shelf item isn't grabbed at once. The hold arms the
                                // shelf-item check and stores the finger's shelf-depth point, and
                                // InputHoldingShelfItem then decides between a grab and a planes
                                // swipe.
                                if (holdRayHit.collider.GetComponent<ItemClass>().onShelf == true)
                                {
                                    if (shelfInputReady == true)
                                    {
                                        checkForShelfPlanesSwipe = true;
                                        shelfItemHold = true;
                                        prevPrimaryInputPos = InputPositionShelf();
                                    }
                                }
                                else
                                {
                                    InputHoldItem();
                                }
                            }
                            else if ((holdRayHit.collider.tag == "Player") || (holdRayHit.collider.tag == "PlayerHead"))
                            {
                                // Reached every frame while the finger is over the dog, because a
                                // dog hold grabs no rigidbody.
                                InputHoldPlayer();
                            }
                            else if ((holdRayHit.collider.tag == "ShelfPlanesCol") && (shelfInputReady == true) && (startedInteractionHold == false))
                            {
                                InputHoldShelfPlanes();
                            }
                            else if (((holdRayHit.collider.tag == "Shelf") || (holdRayHit.collider.tag == "ShelfToggle")) && (shelfInputReady == true) && (startedInteractionHold == false))
                            {
                                InputHoldShelf();
                            }
                            else if ((holdRayHit.collider.tag == "RoomPhysics") && (startedInteractionHold == false))
                            {
                                InputHoldRoomObject();
                            }
                            else if ((holdRayHit.collider.tag != "Player") && (holdRayHit.collider.tag != "PlayerHead") && (shelfSwipe == false))
                            {
                                // Catches the remaining tags, such as Floor or Room, and also tags
                                // whose branch above was blocked by startedInteractionHold or
                                // shelfInputReady. These become an air hold unless a shelf swipe
                                // is running.
                                InputHoldAir();
                            }
                        }
                    }

                    // Runs on every Moved or Stationary frame, even before a hold mode is chosen,
                    // so an active grab or swipe keeps following the finger.
                    InputHold();
                }

                if (primaryTouch.phase == TouchPhase.Ended)
                {
                    // A short touch that never became a hold is a click. For example, a touch
                    // released with clickTimer still below clickTime and no fast drag goes to
                    // InputClick, which acts on startRayHit.
                    if ((clickTimer < clickTime) && (startHold == false))
                    {
                        InputClick();
                    }

                    else
                    {
                        // Otherwise the first matching release wins, in this order: held item, dog
                        // interaction, room object, shelf swipe, shelf planes, popped shelf item,
                        // air hold. A long press without a fast drag that matches none of these
                        // falls through to a click.
                        if ((grabbedRigidbody != null) && ((clickTimer > clickTime) || (startHold == true)))
                        {
                            InputReleaseItem();
                        }
                        else if ((grabbedRigidbody == null) && (isInteracting == true) && ((clickTimer > clickTime) || (startHold == true)))
                        {
                            InputReleasePlayer();
                        }
                        else if ((grabbedRoomRigidbody != null) && ((clickTimer > clickTime) || (startHold == true)))
                        {
                            InputReleaseRoom();
                        }
                        else if ((shelfSwipe == true) && ((clickTimer > clickTime) || (startHold == true)))
                        {
                            InputReleaseShelf();
                        }
                        else if (shelfPlanesSwipe == true)
                        {
                            InputReleaseShelfPlanes();
                        }

                        else
                        {
                            // A shelf item that was popped forward but neither dragged sideways
                            // nor swiped goes back to its local origin.
                            if ((shelfItemReset == true))
                            {
                                shelfItemTransform.localPosition = new Vector3(0, 0, 0);
                                shelfItemReset = false;
                            }

                            else
                            {
                                if ((grabbedRigidbody == null) && (grabbedRoomRigidbody == null) && (clickTimer > clickTime) && (startHold == true))
                                {
                                    InputReleaseAir();
                                }

                                else
                                {
                                    InputClick();
                                }
                            }
                        }
                    }

                    // Per-touch state is cleared after the release so the next touch starts fresh;
                    // the release methods clear the grab fields themselves.
                    clickTimer = 0;
                    rainbowTimer = 0;
                    startHold = false;
                    checkForHold = false;
                    shelfPlanesSwipe = false;
                    checkForShelfPlanesSwipe = false;
                    startedInteractionHold = false;

                    primaryInputPos = Vector3.zero;
                    primaryInputDeltaPos = Vector2.zero;
                    primaryInputPressure = 1f;

                    // Trails fade out rather than stop, and the hearts sound is switched off with
                    // the hearts trail.
                    if (rainbowTrail == true)
                    {
                        rainbowTrailScript.FadeOut();
                        rainbowTrail = false;
                    }

                    if (interactionTrail == true)
                    {
                        interactionTrail = false;
                        interactionTrailScript.FadeOut();
                        interactionTrailScript.InputHeartsSound(false, 1);
                    }
                }

                // Read after release handling, so a release sees the last frame's pressure, and not
                // on the end frame, so the reset to 1 above holds until the next touch. Pressure is
                // capped at 5, which MyInputPressure treats as its maximum.
                if (primaryTouch.phase != TouchPhase.Ended)
                {
                    primaryInputPressure = Mathf.Clamp(primaryTouch.pressure, 0f, 5f);
                }
            }
            else
            {
                // With input disabled, an ending touch still clears the per-touch state. If a
                // force release disabled input, input is turned back on here, so it resumes with
                // the next touch.
                if (primaryTouch.phase == TouchPhase.Ended)
                {
                    clickTimer = 0;
                    startHold = false;
                    checkForHold = false;
                    shelfPlanesSwipe = false;
                    checkForShelfPlanesSwipe = false;
                    startedInteractionHold = false;

                    primaryInputPos = Vector3.zero;
                    primaryInputDeltaPos = Vector2.zero;
                    primaryInputPressure = 1f;

                    if (inputReadyForced == true)
                    {
                        inputReady = true;
                    }
                }
            }
        }

        // Runs every frame, with or without a touch.
        ResetMouseTouch();

        // Escape, which Unity also reports for the Android back button, starts the GameSystem fade
        // out.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            gameSystem.FadeOut();
        }
    }

    private void InputStart()
    {
        // Casts the same ray twice, 20 units into the Clickable layer. startRayHit stays fixed for
        // clicks and grabs, and holdRayHit is later re-cast by the hold methods.
        startRay = Camera.main.ScreenPointToRay(primaryInputPos);
        Physics.Raycast(startRay, out startRayHit, 20f, clickableMask);

        holdRay = Camera.main.ScreenPointToRay(primaryInputPos);
        Physics.Raycast(holdRay, out holdRayHit, 20f, clickableMask);

        // Every new touch clears the dog's faceShelf flag.
        dogMovement.faceShelf = false;

        checkForHold = true;

        // A touch that starts on the shelf planes is a hold at once, skipping both the click timer
        // and the drag check.
        if ((startRayHit.collider != null) && (startRayHit.collider.tag == "ShelfPlanesCol"))
        {
            startHold = true;
            checkForHold = false;
        }
    }

    private void InputClick()
    {
        // A tap over nothing on the Clickable layer does nothing.
        if (startRayHit.collider == null)
        {
            return;
        }

        // A collider carries exactly one tag, so at most one of these branches runs for a tap.
        if ((startRayHit.collider.tag == "Player") || (startRayHit.collider.tag == "PlayerHead"))
        {
            InputClickPlayer();
        }

        if (startRayHit.collider.tag == "Item")
        {
            InputClickItem();
        }

        if (startRayHit.collider.tag == "Floor")
        {
            InputClickFloor();
        }

        if ((startRayHit.collider.tag == "Room") || (startRayHit.collider.tag == "RoomPhysics"))
        {
            InputClickRoom();
        }

        // The shelf toggle responds only while shelf input is allowed and no shelf or shelf-plane
        // swipe is running.
        if ((startRayHit.collider.tag == "ShelfToggle") && shelfInputReady == true)
        {
            if ((shelfSwipe == false) && (shelfPlanesSwipe == false))
            {
                InputClickShelf();
            }
        }
    }

    /// <summary>
    /// Same dispatch as InputClick but keyed on holdRayHit and without a null check, so callers
    /// must make sure holdRayHit.collider is set.
    /// </summary>
    private void InputHoldClick()
    {
        if ((holdRayHit.collider.tag == "Player") || (holdRayHit.collider.tag == "PlayerHead"))
        {
            InputClickPlayer();
        }

        if (holdRayHit.collider.tag == "Item")
        {
            InputClickItem();
        }

        if (holdRayHit.collider.tag == "Floor")
        {
            InputClickFloor();
        }

        if ((holdRayHit.collider.tag == "Room") || (holdRayHit.collider.tag == "RoomPhysics"))
        {
            InputClickRoom();
        }

        if ((holdRayHit.collider.tag == "ShelfToggle") && shelfInputReady == true)
        {
            if ((shelfSwipe == false) && (shelfPlanesSwipe == false))
            {
                InputClickShelf();
            }
        }
    }

    private void InputCheckForHold()
    {
        // A move of more than 5 pixels in a single frame starts a hold. For example, a delta of
        // (4, 4) has magnitude about 5.66 and counts, while (3, 3) at about 4.24 does not.
        if (primaryInputDeltaPos.magnitude > 5f)
        {
            startHold = true;
            checkForHold = false;
        }
    }

    //the actual holding methods
    private void InputHold()
    {
        // Runs each active hold's per-frame step. The flags are independent, so more than one step
        // can run in the same frame.
        if (checkForShelfPlanesSwipe == true)
        {
            InputHoldingShelfItem();
        }

        if (grabbedRigidbody != null)
        {
            InputHoldingItem();
            // The item trail object follows the held rigidbody's position every frame.
            effectItemTrail.transform.position = grabbedRigidbody.transform.position;
        }

        if (grabbedRoomRigidbody != null)
        {
            InputHoldingRoomObject();
        }

        if (shelfSwipe == true)
        {
            InputHoldingShelf();
        }

        if (shelfPlanesSwipe == true)
        {
            InputHoldingShelfPlanes();
        }
    }

    //start holding stuff
    private void InputHoldItem()
    {
        // Acts on what was under the finger at touch start, not where the finger is now. An
        // on-shelf item gets OnShelfHold while shelf input is allowed.
        if (startRayHit.collider.GetComponent<ItemClass>().onShelf == true)
        {
            if (shelfInputReady == true)
            {
                startRayHit.collider.GetComponent<ItemClass>().OnShelfHold();
            }
        }

        // Picking up an item that is off the shelf toggles the shelf, but only when the shelf
        // isn't up and is idle.
        if (startRayHit.collider.GetComponent<ItemClass>().onShelf == false)
        {
            if (shelfInputReady == true)
            {
                if (shelfSystem.shelfUp == false)
                {
                    if (shelfSystem.shelfIdle == true)
                    {
                        shelfSystem.ToggleShelf();
                    }
                }
            }
        }

        // The drag gain starts at 0 and InputHoldingItem eases it upward, so the item doesn't snap
        // to the finger.
        holdItemSpeed = 0;

        // Uses the rigidbody the hit collider is attached to. A collider without one leaves this
        // null, and the next line then throws.
        grabbedRigidbody = startRayHit.collider.attachedRigidbody;
        grabbedItemClass = grabbedRigidbody.gameObject.GetComponent<ItemClass>();
        grabbedItemClass.HoldItem();

        if (grabbedSpringJoint != null)
        {
            // Anchors the spring at the last InputPlane hit, which may be from an earlier drag.
            grabbedSpringJoint.connectedAnchor = inputPlaneHit.point;
        }

        // Only items flagged with itemTrail get the hold sound and the trail. The trail is sized
        // by itemTrailSize and moved onto the item before it is activated.
        if (grabbedItemClass.itemTrail == true)
        {
            EffectStartHold();
            effectItemTrailRenderer.startWidth = grabbedItemClass.itemTrailSize;
            effectItemTrail.transform.position = grabbedRigidbody.transform.position;
            effectItemTrail.SetActive(true);
        }
    }

    //holding items
    private void InputHoldingItem()
    {
        // Eases the gain toward its target. For example, with speed 0, target 10, damping 5 and a
        // frame of 0.02 seconds, the lerp factor is 0.1 and the speed becomes 1; the next frame it
        // becomes 1.9.
        holdItemSpeed = Mathf.Lerp(holdItemSpeed, holdItemTargetSpeed, holdItemDampingSpeed * Time.deltaTime);

        if (holdItemInteraction == true)
        {
            // Interaction mode: the finger ray is cast again every frame. While it hits the dog's
            // body or head, the item is steered onto the dog.
            holdItemRay = Camera.main.ScreenPointToRay(primaryInputPos);
            Physics.Raycast(holdItemRay, out holdItemRayHit, 20f, clickableMask);

            // Either tag needs dogInputReady and a hit. The first contact starts the interaction
            // and later frames continue it.
            if (((dogInputReady == true) && (holdItemRayHit.collider != null) && (holdItemRayHit.collider.tag == "Player")) ||
                ((dogInputReady == true) && (holdItemRayHit.collider != null) &&
                 (holdItemRayHit.collider.tag == "PlayerHead")))
            {
                if (isInteracting == false)
                {
                    InputStartInteracting();
                }

                InputIsInteracting();

                // Finger point one unit nearer the camera than the dog, plus mouseOffset, then
                // clamped to y 0.5..5 and z -3.3..1.
                Vector3 dynamicPosition = InputPositionDynamic(-1) + mouseOffset;
                dynamicPosition.y = Mathf.Clamp(dynamicPosition.y, 0.5f, 5f);
                dynamicPosition.z = Mathf.Clamp(dynamicPosition.z, -3.3f, 1);

                Vector3 currentAimPoint = holdItemRayHit.point - dynamicPosition;
                // Keeps the item within holdItemOffset of the hit point. For example, with the hit
                // at (0, 1, 0), the finger point at (0, 1, -2) and an offset of 0.5, the aim
                // vector (0, 0, 2) is clamped to (0, 0, 0.5), so the target is (0, 1, -0.5).
                Vector3 newPosition = holdItemRayHit.point - Vector3.ClampMagnitude(currentAimPoint, holdItemOffset);

                Vector3 distance = newPosition - grabbedRigidbody.position;
                // Uses holdItemTargetSpeed directly, not the eased holdItemSpeed, so on the dog
                // the item tracks at full gain from the first frame.
                grabbedRigidbody.velocity = distance * holdItemTargetSpeed;

                // The hairdryer keeps its current rotation. The feather faces the head's x and z
                // at 0.4 above its own height, with an up vector tilted by the movement. Towel and
                // bandaid aim 0.1 above the dog's center of gravity. Any other item faces the hit
                // point.
                if (grabbedItemClass.thisItemType == ActivityClass.activityType.hairdryer)
                {
                }
                else if (grabbedItemClass.thisItemType == ActivityClass.activityType.feather)
                {
                    Vector3 headTarget = new Vector3(dogHead.position.x, grabbedRigidbody.position.y + 0.4f, dogHead.position.z) - grabbedRigidbody.position;
                    Quaternion rotOffset = Quaternion.LookRotation(headTarget, distance + new Vector3(0, 0, -0.3f));
                    grabbedRigidbody.rotation = rotOffset;
                }
                else if ((grabbedItemClass.thisItemType == ActivityClass.activityType.towel) || (grabbedItemClass.thisItemType == ActivityClass.activityType.bandaid))
                {
                    Vector3 headTarget = dogCenterOfGravity.position + new Vector3(0f, 0.1f, 0f) - grabbedRigidbody.position;
                    Quaternion rotOffset = Quaternion.LookRotation(headTarget);
                    grabbedRigidbody.rotation = rotOffset;
                }
                else
                {
                    Vector3 lookAt = holdItemRayHit.point - grabbedRigidbody.position;
                    Quaternion rotOffset = Quaternion.LookRotation(lookAt);
                    grabbedRigidbody.rotation = rotOffset;
                }
            }

            else
            {
                // Leaving the dog clears the flag and updates the animation. interactTime, the
                // camera and the hitbox are left for InputStopInteracting.
                if (isInteracting == true)
                {
                    isInteracting = false;
                    dogAnimation.Interacting(isInteracting, interactAmount, interactTime);
                }

                if (shelfIsDownItemInteraction == true)
                {
                    // The target is a finger point 3.3 from the camera, with y clamped to 0..5,
                    // pulled at half the eased gain.
                    Vector3 dynamicPosition = InputPositionStatic(3.3f) + mouseOffset;
                    dynamicPosition.y = Mathf.Clamp(dynamicPosition.y, 0f, 5f);

                    Vector3 distance = dynamicPosition - grabbedRigidbody.position;
                    grabbedRigidbody.velocity = distance * (holdItemSpeed * 0.5f);

                    if (grabbedItemClass.thisItemType == ActivityClass.activityType.feather)
                    {
                        // The two position terms cancel, so the feather points along the fixed
                        // direction (0, 0.5, 0.5).
                        Vector3 headTarget = grabbedRigidbody.position + new Vector3(0f, 0.5f, 0.5f) - grabbedRigidbody.position;
                        Quaternion rotOffset = Quaternion.LookRotation(headTarget, distance + new Vector3(0, 0, -0.3f));
                        grabbedRigidbody.rotation = rotOffset;
                    }
                }
                else
                {
                    // Here mouseOffset is added after the clamps, so the offset can carry the
                    // target past y 0..5 or z -3.3..1.
                    Vector3 dynamicPosition = InputPositionDynamic(-1);
                    dynamicPosition.y = Mathf.Clamp(dynamicPosition.y, 0f, 5f);
                    dynamicPosition.z = Mathf.Clamp(dynamicPosition.z, -3.3f, 1);
                    dynamicPosition += mouseOffset;

                    Vector3 distance = dynamicPosition - grabbedRigidbody.position;
                    grabbedRigidbody.velocity = distance * holdItemSpeed;

                    if (grabbedItemClass.thisItemType == ActivityClass.activityType.feather)
                    {
                        Vector3 headTarget = grabbedRigidbody.position + new Vector3(0f, 0.5f, 0.5f) - grabbedRigidbody.position;
                        Quaternion rotOffset = Quaternion.LookRotation(headTarget, distance + new Vector3(0, 0, -0.3f));
                        grabbedRigidbody.rotation = rotOffset;
                    }
                }

                // Towel, hairdryer and bandaid point at the dog's head while held away from it.
                if ((grabbedItemClass.thisItemType == ActivityClass.activityType.towel) ||
                    (grabbedItemClass.thisItemType == ActivityClass.activityType.hairdryer) ||
                    (grabbedItemClass.thisItemType == ActivityClass.activityType.bandaid))
                {
                    Vector3 headTarget = dogHead.transform.position - grabbedRigidbody.position;
                    Quaternion rotOffset = Quaternion.LookRotation(headTarget);
                    grabbedRigidbody.rotation = rotOffset;
                }

                // && binds tighter than ||, so this reads: the dog has no activity, or the held
                // item is the current activity.
                if ((dogMovement.hasActivity == false) || (dogMovement.hasActivity == true) && (grabbedRigidbody.gameObject == gameSystem.currentActivity))
                {
                    if ((dogInputReady == true) && (dogMoveReady == true))
                    {
                        // The dog reacts to the item only when none of these blocking states is
                        // set.
                        if ((dogMovement.isFollowing == false) && (dogMovement.hasEmotionChange == false) &&
                            (dogMovement.isVerySad == false) &&
                            (dogMovement.isHurt == false) &&
                            (dogMovement.isScared == false) && (dogMovement.isJumpingOutWindow == false) &&
                            (dogMovement.isGoingToBed == false) && (dogMovement.hasStick == false))
                        {
                            if (grabbedItemClass.thisItemType == ActivityClass.activityType.hairdryer)
                            {
                                if ((EmotionClass.currentEmotionType == EmotionClass.emotion.excited) ||
                                    (EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy) ||
                                    (EmotionClass.currentEmotionType == EmotionClass.emotion.neutral))
                                {
                                    if (dogLookAt.newLookAtTarget !=
                                        grabbedRigidbody.transform)
                                    {
                                        dogLookAt.SetNewLookAtTarget(grabbedRigidbody.transform);
                                    }

                                    if (dogMovement.isMoving == false)
                                    {
                                        // In a good mood the dog first walks to the room center
                                        // when CheckCenterOfRoom(1.5f) fails, or when it stands at
                                        // x below -0.5 or z below -1.2. Once there and stopped, a
                                        // true CheckAngle at 45 turns it toward thunderStormAim
                                        // flattened to y 0.
                                        if (!dogMovement.CheckCenterOfRoom(1.5f) ||
                                            (dog.transform.position.x < -0.5f ||
                                             dog.transform.position.z < -1.2f))
                                        {
                                            dogMovement.StopMoving();
                                            dogMovement.MoveToCenterOfRoom();
                                        }
                                        else
                                        {
                                            bool lookAhead = dogMovement.CheckAngle(
                                                grabbedRigidbody.position, 45);

                                            if (lookAhead)
                                            {
                                                dogMovement.StopMoving();
                                                Vector3 temp = gameSystem.thunderStormAim.position;
                                                temp.y = 0;
                                                dogMovement.TurnTowards(temp);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // In other moods the dog watches the dryer and, on a true
                                    // CheckAngle at 90, turns toward the same flattened aim point
                                    // without walking to the center.
                                    if (dogLookAt.newLookAtTarget !=
                                        grabbedRigidbody.transform)
                                    {
                                        dogLookAt.SetNewLookAtTarget(grabbedRigidbody.transform);
                                    }

                                    bool lookAhead = dogMovement.CheckAngle(
                                        grabbedRigidbody.position, 90);

                                    if (lookAhead)
                                    {
                                        dogMovement.StopMoving();
                                        Vector3 temp = gameSystem.thunderStormAim.position;
                                        temp.y = 0;
                                        dogMovement.TurnTowards(temp);
                                    }
                                }
                            }
                            else
                            {
                                // For other items, an excited or very happy dog watches the item
                                // and turns to it on a true CheckAngle at 100.
                                if ((EmotionClass.currentEmotionType == EmotionClass.emotion.excited) ||
                                    (EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy))
                                {
                                    if (dogLookAt.newLookAtTarget !=
                                        grabbedRigidbody.transform)
                                    {
                                        dogLookAt.SetNewLookAtTarget(grabbedRigidbody.transform);
                                    }

                                    bool lookAhead = dogMovement.CheckAngle(
                                        grabbedRigidbody.position, 100);

                                    if (lookAhead)
                                    {
                                        dogMovement.StopMoving();
                                        Vector3 temp = grabbedRigidbody.position;
                                        temp.y = 0;
                                        dogMovement.TurnTowards(temp);
                                    }
                                }
                                else
                                {
                                    if ((EmotionClass.currentEmotionType == EmotionClass.emotion.neutral) ||
                                        (EmotionClass.currentEmotionType == EmotionClass.emotion.tired))
                                    {
                                        // A neutral or tired dog engages only while its z is
                                        // greater than the item's. Otherwise, if it is still
                                        // looking at the item and CheckAngle at 90 is true, its
                                        // look target is reset.
                                        if ((dog.transform.position.z - grabbedRigidbody.position.z) >
                                            0)
                                        {
                                            if (dogLookAt.newLookAtTarget !=
                                                grabbedRigidbody.transform)
                                            {
                                                dogLookAt.SetNewLookAtTarget(grabbedRigidbody.transform);
                                            }

                                            bool lookAhead = dogMovement.CheckAngle(
                                                grabbedRigidbody.position, 90);

                                            if (lookAhead)
                                            {
                                                dogMovement.StopMoving();
                                                Vector3 temp = grabbedRigidbody.position;
                                                temp.y = 0;
                                                dogMovement.TurnTowards(temp);
                                            }
                                        }
                                        else
                                        {
                                            if (dogLookAt.newLookAtTarget ==
                                                grabbedRigidbody.transform)
                                            {
                                                bool lookAhead = dogMovement.CheckAngle(
                                                    grabbedRigidbody.position, 90);

                                                if (lookAhead)
                                                {
                                                    dogLookAt.ResetLookAtTarget();
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        else
        {
            //scene
            inputPlaneRay = Camera.main.ScreenPointToRay(primaryInputPos);

            // Drag mode: the finger ray is cast against the InputPlane layer, and the item is
            // pulled toward the hit point plus mouseOffset.
            if (Physics.Raycast(inputPlaneRay, out inputPlaneHit, 20f, inputPlaneMask))
            {
                if (grabbedSpringJoint != null)
                {
                    grabbedSpringJoint.connectedAnchor = inputPlaneHit.point + mouseOffset;
                }
                else
                {
                    Vector3 distance = inputPlaneHit.point - grabbedRigidbody.position + mouseOffset;
                    // Velocity is the gap times the gain. For example, a gap of (0.5, 0, 0) at
                    // holdItemSpeed 8 gives 4 units per second along x.
                    grabbedRigidbody.velocity = distance * holdItemSpeed;

                    // Hard presses kick the item sideways. The random x direction is normalized to
                    // plus or minus 1, so a pressure of 3 adds a velocity change of 0.6 along x.
                    if (primaryInputPressure > 1.5f)
                    {
                        Vector3 flipForce =
                            new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), 0, 0);
                        grabbedRigidbody.AddForce(flipForce.normalized * (primaryInputPressure * 0.2f), ForceMode.VelocityChange);
                    }
                }
            }
            else
            {
                // If the finger ray misses the plane, a second ray starts at the finger point 3.75
                // away, with z forced to -3.75, and heads toward (x, y/2, z/2). That direction is
                // (0, -y/2, 1.875), downward and toward positive z for positive y, and the item is
                // pulled toward its hit at a fixed gain of 3.
                Vector3 rayOrigin = InputPositionStatic(3.75f);
                Vector3 rayDirection = new Vector3(rayOrigin.x, rayOrigin.y * 0.5f, rayOrigin.z * 0.5f) - rayOrigin;
                inputPlaneItemRay = new Ray(rayOrigin, rayDirection);
                Debug.DrawRay(rayOrigin, rayDirection, Color.red, 1f);         
                Physics.Raycast(inputPlaneItemRay, out inputPlaneItemHit, 20f, inputPlaneMask);
                Vector3 distance = inputPlaneItemHit.point - grabbedRigidbody.position + mouseOffset;
                grabbedRigidbody.velocity = distance * 3.0f;
            }

            // Same grouping as in interaction mode: no activity, or the held item is the current
            // activity.
            if ((dogMovement.hasActivity == false) || (dogMovement.hasActivity == true) && (grabbedRigidbody.gameObject == gameSystem.currentActivity))
            {
                if (dogInputReady == true)
                {
                    if ((dogMoveReady == true) && (dogMovement.isFollowing == false) && (dogMovement.hasEmotionChange == false) &&
                        (dogMovement.isVerySad == false) &&
                        (dogMovement.isHurt == false) &&
                        (dogMovement.isScared == false) && (dogMovement.isJumpingOutWindow == false) &&
                        (dogMovement.isGoingToBed == false) && (dogMovement.hasStick == false))
                    {
                        // An excited or very happy dog watches the dragged item and turns toward
                        // it on a true CheckAngle at 100.
                        if ((EmotionClass.currentEmotionType == EmotionClass.emotion.excited) ||
                            (EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy))
                        {
                            if (dogLookAt.newLookAtTarget != grabbedRigidbody.transform)
                            {
                                dogLookAt.SetNewLookAtTarget(grabbedRigidbody.transform);
                            }

                            bool lookAhead = dogMovement.CheckAngle(grabbedRigidbody.position, 100);

                            if (lookAhead)
                            {
                                dogMovement.StopMoving();
                                Vector3 temp = grabbedRigidbody.position;
                                temp.y = 0;
                                dogMovement.TurnTowards(temp);
                            }
                        }
                        else
                        {
                            if ((EmotionClass.currentEmotionType == EmotionClass.emotion.neutral) ||
                                (EmotionClass.currentEmotionType == EmotionClass.emotion.tired))
                            {
                                if ((dog.transform.position.z - grabbedRigidbody.position.z) > 0)
                                {
                                    if (dogLookAt.newLookAtTarget !=
                                        grabbedRigidbody.transform)
                                    {
                                        dogLookAt.SetNewLookAtTarget(grabbedRigidbody.transform);
                                    }

                                    bool lookAhead = dogMovement.CheckAngle(
                                        grabbedRigidbody.position, 90);

                                    if (lookAhead)
                                    {
                                        dogMovement.StopMoving();
                                        Vector3 temp = grabbedRigidbody.position;
                                        temp.y = 0;
                                        dogMovement.TurnTowards(temp);
                                    }
                                }
                                else
                                {
                                    // In drag mode the neutral or tired reset uses a 100 angle
                                    // check, where interaction mode uses 90.
                                    if (dogLookAt.newLookAtTarget ==
                                        grabbedRigidbody.transform)
                                    {
                                        bool lookAhead = dogMovement.CheckAngle(
                                            grabbedRigidbody.position, 100);

                                        if (lookAhead)
                                        {
                                            dogLookAt.ResetLookAtTarget();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Once followTimerGlobal passes 5 while the dog is following, it gives up: it stops,
            // the followed item is told through DidntRecieveItem, and the follow is cleared.
            if ((dogMovement.followTimerGlobal > 5) && (dogMovement.isFollowing == true))
            {
                dogMovement.StopMoving();
                dogMovement.followTransform.GetComponent<ItemClass>().DidntRecieveItem();
                dogMovement.ClearFollowSomething();
            }
        }

        // Applies in both modes. With the shelf up and shelf input allowed, dragging the item to
        // the upper left (y above 2 and x below -0.75 at 3.75 depth) toggles the shelf.
        if (shelfSystem.shelfUp == true)
        {
            Vector3 fingerPos = InputPositionStatic(3.75f);

            if (shelfInputReady == true)
            {
                if ((fingerPos.y > 2f) && (fingerPos.x < -0.75f))
                {
                    shelfSystem.ToggleShelf();
                }
            }
        }
    }

    /// <summary>
    /// Called every frame while the finger holds on the dog. It needs dogInputReady and a dog that
    /// isn't changing emotion, jumping out of the window or going to bed, and it ignores a moving
    /// dog that is scared, very sad or hurt.
    /// </summary>
    private void InputHoldPlayer()
    {
        if (dogInputReady == true)
        {
            if (dogMovement.hasEmotionChange == false && (dogMovement.isJumpingOutWindow == false) && (dogMovement.isGoingToBed == false))
            {
                if (dogMovement.isMoving == true)
                {
                    if ((dogMovement.isScared == true) ||
                        (dogMovement.isVerySad == true) ||
                        (dogMovement.isHurt == true))
                    {
                        return;
                    }
                }

                if (startedInteractionHold == false)
                {
                    startedInteractionHold = true;
                }

                // Refreshes holdRayHit, so Update's dispatch notices when the finger leaves the
                // dog and switches to an air hold.
                holdRay = Camera.main.ScreenPointToRay(primaryInputPos);
                Physics.Raycast(holdRay, out holdRayHit, 20f, clickableMask);

                // Look point under the finger at the head's depth, 0.75 nearer the camera.
                Vector3 lookatPosOffset = InputLookAtDynamic(-0.75f);

                // The first frame resets the dog and its look target and starts the interaction;
                // later frames continue it.
                if (isInteracting == false)
                {
                    dogMovement.ResetDog();
                    dogLookAt.ResetLookAtTarget();
                    InputStartInteracting();
                }
                else
                {
                    InputIsInteracting();
                }

                // In these moods the dog looks at the finger point, unless it is hurt.
                if ((EmotionClass.currentEmotionType == EmotionClass.emotion.excited) ||
                    (EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy) ||
                    (EmotionClass.currentEmotionType == EmotionClass.emotion.neutral) ||
                    (EmotionClass.currentEmotionType == EmotionClass.emotion.tired) ||
                    (EmotionClass.currentEmotionType == EmotionClass.emotion.angry) ||
                    (EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry))
                {
                    if (dogMovement.isHurt == false)
                    {
                        dogLookAt.SetNewLookAtTarget(lookatPosOffset);
                    }
                }

                // The hearts trail starts once heartsTimer passes 0.1 and then follows the look
                // point, scaled by pressure.
                heartsTimer += Time.deltaTime;

                if ((interactionTrail == false) && (heartsTimer > 0.1f))
                {
                    interactionTrailScript.InputHearts(lookatPosOffset, primaryInputPressure);
                    interactionTrailScript.PlayParticle();
                    interactionTrail = true;
                }
                else if ((interactionTrail == true) && (heartsTimer > 0.1f))
                {
                    // Zeroing rainbowTimer means that moving back into the air waits the full 0.3
                    // before the rainbow trail returns.
                    if (rainbowTimer > 0)
                    {
                        rainbowTimer = 0;
                    }

                    interactionTrailScript.InputHearts(lookatPosOffset, primaryInputPressure);
                    InputIsInteracting();
                }
            }
        }
    }

    /// <summary>
    /// Sets the interaction flag and widens the dog's hitbox for hand interactions. If the dog is
    /// free to move, it turns toward the held item or the finger when CheckAngle is true; for a
    /// hand interaction a failed check only stops a moving dog.
    /// </summary>
    private void InputStartInteracting()
    {
        isInteracting = true;

        if (holdItemInteraction == false)
        {
            dogHitbox.height = dogHitboxInteractionHeight;
            dogHitbox.radius = dogHitboxInteractionRadius;
        }

        if ((dogInputReady == true) && (dogMoveReady == true))
        {
            if (dogMovement.isFollowing == false && (dogMovement.hasEmotionChange == false) &&
                (dogMovement.isVerySad == false) &&
                (dogMovement.isHurt == false) && (dogMovement.isJumpingOutWindow == false) &&
                (dogMovement.isScared == false) && (dogMovement.isGoingToBed == false))
            {
                if (holdItemInteraction == true)
                {
                    bool lookAhead = dogMovement.CheckAngle(
                        grabbedRigidbody.position, 90);

                    if (lookAhead)
                    {
                        dogMovement.StopMoving();
                        Vector3 temp = grabbedRigidbody.position;
                        temp.y = 0;
                        dogMovement.TurnTowards(temp);
                    }
                }
                else
                {
                    // Finger point 3.75 from the camera, with z forced to -3.75, used as the turn
                    // target.
                    Vector3 fingerPos = InputPositionStatic(3.75f);

                    bool lookAhead = dogMovement.CheckAngle(
                        fingerPos, 80);

                    if (lookAhead)
                    {
                        dogMovement.StopMoving();
                        Vector3 temp = fingerPos;
                        temp.y = 0;
                        dogMovement.TurnTowards(temp);
                    }
                    else
                    {
                        if (dogMovement.isMoving == true)
                        {
                            dogMovement.StopMoving();
                        }
                    }
                }
            }
        }
    }

    private void InputIsInteracting()
    {
        interactTime += Time.deltaTime;
        // Movement in this frame becomes the interaction strength. For example, a 25-pixel move
        // gives 10, and a still finger gives 0.
        interactAmount = primaryInputDeltaPos.magnitude;
        interactAmount = Mathf.Clamp(interactAmount, 0f, 10f);

        dogAnimation.Interacting(isInteracting, interactAmount, interactTime);

        // After a second of interaction the interaction camera turns on once; InputStopInteracting
        // turns it off.
        if ((interactTime > 1) && (cameraSystem.interactionCamera == false))
        {
            cameraSystem.ToggleInteractionCamera(true);
        }

        if (holdItemInteraction == true)
        {
            if (grabbedItemClass.thisItemType == ActivityClass.activityType.hairdryer)
            {
                dogAnimation.InteractionHairdryer();
            }

            if (grabbedItemClass.thisItemType == ActivityClass.activityType.towel)
            {
                dogAnimation.InteractionTowel();
            }

            if (grabbedItemClass.thisItemType == ActivityClass.activityType.feather)
            {
                // Reads holdItemRayHit from InputHoldingItem's ray of the same frame to tell the
                // head from the body.
                if (holdItemRayHit.collider.tag == "PlayerHead")
                {
                    dogAnimation.InteractionFeather(true);
                }
                else if (holdItemRayHit.collider.tag == "Player")
                {
                    dogAnimation.InteractionFeather(false);
                }
            }
        }
        else
        {
            // A hand interaction plays the hearts sound only after a second and while the finger
            // moves more than 1 pixel per frame. For example, interactTime 1.5 with amount 3 plays
            // at strength 3, while a still finger turns it off.
            if ((interactTime > 1) && (interactAmount > 1))
            {
                interactionTrailScript.InputHeartsSound(true, interactAmount);
            }
            else
            {
                interactionTrailScript.InputHeartsSound(false, 1);
            }

            dogAnimation.InteractionTickle();
        }
    }

    /// <summary>
    /// Ends an interaction. It zeroes the counters and switches the camera back. For a hand
    /// interaction it also restores the hitbox and idles the dog when it has no destination (a zero
    /// vector) and no blocking state.
    /// </summary>
    public void InputStopInteracting()
    {
        isInteracting = false;
        interactTime = 0;
        interactAmount = 0;
        heartsTimer = 0;
        dogAnimation.Interacting(isInteracting, interactAmount, interactTime);
        cameraSystem.ToggleInteractionCamera(false);

        if (holdItemInteraction == false)
        {
            dogHitbox.height = dogHitboxDefaultHeight;
            dogHitbox.radius = dogHitboxDefaultRadius;

            if ((dogMovement.targetDestination == new Vector3(0, 0, 0)) && (dogMovement.hasEmotionChange == false) &&
                (dogMovement.isFollowing == false) &&
                (dogMovement.isVerySad == false) && (dogMovement.isScared == false) && (dogMovement.isHurt == false) &&
                (dogMovement.isGoingToBed == false) && (dogMovement.isJumpingOutWindow == false) &&
                (dogMovement.hasStick == false))
            {
                dogEmotionalState.StartIdle();
            }
        }

        if (interactionTrail == true)
        {
            interactionTrail = false;
            interactionTrailScript.FadeOut();
            interactionTrailScript.InputHeartsSound(false, 1);
        }
    }

    /// <summary>
    /// Ends item-interaction mode. Both hitboxes go back to their defaults and the head hitbox is
    /// disabled, which InputReleaseItem checks before putting items on the head.
    /// </summary>
    public void InputResetHoldItemInteraction()
    {
        dogHitbox.radius = dogHitboxDefaultRadius;
        dogHitbox.height = dogHitboxDefaultHeight;
        dogHeadHitbox.radius = dogHeadHitboxDefaultRadius;
        dogHeadHitbox.enabled = false;
        holdItemInteraction = false;
    }

    /// <summary>
    /// Runs every frame while holding over empty space or a surface that isn't grabbed. It re-casts
    /// holdRayHit, so the dispatch switches to InputHoldPlayer when the finger reaches the dog.
    /// </summary>
    private void InputHoldAir()
    {
        if (startedInteractionHold == false)
        {
            startedInteractionHold = true;
        }

        holdRay = Camera.main.ScreenPointToRay(primaryInputPos);
        Physics.Raycast(holdRay, out holdRayHit, 20f, clickableMask);
        Vector3 positionOffsetAim = InputPositionStatic(3.75f);

        // The rainbow trail waits until rainbowTimer passes 0.3.
        rainbowTimer += Time.deltaTime;

        // Moving off the dog fades the hearts trail and turns off its sound.
        if (interactionTrail == true)
        {
            interactionTrail = false;
            interactionTrailScript.FadeOut();
            interactionTrailScript.InputHeartsSound(false, 1);
        }

        if ((rainbowTrail == false) && (rainbowTimer > 0.3f))
        {
            rainbowTrail = true;
            rainbowTrailScript.InputRainbow(positionOffsetAim, primaryInputPressure);
            rainbowTrailScript.PlayParticle();

            // On the trail's first frame, if the dog is in a good mood and has no blocking state,
            // it stops, resets and drops its look target.
            if ((EmotionClass.currentEmotionType == EmotionClass.emotion.excited) ||
                (EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy) ||
                (EmotionClass.currentEmotionType == EmotionClass.emotion.neutral))
            {
                if ((dogInputReady == true) && (dogMovement.hasEmotionChange == false) &&
                    (dogMovement.isVerySad == false) &&
                    (dogMovement.isHurt == false) && (dogMovement.isJumpingOutWindow == false) &&
                    (dogMovement.isScared == false) && (dogMovement.isGoingToBed == false) && (dogMovement.hasStick == false))
                {
                    dogMovement.StopMoving();
                    dogMovement.ResetDog();
                    dogLookAt.ResetLookAtTarget();
                }
            }
        }
        else if ((rainbowTrail == true) && (rainbowTimer > 0.3f))
        {
            if (heartsTimer > 0)
            {
                heartsTimer = 0;
            }

            rainbowTrailScript.InputRainbow(positionOffsetAim, primaryInputPressure);

            // A move of more than 20 pixels in one frame fires the special once; ResetRainbow
            // re-arms it after 3 seconds.
            if ((primaryInputDeltaPos.magnitude > 20) && (rainbowSpecial == false))
            {
                rainbowSpecial = true;
                rainbowTrailScript.InputRainbowSound();
                StartCoroutine("ResetRainbow");

                if ((EmotionClass.currentEmotionType == EmotionClass.emotion.excited) ||
                    (EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy))
                {
                    if ((dogInputReady == true) && (dogMoveReady == true) && (dogMovement.hasEmotionChange == false) &&
                        (dogMovement.isVerySad == false) &&
                        (dogMovement.isHurt == false) && (dogMovement.isJumpingOutWindow == false) &&
                        (dogMovement.isScared == false) && (dogMovement.isGoingToBed == false) && (dogMovement.hasStick == false))
                    {
                        dogAnimation.ReactionBarkRandom();
                    }
                }
                else if (EmotionClass.currentEmotionType == EmotionClass.emotion.neutral)
                {
                    // A neutral dog has its happy meter set to 1 and its sad and angry meters to
                    // 0, and the emotion system then re-evaluates.
                    if ((dogInputReady == true) && (dogMoveReady == true) && (dogMovement.hasEmotionChange == false) &&
                        (dogMovement.isVerySad == false) &&
                        (dogMovement.isHurt == false) && (dogMovement.isJumpingOutWindow == false) &&
                        (dogMovement.isScared == false) && (dogMovement.isGoingToBed == false) && (dogMovement.hasStick == false))
                    {
                        dogMovement.StopMoving();
                        EmotionSystem.happyMeter = 1;
                        EmotionSystem.sadMeter = 0;
                        EmotionSystem.angryMeter = 0;
                        dogAnimation.SetAnimatorEmotionValues();
                        emotionSystem.CheckForEmotionChange();
                    }
                }
            }
        }

        // Any interaction flag still set ends here, and the animation is told.
        if (isInteracting == true)
        {
            isInteracting = false;
            dogAnimation.Interacting(isInteracting, interactAmount, interactTime);
        }

        // In a good mood the dog watches the finger point and turns toward it on a true CheckAngle
        // at 90.
        if (dogInputReady == true)
        {
            if ((EmotionClass.currentEmotionType == EmotionClass.emotion.excited) ||
                (EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy) ||
                (EmotionClass.currentEmotionType == EmotionClass.emotion.neutral))
            {
                dogLookAt.SetNewLookAtTarget(positionOffsetAim);

                if ((dogMoveReady == true) && (dogMovement.isFollowing == false) && (dogMovement.hasEmotionChange == false) &&
                    (dogMovement.isVerySad == false) &&
                    (dogMovement.isHurt == false) &&
                    (dogMovement.isJumpingOutWindow == false) && (dogMovement.isScared == false) &&
                    (dogMovement.isGoingToBed == false) && (dogMovement.hasStick == false))
                {
                    bool lookAhead = dogMovement.CheckAngle(positionOffsetAim, 90);

                    if (lookAhead)
                    {
                        dogMovement.StopMoving();
                        Vector3 temp = positionOffsetAim;
                        temp.y = 0;
                        dogMovement.TurnTowards(temp);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts a shelf swipe. It stops the shelf's idle and hint checks, blocks further shelf input,
    /// zeroes the step, stores the finger's shelf-depth point as the reference and calls CoverDown.
    /// </summary>
    private void InputHoldShelf()
    {
        shelfSystem.shelfIdle = false;
        shelfSystem.StopShelfIdleCheck();
        shelfSystem.StopShelfHintCheck();
        shelfInputReady = false;
        shelfDirection = 0;

        prevPrimaryInputPos = InputPositionShelf();
        shelfSwipe = true;
        shelfSystem.CoverDown();
    }

    private void InputHoldingShelf()
    {
        Vector3 newPos = InputPositionShelf();


        // For example, with ShelfPosition 0.4, a previous y of 1.20 and a new y of 1.05, the step
        // is 0.15 and the position becomes 0.55; a total step past 1 or below 0 is clamped.
        shelfDirection = prevPrimaryInputPos.y - newPos.y;

        shelfPosition = Mathf.Clamp(shelfAnimator.GetFloat("ShelfPosition") + shelfDirection, 0, 1);
        // The damp time of 0.01 eases the animator parameter toward the new value over the frame.
        shelfAnimator.SetFloat("ShelfPosition", shelfPosition, 0.01f, Time.deltaTime);

        // Pushing the shelf fully to 0 and still moving that way force-releases the swipe, which
        // also disables input until the finger lifts.
        if ((shelfPosition == 0) && (shelfDirection < 0))
        {
            InputForceReleaseShelf();
        }

        // The reference is updated, so each frame measures only its own step.
        prevPrimaryInputPos = InputPositionShelf();
    }

    /// <summary>
    /// Runs while a shelf-item hold is undecided. It holds the planes still, pops an item forward
    /// once, then compares the finger against the point stored when the hold began.
    /// </summary>
    private void InputHoldingShelfItem()
    {
        holdShelfItemRay = Camera.main.ScreenPointToRay(primaryInputPos);
        Physics.Raycast(holdShelfItemRay, out holdShelfItemRayHit, 20f, clickableMask);

        shelfPlanesRigidbody.velocity = new Vector3(0, 0, 0);

        if ((holdShelfItemRayHit.collider != null) && (holdShelfItemRayHit.collider.tag == "Item"))
        {
            if (shelfItemHold == true)
            {
                shelfItemHold = false;
                shelfItemReset = true;
                shelfItemTransform = holdShelfItemRayHit.collider.gameObject.transform;
                // A world-space shift of (0.2, 0.07, -0.7) makes the chosen item stand out from
                // the shelf.
                shelfItemTransform.position += new Vector3(0.2f, 0.07f, -0.7f);
            }
        }

        Vector3 newPos = InputPositionShelf();

        // Sideways movement wins. A move of 0.06 in x grabs the item even if y moved more; only
        // while x stays within 0.05 does a y change above 0.05 start a planes swipe.
        if (Mathf.Abs(prevPrimaryInputPos.x - newPos.x) > 0.05f)
        {
            checkForShelfPlanesSwipe = false;
            shelfItemReset = false;

            // shelfItemReset is cleared first, so the grabbed item isn't snapped back on release.
            InputHoldItem();
        }
        else if (Mathf.Abs(prevPrimaryInputPos.y - newPos.y) > 0.05f)
        {
            checkForShelfPlanesSwipe = false;
            shelfItemReset = false;

            // A vertical swipe puts the item back and anchors the planes' centerOfMass at the
            // finger height stored at the hold's start.
            if (shelfItemTransform != null)
            {
                shelfItemTransform.localPosition = new Vector3(0, 0, 0);
            }

            shelfItemTransform = null;

            shelfPlanesRigidbody.centerOfMass = new Vector3(shelfPlanes.transform.position.x, prevPrimaryInputPos.y,
                shelfPlanes.transform.position.z);
            shelfPlanesSwipe = true;
        }
    }

    /// <summary>
    /// Starts a planes swipe straight from a hold on the planes. It stops the idle check, anchors
    /// the rigidbody's centerOfMass at the finger's height, zeroes the velocity and asks
    /// shelfSystem to check for a shake.
    /// </summary>
    private void InputHoldShelfPlanes()
    {
        shelfSystem.shelfIdle = false;
        shelfSystem.StopShelfIdleCheck();
        Vector3 newPos = InputPositionShelf();
        shelfPlanesRigidbody.centerOfMass = new Vector3(shelfPlanes.transform.position.x, newPos.y,
            shelfPlanes.transform.position.z);
        shelfPlanesRigidbody.velocity = new Vector3(0, 0, 0);

        shelfSystem.checkPlanesShake = true;
        shelfPlanesSwipe = true;
    }

    private void InputHoldingShelfPlanes()
    {
        Vector3 newPos = InputPositionShelf();

        // The push follows the finger's vertical gap. For example, with a stored y of 1.0 and a
        // finger at 0.9, the gap is 0.1, and VelocityChange adds 1.5 upward whatever the mass.
        float distance = shelfPlanesRigidbody.centerOfMass.y - newPos.y;

        shelfPlanesRigidbody.AddForce(0, distance * 15, 0, ForceMode.VelocityChange);


        // Stores this frame's finger height, so the next push reflects only new movement.
        Vector3 newPos2 = InputPositionShelf();
        shelfPlanesRigidbody.centerOfMass = new Vector3(shelfPlanes.transform.position.x, newPos2.y,
            shelfPlanes.transform.position.z);
    }

    /// <summary>
    /// Grabs the room object under the current hold ray and lets its RoomClass run the hold. Once
    /// grabbedRoomRigidbody is set, the hold dispatch stops and the release goes to
    /// InputReleaseRoom.
    /// </summary>
    public void InputHoldRoomObject()
    {
        grabbedRoomRigidbody = holdRayHit.collider.attachedRigidbody;
        grabbedRoomClass = grabbedRoomRigidbody.gameObject.GetComponent<RoomClass>();
        grabbedRoomClass.HoldRoomObject();
    }

    public void InputHoldingRoomObject()
    {
        grabbedRoomClass.HoldingRoomObject();
    }

    /// <summary>
    /// Handles a tap on a dog that is standing still without an activity. A very sad, hurt or
    /// scared dog is just poked. Otherwise, with dogMoveReady, a true CheckAngle at 90 toward the
    /// camera turns the dog to the camera, and a false one pokes it.
    /// </summary>
    private void InputClickPlayer()
    {
        if ((dogInputReady == true) && (dogMovement.isMoving == false) && (dogMovement.hasActivity == false))
        {
            if ((dogMovement.hasEmotionChange == false) && (dogMovement.isJumpingOutWindow == false) &&
                (dogMovement.isGoingToBed == false))
            {
                if ((dogMovement.isVerySad == false) &&
                    (dogMovement.isHurt == false) && (dogMovement.isScared == false))
                {
                    if (dogMoveReady == true)
                    {
                        bool lookAhead = dogMovement.CheckAngle(Camera.main.transform.position,
                            90);

                        if (lookAhead)
                        {
                            dogMovement.ResetDog();
                            dogLookAt.ResetLookAtTarget();
                            dogMovement.TurnTowardsCamera();
                        }
                        else
                        {
                            dogMovement.ResetDog();
                            dogLookAt.ResetLookAtTarget();
                            dogAnimation.ReactionPoke();
                        }
                    }
                }
                else
                {
                    dogMovement.ResetDog();
                    dogLookAt.ResetLookAtTarget();
                    dogAnimation.ReactionPoke();
                }
            }
        }
    }

    /// <summary>
    /// Shelf items get OnShelfClick only while shelf input is allowed; other items are activated.
    /// </summary>
    private void InputClickItem()
    {
        if (startRayHit.collider.GetComponent<ItemClass>().onShelf == true)
        {
            if (shelfInputReady == true)
            {
                startRayHit.collider.GetComponent<ItemClass>().OnShelfClick();
            }
        }
        else
        {
            startRayHit.collider.GetComponent<ItemClass>().ActivateItem(true);
        }
    }

    private void InputClickFloor()
    {
        if ((dogInputReady == true) &&
            (dogMovement.isGoingToBed == false) && (dogMovement.isJumpingOutWindow == false))
        {
            // A very sad, scared or hurt dog refuses a floor tap only while standing; no walk and
            // no floor effect follow.
            if ((dogMovement.isVerySad == true) || (dogMovement.isScared == true) || (dogMovement.isHurt == true))
            {
                if (dogMovement.isMoving == false)
                {
                    dogAnimation.ReactionRefuse();
                }
            }
            else
            {
                // In good moods a tap sends the dog toward the point, after dropping its current
                // reaction and looking at the point.
                if ((EmotionClass.currentEmotionType == EmotionClass.emotion.excited) ||
                    (EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy) ||
                    (EmotionClass.currentEmotionType == EmotionClass.emotion.neutral) ||
                    (EmotionClass.currentEmotionType == EmotionClass.emotion.tired))
                {
                    dogMovement.ResetDog();
                    dogLookAt.ResetLookAtTarget();

                    if (dogMovement.isReacting == true)
                    {
                        dogAnimation.CancelReaction();
                    }

                    dogLookAt.SetNewLookAtTargetFloor(startRayHit.point);

                    float angle = dogMovement.CheckExactAngle(startRayHit.point);
                    float distance = Vector3.Distance(dog.transform.position, startRayHit.point);

                    // A point very close by doesn't make the dog walk. For example, a tap 0.2 away
                    // at 90 degrees only idles, while the same distance at 30 degrees walks;
                    // anything under 0.1 away idles.
                    if ((distance < 0.3f) && (angle > 70 || angle < -70))
                    {
                        dogEmotionalState.StartIdle();
                    }
                    else
                    {
                        if (distance < 0.1f)
                        {
                            dogEmotionalState.StartIdle();
                        }
                        else
                        {
                            dogMovement.hasActivity = false;
                            dogMovement.NewDestination(startRayHit.point);
                        }
                    }
                }
                else if ((EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry) ||
                         (EmotionClass.currentEmotionType == EmotionClass.emotion.sad) ||
                         (EmotionClass.currentEmotionType == EmotionClass.emotion.angry))
                {
                    if (dogMovement.isMoving == false && (dogMovement.hasActivity == false))
                    {
                        dogAnimation.ReactionRefuse();
                    }
                }

                // The floor effect spawns for every mood this branch reaches.
                EffectClickFloor(startRayHit.point);
            }
        }
    }

    private void InputClickRoom()
    {
        // The tapped Room or RoomPhysics object needs a RoomClass component.
        startRayHit.collider.GetComponent<RoomClass>().ActivateObject(true);
    }

    private void InputClickShelf()
    {
        shelfSystem.ToggleShelf();
        EffectClickActivate();
    }

    /// <summary>
    /// Ends an item grab. In interaction mode it first tries to put the item on the dog and then
    /// ends the interaction. A pillow over an object named Bed is placed. Finally the item returns
    /// to the shelf or is released, the grab fields are cleared and a free dog idles.
    /// </summary>
    private void InputReleaseItem()
    {
        if (holdItemInteraction == true)
        {
            // Nothing is put on while the dog already wears a helmet or hat.
            if ((dogInputReady == true) && (dogMovement.hasHelmet == false) && (dogMovement.hasHat == false))
            {
                if (grabbedItemClass.thisItemType == ActivityClass.activityType.bandaid)
                {
                    holdItemRay = Camera.main.ScreenPointToRay(primaryInputPos);
                    // The put-on ray reaches 10 units, half the range of the hold rays.
                    Physics.Raycast(holdItemRay, out holdItemRayHit, 10f, clickableMask);

                    if (holdItemRayHit.collider != null)
                    {
                        if (holdItemRayHit.collider.tag == "Player")
                        {
                            grabbedItemClass.PutOn(true);
                        }

                        // The head counts as a target only while its hitbox is enabled.
                        if ((dogHeadHitbox.enabled == true) && (dogInputReady == true))
                        {
                            if (holdItemRayHit.collider.tag == "PlayerHead")
                            {
                                grabbedItemClass.PutOn(true);
                            }
                        }
                    }
                }

                if (grabbedItemClass.thisItemType == ActivityClass.activityType.helmet ||
                    grabbedItemClass.thisItemType == ActivityClass.activityType.piratehat)
                {
                    // Helmet and pirate hat are put on only when canBePluggedIn is set.
                    if (grabbedItemClass.canBePluggedIn == true)
                    {
                        holdItemRay = Camera.main.ScreenPointToRay(primaryInputPos);
                        Physics.Raycast(holdItemRay, out holdItemRayHit, 10f, clickableMask);

                        if (holdItemRayHit.collider != null)
                        {
                            if (holdItemRayHit.collider.tag == "Player")
                            {
                                grabbedItemClass.PutOn(true);
                            }

                            if ((dogHeadHitbox.enabled == true) && (dogInputReady == true))
                            {
                                if (holdItemRayHit.collider.tag == "PlayerHead")
                                {
                                    grabbedItemClass.PutOn(true);
                                }
                            }
                        }
                    }
                }
            }

            if (isInteracting == true)
            {
                InputStopInteracting();
            }

            InputResetHoldItemInteraction();
        }

        if (grabbedItemClass.thisItemType == ActivityClass.activityType.pillow)
        {
            holdItemRay = Camera.main.ScreenPointToRay(primaryInputPos);
            Physics.Raycast(holdItemRay, out holdItemRayHit, 20f, clickableMask);

            // The pillow check matches the object's name, not its tag.
            if ((holdItemRayHit.collider != null) && (holdItemRayHit.collider.name == "Bed"))
            {
                grabbedItemClass.PlacePillowInBed();
            }
        }

        //check for return to shelf
        shelfReturnRay = Camera.main.ScreenPointToRay(primaryInputPos);

        // Releasing over the ShelfReturn layer sends the item back only while the shelf isn't up.
        // A pillow can get both PlacePillowInBed and one of these calls.
        if ((Physics.Raycast(shelfReturnRay, out shelfReturnRayHit, 20f, shelfReturnMask)) &&
            (shelfSystem.shelfUp == false))
        {
            grabbedItemClass.ReturnToShelf();
        }
        else
        {
            grabbedItemClass.ReleaseItem();
        }

        effectItemTrail.SetActive(false);

        // Clearing these ends InputHold's item step and lets the next touch dispatch a new hold.
        grabbedRigidbody = null;
        grabbedItemClass = null;

        if (dogMovement.hasEmotionChange == false && (dogMovement.hasActivity == false) && (dogMovement.hasRoomActivity == false) &&
            (dogMovement.isGoingToBed == false) && (dogMovement.isGoingToBed == false) &&
            (dogMovement.isJumpingOutWindow == false) && (dogMovement.hasStick == false))
        {
            dogEmotionalState.StartIdle();
        }
    }

    /// <summary>
    /// Ends a hold on the dog: it clears the interaction flag and lets DogLookAt choose its target
    /// again.
    /// </summary>
    private void InputReleasePlayer()
    {
        startedInteractionHold = false;

        if (isInteracting == true)
        {
            isInteracting = false;
            dogAnimation.Interacting(isInteracting, interactAmount, interactTime);
        }

        dogLookAt.UpdateDogLooking();
    }

    /// <summary>
    /// Ends an air hold. The dog idles only when no interaction was running and it may move.
    /// </summary>
    private void InputReleaseAir()
    {
        startedInteractionHold = false;

        if (isInteracting == true)
        {
            isInteracting = false;
            dogAnimation.Interacting(isInteracting, interactAmount, interactTime);
        }
        else
        {
            if (dogMoveReady == true)
            {
                dogEmotionalState.StartIdle();
            }
        }

        dogLookAt.UpdateDogLooking();
    }

    /// <summary>
    /// Hands the release to RoomClass and clears both room fields.
    /// </summary>
    private void InputReleaseRoom()
    {
        if (grabbedRoomRigidbody != null)
        {
            grabbedRoomClass.ReleaseRoomObject();
            grabbedRoomClass = null;
            grabbedRoomRigidbody = null;
        }
    }

    private void InputReleaseShelf()
    {
        shelfSwipe = false;

        // The last frame's step decides. A positive step goes up; a zero or negative step goes up
        // when the shelf isn't up and down otherwise. For example, a finger rising from 1.05 to
        // 1.10 gives -0.05, which with the shelf up triggers ShelfGoDown.
        if (shelfDirection > 0)
        {
            shelfAnimator.SetTrigger("ShelfGoUp");
        }
        else if ((shelfDirection <= 0) && (shelfSystem.shelfUp == false))
        {
            shelfAnimator.SetTrigger("ShelfGoUp");
        }
        else if (shelfDirection < 0)
        {
            shelfAnimator.SetTrigger("ShelfGoDown");
        }
        else
        {
            shelfAnimator.SetTrigger("ShelfGoDown");
        }
    }

    /// <summary>
    /// Ends a planes swipe: it asks shelfSystem for another shake check and restarts its idle
    /// check.
    /// </summary>
    private void InputReleaseShelfPlanes()
    {
        shelfPlanesSwipe = false;

        shelfSystem.checkPlanesShake = true;
        shelfSystem.StartShelfIdleCheck();
    }

    /// <summary>
    /// Lets other components drop a held item mid-touch and disables input until the finger lifts.
    /// Unlike InputReleaseItem, it doesn't call ReleaseItem or ReturnToShelf; it resets the
    /// activity when resetOnRelease asks, hides the trail and turns gravity back on.
    /// </summary>
    public void InputForceReleaseItem()
    {
        inputReady = false;
        inputReadyForced = true;

        if (holdItemInteraction == true)
        {
            if (isInteracting == true)
            {
                InputStopInteracting();
            }

            InputResetHoldItemInteraction();
        }

        if (grabbedSpringJoint)
        {
            // Destroys the SpringJoint component found on the joint's GameObject.
            Destroy(grabbedSpringJoint.gameObject.GetComponent<SpringJoint>());
        }

        if (grabbedRigidbody != null)
        {
            if (grabbedItemClass.resetOnRelease == true)
            {
                gameSystem.ResetCurrentActivity(grabbedRigidbody.gameObject);
            }

            effectItemTrail.SetActive(false);

            grabbedRigidbody.useGravity = true;
            grabbedRigidbody = null;
            grabbedItemClass = null;
        }
    }

    /// <summary>
    /// Drops a held room object through RoomClass and disables input until the finger lifts.
    /// </summary>
    public void InputForceReleaseRoom()
    {
        inputReady = false;
        inputReadyForced = true;

        if (grabbedRoomRigidbody != null)
        {
            grabbedRoomClass.ReleaseRoomObject();
            grabbedRoomClass = null;
            grabbedRoomRigidbody = null;
        }
    }

    /// <summary>
    /// Ends a shelf swipe at once, sending the shelf down if it is up and up otherwise, and
    /// disables input until the finger lifts.
    /// </summary>
    public void InputForceReleaseShelf()
    {
        inputReady = false;
        inputReadyForced = true;
        shelfSwipe = false;

        if (shelfSystem.shelfUp == true)
        {
            shelfAnimator.SetTrigger("ShelfGoDown");
        }
        else
        {
            shelfAnimator.SetTrigger("ShelfGoUp");
        }
    }

    /// <summary>
    /// Ends a dog hold from outside and disables input until the finger lifts.
    /// </summary>
    public void InputForceReleasePlayer()
    {
        startedInteractionHold = false;
        inputReady = false;
        inputReadyForced = true;

        dogLookAt.UpdateDogLooking();
    }

    //positions with offsets
    private Vector3 InputLookAtDynamic(float offset)
    {
        // Finger point at a depth of the head's z distance from the camera plus the offset. For
        // example, with the camera at z -5, the head at z 0 and an offset of -0.75, the depth is
        // 4.25.
        Vector3 screenPos = this.primaryInputPos;
        screenPos.z = (dogHead.position - Camera.main.transform.position).z + offset;
        return Camera.main.ScreenToWorldPoint(screenPos);
    }

    /// <summary>
    /// Finger point at a fixed distance from the camera, with its z then replaced by minus the
    /// offset; with 3.75 the result has z -3.75.
    /// </summary>
    private Vector3 InputPositionStatic(float offset)
    {
        Vector3 screenPos = this.primaryInputPos;
        screenPos.z = offset;
        Vector3 worldPos = Camera.main.ScreenToWorldPoint(screenPos);
        return new Vector3(worldPos.x, worldPos.y, offset * -1);
    }

    /// <summary>
    /// Finger point at the dog's z distance from the camera plus the offset; -1 puts it one unit
    /// nearer the camera than the dog.
    /// </summary>
    private Vector3 InputPositionDynamic(float offset)
    {
        Vector3 screenPos = this.primaryInputPos;
        screenPos.z = (dog.transform.position - Camera.main.transform.position).z + offset;
        return Camera.main.ScreenToWorldPoint(screenPos);
    }

    /// <summary>
    /// Fixed depth of -2.8 used by every shelf and shelf-plane gesture, so their stored and current
    /// points are comparable.
    /// </summary>
    private Vector3 InputPositionShelf()
    {
        Vector3 screenPos = this.primaryInputPos;
        screenPos.z = -2.8f;
        return Camera.main.ScreenToWorldPoint(screenPos);
    }

    //effects
    public void EffectClickFloor(Vector3 pos)
    {
        // Lifted 0.05 above the hit and turned -90 degrees about x before spawning.
        pos += new Vector3(0, 0.05f, 0);
        Quaternion newQuart = Quaternion.identity;
        newQuart.eulerAngles = new Vector3(-90, 0, 0);
        Instantiate(effectClickFloor, pos, newQuart);
    }

    public void EffectClickActivate()
    {
        // Spawns the activate effect at the finger, 3.75 from the camera.
        Vector2 screenPos = this.primaryInputPos;
        Vector3 worldPos = Camera.main.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 3.75f));
        Instantiate(effectClickActivate, worldPos, Quaternion.identity);
    }

    public void EffectStartHold()
    {
        soundSystem.PlayInputHoldSound();
    }

    public void EffectTouchTest(Vector3 position)
    {
        // Same as EffectClickActivate but for a given screen position; only its x and y are used.
        Vector2 screenPos = position;
        Vector3 worldPos = Camera.main.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 3.75f));
        Instantiate(effectClickActivate, worldPos, Quaternion.identity);
    }

    public void HeartsExplosion()
    {
        // Skips a second burst while one is playing, so repeated calls don't restart it or repeat
        // the success sound.
        if (effectHeartsExplosion.isPlaying == false)
        {
            effectHeartsExplosion.Play();
            soundSystem.PlaySuccessSound();
        }
    }

    //ienumerators
    private IEnumerator ResetRainbow()
    {
        // Started by name from InputHoldAir, so renaming this method means updating that string
        // too.
        yield return new WaitForSeconds(3);
        rainbowSpecial = false;
    }

    /// <summary>
    /// Maps pressure in minPossible..5 onto myPressureMin..myPressureMax. Example: min 1 at
    /// pressure 3 gives total 2, so the result is the halfway point. At or below the minimum it
    /// returns myPressureMin.
    /// </summary>
    public float MyInputPressure(float minPossible, float myPressureMin, float myPressureMax)
    {
        if (primaryInputPressure > minPossible)
        {
            // A second example: with minPossible 1 and pressure 5, total is 4 / 4 = 1, so the
            // result is myPressureMax. Because Update clamps pressure to 5, the result stays
            // within the two bounds.
            float total = (5 - minPossible) / (primaryInputPressure - minPossible);
            float pressureResult = ((myPressureMax - myPressureMin) / total) + myPressureMin;

            return pressureResult;
        }
        else
        {
            return myPressureMin;
        }
    }
}
