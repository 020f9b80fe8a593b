/*
 * Reacts to touches on a socket: a click flashes it and may make the dog stop and refuse. Hints
 * pulse its emission white and play the hint sound until StopHint clears them. PlaySoundEffect
 * plays its sound only when that sound is not already playing.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Socket: touching it makes a free dog refuse if it is already looking toward the camera within
/// 90 degrees.
/// </summary>
public class RoomSocket : RoomClass
{
    public AudioSource socketAudioSource;
    public SkinnedMeshRenderer socketMeshRenderer;

    private void Start()
    {
        // Emission is enabled on the first child skinned renderer's material, which every hint
        // change writes to.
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

        if (inputSystem.dogInputReady == true && dogMovement.hasActivity == false
          && dogMovement.isScared == false && dogMovement.isVerySad == false && dogMovement.isHurt == false
        && dogMovement.isGoingToBed == false && dogMovement.isJumpingOutWindow == false && dogMovement.hasStick == false)
        {
            bool lookingAway = dogMovement.CheckAngle(Camera.main.transform.position, 90);
            if (lookingAway == false)
            {
                dogMovement.ResetDog();
                dogMovement.StopMoving();
                dogAnimation.ReactionRefuse();
            }
        }
    }

    public override void PlaySoundEffect()
    {
        // A sound that is already playing is not restarted, so repeated calls do not cut it off.
        if (socketAudioSource.isPlaying == false)
        {
            socketAudioSource.Play();
        }
    }

    public override void PlayHint(bool flash)
    {
        if (flash == true)
        {
            StartCoroutine("HintFlash");
            soundSystem.PlayHintSound();
        }
    }

    /// <summary>
    /// Clears emission and stops the hint coroutine by name, which works because PlayHint also
    /// starts it by name.
    /// </summary>
    public override void StopHint()
    {
        roomMaterial.SetColor("_EmissionColor", Color.black);
        StopCoroutine("HintFlash");
    }

    IEnumerator HintFlash()
    {
        hintTimer = 0f;
        // Pulses white emission from 0 to half of hintLoopDuration and back, then sets it to black
        // one frame after hintDuration ends.
        while (hintTimer - hintDuration < 0)
        {
            float emission = Mathf.PingPong(hintTimer, hintLoopDuration * 0.5f);
            Color finalColor = Color.white * Mathf.LinearToGammaSpace(emission);

            roomMaterial.SetColor("_EmissionColor", finalColor);

            hintTimer += Time.deltaTime;
            yield return null;
        }

        yield return null;

        roomMaterial.SetColor("_EmissionColor", Color.black);
    }
}
