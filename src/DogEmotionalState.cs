using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DogEmotionalState : MonoBehaviour {

    // Script, holding all the behaviour of the dog, corresponding with his current emotion state.



    public bool angryIdle;  // angry behaviour activated
    public float angryIdleTime;     // angry behaviour time limit
    public float angryTimer;        // timer comparison to the angry behaviour time limit

    public bool sadIdle;  // sad behaviour activated
    public float sadIdleTime;     // sad behaviour time limit
    public float sadTimer;        // timer comparison to the sad behaviour time limit

    public bool thirstyIdle;  // thirsty behaviour activated
    public float thirstyIdleTime;     // thirsty behaviour time limit
    public float thirstyTimer;        // timer comparison to the thirsty behaviour time limit

    public int playedCushionAmount;     // amount of times the cushion has been played with
    public int playedFootballAmount;    // amount of times the football has been played with
    public int playedPillowAmount;      // amount of times the pillow has been played with
    public int playedStickAmount;       // amount of times the stick has been played with
    public int playedSqueakyToyAmount;  // amount of times the squeaky toy has been played with



    #region Initialise Game Systems & Controllers

    private GameObject gameController;
    private GameSystem gameSystem;
    private InputSystem inputSystem;
    private ItemManagementSystem itemManagementSystem;
    private HintSystem hintSystem;

    private GameObject emotionController;
    private EmotionSystem emotionSystem;

    private GameObject shelf;
    private ShelfSystem shelfSystem;

    private GameObject dog;
    private DogMovement dogMovement;
    private DogLookAt dogLookAt;
    private DogAnimation dogAnimation;
    public Transform verySadPosition;
    public Transform waterTapLookAt;
    #endregion



    #region Functions: Awake & Start

    /// <summary>
    /// All four tags must exist in the scene with these components, otherwise the lookups below
    /// fail with a null reference.
    /// </summary>
    private void Awake() {
        gameController = GameObject.FindGameObjectWithTag("GameController");
        gameSystem = gameController.GetComponent<GameSystem>();
        inputSystem = gameController.GetComponent<InputSystem>();
        itemManagementSystem = gameController.GetComponent<ItemManagementSystem>();
        hintSystem = gameController.GetComponent<HintSystem>();

        emotionController = GameObject.FindGameObjectWithTag("EmotionController");
        emotionSystem = emotionController.GetComponent<EmotionSystem>();

        shelf = GameObject.FindGameObjectWithTag("Shelf");
        shelfSystem = shelf.GetComponent<ShelfSystem>();

        dog = GameObject.FindGameObjectWithTag("Player");
        dogMovement = dog.GetComponent<DogMovement>();
        dogLookAt = dog.GetComponent<DogLookAt>();
        dogAnimation = dog.GetComponent<DogAnimation>();
    }

    private void Start() {
        StartIdle();
        StartBlinking();
    }
    #endregion



    /// <summary>
    /// Each timer only advances while its flag is set, so it measures seconds spent in that idle
    /// behaviour.
    /// </summary>
    private void Update() {

        if (angryIdle) {
            angryTimer += Time.deltaTime;
        }

        if (sadIdle) {
            sadTimer += Time.deltaTime;
        }

        if (thirstyIdle) {
            thirstyTimer += Time.deltaTime;
        }

    }



    #region Start & Stop Idling

    public void StartIdle() {

        // Idling starts only when no other activity, hold, mood state or bedtime is active; every
        // one of these flags must be false.
        if (inputSystem.startedInteractionHold == false && dogMovement.hasActivity == false && dogMovement.isIdling == false && dogMovement.isVerySad == false && dogMovement.isScared == false && dogMovement.isHurt == false && dogMovement.isGoingToBed == false) {
        
            // A plugged in hair dryer takes priority over idling.
            if (gameSystem.hairDryerPluggedIn == true) {

                itemManagementSystem.ActivateHairdryer();
                StopIdle();

            } else {
             
                dogMovement.isIdling = true;
                // Started by name so that StopCoroutine("Idle") in StopIdle can stop it; Unity
                // only stops string-started coroutines this way.
                StartCoroutine("Idle");
                StartUpdatingLookAt();

            }
        }
    }

    /// <summary>
    /// Does nothing when not idling, so it can be called repeatedly; it also stops both look-at
    /// coroutines started while idling.
    /// </summary>
    public void StopIdle() {

        // stop idling
        if (dogMovement.isIdling == true) {

            dogMovement.isIdling = false;
            StopCoroutine("Idle");
            StopCycleLookAt();
            StopUpdatingLookAt();

        }
    }

    #endregion



    #region Reset Timers

    /// <summary>
    /// Clears the flags as well as the timers, so Update stops counting until a routine sets a flag
    /// again.
    /// </summary>
    public void ResetIdleTimers() {

        // reset all timers
        angryIdle = false;
        angryTimer = 0;
        
        sadIdle = false;
        sadTimer = 0;
        
        thirstyIdle = false;
        thirstyTimer = 0;
    }

    public void ResetThirstyTimer() {

        // reset thirsty timer
        thirstyIdle = false;
        thirstyTimer = 0;
    }

    #endregion



    #region Idling Coroutine

    IEnumerator Idle() {

        #region Excite Routine

        // The branch is chosen once, when the coroutine starts; a mood change while this runs does
        // not switch branches, so the coroutine has to be stopped and started again to pick up the
        // new emotion.
        if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited) {

            // If an item is still held when idling starts, idling stops and the item is held again
            // instead.
            if (inputSystem.grabbedRigidbody != null) {

                StopIdle();
                inputSystem.grabbedItemClass.HoldItem();

            }

            dogLookAt.UpdateDogLooking();                   // let his eyes adjust to where the dog is looking

            // The loop condition is only rechecked after the whole sequence, so StopIdle called
            // from inside a routine still lets the remaining steps of this pass run unless
            // StopCoroutine ends it first.
            while (dogMovement.isIdling == true) {

                yield return new WaitForSeconds(1f);        // wait for 1 second before starting
                ExcitedRoutine();

                yield return new WaitForSeconds(2f);        // wait for 2 seconds
                ExcitedRoutine();

                yield return new WaitForSeconds(4f);        // wait for 4 seconds
                ExcitedRoutine();

                yield return new WaitForSeconds(6f);        // wait for 6 seconds
                // One full excited cycle takes 1 + 2 + 4 + 6 = 13 seconds and lowers the happy
                // meter by 0.5, kept within 0 to 2; from 2 it takes four cycles (52 seconds) to
                // reach 0.
                EmotionSystem.happyMeter = Mathf.Clamp(EmotionSystem.happyMeter -= 0.5f, 0f, 2f);
                dogAnimation.SetAnimatorEmotionValues();
                emotionSystem.CheckForEmotionChange();
                
                yield return null;
            }
        }

        #endregion



        #region Very Happy Routine

        else if (EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy) {

            if (inputSystem.grabbedRigidbody != null) {
                
                StopIdle();
                inputSystem.grabbedItemClass.HoldItem();

            }

            dogLookAt.UpdateDogLooking();                   // let his eyes adjust to where the dog is looking

            while (dogMovement.isIdling == true ) {

                yield return new WaitForSeconds(1f);        // wait for 1 second before starting
                VeryHappyRoutine();

                yield return new WaitForSeconds(2f);        // wait for 2 seconds
                VeryHappyRoutine();

                yield return new WaitForSeconds(4f);        // wait for 4 seconds
                VeryHappyRoutine();

                yield return new WaitForSeconds(4f);        // wait for 4 seconds
                // One very happy cycle takes 1 + 2 + 4 + 4 = 11 seconds and lowers the happy meter
                // by 0.5, kept within 0 to 2.
                EmotionSystem.happyMeter = Mathf.Clamp(EmotionSystem.happyMeter -= 0.5f, 0f, 2f);
                dogAnimation.SetAnimatorEmotionValues();
                emotionSystem.CheckForEmotionChange();

                yield return null;
            }
        }

        #endregion



        #region Indifferent Routine

        else if (EmotionClass.currentEmotionType == EmotionClass.emotion.indifferent) {
            
            if (inputSystem.grabbedRigidbody != null) {
                
                inputSystem.grabbedItemClass.HoldItem();
                StopIdle();

            }

            dogLookAt.ResetLookAtTarget();

            while (dogMovement.isIdling == true) {

                yield return new WaitForSeconds(2f);        // wait for 2 seconds
                IndifferentRoutine();
            }
        }

        #endregion



        #region Tired Routine

        else if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired) {

            dogLookAt.ResetLookAtTarget();

            yield return new WaitForSeconds(1f);            // wait for 1 second before starting

            // The check uses 90 degrees and a true result means the dog faces away from the
            // camera, so it is turned back.
            bool rotateTowardsCamera = dogMovement.CheckAngle(Camera.main.transform.position, 90);
            if (rotateTowardsCamera == true) {

                dogMovement.TurnTowardsCamera();

            }

            while (dogMovement.isIdling == true) {

                yield return new WaitForSeconds(3f);        // wait for 3 seconds
                TiredRoutine();

                yield return null;
            }
        }

        #endregion



        #region Sad Routine

        else if (EmotionClass.currentEmotionType == EmotionClass.emotion.sad) {
            if (sadIdle == false) {

                // set the sad idle behaviour to true
                sadIdle = true;

            }

            dogLookAt.ResetLookAtTarget();

            yield return new WaitForSeconds(1f);            // wait for 1 second before starting

            bool rotateTowardsCamera = dogMovement.CheckAngle(Camera.main.transform.position, 90);
            if (rotateTowardsCamera == true) {

                dogMovement.TurnTowardsCamera();

            }

            while (dogMovement.isIdling == true) {

                yield return new WaitForSeconds(2f);        // wait for 2 seconds
                SadRoutine();

                yield return null;
            }
        }

        #endregion



        #region Very Sad Routine

        else if (EmotionClass.currentEmotionType == EmotionClass.emotion.verySad) {

            dogLookAt.ResetLookAtTarget();

            yield return new WaitForSeconds(0.5f);      // wait a bit

            // This branch has no loop; the flag set here makes StartIdle refuse to start idling
            // again until it is cleared elsewhere.
            dogMovement.isVerySad = true;               // start very sad idle

            // Within 1.5 units of the room centre the dog lies down where it is; otherwise it
            // first walks to the very sad position.
            if (dogMovement.CheckCenterOfRoom(1.5f) == true) {

                dogAnimation.VerySadLyingDown();

            } else {

                dogMovement.NewDestination(verySadPosition.position);

            }
        }

        #endregion



        #region Angry Routine

        else if (EmotionClass.currentEmotionType == EmotionClass.emotion.angry) {
            if (angryIdle == false) {

                // set the angry idle behaviour to true
                angryIdle = true;

            }

            dogLookAt.ResetLookAtTarget();

            yield return new WaitForSeconds(1f);            // wait for 1 second before starting

            bool rotateTowardsCamera = dogMovement.CheckAngle(Camera.main.transform.position, 90);
            if (rotateTowardsCamera == true) {

                dogMovement.TurnTowardsCamera();

            }

            while (dogMovement.isIdling == true) {

                yield return new WaitForSeconds(2f);        // wait for 2 seconds
                AngryRoutine();

                yield return null;
            }
        }

        #endregion



        #region Very Angry Routine

        else if (EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry) {
            if (angryIdle == false) {

                // set the angry idle behaviour to true
                angryIdle = true;

            }

            // The update coroutine is only started if it is not already running, so calling this
            // again here cannot start a second copy.
            StartUpdatingLookAt();
            dogLookAt.ResetLookAtTarget();

            yield return new WaitForSeconds(1f);            // wait for 1 second before starting

            bool rotateTowardsCamera = dogMovement.CheckAngle(Camera.main.transform.position, 90);
            if (rotateTowardsCamera == true) {

                dogMovement.TurnTowardsCamera();

            }

            while (dogMovement.isIdling == true) {

                yield return new WaitForSeconds(2f);        // wait for 2 seconds
                VeryAngryRoutine();

                yield return null;
            }
        }

        #endregion
    }

    #endregion


    #region Behaviour Routines

    private void ExcitedRoutine() {

        // if thirsty -> check the waterbasin
        if (dogMovement.isThirsty == true) {

            // set the thirsty idle behaviour to true
            thirstyIdle = true;

            // Once the thirst timer passes its limit the dog turns sad: sad meter 1, angry meter
            // 0, and all idle timers restart from 0.
            if (thirstyTimer > thirstyIdleTime) {

                ResetIdleTimers();
                EmotionSystem.sadMeter = 1f;
                EmotionSystem.angryMeter = 0;
                dogAnimation.SetAnimatorEmotionValues();
                emotionSystem.CheckForEmotionChange();
            
            } else {

                // activate the hint for water
                gameSystem.waterbasinClass.ActivateObject(false);

                // The timer counts seconds of thirsty idling, so for the first 5 seconds the dog
                // looks at the tap, afterwards back at the camera.
                if (thirstyTimer < 5) {

                    // look at the waterbasin for 5 seconds
                    dogLookAt.SetNewLookAtTarget(waterTapLookAt);

                } else {

                    // stop looking at the waterbasin
                    dogLookAt.ResetLookAtTarget();
                    dogLookAt.DogLookingCamera();

                }
            }

        // when the shelf is down for the first time -> activate it -> go up
        } else if (shelfSystem.shelfFirstTimeGoDown == true) {

            shelfSystem.ToggleShelf();

        // if there is a thunderstorm -> go to the window
        } else if (gameSystem.startThunderstorm == true && gameSystem.windowIsOpen == true) {

            StopIdle();
            gameSystem.StartThunderstorm();

        // else do a animation
        } else {

            // check if he does a random thing
            bool haveNotDoneAnActivity = !ExcitedRandomActivity();

			// if he did not do a random thing
            if (haveNotDoneAnActivity == true) {

                // The int upper bound is exclusive, so this yields 1 to 6 and a waypoint walk has
                // a one in six chance.
                int randomChance = Random.Range(1, 7);     // random change 1 - 6

                if (randomChance == 1 && shelfSystem.shelfFirstTimeCheck == false) {

                    // move to a random position in the room
                    dogMovement.MoveToRoomWaypoints();

                } else {

                    // check if he is in the center of the room
                    bool inCenterOfRoom = dogMovement.CheckCenterOfRoom(2.2f);

                    // move to the middle of the room
                    if (inCenterOfRoom == false) {

                        dogMovement.MoveToCenterOfRoom();

                    } else {

                        // check if he is looking towards the camera
                        bool isLookingAway = dogMovement.CheckAngle(Camera.main.transform.position, 90);

                        // if he is not looking at the camera
                        if (isLookingAway == true) {

                            dogMovement.TurnTowardsCamera();

                        // if he is looking at the camera, but there are wet items left
                        } else if (itemManagementSystem.CheckForWetHints() == true) {

                            dogAnimation.ReactionShakeOffWater();

                        // just shake off water
                        } else if (dogMovement.isWet == true && dogMovement.isReacting == false) {

                            // The int upper bound is exclusive, so this yields 1 to 4 and a shake
                            // has a one in four chance each time it is reached.
                            int randomChanceWet = Random.Range(1, 5);     // random change 1 - 4

                            if (randomChanceWet == 1) {

                                dogAnimation.ReactionShakeOffWater();
                                hintSystem.HintWetPropeller();

                            }
                        }

                        StartCycleLookAt();
                    }
                }
            }
        }
    }

    private void VeryHappyRoutine() {
        if (dogMovement.isThirsty == true) {

            // set the idle behaviour to true
            thirstyIdle = true;


            if (thirstyTimer > thirstyIdleTime) {

                ResetIdleTimers();              // reset idle timers
                EmotionSystem.sadMeter = 1f;    // change sad level
                EmotionSystem.angryMeter = 0;   // change angry level
                dogAnimation.SetAnimatorEmotionValues();
                emotionSystem.CheckForEmotionChange();

            } else {

                // activate the hint for water
                gameSystem.waterbasinClass.ActivateObject(false);

                if (thirstyTimer < 5) {

                    // look at the waterbasin for 5 seconds
                    dogLookAt.SetNewLookAtTarget(waterTapLookAt);

                } else {

                    // stop looking at the waterbasin
                    dogLookAt.ResetLookAtTarget();
                    dogLookAt.DogLookingCamera();

                }
            }

        // when the shelf is down for the first time -> activate it -> go up
        } else if (shelfSystem.shelfFirstTimeGoDown == true) {

            shelfSystem.ToggleShelf();

        // if there is a thunderstorm -> go to the window
        } else if (gameSystem.startThunderstorm == true && gameSystem.windowIsOpen == true) {

            StopIdle();
            gameSystem.StartThunderstorm();

        } else {

            // check if he does a random thing
            bool haveNotDoneAnActivity = !ExcitedRandomActivity();

            // if he did not do a random thing
            if (haveNotDoneAnActivity == true) {

                int randomChance = Random.Range(1, 7);      // random change 1 - 6

                // move to a random position in the room
                if(randomChance == 1) {                     

                    dogMovement.MoveToRoomWaypoints();

                } else {

                    // check if he is in the center of the room
                    bool inCenterOfRoom = dogMovement.CheckCenterOfRoom(2.2f);

                    // move to the middle of the room
                    if (inCenterOfRoom == false) {

                        dogMovement.MoveToCenterOfRoom();

                    } else {

                        // check if he is looking towards the camera
                        bool isLookingAway = dogMovement.CheckAngle(Camera.main.transform.position, 90);

                        // if he is not looking at the camera
                        if (isLookingAway == true) {

                            dogMovement.TurnTowardsCamera();

                        // if he is looking at the camera, but there are wet items left
                        } else if (itemManagementSystem.CheckForWetHints() == true) {

                            dogAnimation.ReactionShakeOffWater();

                        // just shake off water
                        } else if (dogMovement.isWet == true && dogMovement.isReacting == false) {

                            int randomChanceWet = Random.Range(1, 5);      // random change 1 - 4

                            if (randomChanceWet == 1) {

                                dogAnimation.ReactionShakeOffWater();
                                hintSystem.HintWetPropeller();

                            }
                        
                        // just play a simple idle animation
                        } else {

                            dogAnimation.ReactionVeryHappy();

                        }

                        StartCycleLookAt();
                    }
                }
            }
        }
    }

    private void IndifferentRoutine() {
        if (dogMovement.isThirsty == true) {

            // set the idle behaviour to true
            thirstyIdle = true;


            if (thirstyTimer > thirstyIdleTime) {

                ResetIdleTimers();              // reset idle timers
                EmotionSystem.sadMeter = 1f;    // change sad level
                EmotionSystem.angryMeter = 0;   // change angry level
                dogAnimation.SetAnimatorEmotionValues();
                emotionSystem.CheckForEmotionChange();

            } else {

                // activate the hint for water
                gameSystem.waterbasinClass.ActivateObject(false);

                if (thirstyTimer < 5) {

                    // look at the waterbasin for 5 seconds
                    dogLookAt.SetNewLookAtTarget(waterTapLookAt);

                } else {

                    // stop looking at the waterbasin
                    dogLookAt.ResetLookAtTarget();
                    dogLookAt.DogLookingCamera();

                }
            }

            // when the shelf is down for the first time -> activate it -> go up
        } else if (shelfSystem.shelfFirstTimeGoDown == true) {

            shelfSystem.ToggleShelf();

            // if there is a thunderstorm -> go to the window
        } else if (gameSystem.startThunderstorm == true && gameSystem.windowIsOpen == true) {

            StopIdle();
            gameSystem.StartThunderstorm();

        // if sausage hint is active -> go for sausage -> not if full
        } else if (itemManagementSystem.ActivateSausageList() == true && dogMovement.isFull == false) {
                
            StopIdle();

        // if cracker hint is active -> go for cracker
        } else if (itemManagementSystem.ActivateCrackerList() == true) {

            StopIdle();

        // if cranky music is playing -> react
        } else if (gameSystem.radioIsOn == true) {

            dogAnimation.ReactionRadio();
        
        } else {

            // The int upper bound is exclusive, so this yields 1 to 4 and a waypoint walk has a
            // one in four chance.
            int randomChance = Random.Range(1, 5);

            // move to a random position in the room
            if (randomChance == 1) {

                dogMovement.MoveToRoomWaypoints();

            } else {

                // check if he is in the center of the room
                bool inCenterOfRoom = dogMovement.CheckCenterOfRoom(2.4f);

                // move to the middle of the room
                if (inCenterOfRoom == false) {

                    dogMovement.MoveToCenterOfRoom();

                } else {

                    // check if he is looking towards the camera
                    bool isLookingAway = dogMovement.CheckAngle(Camera.main.transform.position, 90);

                    // if he is not looking at the camera -> turn around
                    if (isLookingAway == true) {

                        dogMovement.TurnTowardsCamera();
                        
                    }

                    StartCycleLookAt();
                }
            }
        }
    }

    /// <summary>
    /// The roll is made before the centre check, so a value of 4, or any value while away from the
    /// centre, only walks or does nothing this tick.
    /// </summary>
    private void TiredRoutine() {

        int randomChance = Random.Range(1, 5);

        // check if he is in the center of the room
        bool inCenterOfRoom = dogMovement.CheckCenterOfRoom(2.4f);

        // move to the middle of the room
        if (inCenterOfRoom == false) {

            dogMovement.MoveToCenterOfRoom();

        } else if (randomChance == 1) {

            // Each of the rolls 1, 2 and 3 has a one in four chance; a roll of 4 leaves the dog as
            // it is.
            dogMovement.MoveToRoomWaypoints();

        } else if (randomChance == 2) {

            dogAnimation.ReactionYawningRandom();

        } else if (randomChance == 3) {

            dogAnimation.TiredSitDown();

        }
    }

    private void SadRoutine() {

        // if sad timer passes the sad limit
        if (sadTimer > sadIdleTime) {

            ResetIdleTimers();              // reset idle timers
            EmotionSystem.sadMeter = 2f;    // change sad level
            EmotionSystem.angryMeter = 0;   // change angry level
            dogAnimation.SetAnimatorEmotionValues();
            emotionSystem.CheckForEmotionChange();

        } else {

            int randomChance = Random.Range(1, 5);

            // move to a random position in the room
            if (randomChance == 1) {

                dogMovement.MoveToRoomWaypoints();

            } else {

                // check if he is in the center of the room
                bool inCenterOfRoom = dogMovement.CheckCenterOfRoom(2.4f);

                // move to the middle of the room
                if (inCenterOfRoom == false) {

                    dogMovement.MoveToCenterOfRoom();

                }
            }
        }
    }

    private void AngryRoutine() {

        // if angry timer passes the angry limit
        if (angryTimer > angryIdleTime) {

            ResetIdleTimers();              // reset idle timers
            EmotionSystem.sadMeter = 0f;    // change sad level
            EmotionSystem.angryMeter = 0;   // change angry level
            dogAnimation.SetAnimatorEmotionValues();
            emotionSystem.CheckForEmotionChange();
            hintSystem.HintAngry(false);    // dog calms down -> hints disappear

        // if pillow hint is active -> go for pillow
        } else if (itemManagementSystem.ActivateSingleItem(5, 0) == true) {

            StopIdle();

        // if football hint is active -> go for football
        } else if (itemManagementSystem.ActivateFootballList(0) == true) {

            StopIdle();

        // if squeaky toy hint is active -> go for squeaky toy
        } else if (itemManagementSystem.ActivateSingleItem(15, 0) == true) {

            StopIdle();

        } else { 

            int randomChance = Random.Range(1, 5);

            // move to a random position in the room
            if (randomChance == 1) {

                dogMovement.MoveToRoomWaypoints();

            } else {

                // check if he is in the center of the room
                bool inCenterOfRoom = dogMovement.CheckCenterOfRoom(2.4f);

                // move to the middle of the room
                if (inCenterOfRoom == false) {

                    dogMovement.MoveToCenterOfRoom();

                }
            }
        }
    }

    private void VeryAngryRoutine() {

        // if angry timer passes the angry limit
        if (angryTimer > angryIdleTime) {

            ResetIdleTimers();              // reset idle timers
            EmotionSystem.sadMeter = 0f;    // change sad level
            EmotionSystem.angryMeter = 0f;   // change angry level
            dogAnimation.SetAnimatorEmotionValues();
            emotionSystem.CheckForEmotionChange();
            hintSystem.HintAngry(false);    // dog calms down -> hints disappear

        // if pillow hint is active -> go for pillow
        } else if (itemManagementSystem.ActivateSingleItem(5, 0) == true) {

            StopIdle();

        // if football hint is active -> go for football
        } else if (itemManagementSystem.ActivateFootballList(0) == true) {

            StopIdle();

        // if squeaky toy hint is active -> go for squeaky toy
        } else if (itemManagementSystem.ActivateSingleItem(15, 0) == true) {

            StopIdle();

        } else {

            int randomChance = Random.Range(1, 5);

            // move to a random position in the room
            if (randomChance == 1) {

                dogMovement.MoveToRoomWaypoints();

            } else {

                // check if he is in the center of the room
                bool inCenterOfRoom = dogMovement.CheckCenterOfRoom(2.4f);

                // move to the middle of the room
                if (inCenterOfRoom == false) {

                    dogMovement.MoveToCenterOfRoom();

                }
            }
        }
    }

    /// <summary>
    /// Tries the eight activities in a random order, each at most once, and stops at the first one
    /// that succeeds; returns false only when all eight fail, so at most eight checks run per call.
    /// </summary>
    private bool ExcitedRandomActivity() {

        // check if he does a random thing
        bool activityHappens = false;

        #region Random List

        // create list of random results
        List<int> randomPositions = new List<int>() {

            1,          // check for sausages
            2,          // check for crackers
            3,          // check for music
            4,          // check for football
            5,          // check for stick
            6,          // check for squeaky toy
            7,          // check for cushion
            8,          // check for pillow
        };
        #endregion



        #region Random Activity Loop

        // choose a random entry on the list, remove entry -> repeat until successful activity or list is completely randomized
        while (randomPositions.Count > 0) {

            // find a random position in the list, between 0 and the current length of the list
            int randomPos = Random.Range(0, randomPositions.Count);

            // perform the activity of the random position number
            bool firstTestCheck = TestExcitedActivity(randomPositions[randomPos]);

            // when the activity is succesful -> stop the loop at that current activity
            if (firstTestCheck == true) {

                activityHappens = true;
                break;
            
            } else {

                // remove that entry from the list
                randomPositions.RemoveAt(randomPos);

            }
        }
        #endregion



        return activityHappens;

    }

    /// <summary>
    /// Returns true only when the chosen activity actually started; the caller uses false to fall
    /// back to movement and animations.
    /// </summary>
    private bool TestExcitedActivity(int randomPosition) {

        bool activityCompleted = false;

        switch (randomPosition) {



            #region Sausages

            case 1:

                // check for sausages
                if (itemManagementSystem.ActivateSausageList() == true && dogMovement.isFull == false) {

                    activityCompleted = true;
                    StopIdle();

                }

                break;
            #endregion



            #region Crackers

            case 2:

                // check for crackers
                if (itemManagementSystem.ActivateCrackerList() == true) {

                    activityCompleted = true;
                    StopIdle();

                }

                break;
            #endregion



            #region Play Music

            case 3:

                // check for Music
                if (gameSystem.radioIsOn == true) {

                    activityCompleted = true;
                    dogAnimation.ReactionRadio();

                }

                break;
            #endregion



            #region Football

            case 4:

                // check for football
                if (itemManagementSystem.ActivateFootballList(playedFootballAmount) == true) {

                    activityCompleted = true;
                    StopIdle();

                }

                break;
            #endregion



            #region Stick

            case 5:

                // check for stick
                if (itemManagementSystem.ActivateSingleItem(6, playedStickAmount) == true) {

                    activityCompleted = true;
                    StopIdle();

                }

                break;
            #endregion



            #region Squeaky Toy

            case 6:

                // check for squeaky toy
                if (itemManagementSystem.ActivateSingleItem(15, playedSqueakyToyAmount) == true) {

                    activityCompleted = true;
                    StopIdle();

                }

                break;
            #endregion



            #region Cushion

            case 7:

                // check for cushion
                if (itemManagementSystem.ActivateSingleItem(13, playedCushionAmount) == true) {

                    activityCompleted = true;
                    StopIdle();

                }

                break;
            #endregion



            #region Pillow

            case 8:

                // check for pillow
                if (itemManagementSystem.ActivateSingleItem(5, playedPillowAmount) == true) {

                    activityCompleted = true;
                    StopIdle();

                }

                break;
            #endregion
        }

        return activityCompleted;
    }

    #endregion



    #region Manage Look At

    public void StartUpdatingLookAt() {

        // update look at list
        if (dogLookAt.isUpdatingLookAt == false) {

            // The flag prevents a second update coroutine from running alongside the first.
            dogLookAt.isUpdatingLookAt = true;
            StartCoroutine("UpdateLookAtList");

        }
    }

    public void StopUpdatingLookAt() {

        // stop updating lookat list
        dogLookAt.isUpdatingLookAt = false;
        StopCoroutine("UpdateLookAtList");
    }

    /// <summary>
    /// Restarts itself by name after each update, refreshing the list once a second until
    /// StopUpdatingLookAt stops it by name.
    /// </summary>
    IEnumerator UpdateLookAtList() {

        // wait for a bit
        yield return new WaitForSeconds(1f);

        // update the list
        dogLookAt.UpdateLookAtList();
        // A new coroutine is started by name so the same StopCoroutine call keeps working for
        // every repeat.
        StartCoroutine("UpdateLookAtList");
    }



    public void StartCycleLookAt() {

        // start cycling lookat list
        if (dogLookAt.isCyclingLookAt == false) {

            // The flag prevents a second cycle coroutine from running alongside the first.
            dogLookAt.isCyclingLookAt = true;
            StartCoroutine("CycleLookAt");

        }
    }

    public void StopCycleLookAt() {

        // stop cycling lookat list
        dogLookAt.isCyclingLookAt = false;
        StopCoroutine("CycleLookAt");
    }

    /// <summary>
    /// Cycles first, then waits 4 to 5 seconds (float range, both ends included) and restarts
    /// itself by name.
    /// </summary>
    IEnumerator CycleLookAt() {

        // cycle the list
        dogLookAt.CycleLookAtList();

        // wait for a bit
        float cyclingRandomTime = Random.Range(4f, 5f);
        yield return new WaitForSeconds(cyclingRandomTime);
        StartCoroutine("CycleLookAt");
    }

    #endregion



    #region Manage Blinking

    public void StartBlinking() {

        // start blinking
        StartCoroutine("Blinking");

    }

    /// <summary>
    /// Restarts itself after every blink and nothing in this class stops it, so blinking continues
    /// for the life of the object.
    /// </summary>
    IEnumerator Blinking() {

        // pick a random amount of time between the blink rate min and max
        float randomBlinkTime = Random.Range(EmotionClass.blinkRateMin, EmotionClass.blinkRateMax);

        // wait for the random time
        yield return new WaitForSeconds(randomBlinkTime);



        // trigger blinking
        dogAnimation.Blink(EmotionClass.blinkTrigger);



        // repeat
        StartCoroutine("Blinking");

    }

    #endregion



    #region Toy Played Counters

    /// <summary>
    /// The decay coroutines are stopped first so a running one cannot lower a counter after it is
    /// set back to 0.
    /// </summary>
    public void ResetPlayedAmount() {

        StopCoroutine("ResetPlayedCushion");
        StopCoroutine("ResetPlayedFootball");
        StopCoroutine("ResetPlayedPillow");
        StopCoroutine("ResetPlayedStick");
        StopCoroutine("ResetPlayedSqueakyToy");

        playedCushionAmount = 0;
        playedFootballAmount = 0;
        playedPillowAmount = 0;
        playedStickAmount = 0;
        playedSqueakyToyAmount = 0;
    }

    // cushion
    public void PlayedCushion() {

        // The counter never exceeds 3; each new play restarts the decay, so from 3 it takes 90
        // seconds after the last play to reach 0.
        playedCushionAmount = Mathf.Clamp(playedCushionAmount + 1, 0, 3);

        StopCoroutine("ResetPlayedCushion");
        StartCoroutine("ResetPlayedCushion");
    }

    IEnumerator ResetPlayedCushion() {

        // Lowers the counter by one every 30 seconds and ends on its own once it reaches 0.
        while(playedCushionAmount > 0) {

            // wait before lowering the played amount of the cushion
            yield return new WaitForSeconds(30f);

            playedCushionAmount = Mathf.Clamp(playedCushionAmount - 1, 0, 3);

        }
    }

    // football
    public void PlayedFootball() {

        // Kept within 0 to 3; restarting the decay means only the time since the last play counts.
        playedFootballAmount = Mathf.Clamp(playedFootballAmount + 1, 0, 3);

        StopCoroutine("ResetPlayedFootball");
        StartCoroutine("ResetPlayedFootball");
    }

    IEnumerator ResetPlayedFootball() {

        while (playedFootballAmount > 0) {

            // wait before lowering the played amount of the football
            yield return new WaitForSeconds(30f);

            playedFootballAmount = Mathf.Clamp(playedFootballAmount - 1, 0, 3);

        }
    }

    // pillow
    public void PlayedPillow() {

        // Kept within 0 to 3; restarting the decay means only the time since the last play counts.
        playedPillowAmount = Mathf.Clamp(playedPillowAmount + 1, 0, 3);

        StopCoroutine("ResetPlayedPillow");
        StartCoroutine("ResetPlayedPillow");
    }

    IEnumerator ResetPlayedPillow() {

        while (playedPillowAmount > 0) {

            // wait before lowering the played amount of the pillow
            yield return new WaitForSeconds(30f);

            playedPillowAmount = Mathf.Clamp(playedPillowAmount - 1, 0, 3);

        }
    }

    // stick
    public void PlayedStick() {

        // Kept within 0 to 3; restarting the decay means only the time since the last play counts.
        playedStickAmount = Mathf.Clamp(playedStickAmount + 1, 0, 3);

        StopCoroutine("ResetPlayedStick");
        StartCoroutine("ResetPlayedStick");
    }

    IEnumerator ResetPlayedStick() {

        while (playedStickAmount > 0) {

            // wait before lowering the played amount of the stick
            yield return new WaitForSeconds(30f);

            playedStickAmount = Mathf.Clamp(playedStickAmount - 1, 0, 3);

        }
    }

    // squeaky toy
    public void PlayedSqueakyToy() {

        // Kept within 0 to 3; restarting the decay means only the time since the last play counts.
        playedSqueakyToyAmount = Mathf.Clamp(playedSqueakyToyAmount + 1, 0, 3);

        StopCoroutine("ResetPlayedSqueakyToy");
        StartCoroutine("ResetPlayedSqueakyToy");
    }

    IEnumerator ResetPlayedSqueakyToy() {

        while (playedSqueakyToyAmount > 0) {

            // wait before lowering the played amount of the squeaky toy
            yield return new WaitForSeconds(30f);

            playedSqueakyToyAmount = Mathf.Clamp(playedSqueakyToyAmount - 1, 0, 3);

        }
    }

    #endregion



}
