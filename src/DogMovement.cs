/*
 * Moves a dog character around the room by steering its own transform on every physics step, while
 * a NavMeshAgent only supplies path corners and checks that targets lie on the walkable area.
 * Callers set a goal through NewDestination or its helpers, which move the point onto the walkable
 * area and load speed and damping that depend on the current emotion. FixedUpdate then eases
 * speed, turns toward the agent's steering target, an activity object or a stick return point, and
 * calls ReachedDestination once the dog is close enough. ReachedDestination stops all motion and
 * picks the next animation from the state flags, falling back to idling. A follow mode, eating and
 * thirst counters, and IK dragging of the fringe all use the same flags and the same input-system
 * state.
 */
using System.Collections;
using System.Collections.Generic;
using RootMotion.FinalIK;
using UnityEngine;
using UnityEngine.AI;

public class DogMovement : MonoBehaviour {

	public Transform myDestination, myNavDestination;
	public bool hasReachedDestination;
	public bool hasActivity, hasRoomActivity, hasEmotionChange, hasStick, hasHelmet, hasHat;
	public bool isIdling, isMoving, isHopping, isReacting, isFollowing, canHop, canStumble, isVerySad, isHurt, isScared, isGoingToBed, isJumpingOutWindow, isWet, isThirsty, isFull;
	public bool faceShelf;

	/// <summary>
	/// Counters compared against their limits in EatCount. thirstyCount is cleared only by
	/// DrankWater, and eatCount only by ResetEatCount.
	/// </summary>
	public int eatCount, eatLimit, thirstyCount, thirstyLimit;

	public Transform followTransform;
	/// <summary>
	/// followTimer restarts after each follow step, while followTimerGlobal keeps running for the
	/// whole follow and ends it once it passes 6 s. followOffset is the distance that separates
	/// approaching from waiting, and followMoveOffset is how far short of the target each approach
	/// stops.
	/// </summary>
	public float followTimer, followTimerGlobal, followOffset, followMoveOffset;

	[HideInInspector]
	public float moveSpeed, targetMoveSpeed, moveSpeedDamping, emotionTargetMoveSpeed, emotionMoveSpeedDamping;
	/// <summary>
	/// These values replace the emotion values in FixedUpdate whenever the dog is hopping in an
	/// excited or very happy mood.
	/// </summary>
	public float hopTargetMoveSpeed, hopSpeedDamping;
	public float hopTargetTurnSpeed, hopTurnDamping;
	[HideInInspector]
	public float turnSpeed, targetTurnSpeed, turnSpeedDamping, emotionTargetTurnSpeed, emotionTurnSpeedDamping;
	[HideInInspector]
	public float moveTurn;
	[HideInInspector]
	public Vector3 targetDestination = Vector3.zero, targetRotation = Vector3.zero, activatedItemPosition = Vector3.zero;
	public float activatedItemOffset;
	public float distanceToItem;

	private GameObject gameController;
	private GameSystem gameSystem;
	private InputSystem inputSystem;
	private HashIDs hash;
	private Animator dogAnimator;
	private NavMeshAgent dogNav;
	private DogAnimation dogAnimation;
	private DogEmotionalState dogEmotionalState;
	private DogLookAt dogLookAt;
	private Transform shelfCOG, shelfFloor, returnStick;
	public GameObject helmet;
	public ItemClass helmetClass;
	public GameObject hat;
	public ItemClass hatClass;
	public Collider dogCollider;
	public Transform fringe, fringeTip, fringeDefPos;
	public CCDIK fringeIK;
	public CapsuleCollider fringeCollider;

	public Transform[] roomWaypoints;
	public Transform roomWaypointA, roomWaypointB, roomWaypointC, roomWaypointD;

	public GameObject navMeshIPAD, navMeshIPHONE;
	/// <summary>
	/// Area mask used by CheckDestination when it samples the NavMesh. It stays 0 until
	/// SetupNavMesh sets it to match the agent's mask.
	/// </summary>
	int walkableArea = 0;

