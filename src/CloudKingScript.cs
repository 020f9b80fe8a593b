/*
 * Drives a cloud character through animator triggers and a repeating lightning loop.
 * CloudKingEnter fires the enter trigger and starts a coroutine that strikes every three to five
 * seconds, and CloudKingExit fires the exit trigger and stops that loop. Both sounds share one
 * AudioSource, so a strike cuts off the angry sound.
 */
using System.Collections;
using UnityEngine;

public class CloudKingScript : MonoBehaviour
{
    private Animator cloudkingAnimator;

    public AudioSource cloudkingAudioSource;

    public ParticleSystem lightningParticle;

    public AudioClip cloudkingAngry;
    public float cloudKingAngryVolume;
    public AudioClip cloudkingLightning;
    public float cloudKingLightningVolume;

    private float flashTimer;

    void Start()
    {
        cloudkingAnimator = gameObject.GetComponent<Animator>();
    }

    void Update()
    {
    }

    public void CloudKingEnter()
    {
        cloudkingAnimator.SetTrigger("CloudKingEnter");
        StartCoroutine("CloudKingAngry");
    }
    public void CloudKingAngrySound()
    {
        cloudkingAudioSource.clip = cloudkingAngry;
        cloudkingAudioSource.volume = cloudKingAngryVolume;
        cloudkingAudioSource.Play();
    }
    public void CloudKingExit()
    {
        cloudkingAnimator.SetTrigger("CloudKingExit");
        StopCoroutine("CloudKingAngry");
    }

    /// <summary>
    /// Each run waits, strikes, then starts a fresh copy of itself by name, which is why stopping
    /// by that name in CloudKingExit ends the chain.
    /// </summary>
    IEnumerator CloudKingAngry()
    {
        yield return new WaitForSeconds(Random.Range(3f, 5f));
        Lightning();
        StartCoroutine("CloudKingAngry");
    }

    public void Lightning()
    {
        cloudkingAudioSource.clip = cloudkingLightning;
        cloudkingAudioSource.volume = cloudKingLightningVolume;
        // Reset before the jitter, so each strike plays at 0.8 to 1.2.
        cloudkingAudioSource.pitch = 1;
        cloudkingAudioSource.pitch += Random.Range(-0.2f, 0.2f);
        cloudkingAudioSource.Play();
        lightningParticle.Play();
    }
}
