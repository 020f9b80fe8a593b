/*
 * Fades a rain particle system's emission rate up when rain starts and down when it stops, playing
 * the system before the fade in and stopping it when the fade out ends. Each fade is a coroutine
 * that eases the rate toward its target.
 */
using System.Collections;
using UnityEngine;

public class RainScript : MonoBehaviour
{
    // Particle system
    private ParticleSystem rainParticleSystem;

    public float startRainRate;
    public float stopRainRate;
    public float startRainDamping;
    public float stopRainDamping;
    private Coroutine rateChange;

    private void Awake()
    {
        rainParticleSystem = gameObject.GetComponent<ParticleSystem>();
        // Starts at the stop rate, so the first StartRaining fades up from it.
        rainParticleSystem.emissionRate = stopRainRate;
    }

    public void StartRaining()
    {
        rainParticleSystem.Play();
        if (rateChange != null) StopCoroutine(rateChange);
        rateChange = StartCoroutine(ChangeRainRate(startRainRate, startRainDamping, true));
    }

    public void StopRaining()
    {
        // Stopping cancels a running start fade (as starting cancels a running stop fade), so that
        // only one coroutine lerps the rate.
        if (rateChange != null) StopCoroutine(rateChange);
        rateChange = StartCoroutine(ChangeRainRate(stopRainRate, stopRainDamping, false));
    }

    IEnumerator ChangeRainRate(float targetRainRate, float fadeTime, bool start)
    {
        // Eases by fadeTime × deltaTime: with fadeTime 2 at 50 fps each frame closes 4% of the
        // gap, and within 2 of the target the rate snaps to it.
        while (Mathf.Abs(rainParticleSystem.emissionRate - targetRainRate) > 2)
        {
            rainParticleSystem.emissionRate = Mathf.Lerp(rainParticleSystem.emissionRate, targetRainRate, fadeTime * Time.deltaTime);
            yield return null;
        }

        rainParticleSystem.emissionRate = targetRainRate;

        if (!start)
        {
            rainParticleSystem.Stop();
        }

        yield return null;
    }
}
