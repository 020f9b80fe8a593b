/*
 * Drives the dog's item and room-object play sequences from the Animator. Each callback checks the
 * current state's name or tag and runs the matching step. Entering a state usually blocks dog
 * input, captures gameSystem.currentActivity as activatedGameObject with its ItemClass, RoomClass
 * or Rigidbody, and arms one-shot bool flags. OnStateUpdate fires each armed action once, when
 * normalizedTime passes a threshold, and also turns the dog toward its target. OnStateExit reports
 * the activity finished or reset, restores input and clears the cached references, while
 * OnStateMove applies root motion by hand. Several states read references cached by an earlier
 * state's entry, so the Animator has to pass through them in sequence.
 */
using UnityEngine;

public class PlayWithItemsBehaviour : StateMachineBehaviour
{
    GameObject gameController;
    GameSystem gameSystem;
    InputSystem inputSystem;
    GameObject gameCamera;
    CameraSystem cameraSystem;
    /// <summary>
    /// The object of the current activity. It is taken from gameSystem.currentActivity on entry and
    /// set back to null by the exit step that ends the activity. Later states of a sequence, such
    /// as PlayFootballHead or PlayPropellerLoop, read it without fetching it again.
    /// </summary>
    GameObject activatedGameObject;
    ItemClass itemClass;
    RoomClass roomClass;
    Rigidbody itemRigidbody;
    GameObject emotionController;
    EmotionSystem emotionSystem;
    GameObject dog;
    UnityEngine.AI.NavMeshAgent dogNav;
    DogMovement dogMovement;
    DogAnimation dogAnimation;
    DogLookAt dogLookAt;
    DogEffects dogEffects;
    /// <summary>
    /// Targets for an eaten item: it is moved to the mouth marker first and then to the throat
    /// marker.
    /// </summary>
    Transform dogfoodMouth;
    Transform dogFoodThroat;
    GameObject bed;
    RoomClass bedClass;
    Transform sleepAim;
    /// <summary>
    /// The dog is teleported to windowJumpInPosition when PlayWindowJumpOut ends. While jumping in
    /// or out, it is turned toward the opposite marker.
    /// </summary>
    Transform windowJumpOutPosition;
    Transform windowJumpInPosition;
    /// <summary>
    /// Seconds spent in PlayWindowOutside, reset to zero when PlayWindowJumpOut is entered. Past 1
    /// second the item comes back, and past outsideTime (2 seconds) the jump back in is requested.
    /// </summary>
    float outsideTimer;
    float outsideTime = 2f;
    /// <summary>
    /// These bools are one-shot latches. Each is set on entry or by an earlier step, checked in
    /// OnStateUpdate once normalizedTime passes a threshold, and cleared as its action fires. That
    /// way each action runs once per pass, even though OnStateUpdate runs every frame.
    /// </summary>
    bool drinkWater;
    bool isWet;
    bool footballAddForce;
    bool throwBackStick;
    /// <summary>
    /// Timing for moving an eaten item: the distance covered is (Time.time - travelTime) *
    /// travelSpeed, and dividing it by travelDistance gives the Lerp fraction.
    /// </summary>
    float travelTime;
    float travelDistance;
    float travelSpeed;
    /// <summary>
    /// Also marks the eating phase: it is true while the item heads to the mouth, and false once
    /// ToggleMouth has been called and the item moves to the throat.
    /// </summary>
    bool toggleMouth;
    bool itemAnimation;
    bool throwAway;
    bool throwBack;
    bool startMorning;
    bool bedHug;
    bool dropHat;

    /// <summary>
    /// Resolves every scene reference once, by tag or by object name. If a tagged or named object
    /// is absent, the chained GetComponent or .transform call throws. The scene therefore needs the
    /// GameController, GameCamera, EmotionController and Player tags and each named marker object.
    /// </summary>
    private void Awake()
    {
        gameController = GameObject.FindGameObjectWithTag("GameController");
        gameSystem = gameController.GetComponent<GameSystem>();
        inputSystem = gameController.GetComponent<InputSystem>();
        gameCamera = GameObject.FindGameObjectWithTag("GameCamera");
        cameraSystem = gameCamera.GetComponent<CameraSystem>();
        emotionController = GameObject.FindGameObjectWithTag("EmotionController");
        emotionSystem = emotionController.GetComponent<EmotionSystem>();
        dog = GameObject.FindGameObjectWithTag("Player");
        dogNav = dog.GetComponent<UnityEngine.AI.NavMeshAgent>();
        dogMovement = dog.GetComponent<DogMovement>();
        dogAnimation = dog.GetComponent<DogAnimation>();
        dogLookAt = dog.GetComponent<DogLookAt>();
        dogEffects = dog.GetComponent<DogEffects>();
        dogfoodMouth = GameObject.Find("FoodMouthPosition").transform;
        dogFoodThroat = GameObject.Find("FoodThroatPosition").transform;
        bed = GameObject.Find("Bed");
        bedClass = bed.GetComponent<RoomClass>();
        sleepAim = GameObject.Find("SleepAim").transform;
        windowJumpOutPosition = GameObject.Find("WindowJumpOut").transform;
        windowJumpInPosition = GameObject.Find("WindowJumpIn").transform;
    }