	void Awake () {
		gameController = GameObject.FindGameObjectWithTag("GameController");
		inputSystem = gameController.GetComponent<InputSystem>();
		gameSystem = gameController.GetComponent<GameSystem>();
		hash = gameController.GetComponent<HashIDs>();
		dogAnimator = GetComponent<Animator>();
		dogNav = GetComponent<NavMeshAgent> ();
		// Turning rotates the transform by hand, so the agent must not also rotate the body.
		dogNav.updateRotation = false;
		dogAnimation = GetComponent<DogAnimation>();
		dogEmotionalState = GetComponent <DogEmotionalState>();
		dogLookAt = GetComponent<DogLookAt>();
		shelfCOG = GameObject.FindGameObjectWithTag("ShelfCOG").transform;
		shelfFloor = GameObject.Find("ShelfFloorPosition").transform;
		returnStick = GameObject.Find("ReturnStickPosition").transform;	
		// MoveToRoomWaypoints picks indices 0 to 3 from this array, so it needs exactly these four
		// entries.
		roomWaypoints = new Transform[4] {roomWaypointA, roomWaypointB, roomWaypointC, roomWaypointD};	
	}
	
	/// <summary>
	/// Runs the follow logic first, then steering toward targetDestination, and finally passes the
	/// resulting speed and turn to the animation layer on every step, including steps where nothing
	/// moved. In FixedUpdate, Time.deltaTime returns the fixed timestep.
	/// </summary>
	void FixedUpdate () {
		if (isFollowing){
			followTimer += Time.deltaTime;
			followTimerGlobal += Time.deltaTime;
		}

		// Following only happens while input allows movement and no reaction or emotion change is
		// playing, and only in the excited or very happy moods.
		if (isFollowing && inputSystem.dogMoveReady && !isReacting && !hasEmotionChange) {
			if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited
			|| EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy) {

				if (dogLookAt.isUpdatingLookAt) {
					dogEmotionalState.StopUpdatingLookAt();
				}
				
				if (inputSystem.dogMoveReady) {
					FollowSomething(followTransform);
				}

				// A stumble can only be rolled while hopping faster than 2 within 1.2 of the room
				// centre. After a roll succeeds, canStumble becomes false, so this block stops
				// running until canStumble is set back to true.
				if (isHopping && moveSpeed > 2f && canStumble && !isJumpingOutWindow && !isGoingToBed && !hasStick && CheckCenterOfRoom(1.2f)) {
					bool stumbleCheck = Stumble();
					
					if (stumbleCheck) {
						canStumble = false;
						dogAnimator.SetBool(hash.stumbleBool, true);
					} else {
						canStumble = true;
						dogAnimator.SetBool(hash.stumbleBool, false);
					}
				}
			}
		}

