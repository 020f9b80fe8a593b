// Stand-in for the play scene's room objects (balloons, curtain, frame, pot, wheel, lamp and cord, light switch, propeller,
// radio, sausage machine, socket, water tap and basin, window, bed, storm, sun, clouds, rain, screen-shape collider sets),
// built in code as ../shared/scene-map.md ("Room objects") describes. Floor at y 0, rear wall near z 2.5, camera in front.
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;

public static partial class Scenes
{
	/// <summary>The machine controller's transitions out of Idle: while Fire is set, FireRight and FireLeft take turns.</summary>
	sealed class SausageMachineFire : StateMachineBehaviour
	{
		bool left;

		public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (!animator.GetBool("Fire")) return;
			// Animator.Play switches to the state at once, with no blend. A Unity transition out
			// of Idle would instead follow the conditions and durations set in the controller.
			animator.Play(left ? "FireLeft" : "FireRight", layerIndex);
			left = !left;
		}
	}

	/// <summary>Every room object, with GameSystem's and HintSystem's references to them.</summary>
	static void RoomObjects(GameObject gameController)
	{
		GameSystem game = gameController.GetComponent<GameSystem>();
		HintSystem hints = gameController.GetComponent<HintSystem>();
		GameObject FindTagged(string tag) { return Engine.Objects.FirstOrDefault(o => o.tag == tag); }

		GameObject Part(string name, Vector3 at, Transform parent = null)
		{
			var go = new GameObject(name);
			if (parent != null) go.transform.SetParent(parent);
			go.transform.position = at;
			return go;
		}

		BoxCollider BoxOn(GameObject go, Vector3 size, Vector3 center = default(Vector3), bool trigger = false)
		{
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.size = size;
			box.center = center;
			box.isTrigger = trigger;
			return box;
		}

		// The Room* script and its clickable collider on one object, layer Clickable, tag Room (tap) or RoomPhysics (tap and drag).
		T Room<T>(string name, string tag, ActivityClass.roomActivityType type, Vector3 at, Vector3 size, Vector3 center = default(Vector3)) where T : RoomClass
		{
			GameObject go = Part(name, at);
			go.tag = tag;
			go.layer = 8;
			T room = go.AddComponent<T>();
			room.thisRoomType = type;
			room.roomCollider = BoxOn(go, size, center);
			room.activateColor = new Color(0.6f, 0.6f, 0.6f);
			return room;
		}

		Rigidbody Body(GameObject go, bool kinematic, bool gravity, float drag = 1f)
		{
			Rigidbody rb = go.AddComponent<Rigidbody>();
			rb.isKinematic = kinematic;
			rb.useGravity = gravity;
			rb.drag = drag;
			rb.angularDrag = 1f;
			return rb;
		}

		// Stands in for the scene's hinges and constraints: a spring holding a free body at its place.
		SpringJoint Tether(GameObject go, Vector3 anchor, float spring, Rigidbody to = null)
		{
			SpringJoint joint = go.AddComponent<SpringJoint>();
			joint.connectedBody = to;
			joint.connectedAnchor = anchor;
			joint.spring = spring;
			joint.damper = spring * 0.2f;
			return joint;
		}

		T Mesh<T>(GameObject owner, string name) where T : Renderer
		{
			T r = Part(name, owner.transform.position, owner.transform).AddComponent<T>();
			r.material = new Material(name);
			return r;
		}

		ParticleSystem Particles(string name, Vector3 at, Transform parent = null, bool loop = false)
		{
			ParticleSystem p = Part(name, at, parent).AddComponent<ParticleSystem>();
			p.loop = loop;
			return p;
		}

		AudioClip Clip(string name, float length = 1f) { return AudioClip.Create(name, length); }

		// An animator whose default state is Idle (tag Idle), plus states "name|tag|length[|loop]".
		Animator Controller(GameObject go, params string[] states)
		{
			Animator a = go.AddComponent<Animator>();
			a.AddState("Idle", "Idle", 1f).loop = true;
			foreach (string s in states)
			{
				string[] f = s.Split('|');
				a.AddState(f[0], f[1], float.Parse(f[2], CultureInfo.InvariantCulture)).loop = f.Length > 3;
			}
			return a;
		}

		AnimationEvent Event(string function, float time, string arg = "") { return new AnimationEvent { functionName = function, time = time, stringParameter = arg }; }

		// Window: a sash in the rear wall that slides up between y 0.98 (shut, on its sill) and 2.1 (open).
		float windowX = -1.6f;
		GameObject sill = Part("WindowSill", new Vector3(windowX, 0.93f, 2.45f));
		sill.tag = "WallWindow";
		sill.layer = 8;
		BoxOn(sill, new Vector3(1.6f, 0.1f, 0.3f));
		GameObject frameLeft = Part("WindowFrameLeft", new Vector3(windowX - 0.75f, 2f, 2.45f));
		frameLeft.tag = "WallWindow";
		Collider frameLeftCol = BoxOn(frameLeft, new Vector3(0.1f, 2.3f, 0.3f));
		GameObject frameRight = Part("WindowFrameRight", new Vector3(windowX + 0.75f, 2f, 2.45f));
		frameRight.tag = "WallWindow";
		Collider frameRightCol = BoxOn(frameRight, new Vector3(0.1f, 2.3f, 0.3f));
		Collider closedWindow = BoxOn(Part("WindowClosed", new Vector3(windowX, 1.5f, 2.65f)), new Vector3(1.4f, 1f, 0.05f));
		Collider openWindow = BoxOn(Part("WindowOpen", new Vector3(windowX, 1.5f, 2.75f)), new Vector3(1.4f, 1f, 0.05f), default(Vector3), true);
		GameObject outside = Part("WindowOutside", new Vector3(windowX, 1.5f, 3.2f));
		outside.tag = "Window";
		BoxOn(outside, new Vector3(1.6f, 1.4f, 0.4f), default(Vector3), true);

		RoomWindow window = Room<RoomWindow>("Window", "RoomPhysics", ActivityClass.roomActivityType.window, new Vector3(windowX, 0.98f, 2.45f), new Vector3(1.3f, 1f, 0.06f), new Vector3(0f, 0.5f, 0f));
		Rigidbody windowBody = Body(window.gameObject, false, true, 5f);
		windowBody.mass = 5f;
		MeshRenderer pane = Mesh<MeshRenderer>(window.gameObject, "WindowMesh");
		pane.materials = new[] { new Material("WindowFrame"), new Material("WindowGlass") };
		window.windowAnimator = Controller(window.gameObject, "WindowHint|Hint|1");
		window.closedWindowCollider = closedWindow;
		window.windowCloseAudioSource = Sound(window.gameObject, "WindowClose", 1f);
		window.windowSlideAudioSource = Sound(window.gameObject, "WindowSlide", 1f);
		window.windowHintAudioSource = Sound(window.gameObject, "WindowHint", 1f);
		window.holdForce = 2f;

		// Pot on the window sill, in front of the sash: light enough that a tap makes it hop.
		RoomPot pot = Room<RoomPot>("Pot", "Room", ActivityClass.roomActivityType.none, new Vector3(-2.05f, 0.98f, 2.35f), new Vector3(0.3f, 0.35f, 0.3f), new Vector3(0f, 0.175f, 0f));
		Body(pot.gameObject, false, true, 0.5f).mass = 0.1f;
		Mesh<MeshRenderer>(pot.gameObject, "PotMesh");
		pot.spawnPosition = pot.transform.position;
		pot.potAudioSource = Sound(pot.gameObject, "PotImpact", 0.5f);
		pot.closedWindowCollider = closedWindow;
		pot.openWindowCollider = openWindow;
		window.potClass = pot;

		// Curtain beside the window, moved by the MoveCurtain blend.
		RoomCurtain curtain = Room<RoomCurtain>("Curtain", "RoomPhysics", ActivityClass.roomActivityType.curtain, new Vector3(-2.7f, 2f, 2.3f), new Vector3(0.6f, 2f, 0.08f));
		Body(curtain.gameObject, true, false);
		Mesh<SkinnedMeshRenderer>(curtain.gameObject, "CurtainMesh");
		curtain.curtainAnimator = Controller(curtain.gameObject);
		curtain.curtainAudioSource = Sound(curtain.gameObject, "CurtainSlide", 1f);
		window.ignoreColliderA = frameLeftCol;
		window.ignoreColliderB = frameRightCol;
		window.ignoreColliderC = curtain.roomCollider;
		window.ignoreColliderD = pot.roomCollider;

		// Picture frame on the rear wall, swinging from a spring.
		RoomFrame frame = Room<RoomFrame>("Frame", "RoomPhysics", ActivityClass.roomActivityType.none, new Vector3(0.6f, 2f, 2.35f), new Vector3(0.6f, 0.5f, 0.05f));
		Body(frame.gameObject, false, false, 2f);
		Tether(frame.gameObject, frame.transform.position, 40f);
		Mesh<MeshRenderer>(frame.gameObject, "FrameMesh");
		frame.forceOffset = new Vector3(0f, 0.25f, 0f);
		frame.frameAudioSource = Sound(frame.gameObject, "FrameImpact", 0.5f);

		// Lamp hanging from the ceiling (its anchor differs with the screen shape) and its pull cord.
		RoomLamp lamp = Room<RoomLamp>("Lamp", "RoomPhysics", ActivityClass.roomActivityType.lamp, new Vector3(0f, 2.6f, 0.5f), new Vector3(0.5f, 0.35f, 0.5f));
		Rigidbody lampBody = Body(lamp.gameObject, false, false, 2f);
		Tether(lamp.gameObject, lamp.transform.position, 50f);
		lamp.ipadPosition = new Vector3(0f, 2.6f, 0.5f);
		lamp.iphonePosition = new Vector3(0f, 2.5f, 0.3f);
		lamp.lampAnimator = Controller(lamp.gameObject, "LampHint|Hint|1");
		lamp.lampMeshRenderer = Mesh<MeshRenderer>(lamp.gameObject, "LampMesh");
		lamp.lampMaterial = lamp.lampMeshRenderer.material;
		lamp.lampPointLight = Part("LampLight", lamp.transform.position + new Vector3(0f, -0.2f, 0f), lamp.transform).AddComponent<Light>();
		lamp.lampDefaultColor = lamp.lampPointLight.color = new Color(1f, 0.9f, 0.7f);
		lamp.lampDefaultIntensity = lamp.lampPointLight.intensity = 2f;
		lamp.lampDefaultRange = lamp.lampPointLight.range = 4f;
		lamp.lampAudioSource = Sound(lamp.gameObject, "LampFlicker", 0.5f);
		lamp.manualTorqueForce = 300f;
		lamp.sleepyTorqueForce = 20f;
		lamp.robotTorqueForce = 60f;
		lamp.robotColorChange = 0.5f;
		lamp.robotLampIntensity = 3f;
		lamp.lampToggleCord = lamp.gameObject.AddComponent<LineRenderer>();
		lamp.lampTogglePivot = Part("LampTogglePivot", lamp.transform.position + new Vector3(0.15f, -0.18f, 0f), lamp.transform).transform;

		RoomLampToggle lampToggle = Room<RoomLampToggle>("LampToggle", "RoomPhysics", ActivityClass.roomActivityType.none, lamp.transform.position + new Vector3(0.15f, -0.45f, 0f), new Vector3(0.1f, 0.15f, 0.1f));
		Body(lampToggle.gameObject, false, false, 2f);
		Tether(lampToggle.gameObject, new Vector3(0.15f, -0.45f, 0f), 40f, lampBody);
		Mesh<MeshRenderer>(lampToggle.gameObject, "LampToggleMesh");
		lampToggle.lampToggleCollider = lampToggle.roomCollider;
		lampToggle.lamp = lamp.gameObject;
		lampToggle.lampCollider = lamp.roomCollider;
		lampToggle.lampToggleAudioSource = Sound(lampToggle.gameObject, "LampToggle", 0.3f);
		lamp.lampRingPivot = Part("LampRingPivot", lampToggle.transform.position + new Vector3(0f, 0.07f, 0f), lampToggle.transform).transform;

		// Light switch on the rear wall above the sausage machine: the lamp's robot mode.
		RoomLightSwitch lightSwitch = Room<RoomLightSwitch>("LightSwitch", "RoomPhysics", ActivityClass.roomActivityType.lightswitch, new Vector3(2.9f, 2f, 2.4f), new Vector3(0.15f, 0.2f, 0.05f));
		Body(lightSwitch.gameObject, true, false);
		Mesh<MeshRenderer>(lightSwitch.gameObject, "LightSwitchMesh");
		Controller(lightSwitch.gameObject, "ButtonPress|Button|0.3");
		lightSwitch.lightSwitchAudioSource = Sound(lightSwitch.gameObject, null, 0f);
		lightSwitch.robotOnClip = Clip("RobotOn");
		lightSwitch.robotOffClip = Clip("RobotOff");

		// Sun outside, turned by the day/night wheel; its light moves with it in a storm.
		game.sunDefaultPosition = new Vector3(3f, 8f, 15f);
		game.sunStormPosition = new Vector3(3f, 4f, 15f);
		GameObject sun = Part("Sun", game.sunDefaultPosition);
		Mesh<MeshRenderer>(sun, "SunMesh");
		Light sunLight = Part("SunLight", sun.transform.position, sun.transform).AddComponent<Light>();
		sunLight.intensity = 2f;

		// Day/night wheel on the rear wall.
		RoomWheel wheel = Room<RoomWheel>("Wheel", "RoomPhysics", ActivityClass.roomActivityType.wheel, new Vector3(2f, 1.4f, 2.35f), new Vector3(0.7f, 0.7f, 0.08f));
		Body(wheel.gameObject, false, false, 0.5f).maxAngularVelocity = 20f;
		Mesh<MeshRenderer>(wheel.gameObject, "WheelMesh");
		wheel.wheelCollider = wheel.roomCollider;
		wheel.trigger = BoxOn(wheel.gameObject, new Vector3(0.8f, 0.8f, 0.2f), default(Vector3), true);
		wheel.wheelAnimator = Controller(wheel.gameObject, "WheelHint|Hint|1");
		wheel.wheelStartAudioSource = Sound(wheel.gameObject, "WheelStart", 0.5f);
		wheel.wheelAudioSource = Sound(wheel.gameObject, "WheelSpin", 1f);
		wheel.sun = sun;
		wheel.sunLight = sunLight;
		wheel.lampClass = lamp;
		wheel.wheelRotationSpeed = 50f;
		wheel.wheelManualRotationSpeed = 200f;
		wheel.wheelSleepyRotationSpeed = 20f;
		wheel.sunRotationSpeed = 30f;
		wheel.sunSleepyRotationSpeed = 5f;
		wheel.ignoreColliderA = frame.roomCollider;
		wheel.ignoreColliderB = lightSwitch.roomCollider;
		wheel.ignoreColliderC = frameRightCol;
		wheel.ignoreColliderD = lamp.roomCollider;
		wheel.ignoreColliderE = lampToggle.roomCollider;

		// Balloons tied to one anchor: a box around them takes the taps and the items' hits; the balloons pass through it.
		RoomBalloons balloons = Room<RoomBalloons>("Balloons", "Room", ActivityClass.roomActivityType.none, new Vector3(1.6f, 2.6f, 1.6f), new Vector3(1.5f, 0.9f, 0.6f));
		balloons.ignoreColliderA = wheel.roomCollider;
		balloons.ignoreColliderB = frame.roomCollider;
		balloons.balloonStrings = Part("BalloonStrings", new Vector3(1.6f, 1.8f, 1.6f), balloons.transform).transform;
		Rigidbody Balloon(string side, float dx, float dy, out Collider col, out LineRenderer line)
		{
			GameObject b = Part("Balloon" + side, balloons.transform.position + new Vector3(dx, dy, 0f), balloons.transform);
			Rigidbody rb = Body(b, false, false, 2f);
			Tether(b, b.transform.position, 10f);
			col = b.AddComponent<SphereCollider>();
			((SphereCollider)col).radius = 0.2f;
			Physics.IgnoreCollision(col, balloons.roomCollider);
			b.AddComponent<MeshRenderer>().material = new Material("Balloon" + side);
			line = Part("BalloonString" + side, balloons.balloonStrings.position, balloons.transform).AddComponent<LineRenderer>();
			return rb;
		}
		balloons.balloonLeftRigidbody = Balloon("Left", -0.5f, 0f, out balloons.balloonLeftCollider, out balloons.ballonLeftString);
		balloons.balloonMiddleRigidbody = Balloon("Middle", 0f, 0.15f, out balloons.balloonMiddleCollider, out balloons.ballonMiddleString);
		balloons.balloonRightRigidbody = Balloon("Right", 0.5f, 0f, out balloons.balloonRightCollider, out balloons.ballonRightString);
		balloons.balloonAudioSource = Sound(balloons.gameObject, "BalloonBump", 0.5f);
		balloons.force = 10f;

		// Propeller toy: the rotor blade holds the script and body, its stand the skinned meshes and animator.
		GameObject stand = Part("PropellerStand", new Vector3(1.6f, 0f, 1f));
		Collider standCol = BoxOn(stand, new Vector3(0.3f, 0.5f, 0.3f), new Vector3(0f, 0.25f, 0f));
		Mesh<SkinnedMeshRenderer>(stand, "PropellerBody");
		Mesh<SkinnedMeshRenderer>(stand, "PropellerBase");
		RoomPropeller propeller = Room<RoomPropeller>("Propeller", "RoomPhysics", ActivityClass.roomActivityType.propeller, new Vector3(1.6f, 0.85f, 1f), new Vector3(0.6f, 0.6f, 0.08f));
		propeller.transform.SetParent(stand.transform);
		propeller.rotorBladeRigidbody = Body(propeller.gameObject, false, false, 0f);
		propeller.rotorBladeRigidbody.angularDrag = 0.5f;
		Mesh<MeshRenderer>(propeller.gameObject, "PropellerRotor");
		propeller.propellerCollider = propeller.roomCollider;
		propeller.propellerAnimator = Controller(stand, "Start|Start|0.5", "Running|Running|1|loop");
		propeller.propellerAirParticle = Particles("PropellerAir", propeller.transform.position, stand.transform, true);
		propeller.propellerAudioSource = Sound(propeller.gameObject, null, 0f);
		propeller.propellerAudioStartSource = Sound(propeller.gameObject, "PropellerPush", 0.3f);
		propeller.startFailClip = Clip("PropellerStartFail");
		propeller.startClip = Clip("PropellerStart", 0.5f);
		propeller.loopClip = Clip("PropellerLoop", 2f);
		propeller.stopClip = Clip("PropellerStop", 0.5f);
		propeller.dogCollider = FindTagged("Player")?.GetComponent<Collider>();
		propeller.ignoreColliderA = propeller.ignoreColliderB = propeller.ignoreColliderC = propeller.ignoreColliderD = standCol;
		propeller.ignoreColliderE = propeller.ignoreColliderF = propeller.ignoreColliderG = wheel.roomCollider;
		propeller.dogOffset = 1f;
		propeller.torque = 1000f;
		propeller.holdTorque = 100f;
		propeller.automaticTorque = 600f;
		propeller.maxTorque = 30f;
		propeller.hintColor = Color.white;

		// Radio on the floor: its AudioSource and Animator on the same object.
		RoomRadio radio = Room<RoomRadio>("Radio", "RoomPhysics", ActivityClass.roomActivityType.radio, new Vector3(2.9f, 0f, -0.6f), new Vector3(0.5f, 0.4f, 0.3f), new Vector3(0f, 0.2f, 0f));
		Body(radio.gameObject, true, false);
		Sound(radio.gameObject, null, 0f);
		Controller(radio.gameObject, "RadioOn|On|1|loop", "RadioHint|Hint|1");
		Mesh<SkinnedMeshRenderer>(radio.gameObject, "RadioMesh");
		radio.radioClip01 = Clip("RadioSong01", 20f);
		radio.radioClip02 = Clip("RadioSong02", 20f);
		radio.radioVolume = 1f;
		radio.radioPlaytime = 20f;
		radio.notesParticle = Particles("RadioNotes", radio.transform.position + new Vector3(0f, 0.5f, 0f), radio.transform, true);

		// Sausage machine on the right, its dropper and fake sausage above the funnel.
		RoomSausageMachine machine = Room<RoomSausageMachine>("SausageMachine", "Room", ActivityClass.roomActivityType.sausagemachine, new Vector3(3f, 0f, 1.6f), new Vector3(0.8f, 1.6f, 0.8f), new Vector3(0f, 0.8f, 0f));
		foreach (string part in new[] { "Body", "ArmLeft", "ArmRight", "Button", "FunnelMesh" }) Mesh<SkinnedMeshRenderer>(machine.gameObject, "SausageMachine" + part);
		Animator machineAnimator = machine.gameObject.AddComponent<Animator>();
		AnimatorState machineIdle = machineAnimator.AddState("Idle", "Idle", 1f);
		machineIdle.loop = true;
		machineIdle.behaviours.Add(new SausageMachineFire());
		machineAnimator.AddBehaviour(new SausageMachineBehaviour());
		foreach (string arm in new[] { "right", "left" })
		{
			string side = arm == "right" ? "Right" : "Left";
			AnimatorState fire = machineAnimator.AddState("Fire" + side, "Fire", 1f);
			fire.events.Add(Event("SpawnSausage", 0.4f, arm));
			fire.events.Add(Event("DropFakeSausage", 0.8f));
			machineAnimator.AddState("Hint" + side, "Hint", 1f).events.Add(Event("PlayHintParticle", 0.5f, arm));
		}
		machineAnimator.AddState("Reload", "Reload", 1f).events.Add(Event("FunnelReloadSound", 0.2f));
		machine.buttonAudioSource = Sound(machine.gameObject, "MachineButton", 0.3f);
		machine.fireAudioSource = Sound(machine.gameObject, "MachineFire", 0.5f);
		machine.fireEffectAudioSource = Sound(machine.gameObject, "MachineFireEffect", 0.5f);
		machine.funnelReloadAudioSource = Sound(machine.gameObject, "FunnelReload", 0.5f);
		machine.funnelReloadClip = machine.funnelReloadAudioSource.clip;
		machine.funnelSuckAudioSource = Sound(machine.gameObject, "FunnelSuck", 0.5f);
		machine.funnelSuckClip = machine.funnelSuckAudioSource.clip;
		// The arms fire from in front of the machine, low enough that a fired item (a squeaky toy's 0.5 m trigger) misses the funnel.
		machine.leftArmFirePosition = Part("LeftArmFirePosition", new Vector3(2.7f, 1f, 0.95f), machine.transform).transform;
		machine.rightArmFirePosition = Part("RightArmFirePosition", new Vector3(3.3f, 1f, 0.95f), machine.transform).transform;
		machine.fireLeftParticle = Particles("FireLeftParticle", machine.leftArmFirePosition.position, machine.transform);
		machine.fireRightParticle = Particles("FireRightParticle", machine.rightArmFirePosition.position, machine.transform);
		machine.sausagePrefab = SausagePrefab();
		ShelfSystem shelf = game.shelfSystem ?? Engine.Objects.Select(o => o.GetComponent<ShelfSystem>()).FirstOrDefault(s => s != null);
		if (shelf != null)
		{
			machine.airplanePrefab = shelf.airplanePrefab;
			machine.bandaidPrefab = shelf.bandaidPrefab;
			machine.bouncingBallPrefab = shelf.bouncingballPrefab;
			machine.crackerPrefab = shelf.crackerPrefab;
			machine.cushionPrefab = shelf.cushionPrefab;
			machine.footballPrefab = shelf.footballPrefab;
			machine.hairDryerPrefab = shelf.hairdryerPrefab;
			machine.helmetPrefab = shelf.helmetPrefab;
			machine.pillowPrefab = shelf.pillowPrefab;
			machine.piratehatPrefab = shelf.piratehatPrefab;
			machine.stickPrefab = shelf.stickPrefab;
			machine.squeakyToyPrefab = shelf.squeakyToyPrefab;
			machine.waterballoonPrefab = shelf.waterballoonPrefab;
		}

		RoomSausageDropper dropper = Room<RoomSausageDropper>("SausageDropper", "Room", ActivityClass.roomActivityType.none, new Vector3(3f, 2.3f, 1.6f), new Vector3(0.4f, 0.3f, 0.4f));
		Mesh<SkinnedMeshRenderer>(dropper.gameObject, "SausageDropperMesh");
		dropper.sausageDropperAnimator = machine.sausageDropperAnimator = Controller(dropper.gameObject, "DropSausage|Drop|1");
		dropper.sausageDropperAudioSource = Sound(dropper.gameObject, "SausageDrop", 0.5f);
		machine.sausageDropperClass = dropper;
		GameObject fake = Part("SausageFake", new Vector3(3f, 2.05f, 1.6f));
		Body(fake, true, false, 0f);
		BoxOn(fake, new Vector3(0.1f, 0.1f, 0.25f));
		Mesh<SkinnedMeshRenderer>(fake, "SausageFakeMesh");
		RoomSausageFake fakeSausage = fake.AddComponent<RoomSausageFake>();
		fakeSausage.sausageMachineClass = machine;
		fakeSausage.resetPosition = fake.transform.position;
		dropper.sausageFake = fake;
		GameObject funnelSausage = Part("FunnelSausage", new Vector3(3f, 1.7f, 1.6f), machine.transform);
		funnelSausage.tag = "FunnelSausage";
		BoxOn(funnelSausage, new Vector3(0.4f, 0.2f, 0.4f), default(Vector3), true);

		// Socket low on the rear wall: a trigger the hair dryer plug switches off while plugged in.
		RoomSocket socket = Room<RoomSocket>("Socket", "Room", ActivityClass.roomActivityType.socket, new Vector3(0.4f, 0.3f, 2.42f), new Vector3(0.15f, 0.15f, 0.05f));
		socket.roomTrigger = BoxOn(socket.gameObject, new Vector3(0.4f, 0.4f, 0.3f), default(Vector3), true);
		socket.socketMeshRenderer = Mesh<SkinnedMeshRenderer>(socket.gameObject, "SocketMesh");
		Controller(socket.gameObject, "Happy|Happy|1|loop", "Sad|Sad|1|loop");
		socket.socketAudioSource = Sound(socket.gameObject, "SocketPlug", 0.3f);

		// Water tap on the rear wall above the basin.
		RoomWaterTap tap = Room<RoomWaterTap>("WaterTap", "RoomPhysics", ActivityClass.roomActivityType.watertap, new Vector3(-0.6f, 0.8f, 2.35f), new Vector3(0.2f, 0.2f, 0.2f));
		Body(tap.gameObject, true, false);
		Mesh<SkinnedMeshRenderer>(tap.gameObject, "WaterTapMesh");
		Controller(tap.gameObject, "Open|Open|1|loop", "Hint|Hint|1");
		tap.collision = tap.roomCollider;
		tap.trigger = BoxOn(tap.gameObject, new Vector3(0.3f, 0.3f, 0.3f), default(Vector3), true);
		tap.waterFlowing = Part("WaterFlowing", tap.transform.position + new Vector3(0f, -0.3f, 0f), tap.transform);
		tap.waterFlowing.SetActive(false);
		tap.waterFlowingSplash = Particles("WaterFlowingSplash", tap.transform.position + new Vector3(0f, -0.6f, 0f), tap.transform, true);
		tap.snoreDropParticle = Particles("WaterTapDrops", tap.transform.position + new Vector3(0f, -0.1f, 0f), tap.transform, true);
		tap.openCloseAudioSource = Sound(tap.gameObject, "WaterTapOpenClose", 0.4f);
		tap.openCloseClip = tap.openCloseAudioSource.clip;
		tap.openLoopAudioSource = Sound(tap.gameObject, "WaterTapLoop", 2f);
		tap.openLoopClip = tap.openLoopAudioSource.clip;
		tap.openLoopAudioSource.loop = true;

		RoomWaterbasin basin = Room<RoomWaterbasin>("WaterBasin", "Room", ActivityClass.roomActivityType.waterbasin, new Vector3(-0.6f, 0f, 2f), new Vector3(0.6f, 0.25f, 0.4f), new Vector3(0f, 0.125f, 0f));
		Mesh<MeshRenderer>(basin.gameObject, "WaterBasinMesh");
		basin.water = Part("Water", basin.transform.position + new Vector3(0f, 0.2f, 0f), basin.transform).transform;
		basin.water.localPosition = new Vector3(0f, -0.021f, 0f);
		basin.waterTapAim = Part("WaterTapAim", new Vector3(-0.6f, 0f, 2.35f), basin.transform).transform;
		basin.waterSplashAudioSource = Sound(basin.gameObject, "WaterSplash", 0.5f);
		basin.waterSplashParticle = Particles("WaterSplash", basin.transform.position + new Vector3(0f, 0.25f, 0f), basin.transform);
		basin.dogOffset = 0.8f;
		tap.waterBasin = basin.gameObject;

		// Bed on the left, with the spot the dog walks to before climbing in.
		RoomBed bed = Room<RoomBed>("Bed", "Room", ActivityClass.roomActivityType.bed, new Vector3(-2.4f, 0f, 0.4f), new Vector3(1.2f, 0.5f, 1.4f), new Vector3(0f, 0.25f, 0f));
		Mesh<SkinnedMeshRenderer>(bed.gameObject, "BedMesh");
		bed.bedAnimator = Controller(bed.gameObject, "BedHint|Hint|1", "BedHug|Hug|1|loop");
		bed.bedAudioSource = Sound(bed.gameObject, null, 0f);
		bed.bedHintClip = Clip("BedHint", 0.5f);
		bed.bedHugClip = Clip("BedHug", 0.5f);
		bed.bedUnHugClip = Clip("BedUnHug", 0.5f);
		bed.sleepPosition = Part("BedSleepPosition", new Vector3(-1.5f, 0f, 0.4f), bed.transform).transform;
		bed.sun = sun;

		// Outside the window: the storm the dog looks at, the cloud king, clouds, rain, a mill.
		RoomThunderstorm storm = Room<RoomThunderstorm>("Thunderstorm", "Room", ActivityClass.roomActivityType.thunderstorm, new Vector3(windowX, 2.5f, 6f), new Vector3(3f, 2f, 0.5f));
		GameObject cloudKing = Part("CloudKing", new Vector3(windowX, 3f, 7f));
		CloudKingScript king = cloudKing.AddComponent<CloudKingScript>();
		Animator kingAnimator = Controller(cloudKing);
		// Entered once per storm and held (longer than a storm) until CloudKingExit.
		AnimatorState enter = kingAnimator.AddState("CloudKingEnter", "Enter", 60f);
		enter.events.Add(Event("PlaySound", 0.01f, "Clip01"));
		enter.events.Add(Event("PlayParticle", 0.01f, "Particle01"));
		AnimatorState exit = kingAnimator.AddState("CloudKingExit", "Exit", 1f);
		exit.events.Add(Event("PlaySound", 0.1f, "Clip02"));
		exit.events.Add(Event("PlayParticle", 0.1f, "Particle02"));
		king.cloudkingAudioSource = Sound(cloudKing, null, 0f);
		king.lightningParticle = Particles("Lightning", cloudKing.transform.position, cloudKing.transform);
		king.cloudkingAngry = Clip("CloudKingAngry", 1.5f);
		king.cloudkingLightning = Clip("Lightning", 1.5f);
		king.cloudKingAngryVolume = king.cloudKingLightningVolume = 1f;
		PlaySoundScript kingSound = cloudKing.AddComponent<PlaySoundScript>();
		kingSound.audioSource = Sound(cloudKing, null, 0f);
		kingSound.audioClip01 = Clip("CloudKingEnter");
		kingSound.audioClip02 = Clip("CloudKingExit");
		PlayParticleScript kingParticles = cloudKing.AddComponent<PlayParticleScript>();
		kingParticles.particle01 = Particles("CloudKingPuffIn", cloudKing.transform.position, cloudKing.transform);
		kingParticles.particle02 = Particles("CloudKingPuffOut", cloudKing.transform.position, cloudKing.transform);

		GameObject clouds = Part("Clouds", new Vector3(0f, 5f, 10f));
		clouds.AddComponent<CloudSystemScript>();
		for (int i = 0; i < 3; i++)
		{
			CloudScript cloud = Part("Cloud" + (i + 1), new Vector3(-6f + 8f * i, 5f + (i % 2), 10f + i), clouds.transform).AddComponent<CloudScript>();
			cloud.gameObject.AddComponent<MeshRenderer>().material = new Material("Cloud");
			cloud.defaultSpeed = 0.5f;
			cloud.randomSpeedRange = 0.2f;
			cloud.stormScale = 1.5f;
			cloud.stormSpeed = 2f;
		}
		Part("Mill", new Vector3(6f, 2f, 14f)).AddComponent<MillScript>().speed = 30f;

		RainScript Rain(string name, float x)
		{
			ParticleSystem p = Particles(name, new Vector3(x, 2f, 3f), null, true);
			RainScript rain = p.gameObject.AddComponent<RainScript>();
			rain.startRainRate = 200f;
			rain.stopRainRate = 0f;
			rain.startRainDamping = rain.stopRainDamping = 2f;
			return rain;
		}

		// GameSystem's room references and the values the Inspector holds for the storm and light.
		game.lamp = lamp.gameObject;
		game.radio = radio.gameObject;
		game.waterbasin = basin.gameObject;
		game.wheel = wheel.gameObject;
		game.rainLeftWindow = Rain("RainLeftWindow", windowX).gameObject;
		game.rainRightWindow = Rain("RainRightWindow", 1.6f).gameObject;
		game.thunderStorm = storm.gameObject;
		game.thunderStormAim = Part("ThunderStormAim", new Vector3(windowX, 0f, 2f)).transform;
		game.thunderStormScared = Part("ThunderStormScared", new Vector3(1.5f, 0f, -0.8f)).transform;
		game.sun = sun;
		game.sunLight = sunLight;
		game.cloudKing = cloudKing;
		game.clouds = clouds;
		game.sunDefaultIntensity = 2f;
		game.sunStormIntensity = 0.3f;
		game.skyboxDefaultExposure = 1.3f;
		game.skyboxStormExposure = 0.4f;
		game.stormAmbientIntensity = 0.5f;
		RenderSettings.skybox = new Material("Skybox");
		RenderSettings.skybox.SetFloat("_Exposure", game.skyboxDefaultExposure);
		RenderSettings.skybox.SetColor("_SkyTint", Color.white);
		game.dandelionsParticle = Particles("Dandelions", new Vector3(windowX, 1.5f, 2f), null, true);
		game.butterfliesParticle = Particles("Butterflies", new Vector3(windowX, 1.8f, 3f), null, true);
		game.sunDustParticle = Particles("SunDust", new Vector3(windowX, 1.5f, 1.5f), null, true);
		game.moonDustParticle = Particles("MoonDust", new Vector3(windowX, 1.5f, 1.5f), null, true);
		game.sunRays = Part("SunRays", new Vector3(windowX, 1.5f, 2f));
		game.moonRays = Part("MoonRays", new Vector3(windowX, 1.5f, 2f));
		game.fadeBlack = new Texture2D { name = "FadeBlack" };
		game.fadeWhite = new Texture2D { name = "FadeWhite" };

		// The front walls and drag planes for each screen shape; CameraSystem switches one set off.
		GameObject Set(string name) { return Part(name, Vector3.zero); }
		Collider Front(GameObject set, string name, Vector3 at, Vector3 size) { return BoxOn(Part(set.name.Replace("Colliders", "Collider") + name, at, set.transform), size); }
		void Planes(GameObject set, float front)
		{
			foreach (GameObject plane in new[] { Part(set.name + "Floor", new Vector3(0f, 0.4f, (front + 2.3f) / 2f), set.transform), Part(set.name + "Back", new Vector3(0f, 1.6f, 2.2f), set.transform) })
			{
				plane.layer = 9;
				BoxOn(plane, plane.name.EndsWith("Floor") ? new Vector3(8f, 0.02f, 2.3f - front) : new Vector3(8f, 3.2f, 0.02f), default(Vector3), true);
			}
		}
		foreach (bool ipad in new[] { true, false })
		{
			float z = ipad ? -3.2f : -3f, w = ipad ? 3.6f : 3.5f;
			GameObject colliders = Set(ipad ? "IpadColliders" : "IphoneColliders"), planes = Set(ipad ? "IpadInputPlanes" : "IphoneInputPlanes");
			Collider center = Front(colliders, "FrontCenter", new Vector3(0f, 1.75f, z), new Vector3(3f, 3.5f, 0.2f));
			Collider left = Front(colliders, "FrontLeft", new Vector3(-2.5f, 1.75f, z), new Vector3(2f, 3.5f, 0.2f));
			Collider leftB = Front(colliders, "FrontLeftB", new Vector3(-w, 1.75f, z + 1f), new Vector3(0.2f, 3.5f, 2f));
			Collider right = Front(colliders, "FrontRight", new Vector3(2.5f, 1.75f, z), new Vector3(2f, 3.5f, 0.2f));
			Collider rightB = Front(colliders, "FrontRightB", new Vector3(w, 1.75f, z + 1f), new Vector3(0.2f, 3.5f, 2f));
			Collider rightC = Front(colliders, "FrontRightC", new Vector3(w - 0.5f, 3.4f, z + 0.5f), new Vector3(1f, 0.2f, 1f));
			Planes(planes, z + 0.3f);
			if (ipad)
			{
				game.ipadColliders = colliders;
				game.ipadInputPlanes = planes;
				game.ipadColliderFrontCenter = center;
				game.ipadColliderFrontLeft = left;
				game.ipadColliderFrontLeftB = leftB;
				game.ipadColliderFrontRight = right;
				game.ipadColliderFrontRightB = rightB;
				game.ipadColliderFrontRightC = rightC;
			}
			else
			{
				game.iphoneColliders = colliders;
				game.iphoneInputPlanes = planes;
				game.iphoneColliderFrontCenter = center;
				game.iphoneColliderFrontLeft = left;
				game.iphoneColliderFrontLeftB = leftB;
				game.iphoneColliderFrontRight = right;
				game.iphoneColliderFrontRightB = rightB;
				game.iphoneColliderFrontRightC = rightC;
			}
		}

		// HintSystem's room objects.
		hints.balloonClass = balloons;
		hints.bedClass = bed;
		hints.curtainClass = curtain;
		hints.lampClass = lamp;
		hints.propellerClass = propeller;
		hints.radioClass = radio;
		hints.sausageMachineClass = machine;
		hints.socketClass = socket;
		hints.waterbasinClass = basin;
		hints.waterTapClass = tap;
		hints.wheelClass = wheel;
		hints.windowClass = window;
	}

	/// <summary>The machine's sausage, made like the shelf's items (Room.cs) but light, solid and with its Flopping animator.</summary>
	static GameObject SausagePrefab()
	{
		return Prefab<ItemSausage>("Sausage", 0, true, sausage =>
		{
			sausage.GetComponent<Rigidbody>().mass = 0.1f;
			sausage.collision.enabled = true;
			Animator flop = sausage.gameObject.AddComponent<Animator>();
			flop.AddState("Idle", "Idle").loop = true;
			flop.AddState("Flopping", "Flopping").loop = true;
			sausage.happyValue = 0.1f;
			sausage.tiredValue = 0.05f;
			sausage.sadValue = -0.1f;
			sausage.angryValue = -0.1f;
			sausage.idleTime = 10f;
			sausage.destroyOnFinish = true;
		});
	}
}