    /// <summary>
    /// Runs once as the Animator enters a state. Several blocks can match the same state
    /// (PlayBedEnd has two), and every matching block runs, top to bottom.
    /// </summary>
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Starting the bed sequence arms startMorning, which PlayBedSleeping consumes near the end
        // of its clip.
        if (stateInfo.IsName("PlayBedStart"))
        {
            gameSystem.StartSleeping();
            startMorning = true;
        }

        if (stateInfo.IsName("PlayBedEnd"))
        {
            cameraSystem.ToggleBedCamera();
        }

        // BedHug is called both on entering PlayBedSleeping and on entering PlayBedEnd.
        if (stateInfo.IsName("PlayBedSleeping"))
        {
            bedClass.BedHug();
            dogEffects.DogSnoreParticle();
        }

        // Second PlayBedEnd block; it runs on the same entry, after the camera toggle above.
        if (stateInfo.IsName("PlayBedEnd"))
        {
            emotionSystem.currentEmotion.ChangeToExcited();
            bedClass.BedHug();
        }

        if (stateInfo.IsName("PlayDrinkWater"))
        {
            // Blocking both dog input flags keeps the player from steering the dog while it
            // drinks. Both are restored in the PlayDrinkWater exit step.
            inputSystem.dogInputReady = false;
            inputSystem.dogMoveReady = false;
            activatedGameObject = gameSystem.currentActivity;
            roomClass = activatedGameObject.GetComponent<RoomClass>();
            // Arms the single DrinkWater call at the middle of the clip.
            drinkWater = true;
        }

        if (stateInfo.IsName("PlayEatInAir"))
        {
            inputSystem.dogInputReady = false;
            inputSystem.dogMoveReady = false;
            activatedGameObject = gameSystem.currentActivity;
            // Moving the item to layer 0 (Unity's Default layer) replaces whatever layer it had
            // before being picked.
            activatedGameObject.layer = 0;
            itemClass = activatedGameObject.GetComponent<ItemClass>();
            toggleMouth = true;
            // The mouth approach starts at speed 1. travelDistance is measured now, from the
            // item's position at entry to the mouth marker, so the update fraction is relative to
            // this starting gap.
            travelSpeed = 1f;
            travelTime = Time.time;
            travelDistance = Vector3.Distance(activatedGameObject.transform.position, dogfoodMouth.position);
        }

        // Both floor variants share this setup; only their update thresholds differ.
        if (stateInfo.IsName("PlayEatOnFloorA") || stateInfo.IsName("PlayEatOnFloorB"))
        {
            inputSystem.dogInputReady = false;
            inputSystem.dogMoveReady = false;
            activatedGameObject = gameSystem.currentActivity;
            activatedGameObject.layer = 0;
            itemClass = activatedGameObject.GetComponent<ItemClass>();
            toggleMouth = true;
        }

        if (stateInfo.IsName("PlayFootballStart"))
        {
            inputSystem.dogInputReady = false;
            inputSystem.dogMoveReady = false;
            activatedGameObject = gameSystem.currentActivity;
            activatedGameObject.layer = 0;
            itemClass = activatedGameObject.GetComponent<ItemClass>();
            itemRigidbody = activatedGameObject.GetComponent<Rigidbody>();
            // Physics is enabled on entry. footballAddForce arms the single AddForceToItem call
            // made during the PlayFootball state.
            itemClass.ActivatePhysics();
            footballAddForce = true;
        }

        if (stateInfo.IsName("PlayFootballHeadStart"))
        {
            dogMovement.StopMoving();
            inputSystem.dogInputReady = false;
            inputSystem.dogMoveReady = false;
            activatedGameObject = gameSystem.currentActivity;
            activatedGameObject.layer = 0;
            itemClass = activatedGameObject.GetComponent<ItemClass>();
            itemRigidbody = activatedGameObject.GetComponent<Rigidbody>();
            // The dog is stopped and canHitDog is cleared on the ball before the header.
            itemClass.canHitDog = false;
            footballAddForce = true;
        }

        // Uses activatedGameObject and itemRigidbody cached by PlayFootballHeadStart's entry. The
        // ball is pushed horizontally from the dog toward it, scaled by 20, plus a fixed upward
        // 30. For example, a ball 0.5 units straight ahead gets (0, 30, 10) in total. A worn hat
        // is armed to drop at 40% of the clip.
        if (stateInfo.IsName("PlayFootballHead"))
        {
            if (dogMovement.hasHat)
            {
                dropHat = true;
            }
            Vector3 direction = activatedGameObject.transform.position - dog.transform.position;
            direction.y = 0f;
            itemRigidbody.AddForce(direction * 20);
            itemRigidbody.AddForce(0, 30f, 0);
        }

