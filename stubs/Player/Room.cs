// Stand-in for the Unity editor's play scene (the room): builds the GameController, the dog, the emotions, the camera and its
// back button, the shelf with the item prefabs, the floor, walls and named positions in code, as ../shared/scene-map.md
// describes. RoomObjects.cs adds the room objects, DogController.cs the dog's and the shelf's animator states.
using System;
using System.Linq;
using System.Reflection;
using RootMotion.FinalIK;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.StandIn;

public static partial class Scenes
{
	static GameObject Place(string name, float x, float y, float z, Transform parent = null)
	{
		GameObject go = Obj(name, parent);
		go.transform.position = new Vector3(x, y, z);
		return go;
	}

	static GameObject Local(string name, Transform parent, float x, float y, float z, bool prefab = false, bool active = true)
	{
		GameObject go = prefab ? Engine.NewPrefab(name) : Obj(name, null, active);
		go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	static GameObject Tagged(GameObject go, string tag, int layer = 0)
	{
		go.tag = tag;
		go.layer = layer;
		return go;
	}

	/// <summary>A box collider on an object of its own, centred at a world point.</summary>
	static BoxCollider Box(string name, Vector3 center, Vector3 size, string tag, int layer, Transform parent = null)
	{
		BoxCollider box = Tagged(Place(name, center.x, center.y, center.z, parent), tag, layer).AddComponent<BoxCollider>();
		box.size = size;
		return box;
	}

	/// <summary>The Inspector's asset references a script's own class leaves unset: particles, sounds, trails and animators on
	/// children named after the field, clips, and (for items) the extra colliders (xColliderA, xTrigger) on the object itself,
	/// off as on the shelf.</summary>
	static void Fill(MonoBehaviour script, bool prefab)
	{
		foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
		{
			if (f.GetValue(script) != null) continue;
			Type t = f.FieldType;
			object value = null;
			if (t == typeof(AudioClip)) value = AudioClip.Create(f.Name, 1f);
			else if (t == typeof(ParticleSystem) || t == typeof(AudioSource) || t == typeof(TrailRenderer) || t == typeof(Animator))
				value = Local(f.Name, script.transform, 0f, 0f, 0f, prefab).AddComponent(t);
			else if (prefab && typeof(Collider).IsAssignableFrom(t) && (f.Name.EndsWith("Trigger") || f.Name.Contains("Collider")))
			{
				Collider c = (Collider)script.gameObject.AddComponent(t == typeof(Collider) ? typeof(BoxCollider) : t);
				c.enabled = false;
				c.isTrigger = f.Name.EndsWith("Trigger");
				if (c is BoxCollider box) box.size = Vector3.one * 0.16f; // item-sized
				value = c;
			}
			if (value != null) f.SetValue(script, value);
		}
	}

	static Animator States(Animator animator, params string[] names)
	{
		// A Unity Animator takes its states from a controller asset and cannot add states at run
		// time; here Idle is added first and set to loop, and each further name becomes a state
		// whose second argument is that same name.
		animator.AddState("Idle", "Idle").loop = true;
		foreach (string n in names) animator.AddState(n, n);
		return animator;
	}

	/// <summary>The play scene.</summary>
	public static void Room()
	{
		LayerMask.names[8] = "Clickable";
		LayerMask.names[9] = "InputPlane";
		LayerMask.names[10] = "ShelfReturn";
		// Unity's NavMesh comes from baked data and has no such field; here the walkable floor is
		// one box centred at (0, 0, -0.4) with size 6.6 by 5.2, so it covers x -3.3 to 3.3 and z
		// -3.0 to 2.2.
		NavMesh.floor = new Bounds(new Vector3(0f, 0f, -0.4f), new Vector3(6.6f, 0f, 5.2f));
		status = RoomStatus;
		// Started by --scene: the DeviceController the starter would have left.
		if (DeviceSystem.DS == null) DeviceController(Obj("DeviceController"));

		GameObject soundPrefab = SoundControllerPrefab();
		if (GameObject.FindGameObjectWithTag("SoundController") == null) UnityEngine.Object.Instantiate(soundPrefab);

		// GameController
		GameObject gc = Tagged(Obj("GameController"), "GameController");
		gc.AddComponent<HashIDs>();
		GameSystem game = gc.AddComponent<GameSystem>();
		InputSystem input = gc.AddComponent<InputSystem>();
		HintSystem hints = gc.AddComponent<HintSystem>();
		gc.AddComponent<LookAtSystem>();
		ItemManagementSystem items = gc.AddComponent<ItemManagementSystem>();
		GameObject devicePrefab = Engine.NewPrefab("DeviceController");
		DeviceController(devicePrefab);
		game.deviceControllerPrefab = devicePrefab;
		game.soundControllerPrefab = soundPrefab;
		game.dayTime = true;
		game.fadeTime = 1f;
		game.thunderstormIdleMin = 60f;
		game.thunderstormIdleMax = 120f;
		game.thunderstormDuration = 20f;
		hints.hintTimeMin = 8f;
		hints.hintTimeMax = 15f;
		items.sausageAmount = 5;
		items.singleItemList.AddRange(new GameObject[16]);
		items.sausageList.AddRange(new GameObject[6]);
		items.footballList.AddRange(new GameObject[4]);
		items.crackerList.AddRange(new GameObject[4]);
		items.bouncingBallList.AddRange(new GameObject[4]);

		GameObject dog = Dog(input);
		Emotions();
		CameraRig(input, dog.GetComponent<DogLookAt>());
		InputEffects(input);
		game.shelfSystem = Shelf();

		// The room (x -3.7..4.2, holding the spot (4, 1.2, 0) the dog throws items back in from; rear wall at z 2.5 with the
		// window opening at x -2.35..-0.85, y 0.93..3.1; ceiling at 3.4, on the front walls): a Clickable floor, walls and ceiling (tag Wall: a tap
		// on them does nothing) under every touch, a backdrop behind the window within the touches' 20 m reach, and a
		// Recycle trigger below the floor for items that leave the room.
		Box("Floor", new Vector3(0f, -0.5f, -2.75f), new Vector3(40f, 1f, 10.5f), "Floor", 8);
		Box("Ceiling", new Vector3(0f, 3.5f, -2.75f), new Vector3(40f, 0.2f, 10.7f), "Wall", 8);
		Box("Recycle", new Vector3(0f, -5f, 0f), new Vector3(200f, 2f, 200f), "Recycle", 2).isTrigger = true;
		Box("WallRearLeftBed", new Vector3(-11.175f, 5f, 2.6f), new Vector3(17.65f, 10f, 0.2f), "Wall", 8);
		Box("WallRearCenterLower", new Vector3(-1.6f, 0.465f, 2.6f), new Vector3(1.5f, 0.93f, 0.2f), "Wall", 8);
		Box("WallRearWindowTop", new Vector3(-1.6f, 6.55f, 2.6f), new Vector3(1.5f, 6.9f, 0.2f), "Wall", 8);
		Box("WallRearRight", new Vector3(9.575f, 5f, 2.6f), new Vector3(20.85f, 10f, 0.2f), "Wall", 8);
		Box("WallLeft", new Vector3(-3.8f, 5f, -2.75f), new Vector3(0.2f, 10f, 10.5f), "Wall", 8);
		Box("WallRight", new Vector3(4.3f, 5f, -2.75f), new Vector3(0.2f, 10f, 10.5f), "Wall", 8);
		Box("Outside", new Vector3(0f, 0f, 9f), new Vector3(200f, 200f, 0.2f), "Wall", 8);
		// The pane in front of the closed sash (z 2.42..2.48), where an item resting on the window is.
		Box("WindowPane", new Vector3(-1.6f, 1.5f, 2.36f), new Vector3(1.4f, 1.1f, 0.1f), "WindowPane", 2).isTrigger = true;
		Tagged(Obj("Effects"), "EffectsFolder");
		input.inputPlaneWaterB = Box("InputPlaneWaterB", new Vector3(0f, 1.6f, 1.9f), new Vector3(8f, 3.2f, 0.02f), "Untagged", 9);
		input.inputPlaneWaterB.enabled = false;
		input.inputPlaneWaterB.isTrigger = true;

		// Named positions the scripts find by name.
		Place("ReturnStickPosition", 0f, 0f, -2.4f);
		Place("WindowJumpOut", -1.6f, 0f, 2f);
		Place("WindowJumpIn", -1.6f, 0f, 1.6f);
		Place("SleepAim", -2.4f, 0.5f, 0.4f);
		Place("PillowPlacement", -2.6f, 0.55f, 0.6f);
		Place("AirplaneWaypointA", -2f, 2f, 1f);
		Place("AirplaneWaypointB", 2f, 2f, 1f);
		Place("AirplaneWaypointC", 2f, 2f, -2f);
		Place("AirplaneWaypointD", -2f, 2f, -2f);
		Place("HairDryerCrazy", 0.5f, 1.5f, -0.5f);
		Place("HairDryerHeadAim", 0f, 0.6f, -1.2f);
		dog.GetComponent<DogAnimation>().scaredPosition = Place("ScaredPosition", 2.3f, 0f, -2f).transform;

		RoomObjects(gc);

		// The funnel sits on the sausage machine (RoomObjects.cs places it).
		GameObject machine = Engine.Objects.FirstOrDefault(o => o.name == "SausageMachine");
		Vector3 top = (machine != null ? machine.transform.position : new Vector3(3f, 0f, 1.6f)) + new Vector3(0f, 1.85f, 0f);
		// Its mouth, a thin box on the machine's top (y 1.6..1.7), reaches back to the rear drag plane (z 2.2): an item held
		// over it stays out of it, released it drops in.
		BoxCollider funnel = Box("Funnel", top, new Vector3(0.5f, 0.1f, 0.95f), "Funnel", 2);
		funnel.center = new Vector3(0f, -0.2f, 0.25f);
		funnel.isTrigger = true;
		Tagged(Place("FunnelTop", top.x, top.y + 0.3f, top.z), "FunnelTop");

		DogController(dog.GetComponent<Animator>());
		ShelfController(game.shelfSystem.GetComponent<Animator>());
		DebugOverlay(game.shelfSystem);
		Activate();
	}

	static string RoomStatus()
	{
		GameSystem game = Engine.AllComponents<GameSystem>().FirstOrDefault();
		if (game == null) return "";
		string activity = game.currentActivity == null ? "none" : game.currentActivity.name + " (" + game.currentActivityType + "/" + game.currentRoomActivityType + ")";
		return string.Format(System.Globalization.CultureInfo.InvariantCulture,
			", emotion {0}, happy {1:0.00} tired {2:0.00} sad {3:0.00} angry {4:0.00}, activity {5}, {6}, window {7}, radio {8}",
			EmotionClass.currentEmotionType, EmotionSystem.happyMeter, EmotionSystem.tiredMeter, EmotionSystem.sadMeter, EmotionSystem.angryMeter,
			activity, game.dayTime ? "day" : "night", game.windowIsOpen ? "open" : "closed", game.radioIsOn ? "on" : "off");
	}

	/// <summary>The dog: its scripts, animator, agent, hitboxes, three skinned meshes and the positions on its body.</summary>
	static GameObject Dog(InputSystem input)
	{
		GameObject dog = Tagged(Place("Dog", 0f, 0f, -1f), "Player", 8);
		dog.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		CapsuleCollider hitbox = dog.AddComponent<CapsuleCollider>();
		hitbox.center = new Vector3(0f, 0.35f, 0f);
		hitbox.radius = input.dogHitboxDefaultRadius = 0.25f;
		hitbox.height = input.dogHitboxDefaultHeight = 0.7f;
		input.dogHitboxInteractionRadius = 0.6f;
		input.dogHitboxInteractionHeight = 1.6f;
		input.dogHitbox = hitbox;
		dog.AddComponent<Animator>();
		dog.AddComponent<NavMeshAgent>();
		LookAtIK lookAt = dog.AddComponent<LookAtIK>();
		DogMovement move = dog.AddComponent<DogMovement>();
		dog.AddComponent<DogAnimation>();
		DogEmotionalState state = dog.AddComponent<DogEmotionalState>();
		DogLookAt look = dog.AddComponent<DogLookAt>();
		DogEffects effects = dog.AddComponent<DogEffects>();
		DogSound sound = dog.AddComponent<DogSound>();
		DogAnimation animation = dog.GetComponent<DogAnimation>();

		foreach (string mesh in new[] { "DogBody", "DogFace", "DogFringe" }) Local(mesh, dog.transform, 0f, 0.3f, 0f).AddComponent<SkinnedMeshRenderer>();
		GameObject head = Tagged(Local("DogHead", dog.transform, 0f, 0.55f, 0.25f), "PlayerHead", 8);
		SphereCollider headBox = head.AddComponent<SphereCollider>();
		headBox.radius = input.dogHeadHitboxDefaultRadius = 0.15f;
		headBox.enabled = false;
		input.dogHeadHitbox = headBox;
		input.dogHead = head.transform;
		input.dogCenterOfGravity = Local("DogCenterOfGravity", dog.transform, 0f, 0.35f, 0f).transform;
		Tagged(Local("Mouth", head.transform, 0f, -0.1f, 0.15f), "PlayerMouth");
		Tagged(Local("HelmetPosition", head.transform, 0f, 0.15f, 0f), "HelmetPosition");
		Tagged(Local("PirateHatPosition", head.transform, 0f, 0.16f, 0f), "PirateHatPosition");
		foreach (string mouth in new[] { "FoodMouthPosition", "FootballMouthPosition", "PillowMouthPosition", "SqueakyToyMouthPosition" })
			Local(mouth, head.transform, 0f, -0.1f, 0.18f);
		Local("FoodThroatPosition", head.transform, 0f, -0.12f, 0.05f);
		Local("BandaidPositionA", dog.transform, 0.15f, 0.4f, 0f);
		Local("BandaidPositionB", dog.transform, -0.15f, 0.4f, 0f);
		Local("BandaidPositionC", dog.transform, 0f, 0.45f, -0.2f);
		Tagged(Local("DogCatch", dog.transform, 0f, 0.5f, 0.35f), "DogCatch").AddComponent<SphereCollider>().isTrigger = true;
		effects.dogBumpA = Local("BumpA", head.transform, 0.05f, 0.12f, 0f, false, false);
		effects.dogBumpB = Local("BumpB", head.transform, -0.05f, 0.12f, 0f, false, false);
		effects.dogBumpC = Local("BumpC", head.transform, 0f, 0.13f, 0.05f, false, false);
		effects.dogGlossDef = 0.3f;
		effects.dogGlossWet = 0.8f;
		Fill(effects, false);
		sound.dogVolume = 1f;
		Fill(sound, false);

		move.dogCollider = hitbox;
		move.hopTargetMoveSpeed = 2.5f;
		move.hopSpeedDamping = 0.1f;
		move.hopTargetTurnSpeed = 3f;
		move.hopTurnDamping = 0.1f;
		move.activatedItemOffset = 0.4f;
		move.eatLimit = 3;
		move.thirstyLimit = 4;
		move.roomWaypointA = Place("RoomWaypointA", -1.2f, 0f, 1.2f).transform;
		move.roomWaypointB = Place("RoomWaypointB", 1.2f, 0f, 1.2f).transform;
		move.roomWaypointC = Place("RoomWaypointC", 1.5f, 0f, -1.8f).transform;
		move.roomWaypointD = Place("RoomWaypointD", -1.2f, 0f, -1.8f).transform;
		animation.interactDropoffStart = 0.5f;
		animation.interactDropoffAmount = 0.02f;
		state.angryIdleTime = 20f;
		state.sadIdleTime = 20f;
		state.thirstyIdleTime = 30f;
		state.verySadPosition = Place("VerySadPosition", -1.2f, 0f, 1.6f).transform;
		state.waterTapLookAt = Place("WaterTapLookAt", -0.6f, 0.6f, 2.2f).transform;

		look.dogLooking = look.newLookAtTarget = Place("DogLooking", 0f, 0.5f, -3f).transform;
		look.lookAtTarget = Place("DogLookAtTarget", 0f, 0.5f, -3f).transform;
		look.lookForward = Local("LookForward", dog.transform, 0f, 0.5f, 2f).transform;
		look.lookAt = lookAt;
		lookAt.solver.target = Place("LookAtIKTarget", 0f, 0.5f, -3f).transform;
		look.cameraAngle = 60f;
		look.lookAtSpeed = 3f;
		look.lookAtWeightDamping = 3f;
		look.lookAtWaypointSpeed = 3f;
		return dog;
	}

	/// <summary>The emotion controller and its eight emotions: move/turn speeds, blink times and face weights
	/// (neutral, happy eyes/mouth, sad eyes/mouth, angry eyes/mouth, surprised eyes/mouth).</summary>
	static void Emotions()
	{
		GameObject ec = Tagged(Obj("EmotionController"), "EmotionController");
		EmotionSystem es = ec.AddComponent<EmotionSystem>();
		EmotionClass E<T>(float move, float turn, params float[] face) where T : EmotionClass
		{
			T e = ec.AddComponent<T>();
			e.moveSpeed = move;
			e.moveSpeedDamping = 0.1f;
			e.turnSpeed = turn;
			e.turnSpeedDamping = 0.1f;
			e.thisBlinkRateMin = 2f;
			e.thisBlinkRateMax = 5f;
			e.neutralEyes = face[0]; e.happyEyes = face[1]; e.happyMouth = face[2]; e.sadEyes = face[3]; e.sadMouth = face[4];
			e.angryEyes = face[5]; e.angryMouth = face[6]; e.surprisedEyes = face[7]; e.surprisedMouth = face[8];
			return e;
		}
		es.excited = E<Excited>(1.6f, 3f, 0f, 1f, 1f, 0f, 0f, 0f, 0f, 0f, 0f);
		es.veryHappy = E<VeryHappy>(1.8f, 3f, 0f, 1f, 1f, 0f, 0f, 0f, 0f, 0.3f, 0.3f);
		es.indifferent = E<Indifferent>(0.8f, 2f, 1f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f);
		es.tired = E<Tired>(0.5f, 1.5f, 0.5f, 0f, 0f, 0.3f, 0f, 0f, 0f, 0f, 0f);
		es.sad = E<Sad>(0.6f, 1.5f, 0f, 0f, 0f, 1f, 1f, 0f, 0f, 0f, 0f);
		es.verySad = E<VerySad>(0.5f, 1.5f, 0f, 0f, 0f, 1f, 1f, 0f, 0f, 0f, 0.2f);
		es.angry = E<Angry>(0.9f, 2f, 0f, 0f, 0f, 0f, 0f, 1f, 1f, 0f, 0f);
		es.veryAngry = E<VeryAngry>(1f, 2f, 0f, 0f, 0f, 0f, 0f, 1f, 1f, 0.2f, 0f);
	}

	/// <summary>The camera: CameraSystem on the GameCamera object, the Camera (MainCamera) on its child, the back button
	/// pinned to the Camera's corner.</summary>
	static void CameraRig(InputSystem input, DogLookAt look)
	{
		GameObject rig = Tagged(Place("GameCamera", 0f, 1.3f, -7.5f), "GameCamera");
		CameraSystem cs = rig.AddComponent<CameraSystem>();
		cs.myDesiredHorizontalFov = 60f;
		cs.zoomCameraFov = 30f;
		cs.zoomOffset = 0.8f;
		cs.zoomBedFov = 30f;
		cs.zoomWindowFov = 30f;
		cs.cameraRotationDamping = 3f;
		cs.cameraZoomDamping = 3f;
		cs.cameraBed = Place("CameraBed", -2.4f, 0.6f, 0.4f).transform;
		cs.cameraWindowNormal = Place("CameraWindowNormal", -1.6f, 1.6f, 2.5f).transform;
		cs.cameraWindowWide = Place("CameraWindowWide", -1.6f, 1.4f, 2.5f).transform;
		GameObject camera = Tagged(Local("Camera", rig.transform, 0f, 0f, 0f), "MainCamera");
		camera.AddComponent<Camera>();
		look.lookInCamera = Local("LookInCamera", camera.transform, 0f, -0.3f, 1f).transform;

		GameObject back = Local("BackButton", camera.transform, 1.4f, 0.9f, 3f);
		back.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.05f);
		ButtonScript button = back.AddComponent<ButtonScript>();
		button.buttonAudioSource = Sound(back, "BackClick", 1f);
		States(Local("BackButtonArt", back.transform, 0f, 0f, 0f).AddComponent<Animator>(), "End");
		input.backButton = back;
	}

