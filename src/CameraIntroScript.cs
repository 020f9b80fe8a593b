/*
 * Sets the camera's vertical fieldOfView to the desired horizontal value divided by the pixel
 * width-to-height ratio.
 */
using UnityEngine;

public class CameraIntroScript : MonoBehaviour {

	public float myDesiredHorizontalFov;
	private float fov;

	void Start() {
		fov = myDesiredHorizontalFov / ((float)GetComponent<Camera>().pixelWidth / (float)GetComponent<Camera>().pixelHeight);
		GetComponent<Camera>().fieldOfView = fov;
	}
}
