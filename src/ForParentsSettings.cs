/*
 * Holds the store links and settings for the parents' screen. Start picks the rate and more-apps
 * links from DeviceSystem.DS.store and matches the more-apps toggle and panel to the saved
 * "moreAppsOFF" preference. Update nudges the scroll view after idle time and maps Escape to the
 * back action. The back action plays its animation and sound before loading the intro scene.
 * OpenURL reads moreLink, rateLink and Blocker from this component.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ForParentsSettings : MonoBehaviour
{
	public string rateLink;

	public string moreLink;

	public Toggle moreAppsToggle;

	public GameObject SocSkillsApp;

	public GameObject forParentsButton;

	public ScrollRect scroller;

	public Image Blocker;

	public bool loadingIntro;

	public Animator backButtonAnimator;

	public AudioSource backButtonAudioSource;

	private float lastInteractionTime;

	private float hintDelay = 15f;

	private void Start()
	{
		// If the store matches none of the three cases, both links keep whatever values were set
		// on the component.
		if (DeviceSystem.DS.store == DeviceSystem.storeEnum.appstore)
		{
			moreLink = "https://itunes.apple.com/app/apple-store/idYOUR_MORE_APPS_ID?pt=YOUR_PROVIDER_TOKEN&ct=Pop%20Up%20in%20Reggy&mt=8";
			rateLink = "itms-apps://itunes.apple.com/app/idYOUR_APP_ID";
		}
		else if (DeviceSystem.DS.store == DeviceSystem.storeEnum.amazon)
		{
			moreLink = "amzn://apps/android?asin=YOUR_AMAZON_ASIN&showAll=1";
			rateLink = "amzn://apps/android?p=com.ixtaza.welrivia";
		}
		else if (DeviceSystem.DS.store == DeviceSystem.storeEnum.google)
		{
			moreLink = "https://play.google.com/store/apps/dev?id=YOUR_DEVELOPER_ID";
			rateLink = "market://details?id=com.ixtaza.welrivia";
		}
		CheckToggle();
		// The idle clock starts here, so the first hint comes hintDelay seconds after the scene
		// opens rather than counting from game start.
		lastInteractionTime = Time.time;
	}

	private void Update()
	{
		// Without a scroll view the component also skips the Escape handling below.
		if (!scroller)
		{
			return;
		}
		if (Input.GetMouseButtonDown(0))
		{
			lastInteractionTime = Time.time;
		}
		// The clock is reset before the hint starts, so hints repeat about every 15 seconds while
		// no press arrives.
		if (Time.time - lastInteractionTime > hintDelay)
		{
			lastInteractionTime = Time.time;
			StartCoroutine(HintScroll());
		}
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			BackButton();
		}
	}

	private IEnumerator HintScroll()
	{
		float starttime = Time.time;
		float t = 0f;
		// The y velocity is -100 for the first 0.1 seconds, then +50 until 0.25 seconds, giving a
		// short bounce. It is reapplied every frame because the scroll view would otherwise slow
		// it down.
		while (t < 0.1f)
		{
			t = Time.time - starttime;
			scroller.velocity = new Vector2(0f, -100f);
			yield return null;
		}
		while (t < 0.25f)
		{
			t = Time.time - starttime;
			scroller.velocity = new Vector2(0f, 50f);
			yield return null;
		}
	}

	private void CheckToggle()
	{
		// In ReggysPlaydate neither the toggle nor the panel is touched, and in CreditsScene only
		// the toggle is set. A stored 0 or a missing key counts as shown.
		if (SceneManager.GetActiveScene().name != "ReggysPlaydate")
		{
			if (PlayerPrefs.GetInt("moreAppsOFF") == 0)
			{
				if (moreAppsToggle != null)
				{
					moreAppsToggle.isOn = true;
				}
				if (SceneManager.GetActiveScene().name != "CreditsScene")
				{
					SocSkillsApp.SetActive(true);
				}
			}
			else
			{
				if (moreAppsToggle != null)
				{
					moreAppsToggle.isOn = false;
				}
				if (SceneManager.GetActiveScene().name != "CreditsScene")
				{
					SocSkillsApp.SetActive(false);
				}
			}
		}
	}

	private void CheckParentsButton()
	{
		if (PlayerPrefs.GetInt("forParentsOFF") == 0)
		{
			forParentsButton.SetActive(true);
		}
		else
		{
			forParentsButton.SetActive(false);
		}
	}

	public void toggleMoreApps()
	{
		// The toggle's state is stored inverted: switching it off writes 1, which hides the
		// more-apps panel the next time CheckToggle runs.
		if (!moreAppsToggle.isOn)
		{
			PlayerPrefs.SetInt("moreAppsOFF", 1);
		}
		else
		{
			PlayerPrefs.SetInt("moreAppsOFF", 0);
		}
		StartCoroutine(toggleEnabled());
	}

	private IEnumerator toggleEnabled()
	{
		yield return new WaitForSeconds(0.2f);
		moreAppsToggle.interactable = true;
	}

	public void BackButton()
	{
		// loadingIntro makes a second press or Escape do nothing while the exit is under way, so
		// the intro load is queued just once.
		if (!loadingIntro)
		{
			loadingIntro = true;
			backButtonAnimator.SetTrigger("End");
			backButtonAudioSource.Play();
			StartCoroutine("LoadIntro");
		}
	}

	private IEnumerator LoadIntro()
	{
		// The 0.35 second wait lets the End animation and sound begin before the scene changes.
		yield return new WaitForSeconds(0.35f);
		Application.LoadLevel("ReggyIntro");
	}
}
