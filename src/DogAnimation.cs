/*
 * Drives the dog's Animator from gameplay events: movement, emotion meters, interactions with held
 * items, reactions to pokes and hits, and play with items and room objects. Awake caches
 * components from objects tagged GameController, EmotionController and GameCamera and from the dog
 * itself, and Start then pushes the static emotion meters into the Animator. Each frame Update
 * copies animator-driven parameters into layer weights and decays the interaction amount once
 * interaction stops. Most public methods first check InputSystem readiness and DogMovement flags,
 * then branch on EmotionClass.currentEmotionType and the tag of the base-layer state before
 * setting a trigger. ReactionHit records what hit the dog in hitByThis, and HitReaction later
 * reads that value, applies emotion changes and resets it to none.
 */
using UnityEngine;

public class DogAnimation : MonoBehaviour 
{
	GameObject gameController;
	GameSystem gameSystem;
	InputSystem inputSystem;
	
	GameObject gameCamera;
	CameraSystem cameraSystem;
	
	GameObject emotionController;
	EmotionSystem emotionSystem;
	
	public Transform scaredPosition;
	
	Animator dogAnimator;
	/// <summary>
	/// Supplies the integer parameter IDs used in every Animator call here; it is read from the
	/// GameController object, not from the dog.
	/// </summary>
	HashIDs hash;
	
	DogMovement dogMovement;
	DogEmotionalState dogEmotionalState;
	DogLookAt dogLookAt;
	DogSound dogSound;

	/// <summary>
	/// Written by ReactionHit and read and cleared by HitReaction, so it carries the hitting
	/// object's type from one call to the other.
	/// </summary>
	[HideInInspector]
	public ActivityClass.activityType hitByThis;

	/// <summary>
	/// Current damping time for the interaction-amount falloff in Update. Interacting resets it to
	/// interactDropoffStart, and each frame without interaction subtracts interactDropoffAmount, so
	/// the falloff speeds up the longer the interaction has been over.
	/// </summary>
	float interactDropoff;
	public float interactDropoffAmount;
	public float interactDropoffStart;
	
	/// <summary>
	/// When set, Update drives layer 7 (jaw) or layer 5 (tail) from their Animator parameters. When
	/// clear, those layer weights are left as they are.
	/// </summary>
	public bool jawLayer;
	public bool tailLayer;

	void Awake ()
	{
		// Every lookup here needs the scene to contain objects with these tags and the dog to
		// carry these components. Start and later calls use the cached references without checking
		// them again.
		gameController = GameObject.FindGameObjectWithTag("GameController");
		gameSystem = gameController.GetComponent<GameSystem>();
		inputSystem = gameController.GetComponent<InputSystem>();
		hash = gameController.GetComponent<HashIDs>();
		
		emotionController = GameObject.FindGameObjectWithTag("EmotionController");
		emotionSystem = emotionController.GetComponent<EmotionSystem>();
		
		gameCamera = GameObject.FindGameObjectWithTag("GameCamera");
		cameraSystem = gameCamera.GetComponent<CameraSystem>();
		
		dogAnimator = GetComponent<Animator>();
		dogMovement = GetComponent<DogMovement>();
		dogEmotionalState = GetComponent<DogEmotionalState>();
		dogLookAt = GetComponent<DogLookAt>();
		dogSound = GetComponent<DogSound>();
	}
	
	void Start () 
	{
		// Clears any leftover hit record and sends the meters to the Animator before the first
		// frame. Awake has already run by now, so hash and dogAnimator are set.
		hitByThis = ActivityClass.activityType.none;
		SetAnimatorEmotionValues ();
	}
	
	void Update () 
	{
		//dog has jaw layer that triggers, override animatio so the animator doesn't use it with the weight from the jaw
		if (jawLayer && dogAnimator.GetLayerWeight(7) != dogAnimator.GetFloat(hash.jawLayerWeight)) {
			dogAnimator.SetLayerWeight(7, dogAnimator.GetFloat (hash.jawLayerWeight));
		}
		//dog has tail layer that triggers, override animatio so the animator doesn't use it with the weight from the tail
		if (tailLayer && dogAnimator.GetLayerWeight(5) != dogAnimator.GetFloat(hash.tailLayerWeight)) {
			dogAnimator.SetLayerWeight(5, dogAnimator.GetFloat (hash.tailLayerWeight));
		}
		// The face eye and mouth layers (3 and 4) are always synced to their parameters, with no
		// flag. Writing only when the value differs avoids a SetLayerWeight call on frames where
		// nothing changed.
		if (dogAnimator.GetLayerWeight(3) != dogAnimator.GetFloat(hash.faceEyesOverride)) {
			dogAnimator.SetLayerWeight(3, dogAnimator.GetFloat (hash.faceEyesOverride));
		}
		if (dogAnimator.GetLayerWeight(4) != dogAnimator.GetFloat(hash.faceMouthOverride)) {
			dogAnimator.SetLayerWeight(4, dogAnimator.GetFloat (hash.faceMouthOverride));
		}
		
		// Runs only after interaction has ended but some interaction amount is left. Each frame
		// damps the amount toward zero using a damping time that shrinks by interactDropoffAmount.
		// For example, with a start of 1.0 and an amount of 0.1, the damping times run 0.9, 0.8,
		// 0.7 and so on, so the value falls faster each frame.
		if (!dogAnimator.GetBool(hash.interactingBool) && dogAnimator.GetFloat(hash.interactAmountFloat) > 0.0f) {
			interactDropoff -= interactDropoffAmount;
			dogAnimator.SetFloat(hash.interactAmountFloat, 0.0f, interactDropoff, Time.deltaTime);
			// Once the damped amount drops under 0.1, it is snapped to exactly 0 and the input
			// system is told interaction has stopped, so the decay branch stops running on later
			// frames.
			if (dogAnimator.GetFloat(hash.interactAmountFloat) < 0.1f) {
				inputSystem.InputStopInteracting();
				dogAnimator.SetFloat(hash.interactAmountFloat, 0.0f);
			}
		}
	}
	
	/// <summary>
	/// Speed is applied at once, while turn is smoothed over 0.1 seconds to keep steering from
	/// snapping between frames.
	/// </summary>
	public void Move(float speed, float turn)
	{
		dogAnimator.SetFloat(hash.speedFloat, speed);
		dogAnimator.SetFloat(hash.turnFloat, turn, 0.1f, Time.deltaTime);
	}
	
