using UnityEngine;

public class CameraZoom : MonoBehaviour
{
	public float perspectiveZoomSpeed = 0.5f;        // The rate of change of the field of view in perspective mode.
	public float orthoZoomSpeed = 0.5f;        // The rate of change of the orthographic size in orthographic mode.

	void Update()
	{
		// Only exactly two touches zoom; a third finger stops the zoom.
		if (Input.touchCount == 2)
		{
			Touch touchZero = Input.GetTouch(0);
			Touch touchOne = Input.GetTouch(1);

			Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
			Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

			float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
			float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

			// Positive when the fingers pinch together, which widens the view. If they were 200 px
			// apart last frame and are 150 px apart now, the difference is 50, and 50 times 0.5
			// adds 25 degrees.
			float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

			// Change the field of view based on the change in distance between the touches.
			GetComponent<Camera>().fieldOfView += deltaMagnitudeDiff * perspectiveZoomSpeed;

			// Clamp the field of view to make sure it's between 0 and 180.
			GetComponent<Camera>().fieldOfView = Mathf.Clamp(GetComponent<Camera>().fieldOfView, .1f, 179.9f);
		}
	}
}
