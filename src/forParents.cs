/*
 * Puts parent-only actions behind a two-finger swipe. ParentalControl picks a random direction
 * from 0 to 3, shows its instruction text and opens the swipe panel. Once both fingers have moved
 * far enough, Update calls checkSwipe. A correct swipe calls IAmAnAdult, which opens CreditsScene,
 * follows a link through OpenURL, or shows the subscribe form, depending on parents, newapp and
 * PopUp. A wrong swipe, a lifted finger after one second, or Escape calls cancel.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class forParents : MonoBehaviour
{
	public GameObject swipeObject;

	public Button logoButton;

	private Vector2 startTouch1pos = Vector2.zero;

	private Vector2 startTouch2pos = Vector2.zero;

	private Vector2 touch1pos;

	private Vector2 touch2pos;

	public int index;

	private SystemLanguage language;

	private bool testPicActive;

	private float swipeDist = 1f;

	private string[] parentalText = new string[4];

	public bool parents;

	public bool newapp;

	public bool PopUp;

	public GameObject SubscribeObject;

	public Animator parentsButtonAnim;

	private bool endedCheck;

	private bool loadedOnce;

	private Touch touch1;

	private Touch touch2;

	private bool bmoreAppsOff;

	public Button moreAppsButton;

	private bool processingDrag;

	public Text[] texts;

	private bool onelinktorulethemall = true;

	public OpenURL URLscript;

	public SkipSubScript skipSubScript;

	private void OnEnable()
	{
		LoadText();
	}

	private void Start()
	{
		// The threshold scales with the screen: on a 1920-pixel-high screen, 1920 / 6 gives 320
		// pixels per finger.
		swipeDist = Screen.height / 6;
		if (!PopUp)
		{
			StartCoroutine("wait");
			bmoreAppsOff = true;
		}
		else
		{
			ActivateParentalPopup();
			print("A");
		}
	}

	private void LoadText()
	{
	}

	private IEnumerator wait()
	{
		yield return new WaitForSeconds(0.01f);
	}

	private void textChange(int enable)
	{
		for (int i = 0; i < texts.Length; i++)
		{
			if (i == enable)
			{
				texts[i].gameObject.SetActive(true);
			}
			else
			{
				texts[i].gameObject.SetActive(false);
			}
		}
	}

	private void Update()
	{
		// While the panel is open, the A key accepts and the C key cancels without any touch.
		if (Input.GetKeyDown(KeyCode.A) && swipeObject.activeSelf)
		{
			IAmAnAdult();
		}
		if (Input.GetKeyDown(KeyCode.C) && swipeObject.activeSelf)
		{
			cancel();
		}
		if (swipeObject.activeSelf)
		{
			if (Input.touchCount > 0)
			{
				touch1 = Input.touches[0];
				if (touch1.phase == TouchPhase.Began)
				{
					startTouch1pos = touch1.position;
					touch1pos = touch1.position;
				}
				// endedCheck stays false for one second after the panel opens, so lifting a finger
				// that was already down does not cancel at once.
				if (touch1.phase == TouchPhase.Ended && endedCheck)
				{
					cancel();
				}
			}
			if (Input.touchCount > 1)
			{
				touch2 = Input.touches[1];
				if (touch2.phase == TouchPhase.Began)
				{
					startTouch2pos = touch2.position;
					touch2pos = touch2.position;
				}
				if (touch1.phase == TouchPhase.Moved)
				{
					touch1pos = touch1.position;
				}
				if (touch2.phase == TouchPhase.Moved)
				{
					touch2pos = touch2.position;
				}
				if (touch2.phase == TouchPhase.Ended && endedCheck)
				{
					cancel();
				}
				// Each finger must be more than swipeDist from where it began before the direction
				// is judged.
				if (!processingDrag && Vector2.Distance(touch1pos, startTouch1pos) > swipeDist && Vector2.Distance(touch2pos, startTouch2pos) > swipeDist)
				{
					processingDrag = true;
					checkSwipe(index, touch1pos, touch2pos);
				}
			}
		}
		// Escape closes an open check, and with no check open it quits the application.
		if (!Input.GetKeyDown(KeyCode.Escape))
		{
			return;
		}
		if (swipeObject.activeSelf)
		{
			cancel();
			return;
		}
		Application.Quit();
	}

	public void ActivateParentalControl()
	{
		ClickedButtons();
		parents = true;
		newapp = false;
		ParentalControl();
	}

	public void ActivateParentalControlMoreApps()
	{
		ClickedButtons();
		parents = false;
		newapp = true;
		ParentalControl();
	}

	private void ActivateParentalPopup()
	{
		parents = false;
		newapp = false;
		ParentalControl();
		print("B");
	}

	private IEnumerator LoadLocalizedData()
	{
		yield return new WaitForSeconds(0.2f);
	}

	private void ParentalControl()
	{
		endedCheck = false;
		// Stopping these by name drops a pending logo re-enable from an earlier cancel and
		// restarts the one-second lift grace period.
		StopCoroutine("delayedActivate");
		StopCoroutine("endedCheckrot");
		if (!PopUp && SceneManager.GetActiveScene().name != "ReggysPlaydate")
		{
			logoButton.enabled = false;
		}
		// Range with int arguments excludes the upper bound, so index is 0, 1, 2 or 3. textChange
		// shows texts[index] and hides the rest.
		index = Random.Range(0, 4);
		textChange(index);
		swipeObject.SetActive(true);
		StartCoroutine("endedCheckrot");
	}

	private void IAmAnAdult()
	{
		// loadedOnce keeps a repeated accept from starting the credits load twice.
		if (!loadedOnce && parents)
		{
			loadedOnce = true;
			Application.LoadLevel("CreditsScene");
		}
		if (newapp)
		{
			// At most one link opens per second, because waitcanclick sets the flag back after one
			// second.
			if (onelinktorulethemall)
			{
				onelinktorulethemall = false;
				URLscript.clickedButton();
				cancel();
			}
			StartCoroutine("waitcanclick");
		}
		else if (PopUp)
		{
			swipeObject.SetActive(false);
			SubscribeObject.SetActive(true);
		}
	}

	private IEnumerator waitcanclick()
	{
		yield return new WaitForSeconds(1f);
		onelinktorulethemall = true;
	}

	private void checkSwipe(int successDir, Vector2 t1pos, Vector2 t2pos)
	{
		Vector2 delta1 = t1pos - startTouch1pos;
		Vector2 delta2 = t2pos - startTouch2pos;
		bool swiped = false;
		bool up = false;
		bool down = false;
		bool right = false;
		bool left = false;
		// Both fingers must move the same way past swipeDist on an axis. For example, with
		// swipeDist 320, deltas (0,400) and (10,350) mark up only, because delta1.x is not above
		// 0.
		if (delta1.y > 0f && delta2.y > 0f && delta1.y > swipeDist && delta2.y > swipeDist)
		{
			up = true;
		}
		else if (delta1.y < 0f && delta2.y < 0f && delta1.y < swipeDist * -1f && delta2.y < swipeDist * -1f)
		{
			down = true;
		}
		if (delta1.x > 0f && delta2.x > 0f && delta1.x > swipeDist && delta2.x > swipeDist)
		{
			right = true;
		}
		else if (delta1.x < 0f && delta2.x < 0f && delta1.x < swipeDist * -1f && delta2.x < swipeDist * -1f)
		{
			left = true;
		}
		if (down || up || left || right)
		{
			swiped = true;
		}
		// Index 0 needs down, 1 left, 2 up and 3 right. Any other single direction cancels.
		if (swiped)
		{
			// A move counted on both axes is treated as diagonal and ignored, neither accepting
			// nor cancelling.
			if (diagDragCheck(up, down, left, right))
			{
			}
			else if (successDir == 2 && up)
			{
				IAmAnAdult();
			}
			else if (successDir == 0 && down)
			{
				IAmAnAdult();
			}
			else if (successDir == 3 && right)
			{
				IAmAnAdult();
			}
			else if (successDir == 1 && left)
			{
				IAmAnAdult();
			}
			else
			{
				cancel();
			}
		}
		processingDrag = false;
	}

	public void cancel()
	{
		swipeObject.SetActive(false);
		if (!PopUp)
		{
			// 99 matches no text index, so every instruction text is hidden.
			textChange(99);
			ResetButtons();
			StartCoroutine("delayedActivate");
		}
		else
		{
			// In the popup, a cancelled check goes through SkipSubScript.skip, which leaves for
			// the intro scene.
			skipSubScript.skip();
		}
	}

	private bool diagDragCheck(bool up, bool down, bool left, bool right)
	{
		int count = 0;
		if (up)
		{
			count++;
		}
		if (down)
		{
			count++;
		}
		if (left)
		{
			count++;
		}
		if (right)
		{
			count++;
		}
		if (count > 1)
		{
			return true;
		}
		return false;
	}

	private IEnumerator endedCheckrot()
	{
		yield return new WaitForSeconds(1f);
		endedCheck = true;
	}

	private IEnumerator delayedActivate()
	{
		yield return new WaitForSeconds(1f);
		if (SceneManager.GetActiveScene().name != "ReggysPlaydate")
		{
			logoButton.enabled = true;
		}
	}

	public void ClickedButtons()
	{
		if (SceneManager.GetActiveScene().name != "ReggysPlaydate")
		{
			parentsButtonAnim.SetTrigger("clicked");
		}
	}

	public void ResetButtons()
	{
		if (SceneManager.GetActiveScene().name != "ReggysPlaydate")
		{
			parentsButtonAnim.SetTrigger("reset");
		}
	}
}
