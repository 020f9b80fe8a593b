/*
 * Opens a link chosen by whatURL when its button is clicked. Store links come from
 * ForParentsSettings and a plain link comes from simpleURL. Each social target has an app link and
 * a web fallback. The button, and optionally a screen blocker, stay off for half a second between
 * clicks.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class OpenURL : MonoBehaviour
{
	public enum WhatURL
	{
		URL,
		MoreApps,
		RateApp,
		Twitter,
		Instagram,
		facebook
	}

	public enum fluEvent
	{
		none,
		rate,
		more,
		homepage,
		facebook,
		twitter,
		instagram,
		support,
		parenting
	}

	public ForParentsSettings SETTINGS;

	public WhatURL whatURL;

	private string alternateTwitter;

	private string alternateInstagram;

	private string alternateFacebook;

	private bool checkApp;

	private string URLtoOpen;

	private string alternateURL;

	private bool leftApp;

	public bool block;

	public string simpleURL;

	public fluEvent flurryEvent;

	private void Start()
	{
	}

	public void clickedButton()
	{
		if (block)
		{
			SETTINGS.Blocker.enabled = true;
			SETTINGS.Blocker.color = new Color(1f, 1f, 1f, 0.2f);
		}
		if (whatURL == WhatURL.MoreApps)
		{
			URLtoOpen = SETTINGS.moreLink;
		}
		else if (whatURL == WhatURL.RateApp)
		{
			URLtoOpen = SETTINGS.rateLink;
		}
		else if (whatURL == WhatURL.Twitter)
		{
			URLtoOpen = "twitter://user?user_id=YOUR_TWITTER_USER_ID";
			alternateURL = "https://twitter.com/WelriVia";
			checkApp = true;
		}
		else if (whatURL == WhatURL.Instagram)
		{
			URLtoOpen = "instagram://user?username=WelriVia";
			alternateURL = "https://instagram.com/welrivia/";
			checkApp = true;
		}
		else if (whatURL == WhatURL.facebook)
		{
			URLtoOpen = "fb://page/YOUR_FACEBOOK_PAGE_ID";
			alternateURL = "https://www.facebook.com/WelriVia/";
			checkApp = true;
		}
		else if (whatURL == WhatURL.URL)
		{
			URLtoOpen = simpleURL;
		}
		// The button is disabled only if this object has one, and antiSpam turns it and the
		// blocker back on after 0.5 seconds.
		if (GetComponent<Button>())
		{
			GetComponent<Button>().enabled = false;
			StartCoroutine(antiSpam());
		}
		if (!checkApp)
		{
			Application.OpenURL(URLtoOpen);
		}
		else
		{
			StartCoroutine(checkAppInstall());
		}
	}

	private IEnumerator checkAppInstall()
	{
		Application.OpenURL(URLtoOpen);
		leftApp = false;
		// Leaving for the other app fires OnApplicationPause, which sets leftApp. If no pause
		// arrives within 0.5 seconds, the app link is taken as unhandled and the web address
		// opens.
		yield return new WaitForSeconds(0.5f);
		if (leftApp)
		{
			leftApp = false;
		}
		else
		{
			Application.OpenURL(alternateURL);
		}
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		// Only pauses are recorded, and resuming does not clear the flag.
		if (pauseStatus)
		{
			leftApp = pauseStatus;
		}
	}

	private IEnumerator antiSpam()
	{
		yield return new WaitForSeconds(0.5f);
		GetComponent<Button>().enabled = true;
		if (block)
		{
			SETTINGS.Blocker.color = new Color(1f, 1f, 1f, 0f);
			SETTINGS.Blocker.enabled = false;
		}
	}
}
