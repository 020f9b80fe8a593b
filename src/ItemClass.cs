/*
 * Base behaviour for interactive items: Awake finds shared scene objects by tag or name and caches
 * the controller systems, the shelf, the dog's components, the sausage machine funnel and the
 * window pane for subclasses to use. Most virtual methods here are empty hooks for subclasses to
 * override. The shared behaviour is a glide back to the shelf, a timed idle removal, emission
 * flashes on itemMaterial, a pitch-varied impact sound and entry into the funnel. Every removal
 * path in this class goes through DestroyItem, which takes the item off both look-at lists before
 * destroying it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemClass : MonoBehaviour
{
	public ActivityClass.activityType thisItemType;

	public float happyValue;
	public float tiredValue;
	public float sadValue;
	public float angryValue;
	public bool onShelf;
	public int itemSlot;
	public bool destroyOnFinish;
	public bool destroyOnReset;
	public bool resetOnRelease;
	public Vector3 shelfForce;
	public Vector3 releaseForce;
	public Vector3 releaseTorque;
	public bool isIdle;
	/// <summary>
	/// Seconds that ItemIdle waits after StartItemIdle before destroying the item.
	/// </summary>
	public float idleTime;

	public bool checkSleeping;
	public bool canSleep;
	public bool canFollow;
	public bool canHitDog;
	public Vector3 mouseOffset;
	public bool interactionItem;
	public float interactionOffset;
	public float dogHitboxHeight;
	public float dogHitboxRadius;
	public float dogHeadHitboxRadius;
	public float followOffset;
	public float followMoveOffset;

	public bool canBePluggedIn;
	public bool lookingForPlug;
	public bool pluggedIn;
	public bool isTorn;
	public bool isInflated;
	public bool enterFunnel;
	public float funnelScale;
	public float funnelTargetScale;
	/// <summary>
	/// FunnelEnter sets this from Time.time, and sets funnelDistance to the distance to funnelTop
	/// at that same moment.
	/// </summary>
	[HideInInspector]
	public float funnelStartTime;
	[HideInInspector]
	public float funnelDistance;
	public float funnelSpeed;
	public float funnelScaleSpeed;
	[HideInInspector]
	public bool funnelReload;

	/// <summary>
	/// ShelfFlash loops while this is true, so clearing it ends the hint pulse.
	/// </summary>
	[HideInInspector]
	public bool shelfHinting;

	[HideInInspector]
	public float hintTimer;
	/// <summary>
	/// Blocks ActivateFlash from restarting a flash that is still running; ActivationFlash clears
	/// it when done.
	/// </summary>
	[HideInInspector]
	public bool isFlashing;
	/// <summary>
	/// ShelfFlash scales hintColor and ActivationFlash scales activateColor into the _EmissionColor
	/// of itemMaterial.
	/// </summary>
	public Color hintColor;
	public Color activateColor;
	public Material itemMaterial;
	public bool itemTrail;
	public float itemTrailSize;

	//script and object references
	[HideInInspector]
	public GameObject gameController;
	[HideInInspector]
	public GameSystem gameSystem;
	[HideInInspector]
	public InputSystem inputSystem;
	[HideInInspector]
	public LookAtSystem lookAtSystem;
	[HideInInspector]
	public ItemManagementSystem itemManagementSystem;
	[HideInInspector]
	public HintSystem hintSystem;
	[HideInInspector]
	public HashIDs hash;
	[HideInInspector]
	public Transform effectsFolder;

	[HideInInspector]
	public GameObject soundController;
	[HideInInspector]
	public SoundSystem soundSystem;

	[HideInInspector]
	public GameObject emotionController;
	[HideInInspector]
	public EmotionSystem emotionSystem;

	[HideInInspector]
	public GameObject shelf;
	[HideInInspector]
	public ShelfSystem shelfSystem;
	[HideInInspector]
	public Transform shelfCOG;

	[HideInInspector]
	public GameObject dog;
	[HideInInspector]
	public DogMovement dogMovement;
	[HideInInspector]
	public DogEmotionalState dogEmotionalState;
	[HideInInspector]
	public DogAnimation dogAnimation;
	[HideInInspector]
	public DogEffects dogEffects;
	[HideInInspector]
	public DogLookAt dogLookAt;
	[HideInInspector]
	public DogSound dogSound;
	[HideInInspector]
	public Animator dogAnimator;

	[HideInInspector]
	public GameObject sausageMachine;
	[HideInInspector]
	public RoomClass sausageMachineClass;
	[HideInInspector]
	public Transform funnel;
	[HideInInspector]
	public Transform funnelTop;

	[HideInInspector]
	public Collider windowPaneCollider;

	/// <summary>
	/// Awake does not assign this, so it must be set before ActivatePhysics or FunnelEnter run.
	/// </summary>
	[HideInInspector]
	public Rigidbody itemRigidbody;
	public Collider trigger;
	public Collider collision;

	public AudioSource impactAudioSource;
	public AudioClip impactClip;
	/// <summary>
	/// PlayAudioImpact restores the pitch to this value before each random offset, so the offsets
	/// never accumulate.
	/// </summary>
	public float impactOriginalPitch;
	public bool impactRP;
	public float impactRPAmount;

	/// <summary>
	/// Each tag lookup needs its object in the scene, because a null result makes the following
	/// GetComponent or transform access throw. Subclasses that override this should call base.Awake
	/// to keep the cached references.
	/// </summary>
	protected virtual void Awake()
	{
		gameController = GameObject.FindGameObjectWithTag("GameController");
		gameSystem = gameController.GetComponent<GameSystem>();
		inputSystem = gameController.GetComponent<InputSystem>();
		lookAtSystem = gameController.GetComponent<LookAtSystem>();
		itemManagementSystem = gameController.GetComponent<ItemManagementSystem>();
		hintSystem = gameController.GetComponent<HintSystem>();
		hash = gameController.GetComponent<HashIDs>();
		effectsFolder = GameObject.FindGameObjectWithTag("EffectsFolder").transform;

		soundController = GameObject.FindGameObjectWithTag("SoundController");
		soundSystem = soundController.GetComponent<SoundSystem>();

		emotionController = GameObject.FindGameObjectWithTag("EmotionController");
		emotionSystem = emotionController.GetComponent<EmotionSystem>();

		shelf = GameObject.FindGameObjectWithTag("Shelf");
		shelfSystem = shelf.GetComponent<ShelfSystem>();
		shelfCOG = GameObject.FindGameObjectWithTag("ShelfCOG").transform;

		dog = GameObject.FindGameObjectWithTag("Player");
		dogMovement = dog.GetComponent<DogMovement>();
		dogAnimation = dog.GetComponent<DogAnimation>();
		dogEmotionalState = dog.GetComponent<DogEmotionalState>();
		dogEffects = dog.GetComponent<DogEffects>();
		dogLookAt = dog.GetComponent<DogLookAt>();
		dogSound = dog.GetComponent<DogSound>();
		dogAnimator = dog.GetComponent<Animator>();

		sausageMachine = GameObject.Find("SausageMachine");
		sausageMachineClass = sausageMachine.GetComponent<RoomClass>();
		funnel = GameObject.FindGameObjectWithTag("Funnel").transform;
		funnelTop = GameObject.FindGameObjectWithTag("FunnelTop").transform;

		windowPaneCollider = GameObject.FindGameObjectWithTag("WindowPane").GetComponent<Collider>();
	}

	/// <summary>
	/// The empty virtual methods from here on do nothing in the base class.
	/// </summary>
	public virtual void FromShelf()
	{

	}

	public virtual void OnShelfClick()
	{

	}

	public virtual void OnShelfHold()
	{

	}

	public virtual void HoldItem()
	{

	}

	public virtual void HoldingItem()
	{

	}

	public virtual void ActivateItem(bool clicked)
	{

	}

	public virtual void ReleaseItem()
	{

	}

	public virtual void ReturnToShelf()
	{


	}

	/// <summary>
	/// Each frame moves the item 10 * deltaTime of the remaining gap toward shelfCOG, so at 60 fps
	/// it closes about a sixth per frame until it is within 0.1 units. A frame longer than 0.1 s
	/// makes Lerp clamp and snap the item onto the target.
	/// </summary>
	public virtual IEnumerator ReturningToShelf()
	{
		while (Vector3.Distance(gameObject.transform.position, shelfCOG.position) > 0.1f)
		{
			gameObject.transform.position = Vector3.Lerp(gameObject.transform.position, shelfCOG.position, 10 * Time.deltaTime);
			yield return null;
		}

		// The shelf effects and return sound play only once the item has arrived, just before it
		// is removed.
		shelfSystem.ShelfReturnEffect();
		shelfSystem.ShelfPlanesShake();
		soundSystem.PlayReturnEffectSound();
		DestroyItem();
		yield return null;
	}

	/// <summary>
	/// Hands the item back to physics so that gravity and forces move it.
	/// </summary>
	public virtual void ActivatePhysics()
	{
		itemRigidbody.isKinematic = false;
		itemRigidbody.useGravity = true;
	}

	public virtual void ItemEmotionChange()
	{

	}

	public virtual void ItemReaction()
	{

	}

	public virtual void DidntRecieveItem()
	{

	}

	/// <summary>
	/// Removes the item from both the dog's list and the global look-at list. If the dog is
	/// currently looking at it, its target is also reset so it does not keep pointing at a
	/// destroyed transform.
	/// </summary>
	public virtual void RemoveFromLookAtList()
	{
		dogLookAt.RemoveFromLookAtList(gameObject.transform);
		lookAtSystem.RemoveFromLookAtList(gameObject.transform);

		if (dogLookAt.newLookAtTarget == gameObject.transform)
		{
			dogLookAt.ResetLookAtTarget();
		}
	}

	public virtual void DestroyItem()
	{
		// Runs before Destroy so that neither look-at list keeps this transform.
		RemoveFromLookAtList();
		Destroy(gameObject);
	}

	public virtual void ResetItem()
	{

	}

	/// <summary>
	/// The isIdle guard keeps repeated calls from restarting the countdown, so the first call fixes
	/// when the item is removed.
	/// </summary>
	public virtual void StartItemIdle()
	{
		if (!isIdle)
		{
			isIdle = true;
			StopCoroutine("ItemIdle");
			StartCoroutine("ItemIdle");
		}
	}

	public virtual void StopItemIdle()
	{
		// Cancels the pending removal and lets a later StartItemIdle begin a fresh countdown.
		StopCoroutine("ItemIdle");
		isIdle = false;
	}

	IEnumerator ItemIdle()
	{
		yield return new WaitForSeconds(idleTime);
		DestroyItem();
	}

	public virtual bool WindowPaneCheck()
	{
		// Compares world-space axis-aligned boxes, so this can report an overlap even when the
		// actual shapes do not touch.
		if (collision.bounds.Intersects(windowPaneCollider.bounds))
		{
			return true;
		}

		return false;
	}

	public virtual void PlayItemAnimation()
	{

	}

	public virtual void PlayItemSound()
	{

	}

	public virtual void PlayParticles(bool on)
	{

	}

	public virtual void PlayAudioImpact()
	{
		// Skipping while a clip plays keeps rapid impacts from cutting the sound off.
		if (!impactAudioSource.isPlaying)
		{
			if (impactRP)
			{
				impactAudioSource.pitch = impactOriginalPitch;
				// For example, a pitch of 1 with an amount of 0.1 gives a pitch between 0.9 and
				// 1.1.
				impactAudioSource.pitch += Random.Range(-impactRPAmount, impactRPAmount);
			}
			impactAudioSource.Play();
		}
	}

	public virtual void ActivateFlash()
	{
		if (!isFlashing)
		{
			isFlashing = true;
			// The click effect fires only when a new flash starts.
			inputSystem.EffectClickActivate();

			StopCoroutine("ActivationFlash");
			StartCoroutine("ActivationFlash");
		}
	}

	IEnumerator ActivationFlash()
	{
		float activateTimer = 0;
		// The loop runs for 0.3 s. PingPong with length 0.15 rises from 0 to 0.15 and falls back
		// to 0 over that time, which gives one pulse.
		while (activateTimer - 0.3f < 0)
		{
			//ping pong between 0 and 0.15f
			float emission = Mathf.PingPong(activateTimer, 0.15f);
			Color finalColor = activateColor * Mathf.LinearToGammaSpace(emission);

			itemMaterial.SetColor("_EmissionColor", finalColor);

			activateTimer += Time.deltaTime;

			yield return null;
		}

		// Waits one extra frame before clearing the emission to black.
		yield return null;

		itemMaterial.SetColor("_EmissionColor", Color.black);
		isFlashing = false;
	}

	public virtual void PlayHint()
	{

	}

	public virtual void ShelfHint(bool on)
	{
		if (on)
		{
			shelfHinting = true;
			StopCoroutine("ShelfFlash");
			StartCoroutine("ShelfFlash");
		}

		else
		{
			shelfHinting = false;
			// Besides ending the loop, the coroutine is stopped and the emission is cleared right
			// away, so no frame of glow remains.
			StopCoroutine("ShelfFlash");
			itemMaterial.SetColor("_EmissionColor", Color.black);
		}
	}

	IEnumerator ShelfFlash()
	{
		while (shelfHinting)
		{
			// The value cycles 0 to 1 to 0 every 2 seconds. Because it runs on global time, all
			// items that are hinting pulse in step.
			float emission = Mathf.PingPong(Time.time, 1);
			Color finalColor = hintColor * Mathf.LinearToGammaSpace(emission);

			itemMaterial.SetColor("_EmissionColor", finalColor);

			yield return null;
		}

		yield return null;
		itemMaterial.SetColor("_EmissionColor", Color.black);
	}

	public virtual void HairdryerShelfHint(bool on)
	{

	}

	public virtual void ToggleMouth()
	{

	}

	public virtual void AddForceToItem()
	{

	}

	public virtual void ThrowAwayItem()
	{

	}

	public virtual void ThrowBack()
	{

	}

	public virtual void PutOn(bool release)
	{

	}

	public virtual void PluggedIn()
	{

	}

	public virtual void PluggedInActivate()
	{

	}

	public virtual void Unplug()
	{

	}

	public virtual void ForceUnplug()
	{

	}

	public virtual void PlacePillowInBed()
	{

	}

	public virtual void HelmetFlapping(bool flapping)
	{

	}

	public virtual void DropHat(Vector3 offset, float force)
	{

	}

	public virtual void FunnelEnter()
	{
		// The dog stops following the item first, so it does not chase an object that is being
		// drawn into the funnel.
		if (dogMovement.isFollowing && dogMovement.followTransform == gameObject.transform)
		{
			dogMovement.StopMoving();
			dogMovement.ClearFollowSomething();
		}

		enterFunnel = true;
		gameSystem.ResetCurrentActivity(gameObject);
		// Sets the item to layer 0, the Default layer.
		gameObject.layer = 0;
		enterFunnel = true;

		// With the body kinematic and both colliders off, the item no longer collides or triggers,
		// so OnTriggerEnter will not remove it while it is in the funnel.
		itemRigidbody.isKinematic = true;
		itemRigidbody.useGravity = false;
		collision.enabled = false;
		trigger.enabled = false;

		sausageMachineClass.FunnelSuck();

		// The start time and distance recorded here, together with funnelReload, are left for
		// other code to drive the movement into the funnel.
		funnelStartTime = Time.time;
		funnelDistance = Vector3.Distance(transform.position, funnelTop.position);
		funnelReload = true;
	}

	public virtual void FireFromSausageMachine(int arm)
	{

	}
	void OnTriggerEnter(Collider other)
	{
		// Entering any collider tagged Recycle removes the item through the usual cleanup in
		// DestroyItem.
		if (other.tag == "Recycle")
		{
			DestroyItem();
		}
	}
}
