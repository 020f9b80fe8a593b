/*
 * Sends an address typed by the user to a mailing-list signup form and shows the result.
 * SendToMailChimp checks the text, posts it, then calls all three fu_ methods so that one result
 * group is switched on: success, network error or bad address. Each fu_ method hides removeText
 * and, when switched on, tints the bubble and input border.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MailChimp : MonoBehaviour
{
	public Text emailInputText;

	private WWWForm form;

	public GameObject[] SUCCESSobj;

	public GameObject[] ERRORobj;

	public GameObject[] WRONGMAILobj;

	public Image bubble;

	public Image bubblesnip;

	public Image inpuBorder;

	public Color successColor;

	public Color failcolor;

	public Color successcol2;

	public GameObject removeText;

	public void onClick()
	{
		StartCoroutine(SendToMailChimp());
	}

	private IEnumerator SendToMailChimp()
	{
		form = new WWWForm();
		string email = emailInputText.text;
		bool BADMAIL = true;
		// An address passes if it contains at least one @ and is three or more characters long.
		// For example, "a@b" passes, while "@" alone fails the length test.
		for (int i = 0; i < email.Length; i++)
		{
			if (email[i].ToString() == "@")
			{
				BADMAIL = false;
			}
		}
		if (email.Length < 3)
		{
			BADMAIL = true;
		}
		if (!BADMAIL)
		{
			form.AddField("EMAIL", email);
			form.AddField("b_YOUR_MAILCHIMP_USER_ID_YOUR_MAILCHIMP_FORM_ID", string.Empty);
			WWW www = new WWW("https://welrivia.us7.list-manage.com/subscribe/post?u=YOUR_MAILCHIMP_USER_ID&id=YOUR_MAILCHIMP_LIST_ID", form);
			yield return www;
			// Any non-empty error from the request, such as a failed connection, shows the error
			// group instead of success.
			if (!string.IsNullOrEmpty(www.error))
			{
				fu_WRONGMAIL(false);
				fu_SUCCESS(false);
				fu_ERROR(true);
			}
			else
			{
				fu_ERROR(false);
				fu_WRONGMAIL(false);
				fu_SUCCESS(true);
			}
			www.Dispose();
		}
		else
		{
			fu_ERROR(false);
			fu_SUCCESS(false);
			fu_WRONGMAIL(true);
		}
	}

	public void fu_SUCCESS(bool onoff)
	{
		removeText.SetActive(false);
		for (int i = 0; i < SUCCESSobj.Length; i++)
		{
			SUCCESSobj[i].SetActive(onoff);
		}
		if (onoff)
		{
			bubble.color = Color.white;
			bubblesnip.color = Color.white;
			inpuBorder.color = successcol2;
			// The "Subscribed popup" preference is written only when no object tagged
			// DeviceController exists.
			if (!GameObject.FindGameObjectWithTag("DeviceController"))
			{
				PlayerPrefs.SetInt("Subscribed popup", 1);
			}
		}
	}

	public void fu_ERROR(bool onoff)
	{
		removeText.SetActive(false);
		for (int i = 0; i < ERRORobj.Length; i++)
		{
			ERRORobj[i].SetActive(onoff);
		}
		if (onoff)
		{
			bubble.color = failcolor;
			bubblesnip.color = failcolor;
			inpuBorder.color = failcolor;
		}
	}

	public void fu_WRONGMAIL(bool onoff)
	{
		removeText.SetActive(false);
		for (int i = 0; i < WRONGMAILobj.Length; i++)
		{
			WRONGMAILobj[i].SetActive(onoff);
		}
		if (onoff)
		{
			bubble.color = failcolor;
			bubblesnip.color = failcolor;
			inpuBorder.color = failcolor;
		}
	}

	public void debugprint()
	{
		print("bg clicked");
	}
}
