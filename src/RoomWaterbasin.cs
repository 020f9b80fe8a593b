/*
 * A water basin that fills while the tap is open and loses water as the dog drinks or as fast
 * items splash into it. It also sends the dog to drink when activated. Update raises waterLevel
 * one step every two seconds up to 5, then closes the tap through the tap object's ActivateObject.
 * ChangeWaterLevel maps each level to a local height and starts the MoveWaterLevel coroutine,
 * stopping any earlier one. ActivateObject checks the dog's state and emotion, then walks the dog
 * over, turns it, starts play, barks at the tap or refuses.
 */
using UnityEngine;
using System.Collections;

public class RoomWaterbasin : RoomClass
{
	/// <summary>
	/// Distance from the basin at which the dog stops when there is water. It is also passed on as
	/// activatedItemOffset.
	/// </summary>
	public float dogOffset;
	public GameObject waterTap;
	public RoomClass waterTapClass;
	public Transform water;
	public bool waterTapOpen;
	/// <summary>
	/// Ranges from 0 to 5. Update raises it, DrinkWater lowers it, and ChangeWaterLevel has a water
	/// height for each value.
	/// </summary>
	public int waterLevel;
	/// <summary>
	/// Seconds since the last fill step, or since the basin became full. It is reset when the tap
	/// closes.
	/// </summary>
	public float waterTimer;
	/// <summary>
	/// Point the dog turns to face when the basin is empty.
	/// </summary>
	public Transform waterTapAim;

	public AudioSource waterSplashAudioSource;
	public ParticleSystem waterSplashParticle;
	/// <summary>
	/// Handle of the running MoveWaterLevel, kept so the next level change can stop it.
	/// </summary>
	private Coroutine waterLevelMove;


	// Use this for initialization
	void Start ()
	{
		roomMaterial = gameObject.GetComponentInChildren<MeshRenderer>().material;
		roomMaterial.globalIlluminationFlags = MaterialGlobalIlluminationFlags.None;
		roomMaterial.EnableKeyword("_EMISSION");

		// The tap is looked up by the name WaterTap at start, replacing any inspector value, so
		// the scene needs an active object with that name.
		waterTap = GameObject.Find("WaterTap");
		waterTapClass = waterTap.GetComponent<RoomClass>();
	}
	

	void Update ()
	{
		if (waterTapOpen == true)
		{
			if (waterLevel < 5)
			{
				// The timer advances only while the tap is open. For example, opening at level 0
				// reaches level 1 after just over 2 seconds, level 5 after about 10, and the tap
				// closes about 2 seconds after that.
				waterTimer += Time.deltaTime;

				if (waterTimer > 2)
				{
					waterLevel++;
					waterTimer = 0;
					ChangeWaterLevel();
				}
			}
			
			else
			{
				waterTimer += Time.deltaTime;

				if (waterTimer > 2)
				{
					waterTimer = 0;
					// For a RoomWaterTap, this call closes the tap and calls back ToggleWaterTap
					// here, which clears waterTapOpen and waterTimer so this branch stops running.
					waterTapClass.ActivateObject(false);
				}
			}
		}
	}
	