	/// <summary>
	/// Copies the four static meters from EmotionSystem into Animator floats. Any code that changes
	/// a meter has to call this afterwards for the Animator to see the new value, as HitReaction
	/// does before CheckForEmotionChange.
	/// </summary>
	public void SetAnimatorEmotionValues()
	{
		dogAnimator.SetFloat(hash.happyValue, EmotionSystem.happyMeter);
		dogAnimator.SetFloat(hash.sadValue, EmotionSystem.sadMeter);
		dogAnimator.SetFloat(hash.angryValue, EmotionSystem.angryMeter);
		dogAnimator.SetFloat(hash.tiredValue, EmotionSystem.tiredMeter);
	}
	
	public void GetExcited()
	{
		dogAnimator.SetTrigger(hash.getExcitedTrigger);
	}
	
	public void GetVeryHappy()
	{
		dogAnimator.SetTrigger(hash.getVeryHappyTrigger);
	}
	
	public void GetIndifferent()
	{
		dogAnimator.SetTrigger(hash.getIndifferentTrigger);
	}
	
	/// <summary>
	/// Besides the animation, this notifies the game system through SleepyTime, so calling it
	/// affects more than the dog.
	/// </summary>
	public void GetTired()
	{
		dogAnimator.SetTrigger(hash.getTiredTrigger);
		gameSystem.SleepyTime();
	}
	
	public void TiredSitDown()
	{
		dogAnimator.SetTrigger(hash.tiredSitDownTrigger);
	}
	
	public void GetSad()
	{
		dogAnimator.SetTrigger(hash.getSadTrigger);
	}
	
	public void GetVerySad()
	{
		dogAnimator.SetTrigger(hash.getVerySadTrigger);
	}

	public void VerySadLyingDown()
	{
		dogAnimator.SetTrigger(hash.verySadLyingDownTrigger);
	}
	
	public void GetAngry()
	{
		dogAnimator.SetTrigger(hash.getAngryTrigger);
	}
	
	public void GetVeryAngry()
	{
		dogAnimator.SetTrigger(hash.getVeryAngryTrigger);
	}
	
	public void ReactionDeepBreath()
	{
		dogAnimator.SetTrigger(hash.reactionDeepBreathTrigger);
	}
	
	/// <summary>
	/// Idle and look-at updating are stopped before the trigger so they don't fight the scared
	/// animation. isScaredBool stays true until StopBeingScared clears it.
	/// </summary>
	public void GetScared()
	{
		dogEmotionalState.StopIdle();
		dogEmotionalState.StopUpdatingLookAt();
		dogAnimator.SetTrigger(hash.getScaredTrigger);
		dogAnimator.SetBool(hash.isScaredBool, true);
	}
	
	public void StopBeingScared()
	{
		// The emotion is restored through ChangeBackEmotion only when the base layer is outside
		// the GetScared, ScaredIdle and ScaredEnd states. The flag resets below run in every case.
		if (!dogAnimator.GetCurrentAnimatorStateInfo(0).IsTag("GetScared") && !dogAnimator.GetCurrentAnimatorStateInfo(0).IsTag("ScaredIdle") && !dogAnimator.GetCurrentAnimatorStateInfo(0).IsTag("ScaredEnd")) {
			emotionSystem.currentEmotion.ChangeBackEmotion();
		}
		dogMovement.isScared = false;
		dogAnimator.SetBool(hash.isScaredBool, false);
	}
	
	/// <summary>
	/// Meant to be called repeatedly while the player interacts. The bool is written only on
	/// change, the amount is damped over 0.3 seconds toward interactAmount, and the time is set
	/// directly.
	/// </summary>
	public void Interacting(bool isInteracting, float interactAmount, float interactTime)
	{
		if (dogAnimator.GetBool(hash.interactingBool) != isInteracting) {
			dogAnimator.SetBool(hash.interactingBool, isInteracting);
		}
		dogAnimator.SetFloat(hash.interactAmountFloat, interactAmount, .3f, Time.deltaTime);
		dogAnimator.SetFloat(hash.interactTimeFloat, interactTime);
		
		// Restarting the dropoff here means the decay in Update always begins from
		// interactDropoffStart after the last Interacting call.
		interactDropoff = interactDropoffStart;
	}
	
	/// <summary>
	/// Clears both the input system's counter and the Animator's copy. Thresholds such as
	/// interactTime &gt; 1.0 then have to build up again before the next reaction fires, which
	/// spaces out repeated reactions.
	/// </summary>
	public void ResetInteractTime()
	{
		inputSystem.interactTime = 0.0f;
		dogAnimator.SetFloat(hash.interactTimeFloat, 0.0f);
	}
	
	public void InteractionBandaid()
	{
		dogAnimator.SetTrigger(hash.interactBandaidTrigger);
	}
	