        // Shared entry for the three trash states. toggleMouth arms the pick-up, itemAnimation
        // arms the squeaky toy's animation and particles, and the item leaves the look-at list
        // right away.
        if (stateInfo.IsName("PlayFootballTrash") || stateInfo.IsName("PlayPillowTrash") || stateInfo.IsName("PlaySqueakyToyTrash"))
        {
            inputSystem.dogInputReady = false;
            inputSystem.dogMoveReady = false;
            activatedGameObject = gameSystem.currentActivity;
            activatedGameObject.layer = 0;
            itemClass = activatedGameObject.GetComponent<ItemClass>();
            itemRigidbody = activatedGameObject.GetComponent<Rigidbody>();
            toggleMouth = true;
            itemAnimation = true;
            itemClass.RemoveFromLookAtList();
        }

        if (stateInfo.IsName("PlayCushion"))
        {
            inputSystem.dogInputReady = false;
            inputSystem.dogMoveReady = false;
            activatedGameObject = gameSystem.currentActivity;
            activatedGameObject.layer = 0;
            itemClass = activatedGameObject.GetComponent<ItemClass>();
            itemRigidbody = activatedGameObject.GetComponent<Rigidbody>();
            itemAnimation = true;
            // itemAnimation defers the cushion's animation to 23% of the clip, and throwAway arms
            // the throw at 55%.
            throwAway = true;
        }

        if (stateInfo.IsName("PlayPillow"))
        {
            inputSystem.dogInputReady = false;
            inputSystem.dogMoveReady = false;
            activatedGameObject = gameSystem.currentActivity;
            activatedGameObject.layer = 0;
            itemClass = activatedGameObject.GetComponent<ItemClass>();
            itemRigidbody = activatedGameObject.GetComponent<Rigidbody>();
            // The pillow plays its item animation at once on entry instead of at the 23% mark used
            // by PlayCushion; itemAnimation is not set here, only the throw is armed.
            itemClass.PlayItemAnimation();
            throwAway = true;
        }

        // Input stays enabled here, unlike the other play states.
        if (stateInfo.IsName("PlayPropellerStart"))
        {
            activatedGameObject = gameSystem.currentActivity;
            roomClass = activatedGameObject.GetComponent<RoomClass>();
            animator.SetBool("PlayPropellerIsOn", true);
            // dropHat and isWet are reset before being read from the dog, so values from an
            // earlier pass do not carry over. isWet is used when PlayPropellerLoop exits, and
            // dropHat is used at 75% of this clip.
            dropHat = false;
            isWet = false;
            if (dogMovement.isWet)
            {
                isWet = true;
            }
            if (dogMovement.hasHelmet)
            {
                dogMovement.helmetClass.PlayItemAnimation();
            }
            if (dogMovement.hasHat)
            {
                dropHat = true;
            }
        }

        if (stateInfo.IsName("PlayStickStart"))
        {
            inputSystem.dogInputReady = false;
            inputSystem.dogMoveReady = false;
            activatedGameObject = gameSystem.currentActivity;
            activatedGameObject.layer = 0;
            itemClass = activatedGameObject.GetComponent<ItemClass>();
            itemRigidbody = activatedGameObject.GetComponent<Rigidbody>();
            toggleMouth = true;
        }

        // Matched by tag, so any state carrying ReturnStick arms the single ThrowBack call.
        if (stateInfo.IsTag("ReturnStick"))
        {
            inputSystem.dogInputReady = false;
            inputSystem.dogMoveReady = false;
            throwBackStick = true;
        }

