/*
 * Toggles a radio between two alternating songs. Each switch-on picks the other clip and starts
 * the audio, animation, note particles and the dog's radio reaction, and sets
 * gameSystem.radioIsOn; switch-off undoes each of these. A toggle is refused during a thunderstorm
 * or in the 0.5 s cooldown after the previous toggle, and a hint plays instead. Update switches
 * the radio off once its clip stops, and item collisions or a click-release also toggle it.
 */
using System.Collections;
using UnityEngine;

public class RoomRadio : RoomClass
{
    AudioSource radioAudioSource;
    public AudioClip radioClip01;
    public AudioClip radioClip02;
    Animator radioAnimator;
    public bool radioOn;
    public bool radioCooldown;
    /// <summary>
    /// Records which clip played last: true after radioClip02 was chosen, so the next switch-on
    /// picks radioClip01.
    /// </summary>
    public bool songTwo;

    public float radioVolume;
    public float radioPlaytime;

    Vector3 oldMousePos;
    public ParticleSystem notesParticle;


    protected override void Awake()
    {
        radioAudioSource = gameObject.GetComponent<AudioSource>();
        radioAnimator = gameObject.GetComponent<Animator>();
        base.Awake();

        roomMaterial = gameObject.GetComponentInChildren<SkinnedMeshRenderer>().material;
        roomMaterial.EnableKeyword("_EMISSION");
    }

    void Update()
    {
        // When a song ends by itself, this calls ActivateObject to switch the radio off. While the
        // thunderstorm or cooldown gate is closed, that call plays a hint instead, and the check
        // repeats on later frames.
        if (radioOn == true && radioAudioSource.isPlaying == false)
        {
            ActivateObject(false);
        }
    }

    public override void ActivateObject(bool clicked)
    {
        if (gameSystem.thunderstorm == false && radioCooldown == false)
        {
            if (clicked == true)
            {
                ActivateFlash(false);
            }
            if (radioOn == false)
            {
                // Example: starting with songTwo false, the first switch-on plays radioClip02, the
                // second radioClip01, and so on.
                if (songTwo == false)
                {
                    songTwo = true;
                    radioAudioSource.clip = radioClip02;
                }
                else
                {
                    songTwo = false;
                    radioAudioSource.clip = radioClip01;
                }
                // Volume is restored here because switching off sets it to 0.
                radioAudioSource.volume = radioVolume;
                radioAudioSource.Play();
                radioAnimator.SetBool("RadioOn", true);
                radioOn = true;
                notesParticle.Play();
                gameSystem.radioIsOn = true;
                dogAnimation.ReactionRadio();
                // Each toggle starts a 0.5 s cooldown that blocks the next one.
                radioCooldown = true;
                StartCoroutine("RadioCooldown");
            }
            else
            {
                radioAudioSource.volume = 0;
                radioAudioSource.Stop();
                radioAnimator.SetBool("RadioOn", false);
                radioOn = false;
                notesParticle.Stop();
                gameSystem.radioIsOn = false;
                dogAnimation.ReactionRadioStop();
                radioCooldown = true;
                StartCoroutine("RadioCooldown");
            }

            // Music is toggled on every successful switch, both on and off.
            soundSystem.ToggleMusic();
        }
        else
        {
            PlayHint(false);
        }

    }

    public override void HoldRoomObject()
    {
        prevRoomInputPos = RoomInputPos();
    }

    public override void HoldingRoomObject()
    {
        Vector3 roomInputPos = RoomInputPos();
        // Moving more than 0.1 units from where the hold began force-releases the radio. The
        // baseline is not updated, so the distance is measured from the grab point.
        if (Vector3.Distance(roomInputPos, prevRoomInputPos) > 0.1f)
        {
            inputSystem.InputForceReleaseRoom();
        }
    }

    public override void ReleaseRoomObject()
    {
        ActivateObject(true);
    }

    public override void PlayHint(bool flash)
    {
        if (radioOn == false)
        {
            // Triggers the hint only when the radio is off and the animator is not already in a
            // Hint-tagged state, so triggers do not pile up.
            if (radioAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Hint") == false)
            {
                radioAnimator.SetTrigger("RadioHint");
            }
        }
    }

    IEnumerator RadioIsPlaying()
    {
        yield return new WaitForSeconds(radioPlaytime);
        if (radioOn == true)
        {
            while (Mathf.Abs(radioAudioSource.volume) > 0.05f)
            {
                radioAudioSource.volume = Mathf.Lerp(radioAudioSource.volume, 0, 0.1f);
                yield return null;
            }
            ActivateObject(false);
            yield return null;
        }
    }

    IEnumerator RadioCooldown()
    {
        yield return new WaitForSeconds(0.5f);
        radioCooldown = false;
    }

    private void OnCollisionEnter(Collision other)
    {
        // Any item contact toggles the radio, with no speed threshold and no click flash.
        if (other.collider.CompareTag("Item"))
        {
            ActivateObject(false);
        }
    }
}
