/*
 * Runs the room scene: it tracks what the dog is busy with, drives a repeating thunderstorm,
 * switches day and night ambience and particles, and draws the start and end screen fades. Awake
 * caches components from tagged objects and inspector references, and Start launches ambience,
 * particles, the storm countdown and the fade-in. An activity starts in SetCurrentActivity or
 * SetRoomActivity, which set flags on DogMovement. It ends through FinishedCurrentActivity or the
 * Reset methods, which clear currentActivity and may start the dog's idle timer. The storm runs as
 * a countdown that raises startThunderstorm, then StartThunderstorm and the Thunderstorm
 * coroutine, then StopThunderstorm and ThunderstormStopping, which schedules the next countdown.
 */
using UnityEngine;
using System.Collections;

public class GameSystem : MonoBehaviour {
	
	/// <summary>
	/// Holds either an item, read through ItemClass, or a room object, read through RoomClass.
	/// ResetCurrentActivity decides which one it is from dogMovement.hasActivity and
	/// hasRoomActivity.
	/// </summary>
	public GameObject currentActivity;
	public ActivityClass.activityType currentActivityType;
	public ActivityClass.roomActivityType currentRoomActivityType;
	/// <summary>
	/// Set in FinishedCurrentActivity when a single reaction plays instead of an emotion change.
	/// While it is set, ResetCurrentActivity does not start the idle timer, and that method clears
	/// it afterwards.
	/// </summary>
	private bool hasReaction = false;
	
	public bool dayTime = false;
	public bool windowIsOpen = false;
	public bool radioIsOn = false;
	public bool hairDryerPluggedIn = false;
	
	//THUNDERSTORM
	public bool startThunderstorm = false;
	/// <summary>
	/// True from StartThunderstorm until StopThunderstorm. Update checks it every frame, so closing
	/// the window ends a running storm.
	/// </summary>
	public bool thunderstorm = false;
	/// <summary>
	/// True only while the ThunderstormIdle countdown is waiting. StartThunderStormIdle checks it
	/// so that only one countdown runs at a time.
	/// </summary>
	public bool thunderstormIdle = false;
	/// <summary>
	/// Together with thunderstormIdleMax, sets the seconds range that Random.Range draws the
	/// countdown from.
	/// </summary>
	public float thunderstormIdleMin;
	public float thunderstormIdleMax;
	/// <summary>
	/// Extra seconds after the scripted storm steps. Those steps take 1+1+0.5+0.5+1+2 = 6 s, so a
	/// storm lasts about 6 s plus this value.
	/// </summary>
	public float thunderstormDuration;
	public float sunDefaultIntensity;
	public float sunStormIntensity = 0f;
	public float skyboxDefaultExposure;
	public float skyboxStormExposure;
	/// <summary>
	/// Captured when the storm starts, so that ThunderstormStopping can fade the ambient light back
	/// to the level it had before.
	/// </summary>
	public float currentAmbientIntensity = 0f;
	public float stormAmbientIntensity;
	
	//START/END TEXTURE SETTINGS
	public bool fadeIn = false;
	public bool fadeOut = false;
	/// <summary>
	/// Alpha of the full-screen overlay. The fade-in starts at 1 and lowers it to 0, and the
	/// fade-out raises it to 1.
	/// </summary>
	public float fadeAlpha;
	/// <summary>
	/// Seconds the fade-in takes. The fade-out uses a fixed 1.5 s instead.
	/// </summary>
	public float fadeTime;
	/// <summary>
	/// Becomes true only once the fade-in has fully cleared.
	/// </summary>
	public bool backButtonEnabled = false;
	
	//CLASSES
	private InputSystem inputSystem;
	private HintSystem hintSystem;
	private HashIDs hash; 
	//Sound
	private GameObject soundController;
	private SoundSystem soundSystem;
	//Emotions
	private GameObject emotionController;
	private EmotionSystem emotionSystem;
	//Other Classes
	private ItemClass itemClass;
	private RoomClass roomClass;
	//Camera
	private GameObject gameCamera;
	private CameraSystem cameraSystem;
	//Dog
	private GameObject dog; 
	private DogMovement dogMovement;
	private DogLookAt dogLookAt;
	private DogAnimation dogAnimation;
	private DogEmotionalState dogEmotionalState;
	private DogEffects dogEffects;
	private Animator dogAnimator;
	
	//DEVICES
	public GameObject deviceControllerPrefab;
	public GameObject soundControllerPrefab;
	