	/// <summary>InputSystem's Inspector values and touch effects.</summary>
	static void InputEffects(InputSystem input)
	{
		input.inputReady = input.dogInputReady = input.dogMoveReady = input.shelfInputReady = true;
		input.clickTime = 0.2f;
		input.holdItemOffset = 0.3f;
		input.holdItemTargetSpeed = 10f;
		input.holdItemDampingSpeed = 5f;
		GameObject Effect(string name)
		{
			GameObject prefab = Engine.NewPrefab(name);
			prefab.AddComponent<ParticleSystem>();
			prefab.AddComponent<DestroyParticleScript>();
			return prefab;
		}
		input.effectClickFloor = Effect("ClickFloorEffect");
		input.effectClickActivate = Effect("ClickActivateEffect");
		GameObject rainbow = Obj("FingerTrail");
		rainbow.AddComponent<TrailRenderer>();
		rainbow.AddComponent<ParticleSystem>();
		Sound(rainbow, "InputRainbow", 1f);
		InputTrailScripts rainbowScript = rainbow.AddComponent<InputTrailScripts>();
		rainbowScript.rainbow = true;
		rainbowScript.defStartWidth = 0.1f;
		rainbowScript.defEndWidth = 0.02f;
		input.effectFingerTrail = rainbow;
		GameObject hearts = Obj("HeartsTrail");
		hearts.AddComponent<ParticleSystem>();
		Sound(hearts, "InputHearts", 1f).loop = true;
		hearts.AddComponent<InputTrailScripts>().heartsPressedParticleSystem = Add<ParticleSystem>("HeartsPressed", hearts.transform);
		input.effectInteractionTickle = hearts;
		input.effectItemTrail = Obj("ItemTrail", null, false);
		input.effectItemTrail.AddComponent<TrailRenderer>();
		input.effectHeartsExplosion = Add<ParticleSystem>("HeartsExplosion");
	}

