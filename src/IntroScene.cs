/*
 * Runs the title scene. Awake creates the device and sound controllers if no tagged ones exist. It
 * then either starts the full opening or, when DeviceSystem.DS.introPlayed is set, jumps the
 * animators to their finished state. On a first visit, Update lets the player leave after 10.5
 * seconds and loads ReggysPlaydate by itself at 14 seconds. EndScene plays the exit animations,
 * and two seconds later OnGUI fades to black and releases the held-back scene load.
 */
using System.Collections;
using UnityEngine;

public class IntroScene : MonoBehaviour
{
	public GameObject deviceControllerPrefab;


	public GameObject soundControllerPrefab;

	private GameObject soundController;

	private SoundSystem soundSystem;

	public forParents forParentsScript;

	public Animator dogAnimator;

	public Animator cameraAnimator;

	public Animator balloonsAnimator;

	public Animator buttonAnimator;

	public Animator crackerAnimator;

	public Animator cubesAnimator;

	public Animator footballAnimator;

	public Animator houseAnimator;

	public Animator welriViaLogoAnimator;

	public Animator reggyLogoAnimator;

	public Animator playButtonAnimator;

	public Animator uiParentsAnimator;

	public AudioSource effectAudioSource;

	public Texture2D black;

	public Transform playButton;

	public float fadeTime;

	private float loadingTimer;

	private bool loading;

	private bool endingScene;

	private bool canEndScene;

	private bool fade;

	private float alpha;

	private AsyncOperation async;

	private Vector3 edgeDistance = new Vector3(-0.3f, -0.3f, 0f);

	private void Awake()
	{
		Application.backgroundLoadingPriority = ThreadPriority.Low;
		if (!GameObject.FindGameObjectWithTag("DeviceController"))
		{
			Object.Instantiate(deviceControllerPrefab, Vector3.zero, Quaternion.identity);
		}
		if (!GameObject.FindGameObjectWithTag("SoundController"))
		{
			Object.Instantiate(soundControllerPrefab, Vector3.zero, Quaternion.identity);
		}
		// The controller is looked up after the spawn, so this works whether it survived from an
		// earlier scene or was just created.
		soundController = GameObject.FindGameObjectWithTag("SoundController");
		soundSystem = soundController.GetComponent<SoundSystem>();
		if (DeviceSystem.DS.introPlayed)
		{
			dogAnimator.SetBool("IntroPlayed", true);
			balloonsAnimator.SetBool("IntroPlayed", true);
			buttonAnimator.SetBool("IntroPlayed", true);
			crackerAnimator.SetBool("IntroPlayed", true);
			cubesAnimator.SetBool("IntroPlayed", true);
			houseAnimator.SetBool("IntroPlayed", true);
			footballAnimator.SetBool("IntroPlayed", true);
			welriViaLogoAnimator.SetBool("IntroPlayed", true);
			reggyLogoAnimator.SetBool("IntroPlayed", true);
			uiParentsAnimator.SetBool("IntroPlayed", true);
			if (!soundSystem.musicTrack.isPlaying)
			{
				soundSystem.PlayNormalMusic();
			}
		}
		else
		{
			soundSystem.PlayIntroMusic();
		}
	}

	private IEnumerator Start()
	{
		loadingTimer = 0f;
		// On a repeat visit the player may leave at once. On a first visit, canEndScene waits for
		// Update's 10.5 second mark.
		if (DeviceSystem.DS.introPlayed)
		{
			canEndScene = true;
		}
		else
		{
			yield return null;
		}
		yield return new WaitForSeconds(0.1f);
	}

	private void Update()
	{
		// The timer runs on a first visit and, once started, keeps running after the intro counts as seen.
		if (!DeviceSystem.DS.introPlayed || loadingTimer > 0f)
		{
			loadingTimer += Time.deltaTime;
			// At 10.5 seconds the opening counts as seen, so later visits take the short path in
			// Awake.
			if (loadingTimer > 10.5f)
			{
				if (!canEndScene)
				{
					canEndScene = true;
				}
				DeviceSystem.DS.introPlayed = true;
			}
			// At 14 seconds the next level starts loading in the background unless EndScene has
			// already begun. The loaded scene is not shown until EndScene's fade calls
			// TryChangeLvl.
			if (loadingTimer > 14f && !loading && !endingScene)
			{
				loading = true;
				LoadNextLvl();
			}
		}
	}

	public void EndScene()
	{
		// canEndScene blocks the button during an unfinished first opening, and endingScene
		// ignores repeated presses.
		if (canEndScene && !endingScene)
		{
			endingScene = true;
			effectAudioSource.Play();
			dogAnimator.SetTrigger("End");
			balloonsAnimator.SetTrigger("End");
			cameraAnimator.SetTrigger("End");
			forParentsScript.ClickedButtons();
			StartCoroutine(QueueFade());
		}
	}

	private void OnGUI()
	{
		// Stepped on the Repaint event alone, the one GUI call of a frame that draws.
		if (fade && Event.current.type == EventType.Repaint)
		{
			if (alpha < 1f)
			{
				// Alpha climbs by deltaTime/fadeTime per frame, e.g. fadeTime 1 reaches full
				// black after about one second; the level switch waits until then.
				alpha += Time.deltaTime / fadeTime;
			}
			else
			{
				// Once the screen is fully black, the load starts here if Update has not started
				// it, and is then released. This repeats on each repaint while alpha stays at 1.
				if (!loading)
				{
					loading = true;
					LoadNextLvl();
				}
				if (loading)
				{
					TryChangeLvl();
				}
			}
			GUI.color = new Color(0f, 0f, 0f, alpha);
			GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), black);
		}
	}

	private IEnumerator QueueFade()
	{
		// The two seconds let the exit animations and sound play before the screen darkens.
		yield return new WaitForSeconds(2f);
		fade = true;
	}

	private void LoadNextLvl()
	{
		print("LoadNextLvl");
		async = Application.LoadLevelAsync("ReggysPlaydate");
		// With activation held back, the scene loads but does not replace this one until
		// TryChangeLvl sets the flag.
		async.allowSceneActivation = false;
	}

	private void TryChangeLvl()
	{
		print("TryChangeLvl");
		async.allowSceneActivation = true;
		Application.LoadLevel("ReggysPlaydate");
	}
}
