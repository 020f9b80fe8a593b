/*
 * A sliding window that the player drags up and down. It settles open or closed once its rigidbody
 * sleeps. Grabbing turns gravity off and lightens the body, dragging adds vertical force from the
 * input delta, and releasing sets checkSleeping so FixedUpdate can sort the resting height.
 * WindowIsOpen and WindowIsClosed switch the closed-window collider and report to gameSystem. In a
 * thunderstorm, activation makes the window fall shut under gravity.
 */
using UnityEngine;
using System.Collections;

public class RoomWindow : RoomClass
{
	private Rigidbody windowRigidbody;
	public Animator windowAnimator;
	public Collider closedWindowCollider;
	public Collider ignoreColliderA;
	public Collider ignoreColliderB;
	public Collider ignoreColliderC;
	public Collider ignoreColliderD;
	public MeshRenderer windowMeshRenderer;

	public AudioSource windowCloseAudioSource;
	public AudioSource windowSlideAudioSource;
	public AudioSource windowHintAudioSource;

	public bool isOpen;
	public bool checkSleeping;
	public float holdForce;
	public RoomClass potClass;

	// Use this for initialization
	void Start ()
	{
		windowMeshRenderer = gameObject.GetComponentInChildren<MeshRenderer>();
		// The emission hint uses the second material slot, so the renderer needs at least two
		// materials.
		roomMaterial = windowMeshRenderer.materials[1];
		roomMaterial.globalIlluminationFlags = MaterialGlobalIlluminationFlags.None;
		roomMaterial.EnableKeyword("_EMISSION");

		windowRigidbody = gameObject.GetComponent<Rigidbody>();
		Physics.IgnoreCollision(roomCollider, ignoreColliderA);
		Physics.IgnoreCollision(roomCollider, ignoreColliderB);
		Physics.IgnoreCollision(roomCollider, ignoreColliderC);
		Physics.IgnoreCollision(roomCollider, ignoreColliderD);

		// A low sleep threshold means the body must be nearly still before IsSleeping lets
		// FixedUpdate settle it.
		windowRigidbody.sleepThreshold = 0.1f;
	}

	private void FixedUpdate ()
    {
        if (checkSleeping == true)
		{
			if (windowRigidbody.IsSleeping() == true)
			{
				// A window resting at or below 0.98 is snapped there, made heavy and marked
				// closed, and checking stops. Below 1.9, gravity and low drag let it slide down
				// while checking goes on. For example, one resting at 1.5 slides and is snapped
				// closed at the next sleep. Above 2.1 it is snapped to 2.1 and marked open.
				if (transform.position.y <= 0.98f)
				{
					windowRigidbody.useGravity = true;
					windowRigidbody.drag = 5;
					windowRigidbody.mass = 5;

					checkSleeping = false;

					transform.position = new Vector3 (transform.position.x, 0.98f, transform.position.z);

					WindowIsClosed();
				}

				else if (transform.position.y <  1.9f)
				{
					windowRigidbody.useGravity = true;
					windowRigidbody.drag = 0.1f;

					WindowIsClosed();
				}

				else if (transform.position.y > 2.1f)
				{
					windowRigidbody.useGravity = false;
					windowRigidbody.drag = 5;
					checkSleeping = false;

					transform.position = new Vector3 (transform.position.x, 2.1f, transform.position.z);
					
					WindowIsOpen();
				}

				else
				{
					windowRigidbody.useGravity = false;
					windowRigidbody.drag = 5;
					checkSleeping = false;
					
					WindowIsOpen();
				}
			}
		}
	}

	public override void ActivateObject (bool clicked)
	{
		if (gameSystem.thunderstorm == true)
		{
			hintSystem.StopWindowHintCheck();
			
			// Heavy with low drag and gravity, the window falls, and checkSleeping lets
			// FixedUpdate close it when it comes to rest.
			windowRigidbody.mass = 5;
			windowRigidbody.drag = 0.1f;
			windowRigidbody.useGravity = true;
			checkSleeping = true;
		}

		else if (isOpen == true)
		{
			// Outside a storm, activating an open window only plays its hint.
			if (clicked == true)
			{ ActivateFlash(false); }

			PlayHint(false);
		}
	}