	/// <summary>The shelf on the left: ShelfSystem and its animator, the swipeable planes holding the 15 items' positions,
	/// its cover, toggle, input plane, return zone and nav obstacle.</summary>
	static ShelfSystem Shelf()
	{
		GameObject shelf = Tagged(Place("Shelf", -2.7f, 0f, -1.6f), "Shelf", 8);
		BoxCollider back = shelf.AddComponent<BoxCollider>();
		back.center = new Vector3(0f, 1.5f, 0.25f);
		back.size = new Vector3(1f, 2.6f, 0.1f);
		shelf.AddComponent<Animator>();
		ShelfSystem s = shelf.AddComponent<ShelfSystem>();
		s.shelfUp = true;
		s.shelfFirstTimeCheck = true;
		s.shelfHintTimeMin = 20f;
		s.shelfHintTimeMax = 30f;
		s.shelfItemList.AddRange(new GameObject[16]);
		s.shelfCOG = Tagged(Local("ShelfCOG", shelf.transform, 0f, 1.5f, 0f), "ShelfCOG").transform;
		s.shelfFloor = Place("ShelfFloorPosition", -2.2f, 0f, -1.6f).transform;

		GameObject planes = Tagged(Local("ShelfPlanes", shelf.transform, 0f, 0f, 0f), "ShelfPlanes");
		Rigidbody body = planes.AddComponent<Rigidbody>();
		body.useGravity = false;
		body.drag = 1f;
		SpringJoint spring = planes.AddComponent<SpringJoint>();
		spring.connectedAnchor = planes.transform.position;
		spring.spring = 150f;
		spring.damper = 4f;
		s.shelfPlanesRigidbody = body;
		s.shelfPlanesGroup = planes;
		Transform[] slot = new Transform[16];
		for (int p = 0; p < 3; p++)
		{
			GameObject plane = Tagged(Local("ShelfPlane" + (p + 1), planes.transform, 0f, 0.7f + 0.75f * p, 0f), "ShelfPlanesCol", 8);
			BoxCollider board = plane.AddComponent<BoxCollider>();
			board.size = new Vector3(0.9f, 0.06f, 0.5f);
			board.isTrigger = true;
			States(plane.AddComponent<Animator>(), "Shake01", "Shake02", "Shake03");
			plane.AddComponent<ShelfPlaneScript>();
			for (int i = 1; i <= 5; i++) slot[p * 5 + i] = Local("ShelfSlot" + (p * 5 + i), plane.transform, -0.57f + 0.19f * i, 0.12f, -0.05f).transform;
		}
		s.bandaidPosition = slot[1];
		s.airplanePosition = slot[2];
		s.hairdryerPosition = slot[3];
		s.bouncingballPosition = slot[4];
		s.pillowPosition = slot[5];
		s.stickPosition = slot[6];
		s.towelPosition = slot[7];
		s.crackerPosition = slot[8];
		s.featherPosition = slot[9];
		s.helmetPosition = slot[10];
		s.footballPosition = slot[11];
		s.piratehatPosition = slot[12];
		s.cushionPosition = slot[13];
		s.waterballoonPosition = slot[14];
		s.squeakyToyPosition = slot[15];
		ItemPrefabs(s);

		GameObject cover = Local("Cover", shelf.transform, 0f, 1.5f, -0.3f);
		States(cover.AddComponent<Animator>()).AddState("CoverUp", "CoverUp").loop = true;
		// The toggle hangs where the user reaches it, above the lowered shelf and below the raised one; the shelf moves without it.
		BoxCollider toggle = Tagged(Place("ShelfToggle", -2.7f, 2.75f, -1.7f), "ShelfToggle", 8).AddComponent<BoxCollider>();
		s.shelfToggleUpCenter = s.shelfToggleDownCenter = Vector3.zero;
		toggle.size = s.shelfToggleUpSize = new Vector3(0.9f, 0.3f, 0.2f);
		s.shelfToggleDownSize = new Vector3(0.9f, 0.5f, 0.3f);
		s.shelfToggleTrigger = toggle;
		s.inputPlaneShelf = Tagged(Local("InputPlaneShelf", shelf.transform, 0.8f, 1.5f, -0.6f), "Untagged", 9).AddComponent<BoxCollider>();
		((BoxCollider)s.inputPlaneShelf).size = new Vector3(3f, 4f, 0.02f);
		s.inputPlaneShelf.isTrigger = true;
		s.shelfReturnCollider = Tagged(Local("ShelfReturnZone", shelf.transform, 0f, 1.5f, 0f), "Untagged", 10).AddComponent<BoxCollider>();
		((BoxCollider)s.shelfReturnCollider).size = new Vector3(1.2f, 3f, 1f);
		s.shelfNavMeshObstacle = Local("ShelfObstacle", shelf.transform, 0.3f, 0f, -0.3f, false, false).AddComponent<NavMeshObstacle>();
		s.shelfCoverAudioSource = Sound(cover, null, 0f);
		Fill(s, false);
		return s;
	}

