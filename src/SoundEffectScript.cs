using UnityEngine;

public class SoundEffectScript : MonoBehaviour
{
    public AudioSource soundEffectSource;

    public void PlaySoundEffect(AudioClip audioClip, float randomPitch)
    {
        soundEffectSource.clip = audioClip;
        // The jitter is added to the current pitch, not reset first. This works because the object
        // lives for one sound only.
        soundEffectSource.pitch += Random.Range(-randomPitch, randomPitch);
        soundEffectSource.Play();
        // The whole object is destroyed after one clip length at the jittered pitch, so a lower
        // pitch, which plays longer, keeps its tail.
        Destroy(gameObject, audioClip.length / soundEffectSource.pitch);
    }
}
