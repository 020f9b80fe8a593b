/*
 * Runs a shelf that moves between up and down. ToggleShelf starts the animator transition and
 * blocks input, and ShelfIsDown or ShelfIsUp finish it by swapping colliders, nav obstacle,
 * effects and the dog's look-at targets and reopening input. While the shelf is down and idle, the
 * dog coming close sends it back up; while it is up, a repeating coroutine plays hints. A 5-second
 * loop re-spawns any item whose OnShelf flag is false and records it in shelfItemList by its
 * itemSlot, and a launch of the shelf planes on the way down ends in shake animations.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShelfSystem : MonoBehaviour
{
	public bool shelfHint;
	/// <summary>
	/// Bounds in seconds of the random wait before each hint once the first-time phase is over.
	/// </summary>
	public float shelfHintTimeMin;
	public float shelfHintTimeMax;
	/// <summary>
	/// While true, the hint coroutine waits 10 s and sets shelfFirstTimeGoDown instead of
	/// animating; ShelfIsDown clears both when the shelf first lands.
	/// </summary>
	public bool shelfFirstTimeCheck;
	public bool shelfFirstTimeGoDown;
	public bool shelfUp;
	/// <summary>
	/// Set 5 s after the shelf lands; Update only auto-raises the shelf once this is true.
	/// </summary>
	public bool shelfIdle;
	public bool coverOpen;
	/// <summary>
	/// checkPlanesShake arms the watch for a fast plane launch; planesShake marks a launch that is
	/// waiting for the planes to slow.
	/// </summary>
	public bool checkPlanesShake;
	public bool planesShake;
	/// <summary>
	/// Trigger box for each state: ShelfGoingDown applies the down pair, ShelfIsUp the up pair.
	/// </summary>
	public Vector3 shelfToggleUpCenter;
	public Vector3 shelfToggleUpSize;
	public Vector3 shelfToggleDownCenter;
	public Vector3 shelfToggleDownSize;
	/// <summary>
	/// Indexed by itemSlot, so it must hold at least itemSlot + 1 entries before items are added; a
	/// slot past the end throws ArgumentOutOfRangeException.
	/// </summary>
	public List<GameObject> shelfItemList = new List<GameObject>();
	/// <summary>
	/// One flag per item: UpdateShelf spawns only items whose flag is false, and this class only
	/// ever sets the flags to true.
	/// </summary>
	public bool airplaneOnShelf;
	public bool bandaidOnShelf;
	public bool bouncingballOnShelf;
	public bool crackerOnShelf;
	public bool cushionOnShelf;
	public bool featherOnShelf;
	public bool footballOnShelf;
	public bool hairdryerOnShelf;
	public bool helmetOnShelf;
	public bool piratehatOnShelf;
	public bool pillowOnShelf;
	public bool squeakyToyOnShelf;
	public bool stickOnShelf;
	public bool towelOnShelf;
	public bool waterballoonOnShelf;
	public GameObject airplanePrefab;
	public Transform airplanePosition;
	public GameObject bandaidPrefab;
	public Transform bandaidPosition;
	public GameObject bouncingballPrefab;
	public Transform bouncingballPosition;
	public GameObject crackerPrefab;
	public Transform crackerPosition;
	public GameObject cushionPrefab;
	public Transform cushionPosition;
	public GameObject featherPrefab;
	public Transform featherPosition;
	public GameObject footballPrefab;
	public Transform footballPosition;
	public GameObject hairdryerPrefab;
	public Transform hairdryerPosition;
	public GameObject helmetPrefab;
	public Transform helmetPosition;
	public GameObject piratehatPrefab;
	public Transform piratehatPosition;
	public GameObject pillowPrefab;
	public Transform pillowPosition;
	public GameObject stickPrefab;
	public Transform stickPosition;
	public GameObject squeakyToyPrefab;
	public Transform squeakyToyPosition;
	public GameObject towelPrefab;
	public Transform towelPosition;
	public GameObject waterballoonPrefab;
	public Transform waterballoonPosition;
	public Animator[] shelfPlanesAnimators;
	public Collider inputPlaneShelf;
	public Collider shelfReturnCollider;

	private GameObject gameController;
	private InputSystem inputSystem;
	private GameObject dog;
	private DogLookAt dogLookAt;
	private Animator shelfAnimator;
	public Transform shelfCOG;
	private GameObject shelfPlanes;
	public Rigidbody shelfPlanesRigidbody;
	public GameObject shelfPlanesGroup;
	public GameObject shelfCover;
	private Animator shelfCoverAnimator;
	public Transform shelfFloor;

	public UnityEngine.AI.NavMeshObstacle shelfNavMeshObstacle;
	public BoxCollider shelfToggleTrigger;
	public AudioSource shelfAudioSource;
	public AudioClip shelfLandingClip;
	public AudioClip shelfHintClip;
	public AudioSource shelfCoverAudioSource;
	public AudioClip shelfCoverOpenClip;
	public AudioClip shelfCoverCloseClip;
	public AudioSource shelfPlanesAudioSource;
	public ParticleSystem shelfGalaxy;
	public ParticleSystem returnEffectParticle;
	
	private void Awake()
	{
		gameController = GameObject.FindGameObjectWithTag("GameController");
		inputSystem = gameController.GetComponent<InputSystem>();
		dog = GameObject.FindGameObjectWithTag("Player");
		dogLookAt = dog.GetComponent<DogLookAt>();
		// The animator comes from this object or a parent, and the planes and cover are found by
		// tag and by name, so those objects must exist when Awake runs.
		shelfAnimator = gameObject.GetComponentInParent<Animator>();
		shelfPlanes = GameObject.FindGameObjectWithTag("ShelfPlanes");
		shelfPlanesRigidbody = shelfPlanes.GetComponent<Rigidbody>();
		shelfCover = GameObject.Find("Cover");
		shelfCoverAnimator = shelfCover.GetComponent<Animator>();
	}

	private void Start()
	{
		shelfPlanesAnimators = shelfPlanes.GetComponentsInChildren<Animator>();
		inputPlaneShelf.enabled = false;
		shelfReturnCollider.enabled = false;
		// Fills the shelf at once and then every 5 s; the hint loop starts only if shelfUp is
		// already true.
		UpdateShelf();
		StartCoroutine("UpdatingShelf");
		StartShelfHintCheck();
	}
	
	private void Update()
	{
		// Shelf down, idle for 5 s, and the dog within 1.6 units of the shelf floor or past x =
		// -1: raise it again.
		if(shelfIdle && !shelfUp)
		{
			float shelfDistance = Vector3.Distance(shelfFloor.position, dog.transform.position);
			if(shelfDistance < 1.6f || dog.transform.position.x < -1.0f)
			{
				if(inputSystem.shelfInputReady)
				{
					ToggleShelf();
				}
			}
		}
		
		// Stays armed after the first launch, so any later plane speed above 3 also sets
		// planesShake.
		if(checkPlanesShake)
		{
			if(shelfPlanesRigidbody.velocity.magnitude > 3.0f)
			{
				planesShake = true;
			}
		}
		
		// E.g. a launch at 17.25 sets planesShake; the first frame under 0.7 then stops the planes
		// and plays the shake.
		if(planesShake)
		{
			if(shelfPlanesRigidbody.velocity.magnitude < 0.7f)
			{
				shelfPlanesRigidbody.velocity = Vector3.zero;
				planesShake = false;
				ShelfPlanesShake();
			}
		}
	}

	/// <summary>
	/// shelfInputReady comes back only in ShelfIsDown or ShelfIsUp, so one of them must run after
	/// each toggle or the shelf can never toggle again.
	/// </summary>
	public void ToggleShelf()
	{
		if(inputSystem.shelfInputReady)
		{
			shelfIdle = false;
			StopShelfIdleCheck();
			
			StopShelfHintCheck();
			inputSystem.shelfInputReady = false;
			if(shelfUp)
			{
				shelfAnimator.SetTrigger("ShelfGoDown");
				ShelfGoingDown();
			}
			else
			{
				// Going up sets shelfUp immediately, before ShelfIsUp runs; going down calls
				// ShelfGoingDown at once.
				shelfReturnCollider.enabled = false;
				shelfAnimator.SetTrigger("ShelfGoUp");
				CoverDown();
				shelfUp = true;
			}
		}
	}

	public void ShelfGoingDown()
	{
		inputPlaneShelf.enabled = true;
		// VelocityChange adds 17.25 units/s upward regardless of the planes' mass.
		shelfPlanesRigidbody.AddForce(0.0f, 17.25f, 0.0f, ForceMode.VelocityChange);
		checkPlanesShake = true;
		
		shelfReturnCollider.enabled = true;
		
		shelfToggleTrigger.center = shelfToggleDownCenter;
		shelfToggleTrigger.size = shelfToggleDownSize;
		
		shelfNavMeshObstacle.gameObject.SetActive(true);
		
		shelfGalaxy.Play();
		
		inputSystem.shelfIsDownItemInteraction = true;
		
		shelfAudioSource.clip = shelfLandingClip;
		shelfAudioSource.Play();
	}

	/// <summary>
	/// Finishes the move down: ends the first-time phase, reopens input, starts the 5 s idle timer
	/// and adds shelfCOG to the dog's look-at list.
	/// </summary>
	public void ShelfIsDown()
	{
		if(shelfFirstTimeCheck)
		{
			shelfFirstTimeCheck = false;
			shelfFirstTimeGoDown = false;
		}
		shelfUp = false;

		inputSystem.shelfInputReady = true;

		StartShelfIdleCheck();
		StopShelfHintCheck();
		dogLookAt.AddToLookAtList(shelfCOG);
	}

	public void ShelfGoingUp()
	{

	}

	/// <summary>
	/// Finishes the move up by reversing what ShelfGoingDown and ShelfIsDown set, zeroing plane
	/// velocity, reopening input and restarting hints.
	/// </summary>
	public void ShelfIsUp()
	{
		inputPlaneShelf.enabled = false;
		shelfReturnCollider.enabled = false;
		shelfUp = true;
		
		shelfCoverAnimator.SetBool("CoverUp", false);

		shelfPlanesRigidbody.velocity = Vector3.zero;

		shelfNavMeshObstacle.gameObject.SetActive(false);

		shelfToggleTrigger.center = shelfToggleUpCenter;
		shelfToggleTrigger.size = shelfToggleUpSize;

		inputSystem.shelfInputReady = true;

		inputSystem.shelfIsDownItemInteraction = false;

		StartShelfHintCheck();

		// Clears the dog's current target first if it is the shelf, then removes shelfCOG from the
		// list.
		if(dogLookAt.newLookAtTarget == shelfCOG)
		{
			dogLookAt.ResetLookAtTarget();
		}
		dogLookAt.RemoveFromLookAtList(shelfCOG);
		
		shelfGalaxy.Stop();
	}

	/// <summary>
	/// CoverDown and CoverUp touch the animator and sound only when coverOpen differs, so repeated
	/// calls do nothing.
	/// </summary>
	public void CoverDown()
	{
		if(coverOpen)
		{
			shelfCoverAnimator.SetBool("CoverUp", false);
			shelfCoverAudioSource.clip = shelfCoverCloseClip;
			shelfCoverAudioSource.Play();
			coverOpen = false;
		}
	}

	public void CoverUp()
	{
		if(!coverOpen)
		{
			shelfCoverAnimator.SetBool("CoverUp", true);
			shelfCoverAudioSource.clip = shelfCoverOpenClip;
			shelfCoverAudioSource.Play();
			coverOpen = true;
		}
	}

	public void ShelfPlanesShake()
	{
		// Only planes whose layer-0 state is tagged Idle get a trigger; the int overload
		// Random.Range(1,4) returns 1, 2 or 3. The sound starts only when not already playing, at
		// pitch 1.15 to 1.25.
		foreach(Animator anim in shelfPlanesAnimators)
		{
			if(anim.GetCurrentAnimatorStateInfo(0).IsTag("Idle"))
			{
				switch(Random.Range(1,4))
				{
					case 1:
						anim.SetTrigger("Shake01");
						break;
					case 2:
						anim.SetTrigger("Shake02");	
						break;
					case 3:
						anim.SetTrigger("Shake03");
						break;
				}
			}
		}
		if(!shelfPlanesAudioSource.isPlaying)
		{
			shelfPlanesAudioSource.pitch = 1.2f;
			shelfPlanesAudioSource.pitch += Random.Range(-0.05f, 0.05f);
			shelfPlanesAudioSource.Play();
		}
	}
	
	public void ShelfReturnEffect()
	{
		returnEffectParticle.Play();
	}
	
	#region Show Items on Shelf
	
	/// <summary>
	/// Loops forever by restarting itself by name, so StopCoroutine("UpdatingShelf") can end it.
	/// </summary>
	private IEnumerator UpdatingShelf()
	{
		yield return new WaitForSeconds(5.0f);
		UpdateShelf();
		StartCoroutine("UpdatingShelf");
	}
	
	/// <summary>
	/// The Spawn methods repeat each flag check, so calling one directly for an item already
	/// present also does nothing.
	/// </summary>
	public void UpdateShelf()
	{
		if(!airplaneOnShelf)
		{
			SpawnAirplane();
		}
		if(!bandaidOnShelf)
		{
			SpawnBandaid();
		}
		if(!bouncingballOnShelf)
		{
			SpawnBouncingBall();
		}
		if(!crackerOnShelf)
		{
			SpawnCracker();
		}
		if(!cushionOnShelf)
		{
			SpawnCushion();
		}
		if(!featherOnShelf)
		{
			SpawnFeather();
		}
		if(!footballOnShelf)
		{
			SpawnFootball();
		}
		if(!hairdryerOnShelf)
		{
			SpawnHairDryer();
		}
		if(!helmetOnShelf)
		{
			SpawnHelmet();
		}
		if(!pillowOnShelf)
		{
			SpawnPillow();
		}
		if(!piratehatOnShelf)
		{
			SpawnPirateHat();
		}
		if(!stickOnShelf)
		{
			SpawnStick();
		}
		if(!squeakyToyOnShelf)
		{
			SpawnSqueakyToy();
		}
		if(!towelOnShelf)
		{
			SpawnTowel();
		}
		if(!waterballoonOnShelf)
		{
			SpawnWaterballoon();
		}
	}
	
	/// <summary>
	/// Each Spawn method follows this pattern: instantiate at the slot transform's pose, parent to
	/// it, set the flag, then record the instance under its ItemClass.itemSlot.
	/// </summary>
	public void SpawnAirplane()
	{		
		if(!airplaneOnShelf)
		{
			GameObject item = Instantiate(airplanePrefab, airplanePosition.position, airplanePosition.rotation);
			item.transform.SetParent(airplanePosition);
			airplaneOnShelf = true;
			AddToShelfItemList(item, item.GetComponent<ItemClass>().itemSlot);
		}
	}

	public void SpawnBandaid()
	{		
		if(!bandaidOnShelf)
		{
			GameObject item = Instantiate(bandaidPrefab, bandaidPosition.position, bandaidPosition.rotation);
			item.transform.SetParent(bandaidPosition);
			bandaidOnShelf = true;
			
			AddToShelfItemList(item, item.GetComponent<ItemClass>().itemSlot);
		}
	}

	public void SpawnBouncingBall()
	{		
		if(!bouncingballOnShelf)
		{
			GameObject item = Instantiate(bouncingballPrefab, bouncingballPosition.position, bouncingballPosition.rotation);
			item.transform.SetParent(bouncingballPosition);
			bouncingballOnShelf = true;
			
			AddToShelfItemList(item, item.GetComponent<ItemClass>().itemSlot);
		}
	}

	public void SpawnCracker()
	{		
		if(!crackerOnShelf)
		{
			GameObject item = Instantiate(crackerPrefab, crackerPosition.position, crackerPosition.rotation);
			item.transform.SetParent(crackerPosition);
			crackerOnShelf = true;
			
			AddToShelfItemList(item, item.GetComponent<ItemClass>().itemSlot);
		}
	}

	public void SpawnCushion()
	{		
		if(!cushionOnShelf)
		{
			GameObject item = Instantiate(cushionPrefab, cushionPosition.position, cushionPosition.rotation);
			item.transform.SetParent(cushionPosition);
			cushionOnShelf = true;
			
			AddToShelfItemList(item, item.GetComponent<ItemClass>().itemSlot);
		}
	}

	public void SpawnFeather()
	{		
		if(!featherOnShelf)
		{
			GameObject item = Instantiate(featherPrefab, featherPosition.position, featherPosition.rotation);
			item.transform.SetParent(featherPosition);
			featherOnShelf = true;
			
			AddToShelfItemList(item, item.GetComponent<ItemClass>().itemSlot);
		}
	}

	public void SpawnFootball()
	{		
		if(!footballOnShelf)
		{
			GameObject item = Instantiate(footballPrefab, footballPosition.position, footballPosition.rotation);
			item.transform.SetParent(footballPosition);
			footballOnShelf = true;
			
			AddToShelfItemList(item, item.GetComponent<ItemClass>().itemSlot);
		}
	}

	public void SpawnHairDryer()
	{		
		if(!hairdryerOnShelf)
		{
			GameObject item = Instantiate(hairdryerPrefab, hairdryerPosition.position, hairdryerPosition.rotation);
			item.transform.SetParent(hairdryerPosition);
			hairdryerOnShelf = true;
			
			// The hairdryer's ItemClass is found with GetComponentInChildren, so it may sit on a
			// child of the prefab root.
			AddToShelfItemList(item, item.GetComponentInChildren<ItemClass>().itemSlot);
		}
	}

	public void SpawnHelmet()
	{		
		if(!helmetOnShelf)
		{
			GameObject item = Instantiate(helmetPrefab, helmetPosition.position, helmetPosition.rotation);
			item.transform.SetParent(helmetPosition);
			helmetOnShelf = true;
			
			AddToShelfItemList(item, item.GetComponent<ItemClass>().itemSlot);
		}
	}

	public void SpawnPillow()
	{		
		if(!pillowOnShelf)
		{
			GameObject item = Instantiate(pillowPrefab, pillowPosition.position, pillowPosition.rotation);
			item.transform.SetParent(pillowPosition);
			pillowOnShelf = true;
			
			AddToShelfItemList(item, item.GetComponent<ItemClass>().itemSlot);
		}
	}

	public void SpawnPirateHat()
	{		
		if(!piratehatOnShelf)
		{
			GameObject item = Instantiate(piratehatPrefab, piratehatPosition.position, piratehatPosition.rotation);
			item.transform.SetParent(piratehatPosition);
			piratehatOnShelf = true;
			
			AddToShelfItemList(item, item.GetComponent<ItemClass>().itemSlot);
		}
	}

	public void SpawnTowel()
	{		
		if(!towelOnShelf)
		{
			GameObject item = Instantiate(towelPrefab, towelPosition.position, towelPosition.rotation);
			item.transform.SetParent(towelPosition);
			towelOnShelf = true;
			
			AddToShelfItemList(item, item.GetComponent<ItemClass>().itemSlot);
		}
	}

	public void SpawnStick()
	{		
		if(!stickOnShelf)
		{
			GameObject item = Instantiate(stickPrefab, stickPosition.position, stickPosition.rotation);
			item.transform.SetParent(stickPosition);
			stickOnShelf = true;
			
			AddToShelfItemList(item, item.GetComponent<ItemClass>().itemSlot);
		}
	}

	public void SpawnSqueakyToy()
	{		
		if(!squeakyToyOnShelf)
		{
			GameObject item = Instantiate(squeakyToyPrefab, squeakyToyPosition.position, squeakyToyPosition.rotation);
			item.transform.SetParent(squeakyToyPosition);
			squeakyToyOnShelf = true;
			
			AddToShelfItemList(item, item.GetComponent<ItemClass>().itemSlot);
		}
	}

	public void SpawnWaterballoon()
	{		
		if(!waterballoonOnShelf)
		{
			GameObject item = Instantiate(waterballoonPrefab, waterballoonPosition.position, waterballoonPosition.rotation);
			item.transform.SetParent(waterballoonPosition);
			waterballoonOnShelf = true;
			
			AddToShelfItemList(item, item.GetComponent<ItemClass>().itemSlot);
		}
	}
	
	#endregion

	/// <summary>
	/// Stopping before starting keeps a single idle timer and restarts its 5 s count.
	/// </summary>
	public void StartShelfIdleCheck()
	{
		StopCoroutine("ShelfIdleCheck");
		StartCoroutine("ShelfIdleCheck");
	}

	public void StopShelfIdleCheck()
	{
		StopCoroutine("ShelfIdleCheck");
	}

	private IEnumerator ShelfIdleCheck()
	{
		yield return new WaitForSeconds(5.0f);
		shelfIdle = true;
	}

	/// <summary>
	/// Does nothing while the shelf is down; when up, restarts the hint loop so only one copy runs.
	/// </summary>
	public void StartShelfHintCheck()
	{
		if(shelfUp)
		{
			StopCoroutine("ShelfHintCheck");
			StartCoroutine("ShelfHintCheck");
			shelfHint = true;
		}
	}
	 
	public void StopShelfHintCheck()
	{
		StopCoroutine("ShelfHintCheck");
		shelfHint = false;
	}
	 
	/// <summary>
	/// First-time phase: wait 10 s, set shelfFirstTimeGoDown, play nothing. Afterwards wait a
	/// random min–max delay and trigger the hint animation and sound unless a Hint-tagged state is
	/// playing. Each pass adds 5 s and restarts by name, so min 10 and max 20 give a hint every 15
	/// to 25 s.
	/// </summary>
	private IEnumerator ShelfHintCheck()
	{
		if(shelfFirstTimeCheck)
		{
			yield return new WaitForSeconds(10.0f);
			shelfFirstTimeGoDown = true;
		}
		else
		{
			yield return new WaitForSeconds(Random.Range(shelfHintTimeMin, shelfHintTimeMax));
			if(!shelfAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Hint"))
			{
				shelfAnimator.SetTrigger("ShelfHint");
				shelfAudioSource.clip = shelfHintClip;
				shelfAudioSource.Play();
			}
		}
		yield return new WaitForSeconds(5.0f);
		StartCoroutine("ShelfHintCheck");
	}
	
	/// <summary>
	/// The first object stored in a slot is kept; adding to an occupied slot is ignored until the
	/// slot is emptied.
	/// </summary>
	public void AddToShelfItemList(GameObject item, int itemSlot)
	{
		if(shelfItemList[itemSlot] == null)
		{
			shelfItemList[itemSlot] = item;
		}
	}
	
	/// <summary>
	/// Clears itemSlot when the item is anywhere in the list, without checking that it sits in that
	/// slot.
	/// </summary>
	public void RemoveFromShelfItemList(GameObject item, int itemSlot)
	{
		bool itemExists = shelfItemList.Contains(item);
		if(itemExists)
		{
			shelfItemList[itemSlot] = null;
		}
	}
	
	/// <summary>
	/// Destroys the slot's object and empties the slot; the item's OnShelf flag is left as it is.
	/// </summary>
	public void ClearFromShelfItemList(int itemSlot)
	{
		Destroy(shelfItemList[itemSlot]);
		shelfItemList[itemSlot] = null;
	}
	
	/// <summary>
	/// Empty slots are skipped; the slot equal to ItemScript.ItemTypes.Hairdryer uses the child
	/// ItemClass and HairdryerShelfHint, every other slot ShelfHint on the root.
	/// </summary>
	public void ShelfItemHinting(bool hinting, int itemSlot)
	{
		if(shelfItemList[itemSlot] != null)
		{
			if(hinting)
			{
				if(itemSlot == (int)ItemScript.ItemTypes.Hairdryer)
				{
					shelfItemList[itemSlot].GetComponentInChildren<ItemClass>().HairdryerShelfHint(true);
				}
				else
				{
					shelfItemList[itemSlot].GetComponent<ItemClass>().ShelfHint(true);
				}
			}
			else
			{
				if(itemSlot == (int)ItemScript.ItemTypes.Hairdryer)
				{
					shelfItemList[itemSlot].GetComponentInChildren<ItemClass>().HairdryerShelfHint(false);
				}
				else
				{
					shelfItemList[itemSlot].GetComponent<ItemClass>().ShelfHint(false);
				}
			}
		}
	}
}
