/*
 * Drives the subscribe popup. Start marks the popup as seen and fades a white overlay out. skip
 * fades the overlay back in, disables the skip and background buttons, recolors an image and loads
 * the intro scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkipSubScript : MonoBehaviour
{
	public Image fixcoloronthis;

	public Color newColor;

	public Image fader;

	public Button okButton;

	public Button skipButton;

	public Button bkgButton;

	private void Start()
	{
		PlayerPrefs.SetInt("popupdone", 1);
		StartCoroutine("fadeIn");
	}

	public void skip()
	{
		// A fade-in still running would lower the alpha and turn the fader off.
		StopCoroutine("fadeIn");
		fader.enabled = true;
		EnableDisableSubscriber(false);
		fixcoloronthis.color = newColor;
		StartCoroutine(loadMenu());
	}

	private IEnumerator loadMenu()
	{
		float t = 0f;
		float starttime = Time.time;
		// Alpha follows the elapsed seconds, so the overlay is fully white after one second and
		// the intro then loads.
		while (t < 1f)
		{
			t = Time.time - starttime;
			fader.color = new Color(1f, 1f, 1f, t);
			yield return null;
		}
		Application.LoadLevel("ReggyIntro");
	}

	private IEnumerator fadeIn()
	{
		float t = 0f;
		float starttime = Time.time;
		while (t < 1f)
		{
			t = Time.time - starttime;
			fader.color = new Color(1f, 1f, 1f, 1f - t);
			yield return null;
		}
		fader.enabled = false;
	}

	public void EnableDisableSubscriber(bool enable)
	{
		skipButton.enabled = enable;
		bkgButton.enabled = enable;
	}
}
