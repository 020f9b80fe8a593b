/*
 * A plant pot that hops when clicked or struck and is returned to spawnPosition when it ends up
 * wrong. Activation and item hits set checkSleeping; once the rigidbody sleeps, Update schedules a
 * 5-second Respawn if the pot rests tilted. Touching the floor resets it at once. Entering the
 * window trigger freezes the pot as kinematic, may make an excited or very happy dog laugh, and
 * schedules a 10-second Respawn that restores its pose and physics.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoomPot : RoomClass
{
    private Rigidbody potRigidbody;
    public Vector3 spawnPosition;
    public Vector3 forceOffset;

    public bool checkSleeping;

    public AudioSource potAudioSource;
    
    public Collider closedWindowCollider;
    public Collider openWindowCollider;

    protected override void Awake()
    {
        base.Awake();
        potRigidbody = gameObject.GetComponent<Rigidbody>();
        // The pot never collides with the open-window collider; PotDisableCollider later does the
        // same for the closed-window one.
        Physics.IgnoreCollision(roomCollider, openWindowCollider);
        
        roomMaterial = gameObject.GetComponentInChildren<MeshRenderer>().material;
        roomMaterial.EnableKeyword("_EMISSION");
    }

    void Update()
    {
        // Orientation check for pot
        if (checkSleeping)
        {
            if (potRigidbody.IsSleeping())
            {
                // Cleared before the test, so the orientation is checked once per settle and not
                // on every frame the body sleeps.
                checkSleeping = false;
                float up = Vector3.Dot(transform.up, Vector3.up);
                
                // A tilt of more than about 2.5 degrees counts as not upright and schedules a respawn
                // in 5 seconds.
                if (up < 0.999f)
                {
                    // Restarting by name lets a new check replace any pending respawn, including a
                    // 10-second one started by the window.
                    StopCoroutine("Respawn");
                    StartCoroutine("Respawn", 5f);
                }
            }
        }
    }

    public override void ActivateObject(bool clicked)
    {
        if (clicked)
        {
            ActivateFlash(false);
        }
        
        if (inputSystem.primaryInputPressure != 1)
        {
            float pressure = inputSystem.MyInputPressure(1f, 1f, 2);
            
            // A press with a pressure other than exactly 1 scales a 7-unit upward force. A
            // pressure of exactly 1 uses a random force from 8 to 14 instead.
            potRigidbody.AddForce(Vector3.up * 7f * pressure);
        }
        else
        {
            potRigidbody.AddForce(Vector3.up * UnityEngine.Random.Range(8f, 14f));
        }
        
        checkSleeping = true;
        
        // Sound
        PlayImpactSound();
    }

    private void PlayImpactSound()
    {
        if (!potAudioSource.isPlaying)
        {
            potAudioSource.pitch = 1;
            potAudioSource.pitch += UnityEngine.Random.Range(-0.05f, 0.05f);
            potAudioSource.Play();
        }
    }

    public override void PotDisableCollider()
    {
        Physics.IgnoreCollision(roomCollider, closedWindowCollider);
    }

    private void OnCollisionEnter(Collision other)
    {
        if (other.collider.CompareTag("Floor"))
        {
            // If the pot falls of the table
            checkSleeping = false;

            // Hitting the floor skips the settle check and puts the pot back upright at once.
            transform.position = spawnPosition;
            transform.rotation = Quaternion.identity;
        }
        else if (other.collider.CompareTag("Item"))
        {
            // Sound
            if (other.relativeVelocity.magnitude > 1)
            {
                PlayImpactSound();
            }
            
            // Checking for a bad ending where it can end up sideways
            checkSleeping = true;
        }
    }
    
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Window")
        {
            checkSleeping = false;
            
            // Excited dog only!
            if (EmotionClass.currentEmotionType == EmotionClass.emotion.excited ||
                EmotionClass.currentEmotionType == EmotionClass.emotion.veryHappy)
            {
                // The dog reacts only when input is ready and none of these activity, mood or
                // movement flags is set. Then the pot leaves the look-at lists, and if CheckAngle
                // toward the storm aim returns false, the dog stops, resets and laughs.
                if (inputSystem.dogInputReady && !dogMovement.hasActivity && !dogMovement.hasRoomActivity &&
                    !dogMovement.hasEmotionChange && !dogMovement.isVerySad && !dogMovement.isScared &&
                    !dogMovement.isHurt && !dogMovement.isGoingToBed && !dogMovement.isJumpingOutWindow &&
                    !dogMovement.hasStick)
                {
                    RemoveFromLookAtList();

                    bool checkAngle = dogMovement.CheckAngle(gameSystem.thunderStormAim.position, 90);
        
                    if (!checkAngle)
                    {
                        dogMovement.StopMoving();
                        dogMovement.ResetDog();
                        dogAnimation.ReactionLaughRandom();
                    }
                }
            }

            //Respawn the pot
            potRigidbody.isKinematic = true;
            // Started by name, so that the string stop halts a pending respawn.
            StopCoroutine("Respawn");
            StartCoroutine("Respawn", 10f);
        }
    }

    private IEnumerator Respawn(float sec)
    {
        yield return new WaitForSeconds(sec);

        // Respawn pot
        transform.position = spawnPosition;
        transform.rotation = Quaternion.identity;
        // Kinematic is switched off last, so the pot only starts falling again from its restored
        // pose.
        potRigidbody.isKinematic = false;
    }

}