		if (!hasReachedDestination && inputSystem.dogMoveReady && targetDestination != Vector3.zero && !isReacting && !hasEmotionChange) {
			if (activatedItemPosition != Vector3.zero) {
				// When no item is active, distanceToItem keeps its old value. That is harmless
				// because the item check below also requires a non-zero activatedItemPosition.
				distanceToItem = Vector3.Distance(transform.position, activatedItemPosition);
			}
		
			float distance = Vector3.Distance(transform.position, targetDestination);
			
			if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited
			|| (EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy)) {
				if (isHopping) {					
					turnSpeedDamping = hopTurnDamping;
					moveSpeedDamping = hopSpeedDamping;
					targetTurnSpeed = hopTargetTurnSpeed;
					targetMoveSpeed = hopTargetMoveSpeed;
				}

				// Arrival checks come first, in this order: within 0.1 of the goal, within
				// activatedItemOffset of the item, or carrying the stick into the zone where z is
				// below -2.2 and x is between -0.8 and 0.8.
				if (distance <= 0.1) {
					ReachedDestination();
				} else if (distanceToItem < activatedItemOffset && activatedItemPosition != Vector3.zero) {
					ReachedDestination();
				} else if (hasStick && transform.position.z < -2.2f && Mathf.Abs(transform.position.x) < 0.8f) {
					ReachedDestination();
				} else if (distance > 2.4 && canHop) {
					isHopping = true;
					dogAnimator.SetBool(hash.hoppingBool, true);
					Moving();
					Turning();
				} else if (distance > 0.5 && isScared) {
					isHopping = true;
					dogAnimator.SetBool(hash.hoppingBool, true);
					Moving();
					Turning();
				} else if (distance > 1.2 && hasActivity && canHop // dog vill hoppa till item
					&& (gameSystem.currentActivityType == ActivityClass.activityType.airplane
					|| gameSystem.currentActivityType == ActivityClass.activityType.bouncingball
					|| gameSystem.currentActivityType == ActivityClass.activityType.cracker
					|| gameSystem.currentActivityType == ActivityClass.activityType.football
					|| gameSystem.currentActivityType == ActivityClass.activityType.stick 
					|| gameSystem.currentActivityType == ActivityClass.activityType.sausage
					|| gameSystem.currentActivityType == ActivityClass.activityType.squeakytoy)) {
					isHopping = true;
					dogAnimator.SetBool(hash.hoppingBool, true);
					Moving();
					Turning();
				} else {				
					Moving();
					Turning();
				}

				// Brakes a hop near the goal. At a distance of 0.4 the target speed becomes 1.2,
				// and at 0.15 it becomes 0.45, so the speed eases down toward the 0.1 arrival
				// cutoff.
				if (distance < 0.5 && !hasReachedDestination && isHopping) {
					targetMoveSpeed = distance * 3f;
				}

				// Within the band from 0.7 to 1.2, the dog looks at the floor spot it is heading
				// to, but only when no activity owns its gaze.
				if (distance < 1.2f && distance > 0.7f && !hasReachedDestination && !hasActivity && !hasRoomActivity) {
					dogLookAt.SetNewLookAtTargetFloor(targetDestination);
				}				
			} else if (EmotionClass.currentEmotionType == EmotionClass.emotion.neutral
			|| EmotionClass.currentEmotionType == EmotionClass.emotion.sad
			|| EmotionClass.currentEmotionType == EmotionClass.emotion.tired
			|| EmotionClass.currentEmotionType == EmotionClass.emotion.angry
			|| EmotionClass.currentEmotionType == EmotionClass.emotion.sad
			|| EmotionClass.currentEmotionType == EmotionClass.emotion.verySad
			|| EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry) {

				// Calm and negative moods never hop. Arrival is by distance or item range only, so
				// the stick zone does not count here.
				if (distance <= 0.1) {
					ReachedDestination();
				} 
				 else if (distanceToItem < activatedItemOffset && activatedItemPosition != Vector3.zero) {
					ReachedDestination();
				} else {
					Moving();
					Turning();
				}

				if (distance < 0.3 && !hasReachedDestination) {
					// A gentler brake than the hop case: at 0.2 the target speed becomes 0.4.
					targetMoveSpeed = distance * 2f;
				}
			}
		}
		// moveTurn is produced in degrees by Turning and converted here just as it goes to the
		// animation layer, so DogAnimation.Move receives radians and moveTurn stays in degrees.
		dogAnimation.Move(moveSpeed, moveTurn * Mathf.Deg2Rad);
	}

	public void ResetDog() {
		// Precedence reads as (isScared && isMoving) || isJumpingOutWindow, and either case leaves
		// the current state untouched.
		if (isScared && isMoving || isJumpingOutWindow){
			return;
		}
		if (gameSystem.currentActivity != null){
			gameSystem.ResetCurrentActivity();
		}

		if (isFollowing){ // hunden tappar interaktion med current activity/follow
			ClearFollowSomething();
		}
		
		if (isThirsty) {
			dogEmotionalState.ResetThirstyTimer();
		}

		dogEmotionalState.StopIdle();			
	}

	// Setup destination
	public void NewDestination(Vector3 newDestination){
		// The goal is moved onto the NavMesh first. Idling stops even when the current emotion is
		// in neither list below, and in that case no goal is set.
		newDestination = CheckDestination(newDestination);
		dogEmotionalState.StopIdle();
		
		if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited
		|| (EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy)) {
			
			// Keeps 30% of the current turn speed, so a turn already underway does not stop dead:
			// 0.5 becomes 0.15. The calm branch resets it to 0 instead.
			turnSpeed = turnSpeed * 0.3f;
			targetMoveSpeed = emotionTargetMoveSpeed;
			moveSpeedDamping = emotionMoveSpeedDamping;				
			targetTurnSpeed = emotionTargetTurnSpeed;
			turnSpeedDamping = emotionTurnSpeedDamping;
			// The agent's path is used only through steeringTarget in Turning. Setting
			// targetDestination to a non-zero value is what starts FixedUpdate's steering.
			dogNav.SetDestination(newDestination);
			targetDestination = newDestination;

			hasReachedDestination = false;
		} else if (EmotionClass.currentEmotionType == EmotionClass.emotion.neutral
		|| EmotionClass.currentEmotionType == EmotionClass.emotion.tired
		|| EmotionClass.currentEmotionType == EmotionClass.emotion.sad
		|| EmotionClass.currentEmotionType == EmotionClass.emotion.verySad
		|| EmotionClass.currentEmotionType == EmotionClass.emotion.angry
		|| EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry) {
			
			// Clears the sitting pose so the dog gets up before it walks.
			if (dogAnimator.GetBool(hash.tiredSittingBool)) {
				dogAnimator.SetBool(hash.tiredSittingBool, false);
			}

			turnSpeed = 0f;
			targetMoveSpeed = emotionTargetMoveSpeed;
			moveSpeedDamping = emotionMoveSpeedDamping; 
			targetTurnSpeed = emotionTargetTurnSpeed;
			turnSpeedDamping = emotionTurnSpeedDamping;

			dogNav.SetDestination(newDestination);
			targetDestination = newDestination;


			hasReachedDestination = false;
		}
	}

	/// <summary>
	/// Works in three tiers. A point within 0.01 of the mesh is kept exactly, a point within 1.0 is
	/// replaced by the nearest mesh point, and otherwise the edge nearest the agent's current
	/// position is used. The input is returned unchanged only if all three fail.
	/// </summary>
	public Vector3 CheckDestination (Vector3 destination) {
		NavMeshHit hit;
		bool onNavMesh = NavMesh.SamplePosition(destination, out hit, 0.01f, walkableArea);
		if (onNavMesh) {
			return destination;
		} else if (NavMesh.SamplePosition(destination, out hit, 1.0f, walkableArea)) {
			return hit.position;
		}

		NavMeshHit closestEdge;
		if (dogNav.FindClosestEdge(out closestEdge)) {
			return closestEdge.position;
		} else {
			print ("fan i helvete om detta händer");
			return destination;
		}		
	}

	public void RandomDestination(Vector3 sourcePosition, float maxDistance) {
		Vector2 randomPos = Random.insideUnitCircle;
		// Normalising puts the point on a circle of radius maxDistance rather than inside it. For
		// example, a source of (0,0,-1) with 0.2 lands exactly 0.2 away in XZ.
		randomPos.Normalize();
		randomPos *= maxDistance;

		sourcePosition.x += randomPos.x;
		sourcePosition.z += randomPos.y;
		Vector3 pos = sourcePosition;
		pos.y = 0;
		
		NewDestination(CheckDestination(pos));
	}

	public void MoveCloserToDestination(Vector3 destination, float distanceFrom) {
		Vector3 offset = destination - transform.position;
		// Stops distanceFrom short of the destination along the line from the dog. With the dog at
		// (0,0,0), a destination of (3,0,0) and distanceFrom 1, the offset is clamped to (1,0,0)
		// and the result is (2,0,0). If the dog is already within distanceFrom, the result is its
		// own position.
		Vector3 pos = destination - Vector3.ClampMagnitude(offset, distanceFrom);
		pos.y = 0;

		NewDestination(CheckDestination(pos));
	}

	public void MoveToRoomWaypoints() {
		// ta reda på vilken waypoint hunden är vid just nu
		Transform closestWaypoint = null, 
		randomWaypoint = null;
		// Waypoints 100 or more away are never chosen as closest. If none is nearer,
		// closestWaypoint stays null and any waypoint is accepted below.
		float lastmagnitude = 100;

		foreach (var item in roomWaypoints) {
			var dist = Vector3.Distance(transform.position, item.position);
			if (dist < lastmagnitude) {
				lastmagnitude = dist;
				closestWaypoint = item;
			}
		}

		// slumpa vilken annan waypoint hunden ska till
		while (randomWaypoint == null) {
			// Rerolls until it picks a waypoint other than the closest, so the dog always heads
			// somewhere new.
			int value = Random.Range(0, 4);
			if (roomWaypoints[value] != closestWaypoint) {
				randomWaypoint = roomWaypoints[value];
				// gå endast nära randomwaypoint
				RandomDestination(randomWaypoint.position, 0.2f);
				dogLookAt.SetNewLookAtTargetFloor(randomWaypoint.position);
			}
		}
	}

	public bool CheckCenterOfRoom (float radius) {
		// The room centre is the fixed world point (0,0,-1), and the distance includes height.
		float distance = Vector3.Distance(transform.position, new Vector3(0,0,-1));
		if (distance < radius) {
			return true;
		}
		return false;
	}

	public void MoveToCenterOfRoom() {
		Vector3 centerOfRoom = new Vector3(0,0,-1);
		// Lands on a ring of radius 0.2 around the centre rather than on it.
		RandomDestination(centerOfRoom, 0.2f);
		dogLookAt.SetNewLookAtTargetFloor(centerOfRoom);
	}

	public void MoveTowardsCamera() {
		
		// Steps half a unit toward -z and halves x to pull toward the middle. A dog at x 1.2, z 0
		// heads to x 0.6, z -0.5.
		Vector3 dest = transform.position;
		dest.z = transform.position.z - 0.5f;
		dest.x = dest.x * 0.5f;
		dogLookAt.DogLookingCamera();
		dogEmotionalState.StopIdle();

		NewDestination(dest);
	}

	/// <summary>
	/// Clears all three sentinel vectors and points the agent at its own position so no path
	/// remains. It then runs the first matching follow-up in this order: bed, very sad, window,
	/// scared, item activity, room activity, shelf, idle.
	/// </summary>
	public void ReachedDestination() {
		targetDestination = Vector3.zero;
		targetRotation = Vector3.zero;
		activatedItemPosition = Vector3.zero;
		dogNav.SetDestination(transform.position);
		moveSpeed = 0;
		moveTurn = 0; 
		turnSpeed = 0; 
		hasReachedDestination = true;
		isMoving = false;
		isHopping = false;
		dogAnimator.SetBool(hash.hoppingBool, false);

		if (isGoingToBed) {
			dogAnimation.PlayGoingToBed();
			return;
		} else if (isVerySad) {
			dogAnimation.VerySadLyingDown();
			return;
		} else if (isJumpingOutWindow) {
			// With the window closed, the activity is reset and the method ends without idling or
			// giving movement back.
			if (gameSystem.windowIsOpen) {
				dogAnimator.SetBool(hash.playWindowJumpInBool, false);
				dogAnimator.SetTrigger(hash.playWindowJumpOutTrigger);
				return;
			} else {
				gameSystem.ResetCurrentActivity();
			}
		} else if (isScared) {
			// Both checks can pass in one call, and both turn toward the same aim point.
			if (gameSystem.hairDryerPluggedIn) {
				TurnOnSpot(gameSystem.thunderStormAim.position);
			}
			
			if (gameSystem.currentRoomActivityType == ActivityClass.roomActivityType.thunderstorm) {
				TurnOnSpot(gameSystem.thunderStormAim.position);
			}

			return;
		} else if (hasActivity 
				&& !isFollowing
				&& (gameSystem.currentActivityType == ActivityClass.activityType.cracker
				 || gameSystem.currentActivityType == ActivityClass.activityType.cushion
				 || gameSystem.currentActivityType == ActivityClass.activityType.football 
				 || gameSystem.currentActivityType == ActivityClass.activityType.pillow
				 || gameSystem.currentActivityType == ActivityClass.activityType.sausage
				 || gameSystem.currentActivityType == ActivityClass.activityType.stick
				 || gameSystem.currentActivityType == ActivityClass.activityType.squeakytoy)) {
			if (hasStick) {
				dogAnimation.PlayReturnStick();
			} else {
				dogAnimation.PlayWithItem();
			}
			return;
		} else if (hasRoomActivity) {
			dogAnimation.PlayWithRoom();
			return;
		} else 	if (faceShelf) {
			FaceShelf ();			
			return;
		} else {
			// Only this fallback gives movement input back to the dog.
			inputSystem.dogMoveReady = true;
			
			if (!isFollowing) {
				dogEmotionalState.StartIdle();
				dogLookAt.UpdateDogLooking();
			}
			return;
		}
	}

	// Move direction
	private void Moving () {
		isMoving = true;
		// The agent's velocity is zeroed each step so the agent never carries the body. Speed
		// eases by the damping fraction, so with a target of 2 and damping of 0.1 it goes 0, 0.2,
		// 0.38, and so on, and the dog is translated along its local forward axis.
		dogNav.velocity = Vector3.zero;
		moveSpeed = Mathf.Lerp(moveSpeed, targetMoveSpeed, moveSpeedDamping);
		transform.Translate(Vector3.forward * moveSpeed * Time.deltaTime);
	}

	// Stops the dog from moving at once
	public void StopMoving() {
		// The same reset as ReachedDestination, but without choosing a follow-up animation or
		// idle.
		dogNav.SetDestination(transform.position);
		moveSpeed = 0;
		moveTurn = 0;
		turnSpeed = 0;		
		targetDestination = Vector3.zero;
		targetRotation = Vector3.zero;
		activatedItemPosition = Vector3.zero;
		isMoving = false;
		isHopping = false;
		dogAnimator.SetBool(hash.hoppingBool, false);
		hasReachedDestination = true;
	}

	// Figure out destination during movement for turning towards goal
	private void Turning () {
		// Heads for the activity object, flattened to the floor, when the dog has an item or room
		// activity and is not following, carrying the stick, scared or at the window, and nothing
		// is grabbed. Otherwise it heads for the stick return point while carrying the stick, or
		// for the agent's next path corner.
		if ((hasActivity || hasRoomActivity)
			&& !isFollowing && !hasStick && !isScared && !isJumpingOutWindow && gameSystem.currentActivity != null && inputSystem.grabbedRigidbody == null) {
			Vector3 currActivity = gameSystem.currentActivity.transform.position;
			currActivity.y = 0;
			targetRotation = currActivity - transform.position;
		} else if (hasStick) {
			targetRotation = returnStick.position - transform.position;
		} else {
			targetRotation = dogNav.steeringTarget - transform.position;
		}

		targetRotation.y = 0;
		Quaternion neededRotation = Quaternion.LookRotation(targetRotation, transform.up);
		
		// Dividing turnSpeed by half the remaining angle keeps each step's rotation roughly
		// constant in degrees. With turnSpeed 0.5 and 40° left, angleDiff is 20 and t is 0.025,
		// about 1° per step. Under 1° the plain turnSpeed finishes the turn.
		float angleDiff = Quaternion.Angle(transform.rotation, neededRotation) / 2f;

		// Smoothes out the turning
		turnSpeed = Mathf.Lerp(turnSpeed, targetTurnSpeed, turnSpeedDamping);
		if (angleDiff > 0.5f){
			transform.rotation=Quaternion.Lerp(transform.rotation, neededRotation, turnSpeed / angleDiff);
		} else {			
			transform.rotation=Quaternion.Lerp(transform.rotation, neededRotation, turnSpeed);
		}
				
		// Check angle difference
		float totalAngle = Quaternion.Angle (transform.rotation, neededRotation);
		// Figure out if dog has to turn towards left or right way
		var third = Vector3.Cross (transform.forward, targetRotation);
		// With Unity's left-handed axes, a positive cross-product y means the target is to the
		// right. moveTurn is the signed angle still remaining after this step, in degrees, so 30°
		// left gives -30.
		moveTurn = Mathf.Sign (third.y);
		moveTurn *= totalAngle;
	}

	public void TurnOnSpot(Vector3 targetRot){		
		// Skipped while layer 0 is in a state tagged "Turning", so a turn is not retriggered
		// mid-turn. The animator receives the signed angle, positive to the right.
		if (!dogAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Turning")) {
			Vector3 forward = transform.forward;
			Vector3 dest = targetRot - transform.position;
			float angle = Vector3.Angle(forward,dest);
			var third = Vector3.Cross (forward, dest);
			float sign = Mathf.Sign (third.y);
			sign *= angle;
			dogAnimator.SetFloat(hash.turnOnSpotFloat, sign);
			dogAnimator.SetTrigger(hash.turnOnSpotTrigger);
		}
	}

	public void TurnTowards(Vector3 targetRot) {		
		// Same signed-angle calculation as TurnOnSpot, but it fires the turn-towards trigger.
		if (!dogAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Turning")) {
			Vector3 forward = transform.forward;
			Vector3 dest = targetRot - transform.position;
			float angle = Vector3.Angle(forward,dest);
			var third = Vector3.Cross (forward, dest);
			float sign = Mathf.Sign (third.y);
			sign *= angle;
			dogAnimator.SetFloat(hash.turnOnSpotFloat, sign);
			dogAnimator.SetTrigger(hash.turnTowardsTrigger);
		}
	}	

	public void TurnOnSpotCamera(){		
		if (!dogAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Turning")) {
			Vector3 camPos = Camera.main.transform.position;
			camPos.y = 0;
			camPos.z = -3;
			// The target's x is the camera's x minus the dog's x, at z -3 on the floor. With the
			// camera at x 0 and the dog at x 1, the target is (-1,0,-3).
			camPos.x = camPos.x + (transform.position.x * -1);

			Vector3 forward = transform.forward;
			Vector3 dest = camPos - transform.position;
			float angle = Vector3.Angle(forward,dest);
			var third = Vector3.Cross (forward, dest);
			float sign = Mathf.Sign (third.y);
			sign *= angle;
			dogAnimator.SetFloat(hash.turnOnSpotFloat, sign);
			dogAnimator.SetTrigger(hash.turnTowardsTrigger);
		}
	}

	public void TurnTowardsCamera () {		
		// Computes the same camera target and fires the same trigger as TurnOnSpotCamera.
		if (!dogAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Turning")) {
			Vector3 camPos = Camera.main.transform.position;
			camPos.y = 0;
			camPos.z = -3;
			camPos.x = camPos.x + (transform.position.x * -1);

			Vector3 forward = transform.forward;
			Vector3 dest = camPos - transform.position;
			float angle = Vector3.Angle(forward,dest);
			var third = Vector3.Cross (forward, dest);
			float sign = Mathf.Sign (third.y);
			sign *= angle;
			dogAnimator.SetFloat(hash.turnOnSpotFloat, sign);
			dogAnimator.SetTrigger(hash.turnTowardsTrigger);
		}
	}

	public bool CheckAngle (Vector3 targetRot, float angle) {
		Vector3 forward = transform.forward;
		Vector3 dest = targetRot - transform.position;
		// An unsigned 3D angle that includes any height difference. Returns true when the angle
		// exceeds the threshold.
		float angleCheck = Vector3.Angle(forward,dest);

		if (angleCheck > angle) {
			return true;
		} else {
			return false;
		}
	}

	public float CheckExactAngle(Vector3 targetRot) {
		Vector3 forward = transform.forward;
		Vector3 dest = targetRot - transform.position;
		float angleCheck = Vector3.Angle(forward,dest);

		Vector3 third = Vector3.Cross(forward, dest);
		float sign = Mathf.Sign (third.y);
		// A signed angle in degrees, positive when the target is to the dog's right.
		sign *= angleCheck;
		
		return sign;
	}

	public void FollowSomething (Transform followThis) {
		// FixedUpdate calls this each step while following in an excited or very happy mood. The
		// two timers pace approaches every 0.2 s and reactions every 1.5 to 2 s.
		Vector3 followPos = followThis.position;
		followPos.y = 0;
		float distance = Vector3.Distance(transform.position, followPos);

		if (followTimerGlobal < 6f) {
			if (distance > followOffset && followTimer > 0.2f) {
				if (dogLookAt.newLookAtTarget != followThis) {
					dogLookAt.SetNewLookAtTarget(followThis);
				}
				MoveCloserToDestination(followThis.position, followMoveOffset);
				followTimer = 0;
			} else if (distance < followOffset && followTimer > UnityEngine.Random.Range(1.5f,2f)) {
				bool angleCheck = CheckAngle(followThis.position, 70f);
				if (angleCheck) {
					// Halts both steering and following until dogMoveReady is set back to true.
					inputSystem.dogMoveReady = false;
					Vector3 newPosY00 = followThis.position;
					newPosY00.y = 0f;
					TurnTowards(newPosY00);
				} else {
					if (dogLookAt.newLookAtTarget != followThis) {
						dogLookAt.SetNewLookAtTarget(followThis);
					} else {
						dogLookAt.ResetLookAtTarget();
					}
					dogAnimation.ReactionBarkRandom();
				}
				followTimer = 0;
			}
		} else {
			// Reads the followTransform field, not the parameter. ClearFollowSomething nulls that
			// field, so it must run afterwards.
			gameSystem.ResetCurrentActivity(followTransform.gameObject);					
			ClearFollowSomething();
			dogEmotionalState.StartIdle();
		}
	}

	public void ClearFollowSomething() {
		// Clearing isFollowing stops FixedUpdate's follow block and the follow-timer counting.
		isFollowing = false;
		followTimer = 0;
		followTimerGlobal = 0;
		followTransform = null;
		followOffset = 0;
		followMoveOffset = 0;
	}

	public bool Stumble() {
		// The roll is an integer from 1 to 99. When wet, 98 and 99 succeed (2 in 99); when dry,
		// only 99 does (1 in 99). The roll repeats on every eligible physics step.
		int value = Random.Range(1,100);
		if (isWet) {		
			if (value > 97) {
				return true;
			}
			return false;
		}

		if (value > 98) {		
			return true;
		}		
		return false;
		
	}

	public void FaceShelf() {
		if (inputSystem.dogInputReady && !hasEmotionChange) {		
			// The propeller room activity is the one case that still allows shelf facing during an
			// activity.
			if (!isVerySad && !isHurt && !isScared && !isGoingToBed && !isJumpingOutWindow && !hasStick && (!hasActivity || gameSystem.currentRoomActivityType == ActivityClass.roomActivityType.propeller)) {
				if (isThirsty) {
					dogEmotionalState.ResetThirstyTimer();
				}
				// Existing activity, motion, idle and gaze are all cleared before the shelf
				// approach starts.
				gameSystem.ResetCurrentActivity();
				StopMoving();
				dogEmotionalState.StopIdle();
				dogLookAt.ResetLookAtTarget();

				float distance = Vector3.Distance(transform.position, shelfFloor.position);

				// Too close to the shelf floor or too far left: the dog first walks to
				// (0.5,0,-0.5) with faceShelf set, so arrival calls FaceShelf again from that
				// spot.
				if (distance < 1.6f || transform.position.x < -1.1f) {
					faceShelf = true;
					NewDestination(new Vector3 (0.5f, 0f, -0.5f));
				} else {
					faceShelf = false;
					dogLookAt.SetNewLookAtTarget(shelfCOG);
					// More than 45° off the shelf floor point: the dog turns toward it. Otherwise
					// it reacts or idles depending on mood.
					bool angleCheck = CheckAngle(shelfFloor.position, 45f);
					if (angleCheck) {
						faceShelf = true;
						Vector3 newPosY00 = shelfFloor.position;
						newPosY00.y = 0f;
						TurnTowards(newPosY00);
					} else if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited
					|| EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy) {
						dogAnimation.ReactionReadyRandom();
					} else {
						dogEmotionalState.StartIdle();
					}
				}
			}
		}
	}

	public void DogHasHelmet(bool pluggedIn, GameObject thisHelmet) {
		// When unplugged, the passed object is ignored and both references are cleared.
		if (pluggedIn) {
			hasHelmet = true;
			helmet = thisHelmet;
			helmetClass = helmet.GetComponent<ItemClass>();
		} else {
			hasHelmet = false;
			helmet = null;
			helmetClass = null;
		}
	}

	public void DogHasHat(bool pluggedIn, GameObject thisHat) {
		// Mirrors DogHasHelmet for the hat.
		if (pluggedIn) {
			hasHat = true;
			hat = thisHat;
			hatClass = hat.GetComponent<ItemClass>();
		} else {
			hasHat = false;
			hat = null;
			hatClass = null;
		}
	}

	public void EatCount() {
		eatCount++;
		thirstyCount++;
		// Every meal advances both counters. Thirst stays set until DrankWater runs.
		if (thirstyCount >= thirstyLimit) {
			isThirsty = true;
		}
		if (eatCount >= eatLimit) {
			isFull = true;
			// Each call at or above the limit starts another timer. With eatLimit 3, meals three
			// and four each schedule their own reset 60 s later.
			StartCoroutine("ResettingEatCount");
		}
	}

	public void ResetEatCount() {
		eatCount = 0;
		isFull = false;
	}

	public void DrankWater() {
		thirstyCount = 0;
		isThirsty = false;
	}

	IEnumerator ResettingEatCount() {
		// WaitForSeconds uses scaled game time.
		yield return new WaitForSeconds(60f);
		ResetEatCount();
	}

	public void SetupNavMesh(bool ipad) {
		if (ipad) {
			// The agent's mask and the sampling mask are kept identical so CheckDestination only
			// picks points the agent can path over.
			dogNav.areaMask = 24;
			walkableArea = 24;
		} else {
			dogNav.areaMask = 16;
			walkableArea = 16;
		}
	}

	public void HoldFringe(Vector3 mousePos) {
		
		// The first call of a hold cancels any running release easing, enlarges the collider and
		// gives the IK full weight. Later calls only move the target.
		if (!inputSystem.isHoldingFringe){
			StopCoroutine("ChangeFringeWeight");
			fringeCollider.radius = 0.4f;
			inputSystem.isHoldingFringe = true;
			fringeIK.solver.IKPositionWeight = 1f;
		}
		Vector3 pushforward = mousePos;
		// Only the pointer's x is used. The target sits 0.2 above the fringe and 0.2 toward -z
		// from it.
		pushforward.y = fringe.position.y + 0.2f;
		pushforward.z = fringe.position.z - 0.2f;
		fringeIK.solver.IKPosition = pushforward;
	}

	public void ReleaseFringe() {
		print("ReleaseFringe");
		fringeCollider.radius = 0.11f;
		inputSystem.isHoldingFringe = false;
		// Started by name so HoldFringe can stop it by the same name.
		StartCoroutine("ChangeFringeWeight");
	}

	IEnumerator ChangeFringeWeight() {
		while (Mathf.Abs(fringeIK.solver.IKPositionWeight) > 0.05f) {
			// The weight falls by 6·dt of its value per frame. At 60 fps that is about 10% per
			// frame, so going from 1 to under 0.05 takes about 29 frames. The target drifts back
			// to its default position twice as fast.
			fringeIK.solver.IKPositionWeight = Mathf.Lerp(fringeIK.solver.IKPositionWeight, 0f, 6f * Time.deltaTime);
			fringeIK.solver.IKPosition = Vector3.Lerp(fringeIK.solver.IKPosition, fringeDefPos.position, 12f * Time.deltaTime);
			yield return null;
			
		}
		// Snaps the weight to exactly zero once it drops below 0.05.
		fringeIK.solver.IKPositionWeight = 0f;
		yield return null;
	}
}
