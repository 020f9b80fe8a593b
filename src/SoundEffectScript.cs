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
        // The whole object is destroyed after one clip length. Any pitch shift from the jitter is
        // not counted in that time.
        Destroy(gameObject, audioClip.length);
    }
}
