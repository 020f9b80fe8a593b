/*
 * Swaps one of two clips into a single AudioSource by name and plays it, so a new call cuts off
 * the previous clip; other names do nothing.
 */
using UnityEngine;

public class PlaySoundScript : MonoBehaviour
{
    public AudioSource audioSource;
    public AudioClip audioClip01;
    public AudioClip audioClip02;

    public void PlaySound(string clip)
    {
        switch (clip)
        {
            case "Clip01":
                audioSource.clip = audioClip01;
                audioSource.Play();
                break;
            case "Clip02":
                audioSource.clip = audioClip02;
                audioSource.Play();
                break;
            default:
                break;
        }
    }
}
