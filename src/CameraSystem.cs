/*
 * Drives the main camera's field of view and rotation. The camera never moves here; it only turns.
 * Start turns a desired horizontal angle into a vertical field of view, uses it to pick the window
 * focus point and hands it to GameSystem for collider setup. The public toggles switch between the
 * default, interaction and special (window or bed) views by setting two flags, stopping every
 * running coroutine and starting one zoom coroutine and one rotation coroutine, which ease toward
 * their targets each frame and then snap. While the interaction view is on, Update aims the camera
 * at a point tied to the dog and ends the interaction once the dog's animator shows it has
 * stopped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CameraSystem : MonoBehaviour
{
	GameObject gameController;
	GameSystem gameSystem;
	InputSystem inputSystem;
	HashIDs hash;
	GameObject dog;
	Animator dogAnimator;
	
	public float myDesiredHorizontalFov;
	/// <summary>
	/// Vertical field of view worked out in Start; every return to the default view zooms back to
	/// this value.
	/// </summary>
	float defaultCameraFov;
	public float zoomCameraFov;
	public float zoomOffset;
	public float zoomBedFov;
	public float zoomWindowFov;
	public float cameraRotationDamping;
	public float cameraZoomDamping;
	
	public bool interactionCamera;
	public bool specialCamera;

	public Transform cameraBed;
	public Vector3 cameraWindow;
	public Transform cameraWindowNormal;
	public Transform cameraWindowWide;
	
	void Awake ()
	{
		dog = GameObject.FindGameObjectWithTag("Player");
		dogAnimator = dog.GetComponent <Animator>();
		gameController = GameObject.FindGameObjectWithTag("GameController");
		gameSystem = gameController.GetComponent <GameSystem>();
		inputSystem = gameController.GetComponent <InputSystem>();
		hash = gameController.GetComponent <HashIDs>();
	}

	void Start()
	{
		// Camera.fieldOfView is vertical, so the horizontal value is divided by the screen aspect:
		// 60 on a 1920x1080 screen gives 60 / 1.78 ≈ 33.75.
		defaultCameraFov = myDesiredHorizontalFov / ((float)Camera.main.pixelWidth / (float)Camera.main.pixelHeight);
		Camera.main.fieldOfView = defaultCameraFov;
		// SetupCamera overwrites cameraWindow from this value, so the window toggles aim at the
		// point picked here.
		SetupCamera(defaultCameraFov);
		gameSystem.SetupColliders(defaultCameraFov);
	}

	void Update ()
	{
		if(Input.GetKeyDown(KeyCode.C))
		{
		}
		if(Input.GetKeyDown(KeyCode.D))
		{
			StartCoroutine(CameraSpecial(cameraWindow));
			StartCoroutine(CameraZoom(zoomWindowFov));
		}
		if(interactionCamera && !specialCamera)
		{
			// The focus lies on the line from the world origin to the dog, scaled by zoomOffset
			// and raised 1.5 units: a dog at (2,0,4) with zoomOffset 0.5 is aimed at (1,1.5,2).
			Vector3 targetDirection = dog.transform.position - Vector3.zero;
			Vector3 focusPosition = Vector3.zero + (zoomOffset * targetDirection);
			Vector3 heading = (focusPosition + new Vector3(0f,1.5f,0f) - transform.position);
			Quaternion targetRotation = Quaternion.LookRotation(heading);
			// Each frame this covers a fixed fraction of the remaining angle, so the turn slows as
			// it closes in.
			transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, cameraRotationDamping * Time.deltaTime);
		}
		// Leaves interaction mode once the animator's interacting flag is off and its amount has
		// faded below 0.1.
		if(interactionCamera && !dogAnimator.GetBool(hash.interactingBool) && dogAnimator.GetFloat(hash.interactAmountFloat) < .1f)
		{
			inputSystem.InputStopInteracting();
		}
	}

	public void ToggleInteractionCamera(bool on)
	{
		if(!specialCamera)
		{
			if(on)
			{
				interactionCamera = true;
				// Stopping everything first keeps an earlier zoom or rotation coroutine from
				// fighting the new one.
				StopAllCoroutines();
				StartCoroutine(CameraZoom(zoomCameraFov));
			}
			else
			{
				interactionCamera = false;
				StopAllCoroutines();
				StartCoroutine(CameraDefaultZoom(defaultCameraFov));
				StartCoroutine("CameraDefault");
			}
		}
	}

	/// <summary>
	/// Window and bed share the specialCamera flag, so calling either toggle while any special view
	/// is active returns to the default view.
	/// </summary>
	public void ToggleWindowCamera()
	{
		if(!specialCamera)
		{
			specialCamera = true;
			StopAllCoroutines();
			StartCoroutine(CameraSpecial(cameraWindow));
			StartCoroutine(CameraZoom(zoomWindowFov));
		}
		else
		{
			specialCamera = false;
			StopAllCoroutines();
			StartCoroutine(CameraDefaultZoom(defaultCameraFov));
			StartCoroutine("CameraDefault");
		}
	}

	public void ToggleBedCamera()
	{
		if(!specialCamera)
		{
			specialCamera = true;
			StopAllCoroutines();
			StartCoroutine(CameraSpecial(cameraBed.position));
			StartCoroutine(CameraZoom(zoomBedFov));
		}
		else
		{
			specialCamera = false;
			StopAllCoroutines();
			StartCoroutine(CameraDefaultZoom(defaultCameraFov));
			StartCoroutine("CameraDefault");
		}
	}

	IEnumerator CameraZoom(float targetFov)
	{
		// Loops until the value is within 0.1 of the target, then sets it exactly. Lerp clamps its
		// factor to 1, so a large damping times frame time jumps straight to the target.
		while(Mathf.Abs(Camera.main.fieldOfView - targetFov) > 0.1f)
		{
			Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView,  targetFov, 
				cameraZoomDamping * Time.deltaTime);
			yield return null;
		}
		Camera.main.fieldOfView = targetFov;
		yield return null;
		
	}

	IEnumerator CameraDefaultZoom(float targetFov)
	{
		while(Mathf.Abs(Camera.main.fieldOfView - targetFov) > 0.1f)
		{
			Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView,  targetFov, 
				cameraZoomDamping * Time.deltaTime);
			yield return null;
		}
		Camera.main.fieldOfView = targetFov;
		yield return null;
		
	}

	IEnumerator CameraDefault()
	{
		while(Quaternion.Angle(transform.rotation, Quaternion.identity) > 0.1f)
		{
			transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.identity, 
				cameraRotationDamping * Time.deltaTime);
			yield return null;
		}
		transform.rotation = Quaternion.identity;
		yield return null;

	}

	IEnumerator CameraSpecial(Vector3 targetFocus)
	{
		// The target rotation is computed once, from the camera position when the coroutine
		// starts.
		Vector3 direction = targetFocus - transform.position;
		Quaternion targetRotation = Quaternion.LookRotation(direction);

		while(Quaternion.Angle(transform.rotation, targetRotation) > 0.1f)
		{
			transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, 
				cameraRotationDamping * Time.deltaTime);
			yield return null;
		}
		transform.rotation = targetRotation;
		yield return null;
		
	}

	void SetupCamera(float fov)
	{
		// Above 35 degrees the normal window point is used, otherwise the wide one; the 1920x1080
		// example of 33.75 picks the wide point.
		if(fov > 35f)
		{
			cameraWindow = cameraWindowNormal.position;
		}
		else
		{
			cameraWindow = cameraWindowWide.position;
		}
	}
}
