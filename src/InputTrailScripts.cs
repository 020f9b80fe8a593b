/*
 * Places a pen or mouse trail effect at the input point and scales it by pressure, either as a
 * rainbow trail with particles or as heart particles plus a burst system shown while pressure is
 * above 1.01. PlayParticle and FadeOut bracket a stroke; FadeOut stops emission one particle
 * duration later unless a new stroke cancels it. Separate calls start, repitch or stop the
 * object's AudioSource.
 */
using System.Collections;
using UnityEngine;

public class InputTrailScripts : MonoBehaviour
{
    private InputSystem inputSystem;
    private TrailRenderer thisTrailRenderer;
    private Material trailRendererMaterial;
    private ParticleSystem thisParticleSystem;

    public ParticleSystem heartsPressedParticleSystem;
    public bool heartsPressed;

    public bool rainbow;

    private AudioSource inputTrailTrack;

    public float defStartWidth;
    public float defEndWidth;
    
    public Vector3 offset;
    
    public float testSize;
    public float testTint;

    private void Awake()
    {
        inputSystem = GameObject.FindGameObjectWithTag("GameController").GetComponent<InputSystem>();

        // The trail and its material are fetched only when rainbow is set, so InputRainbow needs
        // such an object; reading material gives this renderer its own copy, so tint changes stay
        // on it.
        if (rainbow)
        {
            thisTrailRenderer = gameObject.GetComponent<TrailRenderer>();
            trailRendererMaterial = thisTrailRenderer.material;
        }

        thisParticleSystem = gameObject.GetComponent<ParticleSystem>();

        inputTrailTrack = gameObject.GetComponent<AudioSource>();
    }

    // Particles play on the pen down or mouse
    public void PlayParticle()
    {
        thisParticleSystem.Play();
        // Cancels a pending fade, so a stroke that restarts within the fade window keeps emitting.
        StopCoroutine("FadingOut");
    }

    // Particles fade out on the pen up or mouse
    public void FadeOut()
    {
        StartCoroutine("FadingOut");

        if (heartsPressedParticleSystem != null)
        {
            heartsPressedParticleSystem.Stop();
            heartsPressed = false;
        }
    }

    IEnumerator FadingOut()
    {
        // Started and stopped by name, which is what lets PlayParticle cancel it.
        yield return new WaitForSeconds(thisParticleSystem.duration);
        thisParticleSystem.Stop();
    }

    // Functions for the effects. Takes the pen coordinates
    public void InputRainbow(Vector3 pos, float pressure)
    {
        transform.position = pos + offset;

        // Change trail only if the pen pressure changes
        if (pressure > 1.0f || pressure < 1.0f)
        {
            // A pressure of exactly 1 skips all this and keeps the last values. With
            // interactAmount 2: widths 1.5 times the defaults, a 1.05 s trail, tint alpha 1.5, 60
            // particles a second, 0.8 s lifetime and size 0.075.
            float interactAmount = inputSystem.MyInputPressure(0.75f, 1, 2.5f);

            thisTrailRenderer.startWidth = defStartWidth * interactAmount * 0.75f;
            thisTrailRenderer.endWidth = defEndWidth * interactAmount * 0.75f;
            thisTrailRenderer.time = 0.7f * interactAmount * 0.75f;
            trailRendererMaterial.SetColor("_TintColor", new Color(1, 1, 1, interactAmount * 0.75f));

            thisParticleSystem.emissionRate = 30 * interactAmount;
            thisParticleSystem.startLifetime = 0.4f * interactAmount;
            thisParticleSystem.startSize = 0.05f * interactAmount * 0.75f;
        }
    }

    public void InputRainbowSound()
    {
        if (!inputTrailTrack.isPlaying)
        {
            // Restarted only when silent, each time at a new pitch from 0.95 to 1.05.
            inputTrailTrack.pitch = 1 + Random.Range(-0.05f, 0.05f);
            inputTrailTrack.Play();
        }
    }

    public void InputHearts(Vector3 pos, float pressure)
    {
        transform.position = pos + offset;

        float interactAmount = inputSystem.MyInputPressure(0.75f, 1, 3);

        // Change trail only if the pen pressure changes
        if (pressure > 1.0f || pressure < 1.0f)
        {
            thisParticleSystem.startSize = 0.06f * interactAmount;
        }

        // The tests meet at 1.01, so exactly 1.01 neither starts nor stops the burst, and
        // heartsPressed keeps Play from firing on every call; heartsPressedParticleSystem must be
        // assigned here.
        if (pressure > 1.01f && !heartsPressed)
        {
            heartsPressed = true;
            heartsPressedParticleSystem.Play();
        }

        if (pressure < 1.01f && heartsPressed)
        {
            heartsPressedParticleSystem.Stop();
            heartsPressed = false;
        }

        if (heartsPressed)
        {
            // offset is added a second time, so the burst sits at pos plus twice offset.
            heartsPressedParticleSystem.transform.position = transform.position + offset;
            
            heartsPressedParticleSystem.startSize = 0.07f * interactAmount;
            heartsPressedParticleSystem.emissionRate = 30 * interactAmount;
            heartsPressedParticleSystem.startLifetime = 0.5f * interactAmount;
            heartsPressedParticleSystem.startSpeed = 0.7f * interactAmount;
        }
    }

    public void InputHeartsSound(bool hearts, float interactAmount)
    {
        if (hearts)
        {
            // A fifth of interactAmount, held to 0.8 through 2: 3 gives 0.6, raised to 0.8; 7.5
            // gives 1.5; 12 gives 2.4, capped at 2.
            inputTrailTrack.pitch = Mathf.Clamp(interactAmount * 0.2f, 0.8f, 2);
            if (!inputTrailTrack.isPlaying)
            {
                inputTrailTrack.Play();

            }
        }
        else
        {
            if (inputTrailTrack.isPlaying)
            {
                inputTrailTrack.Stop();
            }
        }
    }
}