	/// <summary>
	/// Set by SetupColliders from the camera field of view.
	/// </summary>
	public bool ipadDevice = false;
	public GameObject ipadColliders;
	public GameObject ipadInputPlanes;
	public GameObject iphoneColliders;
	public GameObject iphoneInputPlanes;
	
	public Collider ipadColliderFrontCenter;
	
	public Collider ipadColliderFrontLeft;
	public Collider ipadColliderFrontLeftB;
	
	public Collider ipadColliderFrontRight;
	public Collider ipadColliderFrontRightB;
	public Collider ipadColliderFrontRightC;
	
	public Collider iphoneColliderFrontCenter;
	
	public Collider iphoneColliderFrontLeft;
	public Collider iphoneColliderFrontLeftB;
	
	public Collider iphoneColliderFrontRight;
	public Collider iphoneColliderFrontRightB;
	public Collider iphoneColliderFrontRightC;
	
	
	//ROOM OBJECTS
	public ShelfSystem shelfSystem;
	
	//Lamp
	public GameObject lamp;
	private RoomClass lampClass;
	
	//Radio
	public GameObject radio;
	private RoomClass radioClass;
	
	//Waterbasin
	public GameObject waterbasin;
	[HideInInspector]
	public RoomClass waterbasinClass;
	
	//Wheel
	public GameObject wheel;
	private RoomClass wheelClass;
	
	public GameObject rainLeftWindow;
	private RainScript rainLeftWindowClass;
	
	public GameObject rainRightWindow;
	private RainScript rainRightWindowClass;
	
	public GameObject thunderStorm;
	public Transform thunderStormAim;
	public Transform thunderStormScared;
	
	public GameObject sun;
	public Vector3 sunDefaultPosition;
	public Vector3 sunStormPosition;
	public Light sunLight;
	
	public GameObject cloudKing;
	private CloudKingScript cloudKingClass;
	
	public GameObject clouds;
	private CloudSystemScript cloudSystem;
	
	public Material skyboxMaterial;
	
	//PARTICLES
	public bool dandelions = false; 
	public ParticleSystem dandelionsParticle;
	public bool butterflies = false;
	public ParticleSystem butterfliesParticle;
	
	public GameObject sunRays;
	public GameObject moonRays;
	
	public bool sunDust = false;
	public ParticleSystem sunDustParticle;
	
	public bool moonDust = false;
	public ParticleSystem moonDustParticle;
	
	//TEXTURES
	public Texture2D fadeBlack;
	public Texture2D fadeWhite;
	
	public GameObject socAppPop;
	
	void Awake () {
		// Creates the device controller only when no object with that tag exists, so it is never
		// duplicated.
		if (!GameObject.FindGameObjectWithTag("DeviceController")) {
			Instantiate (deviceControllerPrefab, Vector3.zero, Quaternion.identity);
		}
		
		inputSystem = gameObject.GetComponent<InputSystem>();
		hintSystem = gameObject.GetComponent<HintSystem>();
		hash = gameObject.GetComponent<HashIDs>();
		soundController = GameObject.FindGameObjectWithTag("SoundController");
		soundSystem = soundController.GetComponent<SoundSystem>();
		emotionController = GameObject.FindGameObjectWithTag("EmotionController");
		emotionSystem = emotionController.GetComponent<EmotionSystem>();
		gameCamera = GameObject.FindGameObjectWithTag("GameCamera");
		cameraSystem = gameCamera.GetComponent<CameraSystem>();
		
		dog = GameObject.FindGameObjectWithTag("Player");
		dogAnimation = dog.GetComponent<DogAnimation>();
		dogMovement = dog.GetComponent<DogMovement>();
		dogLookAt = dog.GetComponent<DogLookAt>();
		dogEmotionalState = dog.GetComponent<DogEmotionalState>();
		dogEffects = dog.GetComponent<DogEffects>();
		dogAnimator = dog.GetComponent<Animator>();
		
		lampClass = lamp.GetComponent<RoomClass>();
		radioClass = radio.GetComponent<RoomClass>();
		waterbasinClass = waterbasin.GetComponent<RoomClass>();
		wheelClass = wheel.GetComponent<RoomClass>();
		rainLeftWindowClass = rainLeftWindow.GetComponent<RainScript>();
		rainRightWindowClass = rainRightWindow.GetComponent<RainScript>();
		
		cloudKingClass = cloudKing.GetComponent<CloudKingScript>();
		cloudSystem = clouds.GetComponent<CloudSystemScript>();
		
		// The storm coroutines lerp _Exposure on this same material, so it is set back to the
		// default exposure and a white tint on every scene load.
		skyboxMaterial = RenderSettings.skybox;
		skyboxMaterial.SetFloat("_Exposure", skyboxDefaultExposure);
		skyboxMaterial.SetColor("_SkyTint", Color.white);
	}
	
