using System;
using UnityEngine;

/// <summary>
/// Hanging frame that swings from a force applied below its pivot on tap, release or a hard hit
/// from an item.
/// </summary>
public class RoomFrame : RoomClass
{
    // Attached to frame
    private Rigidbody frameRigidbody;
    // Offsets the force position so that it's positioned towards the bottom
    public Vector3 forceOffset;
    private Vector3 forcePosition;

    public AudioSource frameAudioSource;

    protected override void Awake()
    {
        base.Awake();

        // Setup rigidbody
        frameRigidbody = gameObject.GetComponent<Rigidbody>();
        // Force point is captured once in Awake; moving the frame later leaves it at the starting
        // position.
        forcePosition = transform.position - forceOffset;

        roomMaterial = gameObject.GetComponentInChildren<MeshRenderer>().material;

        roomMaterial.globalIlluminationFlags = MaterialGlobalIlluminationFlags.None;
        roomMaterial.EnableKeyword("_EMISSION");
    }
    
    public override void ActivateObject(bool clicked)
    {
        if (clicked)
        {
            ActivateFlash(false);
        }
        
        // If the input pressure isn't 1, add force
        if (inputSystem.primaryInputPressure != 1)
        {
            float pressure = inputSystem.MyInputPressure(1f, 1f, 4);
            
            frameRigidbody.AddForceAtPosition(Vector3.right * 5f * pressure, forcePosition);
        }
        // If it's 1, more random
        else
        {
            frameRigidbody.AddForceAtPosition(Vector3.right * UnityEngine.Random.Range(5, 20), forcePosition);
        }
    }

    public override void HoldRoomObject()
    {
        prevRoomInputPos = RoomInputPos();
    }

    public override void HoldingRoomObject()
    {
        // Constantly check if the frame is being dragged, and if it is, just activate it
        Vector3 roomInputPos = RoomInputPos();

        // Moving more than 0.1 units counts as a drag, which releases the grab; release then
        // pushes the frame.
        if (Vector3.Distance(roomInputPos, prevRoomInputPos) > 0.1f)
        {
            inputSystem.InputForceReleaseRoom();
        }

    }

    public override void ReleaseRoomObject()
    {
        ActivateObject(true);
    }
    
    private void PlayImpactSound()
    {
        if (!frameAudioSource.isPlaying)
        {
            frameAudioSource.Play();
        }
    }

    private void OnCollisionEnter(Collision other)
    {
        // Play impact sound
        if (other.relativeVelocity.magnitude > 0.2f)
        {
            PlayImpactSound();
        }
        
        // If the frame has been punched by an item, tease
        if (other.collider.CompareTag("Item"))
        {
            // Only item hits above 2 units/s tease the dog; lighter hits may still play the sound
            // above.
            if (other.relativeVelocity.magnitude > 2)
            {
                if (!dogMovement.hasActivity && !dogMovement.hasRoomActivity)
                {
                    // The dog only laughs when the angle check fails, and never while busy with
                    // another activity.
                    bool checkAngle = dogMovement.CheckAngle(transform.position, 90);
        
                    if (!checkAngle)
                    {
                        dogMovement.StopMoving();
                        dogMovement.ResetDog();
                        dogAnimation.ReactionLaughRandom();
                    }
                }

                // The frame itself will be activated
                ActivateObject(false);
            }   
        }
    }
    
}