	public override void ActivateObject(bool clicked)
	{
		// Activation does nothing unless the dog accepts input and is not changing emotion, going
		// to bed, jumping out of the window or carrying a stick.
		if (inputSystem.dogInputReady == true)
		{
            if (dogMovement.hasEmotionChange == false)
            {
                if (dogMovement.isGoingToBed == false)
                {
                    if (dogMovement.isJumpingOutWindow == false)
                    {
                        if (dogMovement.hasStick == false)
                        {
                            if (clicked == true)
                            { ActivateFlash(true); }

                            // A very sad, scared or hurt dog refuses straight away. Happy emotions
                            // go on to the drink logic, and the tired, sad and angry group stops
                            // and refuses. Any other emotion gets no reaction.
                            if (dogMovement.isVerySad == false && dogMovement.isScared == false && dogMovement.isHurt == false)
                            {
                                if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited
                                    || EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy
                                    || EmotionClass.currentEmotionType == EmotionClass.emotion.happy)
                                {
                                    //if feel thirsty
                                    if (dogMovement.isThirsty == true || dogMovement.eatCount > 0)
                                    {
                                        if (waterLevel > 0)
                                        {
                                            // Any running reaction is cancelled and the dog reset
                                            // before it is given the new target.
                                            if (dogMovement.isReacting == true)
                                            { dogAnimation.CancelReaction(); }

                                            dogMovement.ResetDog();

                                            gameSystem.SetRoomActivity(gameObject);

                                            dogLookAt.SetNewLookAtTarget(gameObject.transform);

                                            // Outside dogOffset the dog walks to a point
                                            // dogOffset short of the basin along the line to it.
                                            // Inside dogOffset it turns, or it plays if it is
                                            // already facing the basin.
                                            float dogDistance = Vector3.Distance(gameObject.transform.position, dog.transform.position);

                                            if (dogDistance < dogOffset)
                                            {
                                                // With a 45 limit, a true result makes the dog turn
                                                // on the spot toward the basin at floor height.
                                                // Otherwise it stops idling and plays with the
                                                // basin.
                                                bool rotateTowardsBasin = dogMovement.CheckAngle(gameObject.transform.position, 45);

                                                if (rotateTowardsBasin == true)
                                                {
                                                    Vector3 turnPosition = gameObject.transform.position;
                                                    turnPosition.y = 0;

                                                    dogMovement.TurnOnSpot(turnPosition);
                                                }
                                                else
                                                {
                                                    dogEmotionalState.StopIdle();
                                                    dogAnimation.PlayWithRoom();
                                                }
                                            }

                                            else
                                            {
                                                Vector3 dogDirectionToObject = gameObject.transform.position - dog.transform.position;

                                                // ClampMagnitude shortens the dog-to-basin vector to
                                                // dogOffset. For example, with the basin at (3,0,0),
                                                // the dog at the origin and dogOffset 1, the
                                                // destination is (3,0,0) - (1,0,0) = (2,0,0), one
                                                // unit short on the dog's side. The y is then
                                                // dropped to the floor.
                                                Vector3 newDestination = gameObject.transform.position - Vector3.ClampMagnitude(dogDirectionToObject, dogOffset);
                                                newDestination.y = 0;

                                                dogMovement.NewDestination(newDestination);
                                                // The flattened basin position and the offset are
                                                // stored on dogMovement with the new destination.
                                                dogMovement.activatedItemPosition = gameObject.transform.position;
                                                dogMovement.activatedItemPosition.y = 0;
                                                dogMovement.activatedItemOffset = dogOffset;
                                            }
                                        }
                                        //if basin is empty
                                        else
                                        {
                                            // With an empty basin the dog approaches to within 1
                                            // unit, barks at it, and on a non-click activation
                                            // nudges the tap with its hint animation. If it is not
                                            // facing the tap aim point, it turns toward it and its
                                            // idle restarts.
                                            float dogDistance = Vector3.Distance(gameObject.transform.position, dog.transform.position);

                                            // The dog is sent to 1 unit short, but it counts as
                                            // arrived anywhere within 1.4 units.
                                            if (dogDistance < 1.4f)
                                            {
                                                bool rotateTowardsTap = dogMovement.CheckAngle(waterTapAim.position, 30);

                                                if (rotateTowardsTap == true)
                                                {
                                                    dogMovement.TurnOnSpot(waterTapAim.position);
                                                    dogEmotionalState.StopIdle();
                                                    dogEmotionalState.StartIdle();
                                                }
                                                else
                                                {
                                                    dogAnimation.ReactionBarkRandom();

                                                    // PlayHint(true) asks the tap object for its
                                                    // flashing hint with sound. RoomWaterTap skips it
                                                    // while the tap is held or already flashing.
                                                    if (clicked == false)
                                                    { waterTapClass.PlayHint(true); }
                                                }
                                            }

                                            else
                                            {
                                                Vector3 dogDirectionToObject = gameObject.transform.position - dog.transform.position;

                                                Vector3 newDestination = gameObject.transform.position - Vector3.ClampMagnitude(dogDirectionToObject, 1);
                                                newDestination.y = 0;

                                                dogMovement.NewDestination(newDestination);
                                                dogMovement.activatedItemPosition = gameObject.transform.position;
                                                dogMovement.activatedItemPosition.y = 0;
                                                dogMovement.activatedItemOffset = dogOffset;
                                            }
                                        }
                                    }
                                    //if not thirsty
                                    else
                                    {
                                        // A dog that has no reason to drink stops where it is and
                                        // refuses.
                                        dogMovement.ResetDog();
                                        dogMovement.StopMoving();

                                        dogAnimation.ReactionRefuse();
                                    }
                                }

                                else if (EmotionClass.currentEmotionType == EmotionClass.emotion.tired
                                        || EmotionClass.currentEmotionType == EmotionClass.emotion.sad
                                        || EmotionClass.currentEmotionType == EmotionClass.emotion.verySad
                                        || EmotionClass.currentEmotionType == EmotionClass.emotion.angry
                                        || EmotionClass.currentEmotionType == EmotionClass.emotion.veryAngry)
                                {
                                    dogMovement.ResetDog();
                                    dogMovement.StopMoving();

                                    dogAnimation.ReactionRefuse();
                                }
                            }

                            else
                            { dogAnimation.ReactionRefuse(); }
                        }
                    }
                }
            }
		}
	}

	public override void ToggleWaterTap ()
	{
        // Each call flips the flag. Closing also resets waterTimer, so the next opening waits a
        // full two seconds before the first fill step.
        if (waterTapOpen == false)
        {
            waterTapOpen = true;
        }

        else
        {
            waterTapOpen = false;
            waterTimer = 0;
        }
    }

	public override void DrinkWater ()
	{
		// The guard keeps the level at 0 or above, and each drink lowers it one step.
		if (waterLevel >= 1)
		{
			waterLevel--;
			ChangeWaterLevel();
		}
	}

	public void ChangeWaterLevel ()
	{
		// A level move still running is stopped first, so that only one moves the water.
		if (waterLevelMove != null) StopCoroutine(waterLevelMove);
		// Level 1 sits at local height 0, and each step above adds 0.01 up to 0.04 at level 5.
		// Level 0 drops to -0.021. A value outside 0 to 5 starts no move, so the water stays where
		// the stopped move left it.
		switch (waterLevel)
		{
			case 0:
			waterLevelMove = StartCoroutine(MoveWaterLevel(new Vector3 (0, -0.021f, 0)));
			break;

			case 1:
			waterLevelMove = StartCoroutine(MoveWaterLevel(new Vector3 (0,0,0)));
			break;

			case 2:
			waterLevelMove = StartCoroutine(MoveWaterLevel(new Vector3 (0,0.01f,0)));
			break;

			case 3:
			waterLevelMove = StartCoroutine(MoveWaterLevel(new Vector3 (0,0.02f,0)));
			break;

			case 4:
			waterLevelMove = StartCoroutine(MoveWaterLevel(new Vector3 (0,0.03f,0)));
			break;

			case 5:
			waterLevelMove = StartCoroutine(MoveWaterLevel(new Vector3 (0,0.04f,0)));
			break;
		}
	}

	/// <summary>
	/// ChangeWaterLevel stops the one still running before it starts the next, so only one lerps
	/// the water toward its target.
	/// </summary>
	public IEnumerator MoveWaterLevel(Vector3 targetLevel)
	{
		// Each frame closes 10% of the remaining gap, so speed depends on frame rate. For example,
		// going from 0 to 0.04 takes 36 frames to get within 0.001, because 0.04 × 0.9^36 is about
		// 0.0009. The last line then snaps to the exact target.
		while (Mathf.Abs(water.localPosition.y - targetLevel.y) > 0.001f)
		{
			water.localPosition = Vector3.Lerp(water.localPosition, targetLevel, 0.1f);
			yield return null;
		}

		water.localPosition = targetLevel;
		yield return null;
	}

    private void OnCollisionEnter (Collision other)
    {
        if (other.collider.CompareTag ("Item"))
        {
            // Only items hitting at a relative speed above 1 splash out one level, and only when
            // there is water to lose.
            if (waterLevel >= 1f)
            {
                if (other.relativeVelocity.magnitude > 1)
                {
                    DrinkWater();

                    if (waterSplashParticle.isPlaying == false)
                    { waterSplashParticle.Play(); }
                    
                    if (waterSplashAudioSource.isPlaying == false)
                    {
                        // Pitch is reset to 1 before the random ±0.05 is added, so repeated
                        // splashes do not drift.
                        waterSplashAudioSource.pitch = 1;
                        waterSplashAudioSource.pitch += Random.Range(-0.05f, 0.05f);
                        waterSplashAudioSource.Play();
                    }
                }
            }
        }
    }
}