	//Start of after Awake
	void Start () {
		// Gives the ambient light a known starting level, which StartThunderstorm later captures
		// and ThunderstormStopping restores.
		RenderSettings.ambientIntensity = 1f;
		currentActivity = null;
		currentActivityType = ActivityClass.activityType.none;
		itemClass = null;
		soundSystem.PlayDayLoop();
		DandelionsStart();
		ButterfliesStart();
		SunDust(true);
		StartThunderStormIdle();
		hintSystem.StartHintCheck();
		// The screen starts fully black, and OnGUI fades it out over fadeTime seconds.
		fadeAlpha = 1f;
		fadeIn = true;
		backButtonEnabled = false;
		StartCoroutine(SocAppCheck());
	}
	
	/// <summary>
	/// Runs only when the stored session count is exactly 2. If DeviceSystem reports socInstalled
	/// as false, the count is raised to 3, so the check does not fire again in later sessions.
	/// </summary>
	IEnumerator SocAppCheck()
	{
		//socialApp session == 2 && socInstalled false INCREMENT SESSION TO 3
		if(PlayerPrefs.GetInt("Sessions") == 2)
		{	
			yield return new WaitForSeconds(0.1f); //wait for device controller
			if(!GameObject.Find("DeviceController").GetComponent<DeviceSystem>().socInstalled)
				PlayerPrefs.SetInt("Sessions", PlayerPrefs.GetInt("Sessions") + 1);
		}
	}
	