	/// <summary>An item prefab: tagged Item on layer 8, a Rigidbody, its ItemClass with the shelf slot, a trigger (clickable
	/// on the shelf, a sphere unless given) and an off collision collider on its own object, an impact sound and a mesh child.</summary>
	static T Item<T>(GameObject go, int slot, bool skinned, Action<T> setup = null, Type triggerType = null) where T : ItemClass
	{
		Tagged(go, "Item", 8);
		go.AddComponent<Rigidbody>().mass = 0.3f;
		T item = go.AddComponent<T>();
		item.itemSlot = slot;
		Collider trigger = (Collider)go.AddComponent(triggerType ?? typeof(SphereCollider));
		trigger.isTrigger = true;
		if (trigger is SphereCollider sphere) sphere.radius = 0.09f;
		if (trigger is CapsuleCollider capsule) { capsule.radius = 0.09f; capsule.height = 0.2f; }
		SphereCollider collision = go.AddComponent<SphereCollider>();
		collision.radius = 0.07f;
		collision.enabled = false;
		item.trigger = trigger;
		item.collision = collision;
		Local("Mesh", go.transform, 0f, 0f, 0f, true).AddComponent(skinned ? typeof(SkinnedMeshRenderer) : typeof(MeshRenderer));
		item.impactAudioSource = Local("Impact", go.transform, 0f, 0f, 0f, true).AddComponent<AudioSource>();
		item.impactClip = AudioClip.Create(go.name + "Impact", 0.5f);
		item.shelfForce = new Vector3(60f, 120f, -40f);
		// The items that leave the shelf with an impulse (ForceMode.Impulse) get the force's push over one step.
		if (new[] { typeof(ItemPillow), typeof(ItemTowel), typeof(ItemHelmet), typeof(ItemPirateHat), typeof(ItemCushion), typeof(ItemHairDryerHead), typeof(ItemHairDryerPlug) }.Contains(typeof(T)))
			item.shelfForce *= Engine.FrameStep;
		item.releaseForce = new Vector3(0f, 50f, -20f);
		item.releaseTorque = new Vector3(1f, 0f, 1f);
		item.idleTime = 30f;
		item.followOffset = 0.6f;
		item.followMoveOffset = 0.4f;
		item.interactionOffset = 0.3f;
		item.dogHitboxHeight = 1f;
		item.dogHitboxRadius = 0.4f;
		item.dogHeadHitboxRadius = 0.25f;
		item.funnelScale = 1f;
		item.funnelTargetScale = 0.2f;
		item.funnelSpeed = 2f;
		item.funnelScaleSpeed = 0.02f;
		item.hintColor = new Color(1f, 0.9f, 0.5f);
		item.activateColor = Color.white;
		item.itemTrail = true;
		item.itemTrailSize = 0.1f;
		item.impactOriginalPitch = 1f;
		item.impactRP = true;
		item.impactRPAmount = 0.1f;
		FieldInfo offset = typeof(T).GetField("dogOffset");
		if (offset != null) offset.SetValue(item, 0.4f);
		setup?.Invoke(item);
		Fill(item, true);
		return item;
	}