	public void InteractionFeather(bool head)
	{
		// Requires full readiness, no special state, an interaction amount above 3 and more than 1
		// second of interaction. Unlike the hairdryer and towel checks, this also applies to the
		// sad and angry branches below.
		if (inputSystem.dogInputReady && inputSystem.dogMoveReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isHurt && !dogMovement.isJumpingOutWindow && !dogMovement.isGoingToBed && !dogMovement.hasStick && dogAnimator.GetFloat(hash.interactAmountFloat) > 3.0f && dogAnimator.GetFloat(hash.interactTimeFloat) > 1.0f) {
			// The time is reset before the emotion is looked at, so every emotion, including the
			// happy ones, uses up the accumulated time.
			ResetInteractTime();
			
			// Happy, indifferent and tired dogs play the feather animation, or sneeze when the
			// head is touched. Neither starts if a Feather or Sneeze state is already playing.
			if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || EmotionClass.currentEmotionType == EmotionClass.emotion.indifferent || EmotionClass.currentEmotionType == EmotionClass.emotion.tired) {
				if (!dogAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Feather") && !dogAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Sneeze")) {
					if (!head) {
						dogAnimator.SetTrigger(hash.interactFeatherTrigger);
					} else {
						dogAnimator.SetTrigger(hash.reactionSneezeTrigger);
					}
				}
			}
			// Sad, angry and very angry dogs turn to look at the held object first, which assumes
			// inputSystem.grabbedRigidbody is set when this runs.
			if (EmotionClass.currentEmotionType == EmotionClass.emotion.sad || EmotionClass.currentEmotionType == EmotionClass.emotion.angry) {
				dogLookAt.SetNewLookAtTarget(inputSystem.grabbedRigidbody.transform);
				ReactionRefuse();
			}
			if (EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry) {
				dogLookAt.SetNewLookAtTarget(inputSystem.grabbedRigidbody.transform);
				ReactionBarkVeryAngryRandom();
			}
		}
	}
	
	public void InteractionHairdryer()
	{
		// The dog also has to be standing still and not scared here, while the feather check has
		// no isMoving or isScared test.
		if (inputSystem.dogInputReady && inputSystem.dogMoveReady && !dogMovement.isMoving && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isHurt && !dogMovement.isScared && !dogMovement.isJumpingOutWindow && !dogMovement.isGoingToBed && !dogMovement.hasStick) {
			// For happy and indifferent dogs this fires on every qualifying call with no time
			// threshold. Only the already-playing Hairdryer state stops it from firing again.
			if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || EmotionClass.currentEmotionType == EmotionClass.emotion.indifferent) {
				if (!dogAnimator.GetCurrentAnimatorStateInfo (0).IsTag("Hairdryer")) {
					dogAnimator.SetTrigger (hash.interactHairdryerTrigger);
				}
			}
			// Refusals wait for more than 1 second of interaction and then reset the time, so a
			// refusing dog reacts at most about once per second of continued use. Tired counts as
			// refusing here, unlike in the feather check.
			if (dogAnimator.GetFloat(hash.interactTimeFloat) > 1.0f) {
				if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired || EmotionClass.currentEmotionType == EmotionClass.emotion.angry || EmotionClass.currentEmotionType == EmotionClass.emotion.sad) {
					ResetInteractTime();
					ReactionRefuse();
				}
				
				if (EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry) {
					ResetInteractTime();
					ReactionBarkVeryAngryRandom();
				}
			}
		}
	}
	
	public void InteractionTickle()
	{
		// The outer check leaves out isVerySad, isScared, isHurt and dogMoveReady so that
		// comforting a distressed dog can still get through. Those states are handled in order
		// below.
		if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isJumpingOutWindow && !dogMovement.isGoingToBed && !dogMovement.hasStick) {
			if (!dogAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Comfort") && dogAnimator.GetFloat(hash.interactAmountFloat) > 3.0f && dogAnimator.GetFloat(hash.interactTimeFloat) > 0.5f) {
				// The order of priority is very sad, then scared, then hurt, then plain emotion.
				// Each comfort trigger fires only once the dog has settled into that state's idle
				// animation, so tickling during the transition into it does nothing.
				if (dogMovement.isVerySad) {
					if (dogAnimator.GetCurrentAnimatorStateInfo (0).IsTag ("VerySadLyingDownIdle")) {
						dogAnimator.SetTrigger (hash.interactComfortVerySadTrigger);
					}
				} else if (dogMovement.isScared) {
					if (dogAnimator.GetCurrentAnimatorStateInfo (0).IsTag("ScaredIdle")) {
						dogAnimator.SetTrigger (hash.interactComfortScaredTrigger);
					}
				} else if (dogMovement.isHurt) {
					if (dogAnimator.GetCurrentAnimatorStateInfo (0).IsTag("InjuredIdle")) {
						dogAnimator.SetTrigger (hash.interactComfortInjuredTrigger);
					}
				} else {
					// Only the tickle itself needs dogMoveReady. The comfort and refusal branches
					// skip that check.
					if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || EmotionClass.currentEmotionType == EmotionClass.emotion.indifferent) {
						if (inputSystem.dogMoveReady) {
							dogAnimator.SetTrigger(hash.interactTickleTrigger);
						}
					}
					
					if (EmotionClass.currentEmotionType == EmotionClass.emotion.sad) {
						if (dogAnimator.GetCurrentAnimatorStateInfo (0).IsTag("SadIdle")) {
							dogAnimator.SetTrigger (hash.interactComfortSadTrigger);
						}
					}
					
					// Angry or tired dogs refuse, and the interaction is then ended and the player
					// forcibly released, so tickling can't go on against a refusal.
					if (EmotionClass.currentEmotionType == EmotionClass.emotion.angry || EmotionClass.currentEmotionType == EmotionClass.emotion.tired) {
						ReactionRefuse();
						inputSystem.InputStopInteracting();
						inputSystem.InputForceReleasePlayer();
					}
					if (EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry) {
						ReactionBarkVeryAngryRandom();
						inputSystem.InputStopInteracting();
						inputSystem.InputForceReleasePlayer();
					}
				}
			}   
		}
	}
	
	public void InteractionTowel()
	{
		// Uses the same amount > 3 and time > 0.5 thresholds as tickling, but distressed states
		// get a refusal instead of comfort.
		if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isJumpingOutWindow && !dogMovement.isGoingToBed && !dogMovement.hasStick && dogAnimator.GetFloat(hash.interactAmountFloat) > 3.0f && dogAnimator.GetFloat(hash.interactTimeFloat) > 0.5f) {
			// A very sad or scared dog refuses only while still. For a very sad dog that is
			// moving, the chain goes on to the scared and hurt checks and then the dogMoveReady
			// branch.
			if (dogMovement.isVerySad && !dogMovement.isMoving) {
				ResetInteractTime();
				ReactionRefuse();
			} else if (dogMovement.isScared && !dogMovement.isMoving) {
					ResetInteractTime();
					ReactionRefuse();
			} else if (dogMovement.isHurt) {
					ResetInteractTime();
					ReactionRefuse();
			} else if (inputSystem.dogMoveReady) {
				// A wet dog accepts the towel in every emotion except very angry. This branch does
				// not reset interaction time, so the towel trigger can fire again on later calls.
				if (dogMovement.isWet) {
					if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || EmotionClass.currentEmotionType == EmotionClass.emotion.indifferent || EmotionClass.currentEmotionType == EmotionClass.emotion.sad || EmotionClass.currentEmotionType == EmotionClass.emotion.angry || EmotionClass.currentEmotionType == EmotionClass.emotion.tired) {
						dogAnimator.SetTrigger(hash.interactTowelTrigger);
					} else if (EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry) {
						ResetInteractTime();
						ReactionBarkVeryAngryRandom();
					}
					
				} else {
					// A dry dog refuses only after more than 1 second of interaction. A tired dry
					// dog matches none of these cases, so nothing happens.
					if (dogAnimator.GetFloat(hash.interactTimeFloat) > 1.0f) {
						if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || EmotionClass.currentEmotionType == EmotionClass.emotion.indifferent || EmotionClass.currentEmotionType == EmotionClass.emotion.sad || EmotionClass.currentEmotionType == EmotionClass.emotion.angry) {
							ResetInteractTime();
							ReactionRefuse();
						}
						
						if (EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry) {
							ResetInteractTime();
							ReactionBarkVeryAngryRandom();
						}
					}
				}
			}
		}
	}
	
	public void CancelReaction()
	{
		dogAnimator.SetTrigger(hash.cancelReactionTrigger);
	}
	
	public void ReactionBarkRandom()
	{		
		if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isHurt && !dogMovement.isScared && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick) {
			if (!dogAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Bark")) {
				// Random.Range with int arguments excludes its upper bound, so (1, 4) returns 1, 2
				// or 3, and each bark is equally likely. A Bark state that is already playing
				// blocks a new one.
				switch (Random.Range(1, 4)) {
				case 1:
					dogAnimator.SetTrigger(hash.reactionBarkBigTrigger);
					break;
				case 2:
					dogAnimator.SetTrigger(hash.reactionBarkSmallTrigger);
					break;
				case 3:
					dogAnimator.SetTrigger(hash.reactionBarkSmallBTrigger);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Uses the same readiness and Bark-state check as ReactionBarkRandom, but always with the
	/// tired bark.
	/// </summary>
	public void ReactionBarkTired()
	{
		if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isHurt && !dogMovement.isScared && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick) {
			if (!dogAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Bark")) {
				dogAnimator.SetTrigger(hash.reactionBarkTiredTrigger);
			}
		}
	}
	
	public void ReactionBarkVeryAngryRandom()
	{
		// Many methods hand off to this one, but its own check still applies. For example, a very
		// sad or scared dog ends up with no bark even when the caller wanted one.
		if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isHurt && !dogMovement.isScared && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick) {
			if (!dogAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Bark")) {
				switch (Random.Range(1, 3)) {
				case 1:
					dogAnimator.SetTrigger(hash.reactionBarkVeryAngryATrigger);
					break;
				case 2:
					dogAnimator.SetTrigger(hash.reactionBarkVeryAngryBTrigger);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// For happy and indifferent dogs, picks one of two giggles from Range(1, 3), which gives 1 or
	/// 2. Unlike the barks, there is no check for a state already playing.
	/// </summary>
	public void ReactionGiggleRandom()
	{
		if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isHurt && !dogMovement.isScared && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick) {
			if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || EmotionClass.currentEmotionType == EmotionClass.emotion.indifferent) {
				switch (Random.Range(1, 3)) {
				case 1:
					dogAnimator.SetTrigger(hash.reactionGiggleLongTrigger);
					break;
				case 2:
					dogAnimator.SetTrigger(hash.reactionGiggleShortTrigger);
					break;
				}
			}
		}
	}
	
	public void ReactionLaughRandom()
	{
		if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isHurt && !dogMovement.isScared && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick) {
			if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || EmotionClass.currentEmotionType == EmotionClass.emotion.indifferent) {
				// Range(1, 5) returns 1 to 4, one for each laugh variant, and each is equally
				// likely.
				switch (Random.Range(1, 5)) {
				case 1:
					dogAnimator.SetTrigger(hash.reactionLaughLeftTrigger);
					break;
				case 2:
					dogAnimator.SetTrigger(hash.reactionLaughRightTrigger);
					break;
				case 3:
					dogAnimator.SetTrigger(hash.reactionLaughShortATrigger);
					break;
				case 4:
					dogAnimator.SetTrigger(hash.reactionLaughShortBTrigger);
					break;
				}
			}
		}
	}
	
	public void ReactionPoke()
	{
		// The Poke-state check comes first, so a poke during a poke animation is ignored.
		// Resetting the look-at target on every accepted poke makes the dog drop whatever it was
		// watching.
		if (!dogAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Poke") && inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick) {
			dogLookAt.ResetLookAtTarget();
			// The order of priority matches the towel check. A very sad or scared dog that is
			// moving matches no branch, because the last branch requires both flags to be false.
			if (dogMovement.isVerySad && !dogMovement.isMoving) {
				dogAnimator.SetTrigger(hash.reactionPokeVerySadTrigger);
			} else if (dogMovement.isScared && !dogMovement.isMoving) {
					dogAnimator.SetTrigger(hash.reactionPokeScaredTrigger);
			} else if (dogMovement.isHurt) {
					dogAnimator.SetTrigger(hash.reactionPokeInjuredTrigger);
			} else if (inputSystem.dogMoveReady && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt) {
				// These cases are separate ifs, not else-ifs. Each emotion matches only one of
				// them, so at most one trigger or bark results.
				if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy) {
					dogAnimator.SetTrigger(hash.reactionPokeExcitedTrigger);
				}
				
				if (EmotionClass.currentEmotionType == EmotionClass.emotion.indifferent) {
					dogAnimator.SetTrigger(hash.reactionPokeIndifferentTrigger);
				}
				
				if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired) {
					dogAnimator.SetTrigger(hash.reactionPokeTiredTrigger);
				}
				
				if (EmotionClass.currentEmotionType == EmotionClass.emotion.sad) {
					dogAnimator.SetTrigger(hash.reactionPokeSadTrigger);
				}
				
				if (EmotionClass.currentEmotionType == EmotionClass.emotion.angry) {
					dogAnimator.SetTrigger(hash.reactionPokeAngryTrigger);
				}
				
				if (EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry) {
					ReactionBarkVeryAngryRandom();
				}
			}
		}
	}
	
	/// <summary>
	/// The dog first stops and resets. If the camera is more than 90 degrees off its facing, it
	/// turns toward the camera instead of dancing, so the dance only starts on a later call.
	/// </summary>
	public void ReactionRadio()
	{
		// This needs both input and move readiness, because the reaction stops the dog and may
		// turn it.
		if (inputSystem.dogInputReady && inputSystem.dogMoveReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isHurt && !dogMovement.isScared && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick) {
			if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || EmotionClass.currentEmotionType == EmotionClass.emotion.indifferent) {
				dogMovement.ResetDog();
				dogMovement.StopMoving();
				// CheckAngle is given the main camera's position and a 90-degree limit. When it
				// returns true, the dog turns toward the camera instead of dancing.
				bool isLookingAway = dogMovement.CheckAngle(Camera.main.transform.position, 90);
				if (isLookingAway) {
					dogMovement.TurnTowardsCamera();
				} else {
					dogEmotionalState.StopIdle();
					// Range(1, 3) picks between the two dance variants. Idle is stopped only on
					// this path, so a dog that is turning keeps its idle behaviour.
					switch (Random.Range(1, 3)) {
					case 1:
						dogAnimator.SetTrigger(hash.reactionRadioATrigger);
						break;
					case 2:
						dogAnimator.SetTrigger(hash.reactionRadioBTrigger);
						break;
					}
				}
			}
		}
	}
	
	public void ReactionRadioStop()
	{
		// Does nothing unless a Radio state is playing, so calling it at other times is harmless.
		if (dogAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Radio")) {
			dogAnimator.SetTrigger(hash.cancelReactionTrigger);
			// Vector3.zero counts as "no destination". A pending destination is resumed through
			// NewDestination after the dance is cancelled.
			if (dogMovement.targetDestination != Vector3.zero) {
				dogMovement.NewDestination (dogMovement.targetDestination);
			} else if (!dogMovement.hasEmotionChange && !dogMovement.hasActivity && !dogMovement.hasRoomActivity && dogMovement.targetDestination == Vector3.zero && !dogMovement.isFollowing && !gameSystem.thunderstorm && !emotionSystem.CheckForEmotionChange()) {
				dogEmotionalState.StartIdle();
			} 
		}
	}
	
	public void ReactionReadyRandom()
	{
		// This check leaves out hasStick, so a dog carrying a stick can still play a ready
		// animation. Range(1, 4) picks one of three variants.
		if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isHurt && !dogMovement.isScared && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow) {
			if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || EmotionClass.currentEmotionType == EmotionClass.emotion.indifferent) {
				if (!dogAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Ready")) {
					switch (Random.Range(1, 4)) {
					case 1:
						dogAnimator.SetTrigger(hash.reactionReadyATrigger);
						break;
					case 2:
						dogAnimator.SetTrigger(hash.reactionReadyBTrigger);
						break;
					case 3:
						dogAnimator.SetTrigger(hash.reactionReadyBarkTrigger);
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The Refuse-state check stops refusals from stacking. Distressed states come before emotion,
	/// and excited or very happy dogs, along with any emotion not listed, fall through to the
	/// generic refusal.
	/// </summary>
	public void ReactionRefuse()
	{
		if (!dogAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Refuse") && inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick) {
			dogLookAt.ResetLookAtTarget();
			if (dogMovement.isVerySad) {
				dogAnimator.SetTrigger(hash.reactionRefuseVerySadTrigger);	
			} else if (dogMovement.isScared) {
				dogAnimator.SetTrigger(hash.reactionRefuseScaredTrigger);
			} else if (dogMovement.isHurt) {
				dogAnimator.SetTrigger(hash.reactionRefuseInjuredTrigger);
			} else if (EmotionClass.currentEmotionType == EmotionClass.emotion.sad) {
				dogAnimator.SetTrigger(hash.reactionRefuseSadTrigger);
			} else if (EmotionClass.currentEmotionType == EmotionClass.emotion.angry) {
				dogAnimator.SetTrigger(hash.reactionRefuseAngryTrigger);
			} else if (EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry) {
				dogAnimator.SetTrigger(hash.reactionRefuseVeryAngryTrigger);
			} else if (EmotionClass.currentEmotionType == EmotionClass.emotion.indifferent || EmotionClass.currentEmotionType == EmotionClass.emotion.tired) {
				dogAnimator.SetTrigger(hash.reactionRefuseIndifferentTrigger);
			} else {
				dogAnimator.SetTrigger(hash.reactionRefuseTrigger);
			}
		}
	}
	
	/// <summary>
	/// HitReaction calls this for water balloons. Only happy and indifferent dogs shake off water,
	/// and every other case does nothing.
	/// </summary>
	public void ReactionShakeOffWater()
	{
		if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isHurt && !dogMovement.isScared && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick) {
			if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || EmotionClass.currentEmotionType == EmotionClass.emotion.indifferent) {
				dogAnimator.SetTrigger(hash.reactionShakeOffWaterTrigger);
			}
		}
	}
	
	public void ReactionSurprisedRandom()
	{
		if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isHurt && !dogMovement.isScared && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow) {
			if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || EmotionClass.currentEmotionType == EmotionClass.emotion.indifferent || EmotionClass.currentEmotionType == EmotionClass.emotion.tired) {
				if (!dogAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Surprised")) {
					// Input readiness, hopping and reacting flags are changed before the trigger
					// and are not restored here. Whatever clears isReacting and dogMoveReady has
					// to run after the animation.
					inputSystem.dogMoveReady = false;
					dogMovement.isHopping = false;
					dogMovement.isReacting = true;
					dogMovement.StopMoving();
					
					switch (Random.Range(1,3)) {
					case 1:
						dogAnimator.SetTrigger (hash.reactionSurprisedATrigger);
						break;
					case 2:
						dogAnimator.SetTrigger (hash.reactionSurprisedBTrigger);
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Has no readiness or emotion check. It only avoids restarting while a VeryHappy state plays,
	/// then picks between the two variants from Range(1, 3).
	/// </summary>
	public void ReactionVeryHappy()
	{
		if (!dogAnimator.GetCurrentAnimatorStateInfo(0).IsTag("VeryHappy")) {
			switch (Random.Range (1, 3)) {
			case 1:
				dogAnimator.SetTrigger(hash.reactionVeryHappyATrigger);
				break;
			case 2:
				dogAnimator.SetTrigger(hash.reactionChasingTailTrigger);
				break;
			}
		}
	}
	
	public void ReactionYawningRandom()
	{
		// Also has no readiness check. Range(1, 4) picks one of three yawns, and none starts while
		// a Yawning state plays.
		if (!dogAnimator.GetCurrentAnimatorStateInfo (0).IsTag("Yawning")) {
			switch (Random.Range (1, 4)) {
			case 1:
				dogAnimator.SetTrigger (hash.reactionYawningBigTrigger);
				break;
			case 2:
				dogAnimator.SetTrigger (hash.reactionYawningShakeTrigger);
				break;
			case 3:
				dogAnimator.SetTrigger (hash.reactionYawningSmallTrigger);
				break;
			}
		}
	}
	
	public void ReactionHit(ActivityClass.activityType hitObject)
	{
		// The hit is recorded before any check, so HitReaction sees the object even when an
		// animation is blocked here, for example during a Hit state.
		hitByThis = hitObject;
		
		if (!dogAnimator.GetCurrentAnimatorStateInfo (0).IsTag("Hit")) {
			// Turning is treated as busy in the same way as the other flags. A busy dog goes to
			// the sound-only branch further down instead of animating.
			if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick && !dogAnimator.GetCurrentAnimatorStateInfo (0).IsTag ("Turning")) {
				if (dogMovement.isVerySad) {
					dogSound.PlayHitSound (1);
					dogAnimator.SetTrigger (hash.reactionHitVerySadTrigger);
				} else if (dogMovement.isScared && !dogMovement.isMoving) {
					dogAnimator.SetTrigger (hash.reactionHitScaredTrigger);
				} else if (dogMovement.isHurt) {
					dogSound.PlayHitSound (1);
					dogAnimator.SetTrigger (hash.reactionPokeInjuredTrigger);
				} else if (!dogMovement.isScared) {
					dogMovement.StopMoving ();
					if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy) {
						dogAnimator.SetTrigger (hash.reactionHitExcitedTrigger);
						// For each animated emotion, a hit from one of these soft or food items
						// passes 2 (happy and indifferent) or 3 (angry and very angry) to
						// PlayHitSound. Every other object passes 1.
						if (hitByThis == ActivityClass.activityType.bouncingball || hitByThis == ActivityClass.activityType.cracker || hitByThis == ActivityClass.activityType.cushion || hitByThis == ActivityClass.activityType.football || hitByThis == ActivityClass.activityType.pillow || hitByThis == ActivityClass.activityType.sausage || hitByThis == ActivityClass.activityType.squeakytoy || hitByThis == ActivityClass.activityType.waterballoon) {
							dogSound.PlayHitSound(2);
						} else {
							dogSound.PlayHitSound (1);
						}
					} else if (EmotionClass.currentEmotionType == EmotionClass.emotion.indifferent || EmotionClass.currentEmotionType == EmotionClass.emotion.tired) {
						dogAnimator.SetTrigger (hash.reactionHitIndifferentTrigger);
						if (hitByThis == ActivityClass.activityType.bouncingball || hitByThis == ActivityClass.activityType.cracker || hitByThis == ActivityClass.activityType.cushion || hitByThis == ActivityClass.activityType.football || hitByThis == ActivityClass.activityType.pillow || hitByThis == ActivityClass.activityType.sausage || hitByThis == ActivityClass.activityType.squeakytoy || hitByThis == ActivityClass.activityType.waterballoon) {
							dogSound.PlayHitSound(2);
						} else {
							dogSound.PlayHitSound (1);
						}
					} else if (EmotionClass.currentEmotionType == EmotionClass.emotion.angry) {
						dogAnimator.SetTrigger (hash.reactionHitIndifferentTrigger);
						if (hitByThis == ActivityClass.activityType.bouncingball || hitByThis == ActivityClass.activityType.cracker || hitByThis == ActivityClass.activityType.cushion || hitByThis == ActivityClass.activityType.football || hitByThis == ActivityClass.activityType.pillow || hitByThis == ActivityClass.activityType.sausage || hitByThis == ActivityClass.activityType.squeakytoy || hitByThis == ActivityClass.activityType.waterballoon) {
							dogSound.PlayHitSound(3);
						} else {
							dogSound.PlayHitSound (1);
						}
					} else if (EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry) {
						dogAnimator.SetTrigger (hash.reactionHitVeryAngryTrigger);
						if (hitByThis == ActivityClass.activityType.bouncingball || hitByThis == ActivityClass.activityType.cracker || hitByThis == ActivityClass.activityType.cushion || hitByThis == ActivityClass.activityType.football || hitByThis == ActivityClass.activityType.pillow || hitByThis == ActivityClass.activityType.sausage || hitByThis == ActivityClass.activityType.squeakytoy || hitByThis == ActivityClass.activityType.waterballoon) {
							dogSound.PlayHitSound(3);
						} else {
							dogSound.PlayHitSound (1);
						}
					} else if (EmotionClass.currentEmotionType == EmotionClass.emotion.sad) {
						dogAnimator.SetTrigger (hash.reactionHitSadTrigger);
					}
				}
			} else {
				// When the dog can't animate, the hit is still heard unless an emotion change,
				// bedtime or the window jump is in progress. Happy dogs pass 2, angry ones pass 3,
				// and the rest pass 1.
				if (!dogMovement.hasEmotionChange && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow) {
					if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy) {
						dogSound.PlayHitSound(2);
					} else if (EmotionClass.currentEmotionType == EmotionClass.emotion.angry || EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry) {
						dogSound.PlayHitSound(3);
					} else {
						dogSound.PlayHitSound(1);
					}
				}
			}
		}		
	}
	
	public void HitReaction()
	{
		// Acts on the hitByThis value recorded by an earlier ReactionHit, and only when the dog is
		// in a normal state. The reset to none at the end runs whether or not this check passes.
		if (inputSystem.dogInputReady && !dogMovement.hasEmotionChange && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick && !dogMovement.isHurt && !dogMovement.isScared && !dogMovement.isVerySad) {
			// all things that affect emotion
			// mostly things that hurt, get the wrong emotion
			if (hitByThis == ActivityClass.activityType.hairdryer || hitByThis == ActivityClass.activityType.hairdryerplug || hitByThis == ActivityClass.activityType.helmet || hitByThis == ActivityClass.activityType.stick) {
				if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || EmotionClass.currentEmotionType == EmotionClass.emotion.indifferent) {
					// The += inside Clamp first adds to the static meter and then stores the
					// clamped sum. For example, an angryMeter of 1.5 becomes 2.5 and is then
					// clamped to 2.0. All meters stay in the 0 to 2 range.
					EmotionSystem.angryMeter = Mathf.Clamp(EmotionSystem.angryMeter += 1.0f, 0.0f, 2.0f);
				} else if (EmotionClass.currentEmotionType == EmotionClass.emotion.sad) {
					EmotionSystem.sadMeter = Mathf.Clamp(EmotionSystem.sadMeter += 1.0f, 0.0f, 2.0f);
				} else if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired) {
					EmotionSystem.sadMeter = Mathf.Clamp(EmotionSystem.sadMeter += 1.0f, 0.0f, 2.0f);
				} else if (EmotionClass.currentEmotionType == EmotionClass.emotion.angry) {
					EmotionSystem.angryMeter = Mathf.Clamp(EmotionSystem.angryMeter += 1.0f, 0.0f, 2.0f);
					EmotionSystem.sadMeter = Mathf.Clamp(EmotionSystem.sadMeter += 1.0f, 0.0f, 2.0f);
				} else if (EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry) {
					// A very angry dog doesn't get any angrier. The sad meter is set straight to
					// its maximum.
					EmotionSystem.sadMeter = 2.0f;
				}
				// This order matters. The Animator gets the new meters, then the emotion system
				// may switch emotion, and then the current activity is cleared.
				SetAnimatorEmotionValues();
				emotionSystem.CheckForEmotionChange();
				gameSystem.ResetCurrentActivity();
			}
			
			// Soft items lead to behavioural reactions instead of meter jumps. Water balloons are
			// handled separately below, and an excited dog busy with an activity doesn't bark.
			if (hitByThis == ActivityClass.activityType.bouncingball || hitByThis == ActivityClass.activityType.cracker || hitByThis == ActivityClass.activityType.cushion || hitByThis == ActivityClass.activityType.football || hitByThis == ActivityClass.activityType.pillow || hitByThis == ActivityClass.activityType.sausage || hitByThis == ActivityClass.activityType.squeakytoy) {
				if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy) {
					if (!dogMovement.hasActivity) {
						ReactionBarkRandom();
					}
				} else if (EmotionClass.currentEmotionType == EmotionClass.emotion.indifferent) {
					ReactionPoke();
				} else if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired) {
					ReactionBarkTired();
				} else if (EmotionClass.currentEmotionType == EmotionClass.emotion.sad) {
					ReactionPoke();
				} else if (EmotionClass.currentEmotionType == EmotionClass.emotion.angry) {
					// An angry dog builds anger by 0.5 per hit. It pokes back only when
					// CheckForEmotionChange returns false, which leaves the emotion change to play
					// instead.
					EmotionSystem.angryMeter = Mathf.Clamp(EmotionSystem.angryMeter += 0.5f, 0.0f, 2.0f);
					SetAnimatorEmotionValues();
					if (!emotionSystem.CheckForEmotionChange()) {
						ReactionPoke();
					}
				} else if (EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry) {
					ReactionBarkVeryAngryRandom();
				}
			}
			
			// Water balloons raise the happy meter by 0.2 for excited or very happy dogs. They
			// raise the sad or angry meters by 0.5 for sad or angry dogs, and the current activity
			// is always reset afterwards.
			if (hitByThis == ActivityClass.activityType.waterballoon) {
				if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy) {
					EmotionSystem.happyMeter = Mathf.Clamp(EmotionSystem.happyMeter += 0.2f, 0.0f, 2.0f);
					SetAnimatorEmotionValues();
					if (!emotionSystem.CheckForEmotionChange()) {
						ReactionShakeOffWater();
					}
				} else if (EmotionClass.currentEmotionType == EmotionClass.emotion.indifferent) {
					// An indifferent dog gets happyMeter set to exactly 1.0, not incremented,
					// whatever its earlier value.
					EmotionSystem.happyMeter = 1.0f;
					SetAnimatorEmotionValues();
					if (!emotionSystem.CheckForEmotionChange()) {
						ReactionShakeOffWater();
					}
				} else if (EmotionClass.currentEmotionType == EmotionClass.emotion.sad || EmotionClass.currentEmotionType == EmotionClass.emotion.verySad) {
					EmotionSystem.sadMeter = Mathf.Clamp(EmotionSystem.sadMeter += 0.5f, 0.0f, 2.0f);
					SetAnimatorEmotionValues();
					if (!emotionSystem.CheckForEmotionChange()) {
						ReactionPoke();
					}
				} else if (EmotionClass.currentEmotionType == EmotionClass.emotion.angry) {
					EmotionSystem.angryMeter = Mathf.Clamp(EmotionSystem.angryMeter += 0.5f, 0.0f, 2.0f);
					SetAnimatorEmotionValues();
					if (!emotionSystem.CheckForEmotionChange()) {
						ReactionPoke();
					}
				} else if (EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry) {
					ReactionBarkVeryAngryRandom();
				} else if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired) {
					ReactionBarkTired();
				}
				gameSystem.ResetCurrentActivity();
			}
		}
		// Clearing the record after every call means a later HitReaction without a new ReactionHit
		// does nothing.
		hitByThis = ActivityClass.activityType.none;
	}
	
	public void PlayWithItem()
	{
		// Starts the play animation for the game system's current item. none, bouncingball and
		// bouncingcloud have no case body, so they do nothing here.
		switch (gameSystem.currentActivityType) {
		case ActivityClass.activityType.none:
			break;
		case ActivityClass.activityType.bouncingball:
			break;
		case ActivityClass.activityType.bouncingcloud:
			break;
		case ActivityClass.activityType.cracker:
			// Grabbable items start play only when the player isn't holding that exact object,
			// meaning nothing is grabbed or something else is. While the player holds it, the call
			// does nothing.
			if (inputSystem.grabbedRigidbody == null || (inputSystem.grabbedRigidbody != null && inputSystem.grabbedRigidbody.gameObject != gameSystem.currentActivity)) {
				inputSystem.dogMoveReady = false;
				inputSystem.dogInputReady = false;
				// Before play starts, input and movement are locked and the item is moved to layer
				// 0. Whatever ends the play animation has to give input back.
				gameSystem.currentActivity.layer = 0;
				PlayEatOnFloor ();
			}
			break;
		case ActivityClass.activityType.cushion:
			if (inputSystem.grabbedRigidbody == null || (inputSystem.grabbedRigidbody != null && inputSystem.grabbedRigidbody.gameObject != gameSystem.currentActivity)) {
				inputSystem.dogMoveReady = false;
				inputSystem.dogInputReady = false;
				gameSystem.currentActivity.layer = 0;
				dogAnimator.SetTrigger(hash.playCushionTrigger);
			}
			break;
		case ActivityClass.activityType.football:
			if (inputSystem.grabbedRigidbody == null || (inputSystem.grabbedRigidbody != null && inputSystem.grabbedRigidbody.gameObject != gameSystem.currentActivity)) {
				inputSystem.dogMoveReady = false;
				inputSystem.dogInputReady = false;
				gameSystem.currentActivity.layer = 0;
				PlayFootball ();
			}
			break;
		// Helmet and pirate hat use the same trigger and skip both the grab check and the layer
		// change.
		case ActivityClass.activityType.helmet:
			inputSystem.dogMoveReady = false;
			inputSystem.dogInputReady = false;
			dogAnimator.SetTrigger(hash.playHelmetTrigger);
			break;
		case ActivityClass.activityType.pillow:
			if (inputSystem.grabbedRigidbody == null || (inputSystem.grabbedRigidbody != null && inputSystem.grabbedRigidbody.gameObject != gameSystem.currentActivity)) {
				inputSystem.dogMoveReady = false;
				inputSystem.dogInputReady = false;
				gameSystem.currentActivity.layer = 0;
				PlayPillow ();
			}
			break;
		case ActivityClass.activityType.piratehat:
			inputSystem.dogMoveReady = false;
			inputSystem.dogInputReady = false;
			dogAnimator.SetTrigger(hash.playHelmetTrigger);
			break;
		case ActivityClass.activityType.sausage:
			if (inputSystem.grabbedRigidbody == null || (inputSystem.grabbedRigidbody != null && inputSystem.grabbedRigidbody.gameObject != gameSystem.currentActivity)) {
				inputSystem.dogMoveReady = false;
				inputSystem.dogInputReady = false;
				gameSystem.currentActivity.layer = 0;
				PlayEatOnFloor ();
			}
			break;
		case ActivityClass.activityType.squeakytoy:
			if (inputSystem.grabbedRigidbody == null || (inputSystem.grabbedRigidbody != null && inputSystem.grabbedRigidbody.gameObject != gameSystem.currentActivity)) {
				inputSystem.dogMoveReady = false;
				inputSystem.dogInputReady = false;
				gameSystem.currentActivity.layer = 0;
				dogAnimator.SetTrigger(hash.playSqueakyToyTrashTrigger);
			}
			break;
		case ActivityClass.activityType.stick:
			if (inputSystem.grabbedRigidbody == null || (inputSystem.grabbedRigidbody != null && inputSystem.grabbedRigidbody.gameObject != gameSystem.currentActivity)) {
				inputSystem.dogMoveReady = false;
				inputSystem.dogInputReady = false;
				gameSystem.currentActivity.layer = 0;
				dogAnimator.SetTrigger (hash.playStickTrigger);
			}
			break;
		}
	}
	
	public void PlayEatInAir()
	{
		dogAnimator.SetTrigger (hash.playEatInAirTrigger);
	}
	
	/// <summary>
	/// Cracker and sausage both use this. Range(1, 3) picks one of two eating variants.
	/// </summary>
	public void PlayEatOnFloor()
	{
		switch (Random.Range (1, 3)) {
		case 1:
			dogAnimator.SetTrigger (hash.playEatOnFloorATrigger);
			break;
		case 2:
			dogAnimator.SetTrigger (hash.playEatOnFloorBTrigger);
			break;
		}
	}
	
	public void PlayFootball()
	{
		// Happy and indifferent dogs play with the ball, and angry ones trash it. Sad and tired
		// dogs get no trigger, while PlayWithItem has already locked input.
		if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || EmotionClass.currentEmotionType == EmotionClass.emotion.indifferent) {
			dogAnimator.SetTrigger(hash.playFootballTrigger);
		} else if (EmotionClass.currentEmotionType == EmotionClass.emotion.angry || EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry) {
			dogAnimator.SetTrigger(hash.playFootballTrashTrigger);
		}
	}
	
	public void PlayFootballHead()
	{
		dogAnimator.SetTrigger(hash.playFootballHeadTrigger);
	}
	
	/// <summary>
	/// The bed animation and the bed camera switch start together. The camera side is toggled, so
	/// each call flips it.
	/// </summary>
	public void PlayGoingToBed()
	{
		dogAnimator.SetTrigger(hash.playBedStartTrigger);
		cameraSystem.ToggleBedCamera();
	}
	
	/// <summary>
	/// Follows the same emotion split as PlayFootball, with the pillow triggers.
	/// </summary>
	public void PlayPillow()
	{
		if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy || EmotionClass.currentEmotionType == EmotionClass.emotion.indifferent) {
			dogAnimator.SetTrigger(hash.playPillowTrigger);
		} else if (EmotionClass.currentEmotionType == EmotionClass.emotion.angry || EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry) {
			dogAnimator.SetTrigger(hash.playPillowTrashTrigger);
		}
	}
	
	/// <summary>
	/// Range(1, 3) picks one of two stick-return variants, with no readiness or emotion check.
	/// </summary>
	public void PlayReturnStick()
	{
		switch (Random.Range (1, 3)) {
		case 1:
			dogAnimator.SetTrigger (hash.playReturnStickATrigger);
			break;
		case 2:
			dogAnimator.SetTrigger (hash.playReturnStickBTrigger);
			break;
		}
	}
	
	public void PlayWithRoom()
	{
		// Room activities lock input and movement just as item play does. none does nothing.
		switch (gameSystem.currentRoomActivityType) {
		case ActivityClass.roomActivityType.none:
			break;
		case ActivityClass.roomActivityType.propeller:
			inputSystem.dogMoveReady = false;
			inputSystem.dogInputReady = false;
			dogAnimator.SetTrigger(hash.playPropellerTrigger);
			break;
		case ActivityClass.roomActivityType.waterbasin:
			inputSystem.dogMoveReady = false;
			inputSystem.dogInputReady = false;
			dogAnimator.SetTrigger(hash.playDrinkWaterTrigger);
			break;
		}
	}
	
	/// <summary>
	/// Only clears the bool, and the Animator's transitions decide how the propeller animation
	/// ends.
	/// </summary>
	public void StopPlayPropeller()
	{
		dogAnimator.SetBool(hash.playPropellerIsOnBool, false);
	}
	
	public void Blink(int blinkTrigger) 
	{
		// The caller passes the trigger's parameter ID directly, so it has to be a valid trigger
		// ID from the same Animator.
		dogAnimator.SetTrigger(blinkTrigger);
	}
}
