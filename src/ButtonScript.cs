/*
 * Pins a back button near the top-right of its parent camera's view; one click allowed by
 * GameSystem plays its end animation and sound and starts GameSystem's fade-out.
 */
using UnityEngine;
using System.Collections;

public class ButtonScript : MonoBehaviour
{
	private GameSystem gameSystem;
	
	public AudioSource buttonAudioSource;

	private bool buttonPressed;
	
	private Vector3 edgeDistance = new Vector3(-0.3f, -0.3f, 0.0f);
	
	private void Start()
	{
		gameSystem = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameSystem>();
		
		// Top-right screen corner on a plane 3 units in front of the parent's Camera, then pulled
		// 0.3 left and down by edgeDistance.
		Vector3 position = transform.parent.gameObject.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 3.0f));
		position += edgeDistance;

		transform.position = position;
		
		buttonPressed = false;
	}
	
	private void OnMouseDown()
	{
		ButtonDown();
	}
	
	public void ButtonDown()
	{
		// buttonPressed latches here and is never cleared, so repeated clicks do nothing.
		if(!buttonPressed && gameSystem.backButtonEnabled)
		{
			buttonPressed = true;
			gameObject.GetComponentInChildren<Animator>().SetTrigger("End");
			buttonAudioSource.Play();
			gameSystem.FadeOut();
		}
	}

	private IEnumerator LoadIntro()
	{
		yield return new WaitForSeconds(0.5f);
		Application.LoadLevel("ReggyIntro");
	}
}