	void OnGUI(){
		// The fades step on the Repaint event alone, the one GUI call of a frame that draws.
		if(Event.current.type != EventType.Repaint) return;
		// Each Repaint lowers the alpha by deltaTime/fadeTime. For example, with fadeTime 2 at 60
		// fps it drops by about 1/120 per frame, which is about 120 frames to clear. On the next
		// Repaint after it crosses zero, it is pinned to 0 and the back button is enabled.
		if(fadeIn){
			if(fadeAlpha > 0){
				fadeAlpha -= Time.deltaTime / fadeTime;
			}else{
				fadeAlpha = 0;
				fadeIn = false;
				backButtonEnabled = true;
			}
			GUI.color = new Color(0,0,0,fadeAlpha);
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height), fadeBlack);
		}
		// Rises at a fixed rate, clamped to the range 0 to 1, so going from 0 takes 1.5 s. Once
		// the alpha is 1, the ReggyIntro level is loaded.
		if(fadeOut){
			if(fadeAlpha < 1){
				fadeAlpha = Mathf.Clamp(fadeAlpha += Time.deltaTime / 1.5f, 0f, 1f);
			}else{
				fadeAlpha = 1;
				Application.LoadLevel ("ReggyIntro");
			}
			GUI.color = new Color(1,1,1,fadeAlpha);
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height), fadeWhite);
		}	
	}
	
	void Update () {
		// Ends a storm as soon as the window is closed while the storm is running.
		if(thunderstorm && !windowIsOpen){
			thunderstorm = false;
			StopThunderstorm();
		}
	}
	
	//Called from CameraSystem to setup game depending on device
	public void SetupColliders(float fov){
		//iPad
		if(fov > 35){
			ipadDevice = true;
			iphoneColliders.SetActive(false);
			iphoneInputPlanes.SetActive(false);
			dogMovement.SetupNavMesh(true);
		//iPhone
		}else{
			ipadDevice = false;
			ipadColliders.SetActive(false);
			ipadInputPlanes.SetActive(false);
			dogMovement.SetupNavMesh(false);
		}
	}
	
	/// <summary>
	/// The activity object must carry an ItemClass. A new activity resets the dog and raises
	/// hasActivity. Tapping the current activity again does not restart the movement; it only
	/// clears following, refreshes the thirsty timer and interrupts idling.
	/// </summary>
	public void SetCurrentActivity(GameObject activity){
		//New Activity
		if(currentActivity != activity){
			dogMovement.ResetDog();
			currentActivity = activity;
			currentActivityType = currentActivity.GetComponent<ItemClass>().thisItemType;
			//When dogMovement is done, ActivityController is called to perform activity
			dogMovement.hasActivity = true;
		//Same Activity
		}else{
			//if last anim was Begging, Follow
			if(dogMovement.isFollowing){
				dogMovement.ClearFollowSomething();
			}
			
			//if thirsty, reset thirsty timer
			if(dogMovement.isThirsty){
				dogEmotionalState.ResetThirstyTimer();
			}

			//Interupt idle timer
			dogEmotionalState.StopIdle();
		}
	}
	
	/// <summary>
	/// The object must carry a RoomClass. Unlike SetCurrentActivity, this does not call ResetDog or
	/// compare with the previous activity, so StartThunderstorm calls ResetCurrentActivity before
	/// it.
	/// </summary>
	public void SetRoomActivity(GameObject activity){
		//Interupt idle timer
		dogEmotionalState.StopIdle();
		
		//if thirsty, reset thirsty timer
		if(dogMovement.isThirsty){
			dogEmotionalState.ResetThirstyTimer();
		}
		
		currentActivity = activity;
		//GET ROOM CLASS
		currentRoomActivityType = currentActivity.GetComponent<RoomClass>().thisRoomType;
		//When dogMovement is done, ActivityController is called to perform activity
		dogMovement.hasRoomActivity = true;
	}
	
	/// <summary>
	/// When CheckForEmotionChange reports no change, one reaction plays instead, and inputs are
	/// re-enabled straight away. The reaction plays here only when the dog does not need to turn
	/// towards the camera first.
	/// </summary>
	public void FinishedCurrentActivity(GameObject activity){
		//Only performing if this item is still current activity. Item may have been reset while carrying out.
		if(currentActivity == activity){
			
			//Get item class
			itemClass = currentActivity.GetComponent<ItemClass>();
			
			//Emotion Change
			itemClass.ItemEmotionChange();
			
			//Check for emotion change, else play single reaction
			if(!emotionSystem.CheckForEmotionChange()){
				hasReaction = true;
				inputSystem.dogInputReady = true;
				inputSystem.dogMoveReady = true;
				
				//Camera in view, turn dog before playing Reaction
				bool rotateTowardsCamera = dogMovement.CheckAngle(Camera.main.transform.position, 100f);
				//Turning Dog
				if(rotateTowardsCamera){
					dogMovement.TurnTowardsCamera();
				//Play reaction now
				}else{
					itemClass.ItemReaction();
				}
			}
			
			//if item is sticky then interaction time is finite
			if(itemClass.destroyOnFinish){
				//Reset item without destroying
				if(inputSystem.holdItemInteraction && inputSystem.grabbedRigidbody.gameObject == activity){
					itemClass.resetOnRelease = false;
					inputSystem.InputForceReleaseItem();
				}
				itemClass.DestroyItem();
				currentActivity = null;
				currentActivityType = ActivityClass.activityType.none;
				itemClass = null;
				dogLookAt.ResetLookAtTarget();
				dogMovement.ClearFollowSomething();
				dogMovement.hasActivity = false;
			}else{
				//Reset the scene. Dog sitting, lookat target reset, clear follow something
				ResetCurrentActivity();
			}
			
			//Restart inputs
			inputSystem.dogInputReady = true;
			inputSystem.dogMoveReady = true;
		}
	}
	
	/// <summary>
	/// Handles both kinds of activity in turn. The item branch runs first and needs currentActivity
	/// to carry an ItemClass. When destroyOnReset is set, the item is taken off the look-at list
	/// and destroyed, and ResetItem is still called on it afterwards.
	/// </summary>
	public void ResetCurrentActivity(){
		if(dogMovement.hasActivity){
			//Get item class
			itemClass = currentActivity.GetComponent<ItemClass>();
			
			if(itemClass.destroyOnReset){
				itemClass.RemoveFromLookAtList();
				itemClass.DestroyItem();
			}
			itemClass.ResetItem();
			currentActivity = null;
			currentActivityType = ActivityClass.activityType.none;
			itemClass = null;
			dogLookAt.ResetLookAtTarget();
			dogMovement.ClearFollowSomething();
			dogMovement.hasActivity = false;
			
			//Are we still carrying something?, have dog idling if not and no emotion change
			if(inputSystem.grabbedRigidbody == null && !hasReaction && dogMovement.targetDestination == Vector3.zero && !dogMovement.hasEmotionChange && !dogMovement.isFollowing && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow && !dogMovement.hasStick){
				//Start Dog Idle Timer
				dogEmotionalState.StartIdle();
			}
			
			//Clear bool
			hasReaction = false;
		}
		// This runs after the item branch. If that branch ran, currentActivity is already null
		// here, and ResetRoomActivity then only clears the room activity.
		if(dogMovement.hasRoomActivity){
			ResetRoomActivity(currentActivity);
		}
	}
	
	//Call this when player presses home or collides with item
	public void ResetCurrentActivity(GameObject activity){
		if(activity == currentActivity){
			ResetCurrentActivity();
		}
	}
	
	//Calls when player has pressed home or dog has collided
	public void ResetRoomActivity(GameObject activity){
		if(activity == currentActivity){
			dogMovement.hasRoomActivity = false;
			//Get room class (none left when an item set over the room activity was reset just before)
			if(currentActivity != null){
				roomClass = currentActivity.GetComponent<RoomClass>();
				roomClass.ResetRoomObject();
			}
			currentActivity = null;
			currentRoomActivityType = ActivityClass.roomActivityType.none;
			roomClass = null;
			
			if(dogMovement.targetDestination == Vector3.zero && !dogMovement.hasEmotionChange && !dogMovement.isFollowing && !dogMovement.isVerySad && !dogMovement.isScared && !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow){
				//Start Dog Idle Timer
				dogEmotionalState.StartIdle();
			}
		}
	}
	
	/// <summary>
	/// Switches to night, turns the radio off, swaps the general, lamp and shelf hints for the bed
	/// hint, and cancels the storm countdown. A storm that is already running is not stopped here.
	/// </summary>
	public void SleepyTime(){
		if(radioIsOn){
			radioClass.ActivateObject(false);
		}
		NightTime();
		wheelClass.ChangeToNight();
		hintSystem.StopHintCheck();
		hintSystem.StopLampHintCheck();
		shelfSystem.StopShelfHintCheck();
		hintSystem.StartBedHintCheck();
		StopThunderStormIdle();
	}
	
	/// <summary>
	/// Clears the wet, tears and rage effects and raises the shelf if it is down. It also blocks
	/// all dog and scene input; the buttons stay usable.
	/// </summary>
	public void StartSleeping() {
		if(dogMovement.isWet){
			dogEffects.ToggleWetParticle(false);
		}
		dogEffects.DogTearsFalling(false);
		dogEffects.DogRage(false,0,0);
		emotionSystem.currentEmotion.ChangeToExcited();
		if(radioIsOn){
			radioClass.ActivateObject(false);
		}
		if(!shelfSystem.shelfUp){
			shelfSystem.ToggleShelf();
		}
		hintSystem.StopBedHintCheck();
		hintSystem.StopDogHint();
		//Stop user input, except buttons
		inputSystem.inputReady = false;
		inputSystem.dogMoveReady = false;
		inputSystem.dogInputReady = false;
		soundSystem.PlaySleepyMusic();
		lampClass.SleepyTime();
		wheelClass.SleepyTime();
		
	}
	
	/// <summary>
	/// The storm countdown restarts only if the window is open; closing the window cancels it.
	/// </summary>
	public void StartMorning() {
		dogLookAt.ResetLookAtTarget();
		lampClass.SleepyTime();
		wheelClass.SleepyTime();
		wheelClass.ChangeToDay();
		DayTime();
		if(windowIsOpen){
			StartThunderStormIdle();
		}
	}
	
	public void FinishedSleeping(){
		// The static meters are set before SetAnimatorEmotionValues and CheckForEmotionChange so
		// that both read the fresh values: fully happy, with every other meter at zero.
		EmotionSystem.happyMeter = 1f;
		EmotionSystem.tiredMeter = 0f;
		EmotionSystem.sadMeter = 0f;
		EmotionSystem.angryMeter = 0f;
		dogAnimation.SetAnimatorEmotionValues();
		emotionSystem.CheckForEmotionChange();
		dogEmotionalState.ResetPlayedAmount();
		dogMovement.isGoingToBed = false;
		//Reset isThirsty anim
		dogMovement.isThirsty = false;
		dogMovement.eatCount = 0;
		inputSystem.inputReady = true;
		inputSystem.dogInputReady = true;
		inputSystem.dogMoveReady = true;
		dogLookAt.ResetLookAtTarget();
		dogMovement.ClearFollowSomething();
		// After sleeping, the dog is sent to the point (0, 0, -0.5).
		dogMovement.NewDestination(new Vector3(0f,0f,-0.5f));
		soundSystem.PlayNormalMusic();
		hintSystem.StartHintCheck();
		shelfSystem.StartShelfHintCheck();
	}
	
	public void StartThunderStormIdle(){
		if(!thunderstormIdle){
			// Started by name so that StopCoroutine with the same string can stop it, because
			// Unity stops a coroutine by string only if it was started by string.
			StartCoroutine("ThunderstormIdle");
		}
	}
	
	public void StopThunderStormIdle(){
		StopCoroutine("ThunderstormIdle");
		// The flag is cleared here because a stopped countdown never reaches its own line that
		// clears it.
		thunderstormIdle = false;
	}
	
	/// <summary>
	/// For example, with a minimum of 60 and a maximum of 120, it waits somewhere between 60 and
	/// 120 s before raising startThunderstorm.
	/// </summary>
	IEnumerator ThunderstormIdle(){
		thunderstormIdle = true;
		yield return new WaitForSeconds(Random.Range(thunderstormIdleMin,thunderstormIdleMax));
		startThunderstorm = true;
		thunderstormIdle = false;
	}
	
	/// <summary>
	/// Order matters here. The item activity is reset first, then the storm becomes the room
	/// activity, and input is blocked before the dog is steered.
	/// </summary>
	public void StartThunderstorm(){
		startThunderstorm = false;
		
		//Radio off if on
		if(radioIsOn){
			radioClass.ActivateObject(false);
		}

		//Stop module hints
		hintSystem.StopHintCheck();
		hintSystem.StopLampHintCheck();
		shelfSystem.StopShelfHintCheck();

		//Reset current activity
		ResetCurrentActivity();
		SetRoomActivity(thunderStorm);

		//Particles
		DandelionsStop();
		ButterfliesStop();
				
		//Sound
		soundSystem.PlayThunderLoop();
		
		//Block user input
		inputSystem.inputReady = false;
		inputSystem.dogInputReady = false;
		dogMovement.ClearFollowSomething();
		dogMovement.StopMoving();
		dogEmotionalState.StopIdle();
		dogEmotionalState.StopUpdatingLookAt();
		
		//Dog Turn to look at window
		//Dog at window
		if(dog.transform.position.x < -1f || dog.transform.position.x > 1.5f || dog.transform.position.z < -1.5f){
			dogMovement.isScared = true;
			dogAnimator.SetBool(hash.isScaredBool, true);
			if(EmotionClass.currentEmotionType == EmotionClass.emotion.happy){
				emotionSystem.currentEmotion.ChangeToExcited();
				dogAnimator.SetTrigger(hash.scaredRunTrigger);
			}
			dogLookAt.SetNewLookAtTargetFloor(thunderStormScared.position);
			dogMovement.NewDestination(thunderStormScared.position);
		//Dog not at window
		}else{
			bool rotateTowardsStorm = dogMovement.CheckAngle(thunderStormAim.position, 60f);
			//Turning Dog
			if(rotateTowardsStorm){
				Vector3 lookPos = thunderStormAim.position;
				// The target is flattened to the floor so that the turn only rotates the dog
				// around its vertical axis.
				lookPos.y = 0;
				dogMovement.TurnTowards(lookPos);
			}
			dogLookAt.SetNewLookAtTarget(thunderStorm.transform);
		}
				
		//Camera Change
		cameraSystem.ToggleWindowCamera();
		
		// Captured before the Thunderstorm coroutine starts lowering the ambient light.
		currentAmbientIntensity = RenderSettings.ambientIntensity;
		//Fading, rain, light changes		
        StartCoroutine("Thunderstorm");
		thunderstorm = true;
	}
	
	/// <summary>
	/// Timeline from the start: at 0 s the sun and sky dim and the clouds darken; at 1 s the
	/// ambient light fades, rain starts and the sun moves; at 2 s the cloud king enters; at 2.5 s
	/// its angry sound plays; at 3 s the dog gets scared and input returns; at 4 s the look-at
	/// resets; at 6 s the window hint starts; at 6 s plus thunderstormDuration the storm stops.
	/// </summary>
	IEnumerator Thunderstorm(){
		
		//Change sun intensity
		StartCoroutine(ChangeSunIntensity(sunStormIntensity));
		StartCoroutine(ChangeSkyboxExposure(skyboxStormExposure));
		cloudSystem.StormClouds();
		yield return new WaitForSeconds(1f);
		
		StartCoroutine(ChangeAmbientIntensity(stormAmbientIntensity));
		rainLeftWindowClass.StartRaining();
		rainRightWindowClass.StartRaining();
		StartCoroutine(MoveSunLight(sunStormPosition));
		yield return new WaitForSeconds(1f);
		//cloudKing enter
		cloudKingClass.CloudKingEnter();
		dogLookAt.SetNewLookAtTarget(thunderStorm.transform);
		yield return new WaitForSeconds(0.5f);
		cloudKingClass.CloudKingAngrySound();
		yield return new WaitForSeconds(0.5f);
		if(!dogMovement.isScared){
			dogMovement.isScared = true;
			dogAnimation.GetScared();
		}
		inputSystem.inputReady = true;
		inputSystem.dogInputReady = true;
		yield return new WaitForSeconds(1f);
		dogLookAt.ResetLookAtTarget();
		yield return new WaitForSeconds(2f);
		hintSystem.StartWindowHintCheck();
		yield return new WaitForSeconds(thunderstormDuration);
		StopThunderstorm();
	}
	
	/// <summary>
	/// Reached from Update or from the end of the Thunderstorm coroutine. ToggleWindowCamera is
	/// called once here and once in StartThunderstorm, so the two calls pair up. StopAllCoroutines
	/// halts every coroutine on this component, including any running light lerps, the particle
	/// loops and the calling coroutine itself, before ThunderstormStopping starts.
	/// </summary>
	public void StopThunderstorm(){
		thunderstorm = false;
		soundSystem.StopThunderLoop();
		inputSystem.inputReady = false;
		inputSystem.dogInputReady = false;
		cameraSystem.ToggleWindowCamera();
		hintSystem.StopWindowHintCheck();
		hintSystem.StartHintCheck();
		shelfSystem.StartShelfHintCheck();
		StopAllCoroutines();
		StartCoroutine("ThunderstormStopping");
		ResetCurrentActivity();
	}
	
	/// <summary>
	/// Timeline: at 0 s the rain stops; at 1 s the lights, sky, sun and clouds return to normal and
	/// the cloud king exits; at 2 s the dog recovers and input returns; at 4 s day or night is
	/// reapplied.
	/// </summary>
	IEnumerator ThunderstormStopping(){
		rainLeftWindowClass.StopRaining();
		rainRightWindowClass.StopRaining();
		//Wait for rain to stop
		yield return new WaitForSeconds(1f);
		//Change sun intensity
		StartCoroutine(ChangeSunIntensity(sunDefaultIntensity));
		//Reset light
		StartCoroutine(ChangeAmbientIntensity(currentAmbientIntensity));
		StartCoroutine(ChangeSkyboxExposure(skyboxDefaultExposure));
		StartCoroutine(MoveSunLight(sunDefaultPosition));
		cloudSystem.NormalClouds();
		cloudKingClass.CloudKingExit();
		yield return new WaitForSeconds(1f);
		//Make dog not scared and recover
		dogMovement.isScared = false;
		dogAnimation.StopBeingScared();
		inputSystem.inputReady = true;
		inputSystem.dogInputReady = true;
		dogLookAt.ResetLookAtTarget();
		yield return new WaitForSeconds(2f);
		if(dayTime){
			DayTime();
		}else{
			NightTime();
		}
		// A minimum 30 second calm follows each storm before the next random countdown begins,
		// unless the window was closed or the dog went to bed meanwhile.
		yield return new WaitForSeconds(30f);
		if(windowIsOpen && !dogMovement.isGoingToBed){
			StartThunderStormIdle();
		}
	}
	
	/// <summary>
	/// Each frame closes 2% of the remaining gap, so the speed depends on the frame rate. For
	/// example, going from 1 to 0 needs about ln(0.02)/ln(0.98), roughly 194 frames or about 3.2 s
	/// at 60 fps, before the value snaps to the target.
	/// </summary>
	IEnumerator ChangeSunIntensity(float targetIntensity) {
		while (Mathf.Abs(sunLight.intensity - targetIntensity) > 0.02f) {
			sunLight.intensity = Mathf.Lerp(sunLight.intensity, targetIntensity, 0.02f);
			yield return null;
		}
		sunLight.intensity = targetIntensity;
		yield return null;
	}
	
	/// <summary>
	/// Uses the same per-frame 2% approach as ChangeSunIntensity, applied to the skybox material's
	/// _Exposure value.
	/// </summary>
	IEnumerator ChangeSkyboxExposure(float targetExposure) {
		while (Mathf.Abs(skyboxMaterial.GetFloat("_Exposure") - targetExposure) > 0.02f) {
			float newExposure = Mathf.Lerp(skyboxMaterial.GetFloat("_Exposure"), targetExposure, 0.02f);
			skyboxMaterial.SetFloat("_Exposure",newExposure);
			yield return null;
		}
		skyboxMaterial.SetFloat("_Exposure", targetExposure);
		yield return null;
	}
	
	/// <summary>
	/// Uses the same per-frame 2% approach, applied to the scene-wide ambient intensity.
	/// </summary>
	IEnumerator ChangeAmbientIntensity(float targetIntensity) {
		while (Mathf.Abs(RenderSettings.ambientIntensity - targetIntensity) > 0.02f) {
			RenderSettings.ambientIntensity = Mathf.Lerp(RenderSettings.ambientIntensity, targetIntensity, 0.02f);
			yield return null;
		}
		RenderSettings.ambientIntensity = targetIntensity;
		yield return null;
	}
	
	IEnumerator MoveSunLight(Vector3 targetPosition) {
		while (Vector3.Distance(sun.transform.position, targetPosition) > 0.2f) {
			// The step fraction is 2 times deltaTime, about 0.033 per frame at 60 fps, so the
			// movement is roughly time-based. It snaps to the target once within 0.2 units.
			sun.transform.position = Vector3.Lerp(sun.transform.position, targetPosition, 2f * Time.deltaTime);
			yield return null;
		}
		sun.transform.position = targetPosition;
		yield return null;
	}
	
	/// <summary>
	/// Butterflies run whenever it is day. The day ambience and dandelions run only while the
	/// window is open.
	/// </summary>
	public void DayTime(){
		dayTime = true;
		ButterfliesStart();
		if(windowIsOpen){
			soundSystem.PlayDayLoop();
			DandelionsStart();
		}
	}
	
	public void NightTime(){
		dayTime = false;
		DandelionsStop();
		ButterfliesStop();
		if(windowIsOpen){
			soundSystem.PlayNightLoop();
		}
	}
	
	/// <summary>
	/// Starts the storm countdown and plays the day or night ambience. Dandelions are added only in
	/// the daytime.
	/// </summary>
	public void WindowIsOpen(){
		windowIsOpen = true;
		StartThunderStormIdle();
		if(dayTime){
			soundSystem.PlayDayLoop();
			DandelionsStart();
		}else{
			soundSystem.PlayNightLoop();
		}
	}
	
	/// <summary>
	/// Cancels only the countdown. A storm that is already running is ended by Update on the next
	/// frame.
	/// </summary>
	public void WindowIsClosed(){
		windowIsOpen = false;
		soundSystem.StopAmbienceLoops();
		StopThunderStormIdle();
	}
	
	/// <summary>
	/// The flag keeps a second loop from starting while one is already running.
	/// </summary>
	public void DandelionsStart(){
		if(!dandelions){
			dandelions = true;
			StartCoroutine("Dandelions");
		}
	}
	
	public void DandelionsStop(){
		dandelions = false;
		dandelionsParticle.Stop();
		StopCoroutine("Dandelions");
	}
	
	/// <summary>
	/// One cycle is a 2 s delay, 15 s of particles and a 10 to 30 s pause, so 27 to 47 s in total.
	/// It restarts itself by name, so StopCoroutine("Dandelions") can still reach the new instance.
	/// </summary>
	IEnumerator Dandelions(){
		yield return new WaitForSeconds(2f);
		dandelionsParticle.Play();
		yield return new WaitForSeconds(15f);
		dandelionsParticle.Stop();
		yield return new WaitForSeconds(Random.Range(10f,30f));
		StartCoroutine("Dandelions");
	}
	
	public void ButterfliesStart(){
		if(!butterflies){
			butterflies = true;
			StartCoroutine("Butterflies");
		}
	}
	
	public void ButterfliesStop(){
		butterflies = false;
		butterfliesParticle.Stop();
		StopCoroutine("Butterflies");
	}
	
	/// <summary>
	/// One cycle is a 5 s delay, 30 s of particles and a 30 to 45 s pause, so 65 to 80 s in total.
	/// It restarts by name for the same reason as Dandelions.
	/// </summary>
	IEnumerator Butterflies(){
		yield return new WaitForSeconds(5f);
		butterfliesParticle.Play();
		yield return new WaitForSeconds(30f);
		butterfliesParticle.Stop();
		yield return new WaitForSeconds(Random.Range(30f,45f));
		StartCoroutine("Butterflies");
	}
	
	/// <summary>
	/// The flag mirrors the particle system's play state.
	/// </summary>
	public void SunDust(bool on){
		if(on){
			sunDustParticle.Play();
			sunDust = true;
		}else{
			sunDustParticle.Stop();
			sunDust = false;
		}
	}
	
	public void MoonDust(bool on){
		if(on){
			moonDustParticle.Play();
			moonDust = true;
		}else{
			moonDustParticle.Stop();
			moonDust = false;
		}
	}
	
	/// <summary>
	/// Blocks input and sets the flag that OnGUI reads for the fade to white. It stops both
	/// ambience tracks directly and clears the sound system's loop flags to match.
	/// </summary>
	public void FadeOut(){
		inputSystem.inputReady = false;
		fadeOut = true;
		
		soundSystem.ambienceATrack.Stop();
		soundSystem.ambienceBTrack.Stop();
		soundSystem.playingDayLoop = false;
		soundSystem.playingNightLoop = false;
	}
}