        if (stateInfo.IsName("PlayWindowJumpOut"))
        {
            // All input is blocked, including the general inputReady flag, and the NavMeshAgent is
            // disabled while the dog is moved outside. PlayWindowJumpIn's exit restores all of
            // them and toggles the window camera back.
            inputSystem.inputReady = false;
            inputSystem.dogInputReady = false;
            inputSystem.dogMoveReady = false;
            cameraSystem.ToggleWindowCamera();
            activatedGameObject = gameSystem.currentActivity;
            activatedGameObject.layer = 0;
            itemClass = activatedGameObject.GetComponent<ItemClass>();
            itemRigidbody = activatedGameObject.GetComponent<Rigidbody>();
            // The item is placed at a fixed world position with identity rotation before it is
            // returned from outside.
            itemRigidbody.transform.position = new Vector3(4f, 1.2f, 0f);
            itemRigidbody.transform.rotation = Quaternion.identity;
            dogNav.enabled = false;
            // outsideTimer restarts at zero on every jump out, and throwBack arms one return of
            // the item.
            outsideTimer = 0f;
            throwBack = true;
        }
    }

    /// <summary>
    /// Runs every frame while a state is active. In the repeated turning blocks, the target's y is
    /// flattened so the dog turns only around the vertical axis. Lerp by 8 * deltaTime closes about
    /// 13% of the remaining angle per frame at 60 fps (8 / 60).
    /// </summary>
    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Turns toward sleepAim only in the first 20% of the clip; after that, OnStateMove takes
        // the rotation from root motion.
        if (stateInfo.IsName("PlayBedStart") && stateInfo.normalizedTime < 0.2f)
        {
            Vector3 target = sleepAim.position - dog.transform.position;
            target.y = 0f;
            Quaternion lookRotation = Quaternion.LookRotation(target, dog.transform.up);
            dog.transform.rotation = Quaternion.Lerp(dog.transform.rotation, lookRotation, 8f * Time.deltaTime);
        }

        // startMorning makes StartMorning fire once. Without it, the call would repeat, since
        // normalizedTime stays above 0.9 for many frames and keeps growing past 1 if the state
        // loops.
        if (stateInfo.IsName("PlayBedSleeping") && stateInfo.normalizedTime > 0.9f)
        {
            if (startMorning)
            {
                dogEffects.DogSnoreParticle();
                gameSystem.StartMorning();
                startMorning = false;
            }
        }

        // Facing is corrected every frame for the whole clip, but the drink happens once, when
        // normalizedTime first passes 0.5.
        if (stateInfo.IsName("PlayDrinkWater"))
        {
            Vector3 target = activatedGameObject.transform.position - dog.transform.position;
            target.y = 0f;
            Quaternion lookRotation = Quaternion.LookRotation(target, dog.transform.up);
            dog.transform.rotation = Quaternion.Lerp(dog.transform.rotation, lookRotation, 8f * Time.deltaTime);

            if (stateInfo.normalizedTime > 0.5f)
            {
                if (drinkWater)
                {
                    drinkWater = false;
                    roomClass.DrinkWater();
                }
            }
        }

        // Three phases keyed on normalizedTime: the approach to the mouth after 5%, the handover
        // at 25%, and the move to the throat after 35%. Between 25% and 35% the item stays where
        // the handover left it.
        if (stateInfo.IsName("PlayEatInAir"))
        {
            if (stateInfo.normalizedTime < 0.1f)
            {
                Vector3 target = activatedGameObject.transform.position - dog.transform.position;
                target.y = 0f;
                Quaternion lookRotation = Quaternion.LookRotation(target, dog.transform.up);
                dog.transform.rotation = Quaternion.Lerp(dog.transform.rotation, lookRotation, 8f * Time.deltaTime);
            }

            if (stateInfo.normalizedTime > 0.05f)
            {
                if (toggleMouth)
                {
                    // travelSpeed grows by 0.2 per frame, so the approach speeds up with the frame
                    // count. For example, after 10 frames and 0.2 s the speed is 3 and distCovered
                    // is 0.6, which gives a fraction of 0.5 for a travelDistance of 1.2. Lerp
                    // clamps the fraction at 1, and because each frame lerps from the current
                    // position, the item closes in faster than linearly.
                    travelSpeed += 0.2f;
                    float distCovered = (Time.time - travelTime) * travelSpeed;
                    float fractionOfJourney = distCovered / travelDistance;
                    activatedGameObject.transform.position = Vector3.Lerp(activatedGameObject.transform.position, dogfoodMouth.position, fractionOfJourney);
                    activatedGameObject.transform.rotation = Quaternion.Lerp(activatedGameObject.transform.rotation, dogfoodMouth.rotation, fractionOfJourney);
                }
            }

            if (stateInfo.normalizedTime > 0.25f)
            {
                if (toggleMouth)
                {
                    // Handover: the flag flips so this runs once. The travel values then restart
                    // from zero speed and the item's current gap to the throat.
                    toggleMouth = false;
                    itemClass.ToggleMouth();
                    travelSpeed = 0f;
                    travelTime = Time.time;
                    travelDistance = Vector3.Distance(activatedGameObject.transform.position, dogFoodThroat.position);
                }
            }

            if (stateInfo.normalizedTime > 0.35f)
            {
                if (!toggleMouth)
                {
                    // The throat motion speeds up much more slowly, by 0.01 per frame. Its
                    // rotation eases by a fixed 20% per frame instead of using the fraction.
                    travelSpeed += 0.01f;
                    float distCovered = (Time.time - travelTime) * travelSpeed;
                    float fractionOfJourney = distCovered / travelDistance;
                    activatedGameObject.transform.position = Vector3.Lerp(activatedGameObject.transform.position, dogFoodThroat.position, fractionOfJourney);
                    activatedGameObject.transform.rotation = Quaternion.Lerp(activatedGameObject.transform.rotation, dogFoodThroat.rotation, 0.2f);
                }
            }
        }

        // Same handover and throat motion as PlayEatInAir, but without the mouth approach. The dog
        // faces the food until 19%, ToggleMouth runs once past 19%, and the item moves to the
        // throat after 30%.
        if (stateInfo.IsName("PlayEatOnFloorA"))
        {
            if (stateInfo.normalizedTime < 0.19f)
            {
                Vector3 target = activatedGameObject.transform.position - dog.transform.position;
                target.y = 0f;
                Quaternion lookRotation = Quaternion.LookRotation(target, dog.transform.up);
                dog.transform.rotation = Quaternion.Lerp(dog.transform.rotation, lookRotation, 8f * Time.deltaTime);
            }

            if (stateInfo.normalizedTime > 0.19f)
            {
                if (toggleMouth)
                {
                    toggleMouth = false;
                    itemClass.ToggleMouth();
                    travelSpeed = 0f;
                    travelTime = Time.time;
                    travelDistance = Vector3.Distance(activatedGameObject.transform.position, dogFoodThroat.position);
                }
            }

            if (stateInfo.normalizedTime > 0.3f)
            {
                if (!toggleMouth)
                {
                    travelSpeed += 0.01f;
                    float distCovered = (Time.time - travelTime) * travelSpeed;
                    float fractionOfJourney = distCovered / travelDistance;
                    activatedGameObject.transform.position = Vector3.Lerp(activatedGameObject.transform.position, dogFoodThroat.position, fractionOfJourney);
                    activatedGameObject.transform.rotation = Quaternion.Lerp(activatedGameObject.transform.rotation, dogFoodThroat.rotation, 0.2f);
                }
            }
        }

        // Same sequence as PlayEatOnFloorA, with the handover at 15% and the throat motion after
        // 55%.
        if (stateInfo.IsName("PlayEatOnFloorB"))
        {
            if (stateInfo.normalizedTime < 0.15f)
            {
                Vector3 target = activatedGameObject.transform.position - dog.transform.position;
                target.y = 0f;
                Quaternion lookRotation = Quaternion.LookRotation(target, dog.transform.up);
                dog.transform.rotation = Quaternion.Lerp(dog.transform.rotation, lookRotation, 8f * Time.deltaTime);
            }

            if (stateInfo.normalizedTime > 0.15f)
            {
                if (toggleMouth)
                {
                    toggleMouth = false;
                    itemClass.ToggleMouth();
                    travelSpeed = 0f;
                    travelTime = Time.time;
                    travelDistance = Vector3.Distance(activatedGameObject.transform.position, dogFoodThroat.position);
                }
            }

            if (stateInfo.normalizedTime > 0.55f)
            {
                if (!toggleMouth)
                {
                    travelSpeed += 0.01f;
                    float distCovered = (Time.time - travelTime) * travelSpeed;
                    float fractionOfJourney = distCovered / travelDistance;
                    activatedGameObject.transform.position = Vector3.Lerp(activatedGameObject.transform.position, dogFoodThroat.position, fractionOfJourney);
                    activatedGameObject.transform.rotation = Quaternion.Lerp(activatedGameObject.transform.rotation, dogFoodThroat.rotation, 0.2f);
                }
            }
        }

        // The dog faces the ball for the whole clip, and the kick is applied once at 55% through
        // AddForceToItem.
        if (stateInfo.IsName("PlayFootball"))
        {
            Vector3 target = activatedGameObject.transform.position - dog.transform.position;
            target.y = 0f;
            Quaternion lookRotation = Quaternion.LookRotation(target, dog.transform.up);
            dog.transform.rotation = Quaternion.Lerp(dog.transform.rotation, lookRotation, 8f * Time.deltaTime);

            if (stateInfo.normalizedTime > 0.55f && footballAddForce)
            {
                footballAddForce = false;
                itemClass.AddForceToItem();
            }
        }

        if (stateInfo.IsName("PlayFootballHead"))
        {
            if (stateInfo.normalizedTime > 0.4f)
            {
                if (dropHat)
                {
                    dropHat = false;
                    // The hat flies in a random horizontal direction with a fixed upward part and
                    // a random strength between 75 and 100.
                    dogMovement.hatClass.DropHat(new Vector3(Random.Range(-1f, 1f), 1f, Random.Range(-1f, 1f)), Random.Range(75f, 100f));
                }
            }
        }

        // Two steps: the item is taken into the mouth past 15%, and ThrowAwayItem fires past 73%.
        // Only the first step arms throwAway, so the throw cannot happen unless the pick-up did.
        if (stateInfo.IsName("PlayFootballTrash"))
        {
            if (stateInfo.normalizedTime > 0.15f)
            {
                if (toggleMouth)
                {
                    toggleMouth = false;
                    itemClass.ToggleMouth();
                    throwAway = true;
                }
            }

            if (stateInfo.normalizedTime > 0.73f)
            {
                if (throwAway)
                {
                    throwAway = false;
                    itemClass.ThrowAwayItem();
                }
            }
        }

        // Adds a middle step to the trash sequence: past 20% the toy's animation plays with
        // particles on. The particles are switched off just before the throw, past 73%.
        if (stateInfo.IsName("PlaySqueakyToyTrash"))
        {
            if (stateInfo.normalizedTime > 0.15f)
            {
                if (toggleMouth)
                {
                    toggleMouth = false;
                    itemClass.ToggleMouth();
                    throwAway = true;
                }
            }

            if (stateInfo.normalizedTime > 0.2f)
            {
                if (itemAnimation)
                {
                    itemAnimation = false;
                    itemClass.PlayItemAnimation();
                    itemClass.PlayParticles(true);
                }
            }

            if (stateInfo.normalizedTime > 0.73f)
            {
                if (throwAway)
                {
                    throwAway = false;
                    itemClass.PlayParticles(false);
                    itemClass.ThrowAwayItem();
                }
            }
        }

        if (stateInfo.IsName("PlayPillowTrash"))
        {
            // The dog keeps turning toward the pillow only while toggleMouth is still set, that
            // is, until the pick-up at 15%.
            if (toggleMouth)
            {
                Vector3 target = activatedGameObject.transform.position - dog.transform.position;
                target.y = 0f;
                Quaternion lookRotation = Quaternion.LookRotation(target, dog.transform.up);
                dog.transform.rotation = Quaternion.Lerp(dog.transform.rotation, lookRotation, 8f * Time.deltaTime);
            }

            if (stateInfo.normalizedTime > 0.15f)
            {
                if (toggleMouth)
                {
                    toggleMouth = false;
                    itemClass.ToggleMouth();
                    throwAway = true;
                }
            }

            if (stateInfo.normalizedTime > 0.73f)
            {
                if (throwAway)
                {
                    throwAway = false;
                    itemClass.ThrowAwayItem();
                }
            }
        }

        // Shared by pillow and cushion: the dog faces the item until 23%, a pending item animation
        // plays at 23%, and at 55% physics is switched on and the item is pushed away.
        if (stateInfo.IsName("PlayPillow") || stateInfo.IsName("PlayCushion"))
        {
            if (stateInfo.normalizedTime < 0.23f)
            {
                Vector3 target = activatedGameObject.transform.position - dog.transform.position;
                target.y = 0f;
                Quaternion lookRotation = Quaternion.LookRotation(target, dog.transform.up);
                dog.transform.rotation = Quaternion.Lerp(dog.transform.rotation, lookRotation, 8f * Time.deltaTime);
            }

            if (stateInfo.normalizedTime > 0.23f)
            {
                if (itemAnimation)
                {
                    itemAnimation = false;
                    itemClass.PlayItemAnimation();
                }
            }

            if (stateInfo.normalizedTime > 0.55f)
            {
                if (throwAway)
                {
                    throwAway = false;
                    itemClass.ActivatePhysics();
                    // The force is horizontal, away from the dog, and grows with distance: the
                    // pillow gets 10x plus 5 upward, the cushion 15x plus 10 upward. For example,
                    // an item 0.4 units ahead gets (0, 5, 4) as a pillow and (0, 10, 6) as a
                    // cushion.
                    Vector3 direction = activatedGameObject.transform.position - dog.transform.position;
                    direction.y = 0f;
                    if (stateInfo.IsName("PlayPillow"))
                    {
                        itemRigidbody.AddForce(direction * 10);
                        itemRigidbody.AddForce(0, 5f, 0);
                    }
                    if (stateInfo.IsName("PlayCushion"))
                    {
                        itemRigidbody.AddForce(direction * 15);
                        itemRigidbody.AddForce(0, 10f, 0);
                    }
                }
            }
        }

        if (stateInfo.IsName("PlayPropellerStart"))
        {
            if (stateInfo.normalizedTime > 0.75f)
            {
                if (dropHat)
                {
                    dropHat = false;
                    // The hat armed on entry drops once at 75%, with a fixed direction and
                    // strength.
                    dogMovement.hatClass.DropHat(new Vector3(0, 1f, 1f), 75f);
                }
            }
        }

        // The dog faces the stick until 45%, and ToggleMouth then runs once.
        if (stateInfo.IsName("PlayStickStart"))
        {
            if (stateInfo.normalizedTime < 0.45f)
            {
                Vector3 target = activatedGameObject.transform.position - dog.transform.position;
                target.y = 0f;
                Quaternion lookRotation = Quaternion.LookRotation(target, dog.transform.up);
                dog.transform.rotation = Quaternion.Lerp(dog.transform.rotation, lookRotation, 8f * Time.deltaTime);
            }

            if (stateInfo.normalizedTime > 0.45f)
            {
                if (toggleMouth)
                {
                    toggleMouth = false;
                    itemClass.ToggleMouth();
                }
            }
        }

        if (stateInfo.IsTag("ReturnStick"))
        {
            if (stateInfo.normalizedTime > 0.4f)
            {
                // ThrowBack runs once after 40%, and the flag is cleared after the call.
                if (throwBackStick)
                {
                    itemClass.ThrowBack();
                    throwBackStick = false;
                }
            }
        }

        if (stateInfo.IsName("PlayWindowJumpOut"))
        {
            // While jumping out, the dog faces the inside marker, where it lands; while jumping
            // in, it faces the outside marker.
            Vector3 target = windowJumpInPosition.position - dog.transform.position;
            target.y = 0f;
            Quaternion lookRotation = Quaternion.LookRotation(target, dog.transform.up);
            dog.transform.rotation = Quaternion.Lerp(dog.transform.rotation, lookRotation, 8f * Time.deltaTime);
        }

        if (stateInfo.IsName("PlayWindowJumpIn"))
        {
            Vector3 target = windowJumpOutPosition.position - dog.transform.position;
            target.y = 0f;
            Quaternion lookRotation = Quaternion.LookRotation(target, dog.transform.up);
            dog.transform.rotation = Quaternion.Lerp(dog.transform.rotation, lookRotation, 8f * Time.deltaTime);
        }

        if (stateInfo.IsName("PlayWindowOutside"))
        {
            // Outside timeline: past 1 s the item comes back once, in a way that depends on the
            // activity type. Past outsideTime, the jump-in parameter is set every frame until the
            // state changes. Activity types other than the four listed here leave throwBack set.
            outsideTimer += Time.deltaTime;
            if (outsideTimer > 1f)
            {
                if (throwBack)
                {
                    if (gameSystem.currentActivityType == ActivityClass.activityType.football || gameSystem.currentActivityType == ActivityClass.activityType.bouncingball || gameSystem.currentActivityType == ActivityClass.activityType.squeakytoy)
                    {
                        throwBack = false;
                        itemClass.ThrowBack();
                    }

                    if (gameSystem.currentActivityType == ActivityClass.activityType.stick)
                    {
                        throwBack = false;
                        // For the stick, ToggleMouth is called instead of ThrowBack; the
                        // PlayWindowJumpIn exit then marks the dog as holding it.
                        itemClass.ToggleMouth();
                    }
                }
            }
            if (outsideTimer > outsideTime)
            {
                animator.SetBool("PlayWindowJumpIn", true);
            }
        }
    }

    /// <summary>
    /// Runs once as each state ends; this is where activities are reported finished or reset and
    /// the cached references are dropped.
    /// </summary>
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!stateInfo.IsName("PlayWindowJumpOut") && !stateInfo.IsName("PlayWindowOutside") && !stateInfo.IsName("PlayWindowJumpIn"))
        {
            // Stops the agent on its current spot for every state except the three window states.
            // The agent is disabled from PlayWindowJumpOut's entry until PlayWindowJumpIn's exit,
            // and SetDestination needs an enabled agent.
            dogNav.SetDestination(dog.transform.position);
        }

        if (stateInfo.IsName("PlayBedEnd"))
        {
            gameSystem.FinishedSleeping();
        }

        if (stateInfo.IsName("PlayDrinkWater"))
        {
            // The room activity is reset only while the dog still has one; DrankWater and the
            // input restore run in every case.
            if (dogMovement.hasRoomActivity)
            {
                dogLookAt.ResetLookAtTarget();
                gameSystem.ResetRoomActivity(activatedGameObject);
            }
            dogMovement.DrankWater();
            inputSystem.dogInputReady = true;
            inputSystem.dogMoveReady = true;
            activatedGameObject = null;
            roomClass = null;
        }

        if (stateInfo.IsTag("Eat"))
        {
            // The Eat tag covers every eating state. activatedGameObject is passed on before it is
            // cleared.
            gameSystem.FinishedCurrentActivity(activatedGameObject);
            dogMovement.EatCount();
            activatedGameObject = null;
            itemClass = null;
            itemRigidbody = null;
        }

        if (stateInfo.IsName("PlayFootballEnd"))
        {
            gameSystem.FinishedCurrentActivity(activatedGameObject);
            activatedGameObject = null;
            itemClass = null;
            itemRigidbody = null;
        }

        if (stateInfo.IsName("PlayHelmet"))
        {
            // A proud dog leaving PlayHelmet has its meters set to full happiness before the
            // emotion check.
            if (EmotionClass.currentEmotionType == EmotionClass.emotion.proud)
            {
                EmotionSystem.happyMeter = 1f;
                EmotionSystem.sadMeter = 0f;
                EmotionSystem.angryMeter = 0f;
                dogAnimation.SetAnimatorEmotionValues();
                emotionSystem.CheckForEmotionChange();
            }
            gameSystem.ResetCurrentActivity();
            inputSystem.dogMoveReady = true;
            inputSystem.dogInputReady = true;
            // Vector3.zero stands for no pending target; any other stored destination is resumed.
            if (dogMovement.targetDestination != Vector3.zero)
            {
                dogMovement.NewDestination(dogMovement.targetDestination);
            }
        }

        if (stateInfo.IsName("PlayFootballHeadEnd") || stateInfo.IsName("PlayFootballTrash"))
        {
            // itemAnimation is cleared so that a flag still pending from the trash sequence does
            // not carry into the next state.
            itemAnimation = false;
            gameSystem.FinishedCurrentActivity(activatedGameObject);
            activatedGameObject = null;
            itemClass = null;
            itemRigidbody = null;
        }

        if (stateInfo.IsName("PlayPillow") || stateInfo.IsName("PlayPillowTrash") || stateInfo.IsName("PlaySqueakyToyTrash") || stateInfo.IsName("PlayCushion"))
        {
            // Every flag of the throw sequences is cleared, so an interrupted clip cannot fire its
            // pending action in a later state.
            itemAnimation = false;
            toggleMouth = false;
            throwAway = false;
            gameSystem.FinishedCurrentActivity(activatedGameObject);
            activatedGameObject = null;
            itemClass = null;
            itemRigidbody = null;
        }

        if (stateInfo.IsName("PlayPropellerStart"))
        {
            // Only dogInputReady is restored here; dogMoveReady is set when PlayPropellerLoop
            // exits.
            inputSystem.dogInputReady = true;
        }

        if (stateInfo.IsName("PlayPropellerLoop"))
        {
            // Relies on activatedGameObject from PlayPropellerStart's entry. The look target is
            // reset only if it still points at this object. A wet dog also resets the room
            // activity, hides the wet particle and shakes off.
            if (dogLookAt.newLookAtTarget == activatedGameObject.transform)
            {
                dogLookAt.ResetLookAtTarget();
            }
            if (isWet)
            {
                gameSystem.ResetRoomActivity(activatedGameObject);
                dogEffects.ToggleWetParticle(false);
                dogAnimation.ReactionShakeOffWater();
            }

            inputSystem.dogInputReady = true;
            inputSystem.dogMoveReady = true;
            activatedGameObject = null;
            if (dogMovement.targetDestination != Vector3.zero)
            {
                dogMovement.NewDestination(dogMovement.targetDestination);
            }
        }

        if (stateInfo.IsName("PlayStickStart"))
        {
            // The stick stays held: it leaves the look-at list, the dog looks at the camera, and
            // the dog walks to a fixed spot, with a different z when gameSystem.ipadDevice is set.
            // activatedGameObject and itemClass are kept, because the ReturnStick exit passes them
            // to FinishedCurrentActivity.
            itemClass.RemoveFromLookAtList();
            dogLookAt.DogLookingCamera();
            dogMovement.hasStick = true;
            inputSystem.dogMoveReady = true;
            if (gameSystem.ipadDevice)
            {
                dogMovement.NewDestination(new Vector3(0, 0, -2.2f));
            }
            else
            {
                dogMovement.NewDestination(new Vector3(0, 0, -2f));
            }

        }

        if (stateInfo.IsTag("ReturnStick"))
        {
            gameSystem.FinishedCurrentActivity(activatedGameObject);
            activatedGameObject = null;
            itemClass = null;
            itemRigidbody = null;
        }

        if (stateInfo.IsName("PlayWindowJumpOut"))
        {
            // The dog is teleported to the outside marker at the end of the jump-out; the agent is
            // disabled at this point, so the transform is set directly.
            dog.transform.position = windowJumpInPosition.position;
            dog.transform.rotation = windowJumpInPosition.rotation;
        }

        if (stateInfo.IsName("PlayWindowJumpIn"))
        {
            // Restores what PlayWindowJumpOut's entry turned off: the agent, the window camera and
            // inputReady. SetDestination comes after enabling because the generic stop at the top
            // of this method skips the window states.
            dogNav.enabled = true;
            dogNav.SetDestination(dog.transform.position);
            cameraSystem.ToggleWindowCamera();
            inputSystem.inputReady = true;
            dogMovement.isJumpingOutWindow = false;

            // Ball-type activities finish here. For the stick, the same hand-off as the
            // PlayStickStart exit runs, with a single fixed destination.
            if (gameSystem.currentActivityType == ActivityClass.activityType.football || gameSystem.currentActivityType == ActivityClass.activityType.bouncingball || gameSystem.currentActivityType == ActivityClass.activityType.squeakytoy)
            {
                gameSystem.FinishedCurrentActivity(activatedGameObject);
                activatedGameObject = null;
                itemClass = null;
                itemRigidbody = null;
            }

            if (gameSystem.currentActivityType == ActivityClass.activityType.stick)
            {
                itemClass.RemoveFromLookAtList();
                dogLookAt.DogLookingCamera();
                dogMovement.hasStick = true;
                inputSystem.dogMoveReady = true;
                dogMovement.NewDestination(new Vector3(0, 0, -2f));
            }
        }
    }

    /// <summary>
    /// Because this override exists, root motion for these states is applied here. Each frame the
    /// agent's velocity is zeroed and the dog's position is set from the animator's root position.
    /// Rotation follows root motion only after 20% of PlayBedStart, when the turn toward sleepAim
    /// stops, and throughout PlayBedEnd; elsewhere only OnStateUpdate changes it.
    /// </summary>
    override public void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        dogNav.velocity = Vector3.zero;
        dog.transform.position = animator.rootPosition;

        if (stateInfo.IsName("PlayBedStart") && stateInfo.normalizedTime > 0.2f)
        {
            dog.transform.rotation = animator.rootRotation;
        }

        if (stateInfo.IsName("PlayBedEnd"))
        {
            dog.transform.rotation = animator.rootRotation;
        }
    }
}
