// Stand-in for the Unity editor's scene files: builds the starter, intro, credits and subscribe scenes in code
// (objects, tags, components and the Inspector's field values), as ../shared/scene-map.md describes.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.StandIn;
using UnityEngine.UI;

public static partial class Scenes
{
	const string MoreAppsUrl = "https://example.org/more-apps", RateUrl = "https://example.org/rate";

	static readonly List<GameObject> toActivate = new List<GameObject>();

	/// <summary>A new object, made inactive so that AddComponent does not wake it before it is wired; Activate() turns it on.</summary>
	static GameObject Obj(string name, Transform parent = null, bool active = true)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		if (parent != null) go.transform.SetParent(parent);
		if (active) toActivate.Add(go);
		return go;
	}

	/// <summary>Ends a builder: activates the objects made active; they wake when the builder returns.</summary>
	static void Activate()
	{
		foreach (GameObject go in toActivate) go.SetActive(true);
		toActivate.Clear();
	}

	static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component { return Obj(name, parent, active).AddComponent<T>(); }

	static Animator Anim(string name) { return Add<Animator>(name); }

	static Button ButtonObj(string name, UnityAction onClick, Transform parent = null)
	{
		Button button = Add<Button>(name, parent);
		button.onClick.AddListener(onClick);
		return button;
	}

	static AudioSource Sound(GameObject go, string clip, float length)
	{
		AudioSource source = go.AddComponent<AudioSource>();
		if (clip != null) source.clip = AudioClip.Create(clip, length);
		return source;
	}

	static void DeviceController(GameObject go)
	{
		go.tag = "DeviceController";
		DeviceSystem ds = go.AddComponent<DeviceSystem>();
		ds.store = Settings.store;
		ds.deletePrefs = Settings.deletePrefs;
	}

	/// <summary>The sound controller prefab: SoundSystem and its five tracks on children, with the clips it plays.</summary>
	static GameObject SoundControllerPrefab()
	{
		GameObject prefab = Engine.NewPrefab("SoundController");
		prefab.tag = "SoundController";
		SoundSystem s = prefab.AddComponent<SoundSystem>();
		AudioSource Track(string name)
		{
			GameObject child = Engine.NewPrefab(name);
			child.transform.SetParent(prefab.transform);
			return Sound(child, null, 0f);
		}
		s.musicTrack = Track("Music");
		s.ambienceATrack = Track("AmbienceA");
		s.ambienceBTrack = Track("AmbienceB");
		s.ambienceATrack.loop = s.ambienceBTrack.loop = true;
		s.effectTrack = Track("Effects");
		s.inputTrack = Track("InputSounds");
		s.introMusicClip = AudioClip.Create("IntroMusic", 60f);
		s.gameMusicClip = AudioClip.Create("GameMusic", 60f);
		s.sleepyMusicClip = AudioClip.Create("SleepyMusic", 60f);
		s.dayLoopClip = AudioClip.Create("DayLoop", 60f);
		s.nightLoopClip = AudioClip.Create("NightLoop", 60f);
		s.thunderstormClip = AudioClip.Create("Thunderstorm", 60f);
		s.windClip = AudioClip.Create("Wind", 60f);
		s.hintClip = AudioClip.Create("Hint", 1f);
		s.successClip = AudioClip.Create("Success", 1f);
		s.inputHoldClip = AudioClip.Create("InputHold", 1f);
		s.inputAttachClip = AudioClip.Create("InputAttach", 1f);
		s.inputRainbowClip = AudioClip.Create("InputRainbow", 1f);
		s.inputHeartsClip = AudioClip.Create("InputHearts", 1f);
		s.introVolume = 1f;
		s.musicVolume = 0.6f;
		s.sleepyMusicVolume = 0.4f;
		s.ambienceVolume = 0.5f;
		s.hintVolume = s.successVolume = s.inputHoldVolume = s.inputAttachVolume = s.inputRainbowVolume = s.inputHeartsVolume = 1f;
		return prefab;
	}

	/// <summary>ForParentsSettings with the store links the Inspector holds and an off Blocker image.</summary>
	static ForParentsSettings ParentsSettings()
	{
		ForParentsSettings settings = Add<ForParentsSettings>("ParentsSettings");
		settings.moreLink = MoreAppsUrl;
		settings.rateLink = RateUrl;
		settings.Blocker = Add<Image>("Blocker");
		settings.Blocker.enabled = false;
		settings.Blocker.color = new Color(1f, 1f, 1f, 0f);
		return settings;
	}

	/// <summary>The parental gate: an inactive swipe panel holding four inactive texts (0 down, 1 left, 2 up, 3 right).</summary>
	static forParents Gate(bool popUp)
	{
		forParents gate = Add<forParents>("ParentsGate");
		gate.PopUp = popUp;
		gate.swipeObject = Obj("SwipeGate", null, false);
		string[] dirs = { "down", "left", "up", "right" };
		gate.texts = new Text[dirs.Length];
		for (int i = 0; i < dirs.Length; i++)
		{
			gate.texts[i] = Add<Text>("Swipe" + char.ToUpper(dirs[i][0]) + dirs[i].Substring(1), gate.swipeObject.transform, false);
			gate.texts[i].text = "Swipe " + dirs[i] + " with two fingers";
		}
		return gate;
	}

	/// <summary>A button with an OpenURL on the same object.</summary>
	static void Link(string name, OpenURL.WhatURL what, ForParentsSettings settings, string url = "")
	{
		Button button = Add<Button>(name);
		OpenURL open = button.gameObject.AddComponent<OpenURL>();
		open.whatURL = what;
		open.SETTINGS = settings;
		open.simpleURL = url;
		button.onClick.AddListener(open.clickedButton);
	}

	/// <summary>A text object of a screen, showing its text.</summary>
	static GameObject Words(string name, string text, Transform parent, bool active = true)
	{
		Text words = Add<Text>(name, parent, active);
		words.text = text;
		return words.gameObject;
	}

	/// <summary>The newsletter form: the Email text field, the SignUp button, feedback texts and images.</summary>
	static void Newsletter(Transform parent)
	{
		MailChimp mail = Add<MailChimp>("Newsletter", parent);
		mail.emailInputText = Add<Text>("Email", parent);
		mail.removeText = Words("EmailHint", "Your e-mail address", parent);
		mail.SUCCESSobj = new[] { Words("Success", "Thank you for signing up", parent, false) };
		mail.ERRORobj = new[] { Words("Error", "Something went wrong, try again", parent, false) };
		mail.WRONGMAILobj = new[] { Words("WrongMail", "That is not an e-mail address", parent, false) };
		mail.bubble = Add<Image>("Bubble", parent);
		mail.bubblesnip = Add<Image>("BubbleSnip", parent);
		mail.inpuBorder = Add<Image>("InputBorder", parent);
		mail.successColor = new Color(0.3f, 0.7f, 0.3f);
		mail.successcol2 = new Color(0.5f, 0.9f, 0.5f);
		mail.failcolor = new Color(0.9f, 0.3f, 0.3f);
		ButtonObj("SignUp", mail.onClick, parent);
	}

	/// <summary>--debug: TempUI showing the panel Settings.debug names and FPS, on an overlay over the room.</summary>
	static void DebugOverlay(ShelfSystem shelf)
	{
		if (Settings.debug == null) return;
		TempUI ui = Add<TempUI>("DebugOverlay");
		ui.text = ui.gameObject.AddComponent<Text>();
		ui.shelfSystem = shelf;
		typeof(TempUI).GetField(Settings.debug)?.SetValue(ui, true);
		ui.gameObject.AddComponent<FPS>();
	}

	/// <summary>The first scene: the DeviceController and the app starter, which loads the intro.</summary>
	public static void Starter()
	{
		DeviceController(Obj("DeviceController"));
		Add<AppStarterScript>("AppStarter").googlePlayDebug = Settings.googlePlayDebug;
		Activate();
	}

	/// <summary>The intro: animated scene, Play button, parents button and gate, logo and more-apps buttons.</summary>
	public static void Intro()
	{
		Camera camera = Add<Camera>("Camera");
		camera.tag = "MainCamera";
		camera.gameObject.AddComponent<CameraIntroScript>().myDesiredHorizontalFov = 90f;
		if (Settings.debug != null) camera.gameObject.AddComponent<CameraZoom>();

		ForParentsSettings settings = ParentsSettings();
		forParents gate = Gate(false);
		gate.URLscript = gate.gameObject.AddComponent<OpenURL>();
		gate.URLscript.whatURL = OpenURL.WhatURL.MoreApps;
		gate.URLscript.SETTINGS = settings;

		IntroScene intro = Add<IntroScene>("Intro");
		GameObject devicePrefab = Engine.NewPrefab("DeviceController");
		DeviceController(devicePrefab);
		intro.deviceControllerPrefab = devicePrefab;
		intro.soundControllerPrefab = SoundControllerPrefab();
		intro.forParentsScript = gate;
		intro.fadeTime = 1f;
		intro.black = new Texture2D { name = "Black" };
		intro.cameraAnimator = camera.gameObject.AddComponent<Animator>();
		intro.dogAnimator = Anim("Dog");
		intro.balloonsAnimator = Anim("Balloons");
		intro.crackerAnimator = Anim("Cracker");
		intro.cubesAnimator = Anim("Cubes");
		intro.footballAnimator = Anim("Football");
		intro.houseAnimator = Anim("House");
		intro.reggyLogoAnimator = Anim("Title");

		Button play = ButtonObj("Play", intro.EndScene);
		intro.buttonAnimator = intro.playButtonAnimator = play.gameObject.AddComponent<Animator>();
		intro.playButton = play.transform;
		intro.effectAudioSource = Sound(play.gameObject, "PlayClick", 1f);

		Button parents = ButtonObj("ParentsButton", gate.ActivateParentalControl);
		intro.uiParentsAnimator = gate.parentsButtonAnim = parents.gameObject.AddComponent<Animator>();
		settings.forParentsButton = parents.gameObject;

		gate.logoButton = ButtonObj("Logo", gate.ActivateParentalControlMoreApps);
		intro.welriViaLogoAnimator = gate.logoButton.gameObject.AddComponent<Animator>();
		settings.SocSkillsApp = ButtonObj("SocSkillsApp", gate.ActivateParentalControlMoreApps).gameObject;
		Activate();
	}

	/// <summary>The parents' credits screen: store and social links, the more-apps toggle, Back, newsletter and share.</summary>
	public static void Credits()
	{
		// Started by --scene: the DeviceController the starter would have left.
		if (DeviceSystem.DS == null) DeviceController(Obj("DeviceController"));
		ForParentsSettings settings = ParentsSettings();
		settings.scroller = Add<ScrollRect>("Scroller");
		settings.moreAppsToggle = Add<Toggle>("MoreAppsToggle");
		settings.moreAppsToggle.SetIsOnWithoutNotify(true);
		settings.moreAppsToggle.onValueChanged.AddListener(on => settings.toggleMoreApps());

		Button back = ButtonObj("Back", settings.BackButton);
		settings.backButtonAnimator = back.gameObject.AddComponent<Animator>();
		settings.backButtonAudioSource = Sound(back.gameObject, "BackClick", 1f);

		Link("Rate", OpenURL.WhatURL.RateApp, settings);
		Link("MoreApps", OpenURL.WhatURL.MoreApps, settings);
		Link("Twitter", OpenURL.WhatURL.Twitter, settings);
		Link("Instagram", OpenURL.WhatURL.Instagram, settings);
		Link("Facebook", OpenURL.WhatURL.facebook, settings);
		Link("Link", OpenURL.WhatURL.URL, settings, "https://example.org/privacy");

		Newsletter(null);
		ShareScript share = Add<ShareScript>("Share");
		share.gameObject.AddComponent<Button>().onClick.AddListener(share.Share);
		Activate();
	}

	/// <summary>The subscribe popup: the gate opens at once; passing it shows the newsletter form, Skip and Background leave.</summary>
	public static void Subscribe()
	{
		forParents gate = Gate(true);
		SkipSubScript skip = Add<SkipSubScript>("SubscribePopup");
		gate.skipSubScript = skip;
		gate.SubscribeObject = Obj("SubscribeForm", null, false);
		Newsletter(gate.SubscribeObject.transform);

		skip.bkgButton = ButtonObj("Background", skip.skip);
		skip.fixcoloronthis = skip.bkgButton.gameObject.AddComponent<Image>();
		skip.newColor = Color.white;
		skip.skipButton = ButtonObj("Skip", skip.skip);
		skip.fader = Add<Image>("Fader");
		Activate();
	}
}
