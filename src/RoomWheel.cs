/*
 * A wheel that drives the time of day. Dragging it round adds torque to the wheel and turns the
 * sun object. The sun's height then sets ambient light, sun intensity, lamp intensity, sky tint,
 * dust effects and the day or night audio loops. The dot product of the sun's up vector and world
 * up measures the time: above 0.7 is day, between -0.2 and 0.7 is dusk, and the rest is night. On
 * release, gameSystem is told whether it is night or day. ChangeToNight and ChangeToDay spin the
 * sun through a coroutine, and sleepyTime keeps both turning slowly.
 */
using UnityEngine;
using System.Collections;

public class RoomWheel : RoomClass
{
	private Rigidbody wheelRigidbody;
	public Animator wheelAnimator;
	public AudioSource wheelStartAudioSource;
	public AudioSource wheelAudioSource;
	public Collider trigger;
	public Collider wheelCollider;
	public Collider ignoreColliderA;
	public Collider ignoreColliderB;
	public Collider ignoreColliderC;
	public Collider ignoreColliderD;
	public Collider ignoreColliderE;
	public GameObject sun;
	public Light sunLight;
	private Vector3 oldPivotDirection;
	public bool checkSleeping;
	public bool sleepyTime;
	public float rotationAmount;
	public float wheelRotationSpeed;
    public float wheelManualRotationSpeed;
    public float wheelSleepyRotationSpeed;
	public float sunRotationSpeed;
    public float sunSleepyRotationSpeed;
	public RoomClass lampClass;

	// Use this for initialization
	void Start ()
	{ 
		wheelRigidbody = gameObject.GetComponent<Rigidbody>();
		// The wheel collider is set to ignore the five colliders assigned in the inspector.
		Physics.IgnoreCollision(wheelCollider, ignoreColliderA);
		Physics.IgnoreCollision(wheelCollider, ignoreColliderB);
		Physics.IgnoreCollision(wheelCollider, ignoreColliderC);
		Physics.IgnoreCollision(wheelCollider, ignoreColliderD);
		Physics.IgnoreCollision(wheelCollider, ignoreColliderE);

		roomMaterial = gameObject.GetComponentInChildren<MeshRenderer>().material;
		roomMaterial.globalIlluminationFlags = MaterialGlobalIlluminationFlags.None;
		roomMaterial.EnableKeyword("_EMISSION");
	}

    void Update ()
    {
        if (checkSleeping == true)
        {
            // checkSleeping is true only between grab and release, so the spin sound starts only
            // while the wheel is held and spinning faster than 2 radians per second.
            if (wheelRigidbody.angularVelocity.magnitude > 2)
            {
            	if (wheelAudioSource.isPlaying == false)
            	{
            		wheelAudioSource.pitch = 1 + Random.Range(-0.2f, 0.2f);
                	wheelAudioSource.Play();
            	}
            }
        }

		if (sleepyTime == true)
		{
			// Torque is scaled by deltaTime, and the sun turns about its negative z axis by
			// sunSleepyRotationSpeed degrees per second.
			wheelRigidbody.AddTorque(gameObject.transform.forward * wheelSleepyRotationSpeed * Time.deltaTime);
			sun.transform.Rotate(Vector3.back * sunSleepyRotationSpeed * Time.deltaTime);
		}
    }

	public override void ActivateObject (bool clicked)
	{
		if (clicked == true)
		{ ActivateFlash(false); }

        // A tired dog refuses, and the wheel's hint plays after every activation whatever the
        // emotion.
        if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired)
        {
            dogAnimation.ReactionRefuse();
        }

