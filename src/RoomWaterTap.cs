/*
 * A water tap that opens and closes on a click, on a vertical drag, or when an Item-tagged object
 * hits it. Each toggle sets the animator's Open bool, shows or hides the flowing water, starts or
 * stops the splash particles and loop audio, and calls ToggleWaterTap on the basin object so the
 * basin's fill state follows the tap. Hints either flash the material's emission through the
 * HintFlash coroutine or fire an animator nudge, and StopHint cancels the flash and clears the
 * guard flag.
 */
using UnityEngine;
using System.Collections;

public class RoomWaterTap : RoomClass
{
	private Rigidbody waterTapRigidbody;
	private Animator waterTapAnimator;
	public Collider trigger;
	public Collider collision;
	public GameObject waterBasin;
	private RoomClass waterBasinClass;

	public GameObject waterFlowing;

	public ParticleSystem waterFlowingSplash;
    public ParticleSystem snoreDropParticle;

    public AudioSource openCloseAudioSource;
	public AudioClip openCloseClip;

	public AudioSource openLoopAudioSource;
	public AudioClip openLoopClip;

	public bool tapOpen;

    private Vector3 oldMousePos;
    private bool isHinting;


	// Use this for initialization
	void Start ()
	{
		waterTapRigidbody = gameObject.GetComponent<Rigidbody>();
		waterTapAnimator = gameObject.GetComponent<Animator>();

		waterBasinClass = waterBasin.GetComponent<RoomClass>();

        // Reading .material gives this renderer its own material instance, so the emission changes
        // in HintFlash light only this tap. The keyword is enabled so that _EmissionColor has a
        // visible effect.
        roomMaterial = gameObject.GetComponentInChildren<SkinnedMeshRenderer>().material;
		roomMaterial.globalIlluminationFlags = MaterialGlobalIlluminationFlags.None;
		roomMaterial.EnableKeyword("_EMISSION");
	}

	public override void ActivateObject(bool clicked)
	{
		if (clicked == true)
		{
			ActivateFlash(false);
		}
		
		if (tapOpen == false)
		{
			// Opening the tap resets the dog's thirst timer.
			dogEmotionalState.thirstyTimer = 0;
			waterTapAnimator.SetBool("Open", true);
			tapOpen = true;
			waterFlowing.SetActive(true);
			waterFlowingSplash.Play();
            snoreDropParticle.Stop();
            snoreDropParticle.Clear();
			// The basin keeps its own open flag and flips it on each call, so it stays in step
			// with tapOpen only if every open and close runs through this method.
			waterBasinClass.ToggleWaterTap();

			openLoopAudioSource.Play();
		}

		else
		{
			waterTapAnimator.SetBool("Open", false);
			tapOpen = false;
			waterFlowing.SetActive(false);
			waterFlowingSplash.Stop();
			waterBasinClass.ToggleWaterTap();
			openLoopAudioSource.Stop();
		}

		// The click sound plays on both opening and closing, but a sound still playing is not
		// restarted.
		if (openCloseAudioSource.isPlaying == false)
		{ openCloseAudioSource.Play(); }
	}

	public override void HoldRoomObject ()
	{
		prevRoomInputPos = RoomInputPos();
	}

	public override void HoldingRoomObject ()
	{
		Vector3 roomInputPos = RoomInputPos();

		// Dragging up opens the tap and dragging down closes it. prevRoomInputPos moves only when
		// a toggle happens, so each frame is compared against the grab point or the last toggle
		// point. Reversing the drag past that point flips the tap back.
		if(roomInputPos.y > prevRoomInputPos.y)
		{
			if (tapOpen == false)
			{ ActivateObject(false); prevRoomInputPos = roomInputPos; }
		}

		if(roomInputPos.y < prevRoomInputPos.y)
		{
			if (tapOpen == true)
			{ ActivateObject(false); prevRoomInputPos = roomInputPos; }
		}
	}

	public override void PlayHint(bool flash)
    {
        if (isHinting == false)
        {
            // No hint plays while the player is holding the tap.
            if (inputSystem.grabbedRoomRigidbody != waterTapRigidbody)
            {
                if (flash == true)
                {
                    StartCoroutine("HintFlash");
                    soundSystem.PlayHintSound();
                }

                else
                {
                    // The nudge animation fires only from a state tagged Idle, so it does not cut
                    // into another animation.
                    if (waterTapAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Idle") == true)
                    {
                        waterTapAnimator.SetTrigger("Hint");
                    }
                }
            }
        }
	}

	public override void StopHint()
	{
		roomMaterial.SetColor ("_EmissionColor", Color.black);
		StopCoroutine("HintFlash");
		isHinting = false;
	}

	private IEnumerator HintFlash ()
	{
        // isHinting blocks overlapping flashes. StopHint stops the coroutine and clears isHinting,
        // so the next hint can play.
        isHinting = true;
        hintTimer = 0;

		// Runs for one second of hintTimer. PingPong over 0.25 makes the emission rise and fall
		// every half second. For example, at 0.3 s the emission is 0.25 - 0.05 = 0.2.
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
        isHinting = false;
    }

    private void OnCollisionEnter (Collision other)
    {
        if (other.collider.CompareTag("Item"))
        { ActivateObject(false); }
    }
}