	public override void HoldRoomObject ()
	{
        // The window cannot be grabbed while the dog is jumping out of it.
        if (dogMovement.isJumpingOutWindow == true)
        {
            inputSystem.InputForceReleaseRoom();
        }

        else
        {
            hintSystem.StopWindowHintCheck();
            checkSleeping = false;
            windowRigidbody.useGravity = false;
            windowRigidbody.mass = 0.5f;
        }
    }

	public override void HoldingRoomObject ()
	{
		if (transform.position.y >= 0.98f && transform.position.y <= 2.1f)
		{
			// Inside the 0.98 to 2.1 travel, force is the input's vertical delta × holdForce ×
			// pressure clamped to 1..2. Outside that range, only the delta × 0.01 is applied.
			float pressure = Mathf.Clamp(inputSystem.primaryInputPressure, 1, 2);
			windowRigidbody.AddForce(0, inputSystem.primaryInputDeltaPos.y * holdForce * pressure, 0, ForceMode.Force);

            // The slide sound starts once the window moves faster than 0.5.
            if (Mathf.Abs(windowRigidbody.velocity.magnitude) > 0.5f)
            {
                PlaySlideSound();
            }
        }

		else
		{
			windowRigidbody.AddForce(0, inputSystem.primaryInputDeltaPos.y * 0.01f, 0, ForceMode.Force);
		}
    }

	public override void ReleaseRoomObject ()
	{
		checkSleeping = true;
	}

	public void WindowIsOpen ()
	{
		// The closed-window collider is active only while the window is shut. It is set to ignore
		// the window's own collider so the two do not push each other.
		closedWindowCollider.enabled = false;
		isOpen = true;
		gameSystem.WindowIsOpen();
	}

	public void WindowIsClosed ()
	{
		closedWindowCollider.enabled = true;
		Physics.IgnoreCollision(roomCollider, closedWindowCollider);

		// Closing also disables the pot's collider through potClass.
		potClass.PotDisableCollider();

		isOpen = false;
		gameSystem.WindowIsClosed();
	}

	public override void PlayHint (bool flash)
    {
		if (isOpen == true)
		{
            if (inputSystem.grabbedRoomRigidbody != windowRigidbody)
            {
                if (windowAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Hint") == false)
                {
                    windowAnimator.SetTrigger("WindowHint");
                    windowHintAudioSource.pitch = 1 + Random.Range(-0.2f, 0.2f);
                    windowHintAudioSource.Play();
                }

                // The flash is separate from the animation and also needs the window to be open
                // and not held.
                if (flash == true)
                {
                    StartCoroutine("HintFlash");
                    soundSystem.PlayHintSound();
                }
            }
        }
	}

	public override void StopHint()
	{
		roomMaterial.SetColor ("_EmissionColor", Color.black);
		StopCoroutine("HintFlash");
	}

	private IEnumerator HintFlash ()
	{
		hintTimer = 0;

		// Same one-second flash as the tap: emission rises and falls between 0 and 0.25 every half
		// second.
		while (hintTimer - 1 < 0)
		{
			float emission = Mathf.PingPong(hintTimer,0.25f);               
			Color finalColor = Color.white * Mathf.LinearToGammaSpace (emission);

			roomMaterial.SetColor ("_EmissionColor", finalColor);
			hintTimer += Time.deltaTime;
			yield return null;
		}

		yield return null;
		roomMaterial.SetColor ("_EmissionColor", Color.black);
	}

	private void PlaySlideSound ()
	{
		if (windowSlideAudioSource.isPlaying == false)
		{
            windowSlideAudioSource.pitch = 1 + Random.Range(-0.2f, 0.2f);
            windowSlideAudioSource.Play();
		}
	}

	private void PlayCloseSound ()
	{
		if (windowCloseAudioSource.isPlaying == false)
		{ windowCloseAudioSource.Play(); }
	}

	private void OnCollisionEnter (Collision other)
	{
		if (other.collider.tag == "WallWindow")
		{
			if (other.relativeVelocity.magnitude > 1)
			{
				PlayCloseSound();

				// A hard hit on the WallWindow-tagged collider, above relative speed 1, plays the
				// close sound and drops the window from the player's grip.
				if (inputSystem.grabbedRoomRigidbody == windowRigidbody)
				{
					inputSystem.InputForceReleaseRoom();
				}
			}
		}
	}
}
