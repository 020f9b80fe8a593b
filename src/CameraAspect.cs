/*
 * Sets the camera's vertical fieldOfView from a desired horizontal one and passes it to
 * GameSystem.SetupColliders, which Awake looks up before Start runs.
 */
using UnityEngine;

public class CameraAspect : MonoBehaviour {

	private GameObject gameController;
	private GameSystem gameSystem;

	public float myDesiredHorizontalFov;
	private float fov;

	private void Awake()
	{
		gameController = GameObject.FindGameObjectWithTag("GameController");
		gameSystem = gameController.GetComponent<GameSystem>();
	}

	void Start () {
		// E.g. 60 at 1920x1080: 60 / 1.778 ≈ 33.75.
		fov = myDesiredHorizontalFov / ((float)GetComponent<Camera>().pixelWidth / (float)GetComponent<Camera>().pixelHeight);
		GetComponent<Camera>().fieldOfView = fov;
		
		gameSystem.SetupColliders(fov);
	}
}