        PlayHint(false);
	}

	public override void HoldRoomObject ()
	{
        // The grab is released at once during sleepyTime, during a thunderstorm, when the dog is
        // tired, or when it is sad or very sad with tiredMeter above 1.74.
        if (sleepyTime == true)
        {
            inputSystem.InputForceReleaseRoom();
        }

        else if (gameSystem.thunderstorm == true)
        {
            inputSystem.InputForceReleaseRoom();
            PlayHint(false);
        }

        else if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired)
        {
            dogAnimation.ReactionRefuse();
            inputSystem.InputForceReleaseRoom();
            PlayHint(false);
        }

        else
        {
            if ((EmotionClass.currentEmotionType == EmotionClass.emotion.sad
                || EmotionClass.currentEmotionType == EmotionClass.emotion.verySad)
                && EmotionSystem.tiredMeter > 1.74f)
            {
                dogAnimation.ReactionRefuse();
                inputSystem.InputForceReleaseRoom();
                PlayHint(false);
            }

            else
            {
                hintSystem.StopBedHintCheck();
                rotationAmount = 0;
                prevRoomInputPos = RoomInputPos();
                // The input is flattened onto the wheel's z plane. The pivot point lies 0.5 units
                // from the wheel centre toward the input. For example, with the centre at x 0 and
                // the input at x 2, the direction is (-2,0,0) and the pivot is at x 0.5.
                prevRoomInputPos.z = gameObject.transform.position.z;

                Vector3 myPivotDirection = (gameObject.transform.position - prevRoomInputPos);
                Vector3 myPivotPos = gameObject.transform.position - myPivotDirection.normalized * 0.5f;
                prevRoomInputPos = myPivotPos;
                oldPivotDirection = myPivotDirection;

                checkSleeping = true;

                wheelStartAudioSource.pitch = 1 + Random.Range(-0.2f, 0.2f);
                wheelStartAudioSource.Play();
            }
        }
	}

	public override void HoldingRoomObject ()
	{
        Vector3 roomInputPos = RoomInputPos();
        roomInputPos.z = gameObject.transform.position.z;

        Vector3 myPivotDirection = (gameObject.transform.position - roomInputPos);
        Vector3 myPivotPos = gameObject.transform.position - myPivotDirection.normalized * 0.5f;

        if (myPivotDirection != oldPivotDirection)
        {
            // The angle is taken between the previous and current pivot points as position
            // vectors. It is signed by the cross product's y and flipped when the pivot is below
            // the wheel centre, then clamped to ±2 and scaled by the input pressure.
            float angleAmount = Vector3.Angle(prevRoomInputPos, myPivotPos);
            Vector3 crossProduct = Vector3.Cross(prevRoomInputPos, myPivotPos);
            float signChange = Mathf.Sign(myPivotPos.y - gameObject.transform.position.y);
            float sign = Mathf.Sign(crossProduct.y);
            sign *= signChange;
            sign *= angleAmount;
            float clampedSign = Mathf.Clamp(sign, -2f, 2f);

            float pressure = inputSystem.MyInputPressure(1f, 1f, 3f);
            clampedSign *= pressure;

            // The sun follows the drag only outside thunderstorms, but the wheel gets torque
            // either way.
            if (gameSystem.thunderstorm == false)
            { RotatingSun(clampedSign); }

            wheelRigidbody.AddTorque(gameObject.transform.forward * clampedSign * wheelManualRotationSpeed * Time.deltaTime);
        }

        //pivot is pointing the same direction
        else
        {
            // With no movement, the sun's target rotation is 0, so rotationAmount eases toward a
            // stop.
            if (gameSystem.thunderstorm == false)
            { RotatingSun(0); }

            wheelRigidbody.AddTorque(gameObject.transform.forward * 0 * wheelRotationSpeed);
        }

        // Stored every frame, so each frame compares against the one before.
        prevRoomInputPos = myPivotPos;
        oldPivotDirection = myPivotDirection;
	}

	public override void ReleaseRoomObject ()
	{
		checkSleeping = false;
		var timeOfDay = GetTimeOfDay();

		// Night is declared only below -0.1. A sun at -0.05 is released as day even though
		// SetLighting already shows dusk.
		if (timeOfDay < -0.1)
		{
			gameSystem.NightTime();
		}

		else
		{
			gameSystem.DayTime();	
		}
	}

	private void RotatingSun (float rotateAmount)
	{
		float worldDirection = Vector3.Dot(sun.transform.up, Vector3.up);
		// rotationAmount eases toward the requested turn at 5 × deltaTime per frame. The sun then
		// turns faster the lower it is: ×2 in day, ×3 at dusk and ×5 at night, so night passes
		// more quickly.
		rotationAmount = Mathf.Lerp(rotationAmount, rotateAmount, 5f * Time.deltaTime);

		if (worldDirection > 0.7f)
		{
			sun.transform.Rotate(Vector3.back * rotationAmount * 2);
			SetLighting(worldDirection);
		}

		else if (worldDirection < 0.7f && worldDirection > -0.2f)
		{
			sun.transform.Rotate(Vector3.back * rotationAmount * 3);
			SetLighting(worldDirection);
		}

		else
		{
			sun.transform.Rotate(Vector3.back * rotationAmount * 5);
			SetLighting(worldDirection);
		}
	}

	private void SetLighting (float worldDirection)
	{
		if(worldDirection > 0.7f)
		{
			if (gameSystem.moonDust == true)
			{ gameSystem.MoonDust(false); }

			if (gameSystem.sunDust == false)
			{ gameSystem.SunDust(true); }

			if (gameSystem.windowIsOpen == true && soundSystem.playingDayLoop == false)
			{ soundSystem.PlayDayLoop(); }

			// Each value eases toward its band's target at 5 × deltaTime per frame. Night sets the
			// lamp range to (4, 6) instead of (2, 4).
			RenderSettings.ambientIntensity = Mathf.Lerp (RenderSettings.ambientIntensity, 1.0f, 5f * Time.deltaTime);
			sunLight.intensity = Mathf.Lerp (sunLight.intensity, 2, 5f * Time.deltaTime);
			lampClass.SetLampIntensity (2f, 4f);

			Color sunTint = Color.white;
			LerpSkyTint(sunTint);

			RenderSettings.reflectionIntensity = Mathf.Lerp (RenderSettings.ambientIntensity, 1.0f, 0.2f);
		}

		else if (worldDirection < 0.7f && worldDirection > -0.2f)
		{
			if (gameSystem.sunDust == true)
			{ gameSystem.SunDust(false); }

			if (gameSystem.moonDust == true)
			{ gameSystem.MoonDust(false); }

			RenderSettings.ambientIntensity = Mathf.Lerp (RenderSettings.ambientIntensity, 0.8f, 5f * Time.deltaTime);
			sunLight.intensity = Mathf.Lerp (sunLight.intensity, 1.5f, 5f * Time.deltaTime);
			lampClass.SetLampIntensity (2f, 4f);

			Color sunTint = new Color (1f, 0.5f, 0.5f, 1f);
			LerpSkyTint (sunTint);

			RenderSettings.reflectionIntensity = Mathf.Lerp (RenderSettings.ambientIntensity, 0.8f, 0.2f);
		}

		else
		{
			if (gameSystem.sunDust == true)
			{ gameSystem.SunDust(false); }

			if (gameSystem.moonDust == false)
			{ gameSystem.MoonDust(true); }

			if (gameSystem.windowIsOpen == true && soundSystem.playingNightLoop == false)
			{ soundSystem.PlayNightLoop(); }

			RenderSettings.ambientIntensity = Mathf.Lerp (RenderSettings.ambientIntensity, 0.6f, 5f * Time.deltaTime);
			sunLight.intensity = Mathf.Lerp (sunLight.intensity, 0, 5f * Time.deltaTime);
			lampClass.SetLampIntensity (4f, 6f);

			Color sunTint = Color.red;
			LerpSkyTint (sunTint);

			RenderSettings.reflectionIntensity = Mathf.Lerp (RenderSettings.ambientIntensity, 0.4f, 0.2f);
		}
	}

	private void LerpSkyTint (Color targetTint)
	{
		Color currentColor = gameSystem.skyboxMaterial.GetColor("_SkyTint");
		// Only green and blue are lerped, and both take the same value while red is kept. White
		// drives them toward 1, the dusk tint toward 0.5 and red toward 0, which reddens the sky.
		float finalGb = Mathf.Lerp(currentColor.g, targetTint.g, 10f * Time.deltaTime);
		currentColor.g = finalGb;
		currentColor.b = finalGb;
		gameSystem.skyboxMaterial.SetColor("_SkyTint", currentColor);
	}

	private float GetTimeOfDay ()
	{
		float worldDirection = Vector3.Dot(sun.transform.up, Vector3.up);
		return worldDirection;
	}

	public override void SleepyTime ()
	{
		if (sleepyTime == false)
		{
			sleepyTime = true;
		}

        else
        {
            sleepyTime = false;
        }
	}

	public override void ChangeToNight ()
	{
		float sunAngle = Vector3.Angle(sun.transform.up, Vector3.up);
		Vector3 crossProduct = Vector3.Cross(sun.transform.up, Vector3.up);

		// The cross product's z gives the sun angle a sign. Below -45 degrees the sun turns about
		// its forward axis, and otherwise about its back axis.
		float sign = Mathf.Sign(crossProduct.z);
		sign *= sunAngle;

		if (sign < -45)
		{
			StartCoroutine (ChangeTimeofday(-1.0f, Vector3.forward));
		}

		else
		{
			StartCoroutine (ChangeTimeofday(-1.0f, Vector3.back));
		}
	}
	
	public override void ChangeToDay ()
	{
		StartCoroutine (ChangeTimeofday(1.0f, Vector3.back));
	}

	private IEnumerator ChangeTimeofday (float target, Vector3 rotationAxis)
	{
		float worldDirection = Vector3.Dot(sun.transform.up, Vector3.up);

		// Loops until the dot product is within 0.001 of the target, where 1 means the sun points
		// straight up and -1 straight down. The wheel also gets torque each frame, so it appears
		// to drive the change. SetLighting uses the value sampled before that frame's rotation.
		while (Mathf.Abs(worldDirection - target) > 0.001f)
		{
			worldDirection = Vector3.Dot(sun.transform.up, Vector3.up);
			sun.transform.Rotate(rotationAxis * sunRotationSpeed * Time.deltaTime);
			wheelRigidbody.AddTorque(transform.forward * wheelRotationSpeed * Time.deltaTime);

			SetLighting(worldDirection);	
			
			yield return null;
		}

		yield return null;
	}

    public override void PlayHint (bool flash)
    {
        if (inputSystem.grabbedRoomRigidbody != wheelRigidbody)
        {
            // No hint plays while the wheel is held or while a Hint-tagged state is already
            // playing.
            if (wheelAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Hint") == false)
            {
                wheelAnimator.SetTrigger("WheelHint");

                wheelAudioSource.pitch = 1 + Random.Range(-0.2f, 0.2f);
                wheelAudioSource.Play();
            }
        }
    }
}