	static GameObject Prefab<T>(string name, int slot, bool skinned, Action<T> setup = null, Type triggerType = null) where T : ItemClass
	{
		return Item(Engine.NewPrefab(name), slot, skinned, setup, triggerType).gameObject;
	}

	/// <summary>The 15 item prefabs in their shelf slots (bandaid 1, hair dryer 3, pillow 5, stick 6, towel 7, football 11
	/// (an angry hint, with pillow and squeaky toy), cushion 13, squeaky toy 15).</summary>
	static void ItemPrefabs(ShelfSystem s)
	{
		s.bandaidPrefab = Prefab<ItemBandaid>("Bandaid", 1, true, b =>
		{
			b.interactionItem = true;
			GameObject art = Local("BandaidArt", b.transform, 0f, 0f, 0f, true);
			art.AddComponent<BandaidOnScript>();
			BoxCollider extra = b.gameObject.AddComponent<BoxCollider>();
			extra.size = Vector3.one * 0.14f;
			extra.enabled = false;
			b.bandaidColliderA = extra;
			States(art.AddComponent<Animator>()).AddState("bandaidOn", "bandaidOn").events.Add(new AnimationEvent { functionName = "BandaidOn", time = 0.5f });
		});
		s.airplanePrefab = Prefab<ItemAirplane>("Airplane", 2, true, a =>
		{
			a.airplaneTrigger = (SphereCollider)a.trigger;
			// Its body and wings, off on the shelf; damped so that its thrust (speed) gives a steady flight.
			BoxCollider body = a.gameObject.AddComponent<BoxCollider>(), wings = a.gameObject.AddComponent<BoxCollider>();
			body.size = new Vector3(0.04f, 0.04f, 0.24f);
			wings.size = new Vector3(0.24f, 0.02f, 0.1f);
			body.enabled = wings.enabled = false;
			a.airplaneColliderA = body;
			a.airplaneColliderB = wings;
			a.GetComponent<Rigidbody>().drag = 3f;
			a.airplaneSpinAudioSource = Sound(Local("Spin", a.transform, 0f, 0f, 0f, true), "AirplaneSpin", 0.5f);
			a.airTime = 5f;
			a.targetSpeed = 2f;
			a.speedDamping = 1f;
			a.turnDamping = 2f;
			a.releaseSpeed = 2f;
		});
		s.bouncingballPrefab = Prefab<ItemBouncingBall>("BouncingBall", 4, true, b => { b.bouncingBallTrigger = (SphereCollider)b.trigger; b.starsSpeed = 1f; });
		s.pillowPrefab = Prefab<ItemPillow>("Pillow", 5, true, p =>
		{
			States(Local("PillowArt", p.transform, 0f, 0f, 0f, true).AddComponent<Animator>(), "Grab", "Chew", "Jump");
			p.pillowInsides = Local("PillowInsides", p.transform, 0f, 0f, 0f, true);
			p.pillowInsides.SetActive(false);
		});
		s.stickPrefab = Prefab<ItemStick>("Stick", 6, false, k =>
		{
			// The stick's body: two thin boxes along it, off on the shelf.
			BoxCollider a = k.gameObject.AddComponent<BoxCollider>(), b = k.gameObject.AddComponent<BoxCollider>();
			a.size = b.size = new Vector3(0.04f, 0.04f, 0.2f);
			a.center = new Vector3(0f, 0f, 0.1f);
			b.center = new Vector3(0f, 0f, -0.1f);
			a.enabled = b.enabled = false;
			k.stickColliderA = a;
			k.stickColliderB = b;
			k.happyValue = 0.3f;
			k.tiredValue = 0.1f;
			k.shelfForce = new Vector3(0.6f, 1.2f, -0.4f); // an impulse for the stick
		});
		s.towelPrefab = Prefab<ItemTowel>("Towel", 7, true, t =>
		{
			t.towelCloth = t.gameObject.AddComponent<Cloth>();
			t.towelCloth.enabled = false;
			t.interactionItem = t.destroyOnFinish = true;
			t.happyValue = 0.3f;
			t.destroyEffect = Engine.NewPrefab("TowelDestroyEffect");
			t.destroyEffect.AddComponent<ParticleSystem>();
		});
		s.crackerPrefab = Prefab<ItemCracker>("Cracker", 8, false, c => c.destroyOnFinish = true); // eaten food is gone
		s.featherPrefab = Prefab<ItemFeather>("Feather", 9, true, f => { f.interactionItem = true; f.dogHitboxRadius = f.dogHeadHitboxRadius = 0.3f; f.emissionRateA = f.emissionRateB = 10f; f.startSpeedA = f.startSpeedB = 0.2f; f.startLifetimeA = f.startLifetimeB = 1f; });
		s.helmetPrefab = Prefab<ItemHelmet>("Helmet", 10, true, h =>
		{
			h.helmetTrigger = (SphereCollider)h.trigger;
			h.interactionItem = true;
			h.helmetCollision = (SphereCollider)h.collision;
			h.triggerDefaultRadius = 0.09f;
			h.triggerOnHeadRadius = 0.15f;
			h.collisionDefaultRadius = 0.07f;
			h.collisionOnHeadRadius = 0.12f;
			h.propeller = Local("Propeller", h.transform, 0f, 0.1f, 0f, true);
			h.propellerDamping = 2f;
		});
		s.footballPrefab = Prefab<ItemFootball>("Football", 11, true, f => { f.happyValue = 0.4f; f.tiredValue = 0.2f; });
		s.piratehatPrefab = Prefab<ItemPirateHat>("PirateHat", 12, false, h =>
		{
			h.pirateHatTrigger = (SphereCollider)h.trigger;
			h.interactionItem = true;
			h.triggerDefaultRadius = 0.09f;
			h.triggerOnHeadRadius = 0.15f;
		});
		s.cushionPrefab = Prefab<ItemCushion>("Cushion", 13, true, c =>
		{
			Animator art = Local("CushionArt", c.transform, 0f, 0f, 0f, true).AddComponent<Animator>();
			art.AddState("Inflated", "Inflated").loop = true;
			art.AddState("FromShelf", "Inflated");
			art.AddState("Deflate", "Deflate");
			// Its flat body, off on the shelf.
			BoxCollider pad = c.gameObject.AddComponent<BoxCollider>();
			pad.size = new Vector3(0.24f, 0.06f, 0.24f);
			pad.enabled = false;
			c.cushionColliderA = pad;
		});
		s.waterballoonPrefab = Prefab<ItemWaterballoon>("Waterballoon", 14, true, w =>
		{
			w.gameObject.AddComponent<SpringJoint>();
			w.itemMaterial = w.GetComponentInChildren<SkinnedMeshRenderer>().material;
			w.waterDropsRate = 10f;
			w.waterDropsLifetime = 1f;
			w.shelfForce = new Vector3(0.7f, 0.2f, -0.1f);
			GameObject splash = Engine.NewPrefab("WaterSplash");
			splash.AddComponent<ParticleSystem>();
			splash.AddComponent<DestroyParticleScript>();
			w.waterSplashPrefab = splash.transform;
			SoundEffectScript splashSound = Engine.NewPrefab("SoundEffect").AddComponent<SoundEffectScript>();
			splashSound.soundEffectSource = splashSound.gameObject.AddComponent<AudioSource>();
			w.soundEffectPrefab = splashSound.gameObject;
		});
		s.squeakyToyPrefab = Prefab<ItemSqueakyToy>("SqueakyToy", 15, true, q =>
		{
			q.squeakyToyTrigger = (CapsuleCollider)q.trigger;
			q.squeakyToyAudioSource = Sound(Local("Squeak", q.transform, 0f, 0f, 0f, true), "Squeak", 0.5f);
			SphereCollider body = q.gameObject.AddComponent<SphereCollider>();
			body.radius = 0.07f;
			body.enabled = false;
			q.squeakyToyColliderA = body;
			q.happyValue = 0.3f;
			q.tiredValue = 0.1f;
		}, typeof(CapsuleCollider));

		// The hair dryer: head (its ItemClass first) and plug under one parent with two mesh renderers.
		GameObject dryer = Engine.NewPrefab("HairDryer");
		GameObject headObj = Local("HairDryerHead", dryer.transform, 0f, 0f, 0f, true);
		headObj.AddComponent<Animator>();
		Local("Mesh2", headObj.transform, 0f, 0f, 0f, true).AddComponent<SkinnedMeshRenderer>();
		GameObject plugObj = Local("HairDryerPlug", dryer.transform, 0.12f, 0f, 0f, true);
		ItemHairDryerHead head = Item<ItemHairDryerHead>(headObj, 3, true, h =>
		{
			h.hairDryerCord = Local("Cord", h.transform, 0f, 0f, 0f, true).AddComponent<LineRenderer>();
			h.hairDryerHeadConnector = Local("HeadConnector", h.transform, 0.05f, 0f, 0f, true).transform;
			h.hairDryerPlugConnector = Local("PlugConnector", plugObj.transform, -0.05f, 0f, 0f, true).transform;
			h.happyTeeth = Local("HappyTeeth", h.transform, 0f, 0f, 0.05f, true);
			h.angryTeeth = Local("AngryTeeth", h.transform, 0f, 0f, 0.05f, true);
			h.hairDryerPlug = plugObj;
			// Heavy enough that its plugged-in lift (15-30 up) about cancels gravity, damped so that it hovers.
			h.GetComponent<Rigidbody>().mass = 2.3f;
			h.GetComponent<Rigidbody>().drag = 2f;
			h.crazyTime = 5f;
			h.scaryRadius = 1.5f;
			h.crazyForce = 2f;
			h.crazyHeadForce = 1f;
		});
		Item<ItemHairDryerPlug>(plugObj, 0, false, p => p.hairDryerHead = head.gameObject);
		Local("Body", dryer.transform, 0f, 0f, 0f, true).AddComponent<MeshRenderer>();
		s.hairdryerPrefab = dryer;
	}
}
