/*
 * A pull cord that switches the lamp. While held, the cord is driven toward the pointer by setting
 * its velocity. Once it strays more than 0.6 units from the lamp, Update toggles the lamp, forces
 * the input to release and plays a sound. A click also toggles the lamp and knocks the cord
 * downward with a random sideways push.
 */
using System;
using UnityEngine;

public class RoomLampToggle : RoomClass
{
    // On toggle
    private Rigidbody lampToggleRigidbody;
    public Collider lampToggleCollider;
    
    public GameObject lamp;
    private RoomClass lampClass;
    public Collider lampCollider;
    
    // Releasing this object if the toggle is too far away from the lamp
    private bool isHolding;

    // Sound
    public AudioSource lampToggleAudioSource;

    // Start is called before the first frame update
    void Start()
    {
        // On toggle
        lampToggleRigidbody = gameObject.GetComponent<Rigidbody>();

        lampClass = lamp.GetComponent<RoomClass>();

        // Collisions between the cord's collider and the lamp's collider are ignored; only this
        // pair is affected.
        Physics.IgnoreCollision(lampToggleCollider, lampCollider);

        roomMaterial = gameObject.GetComponentInChildren<MeshRenderer>().material;
        roomMaterial.EnableKeyword("_EMISSION");
    }

    private void Update()
    {
        if (isHolding)
        {
            float dist = Vector3.Distance(gameObject.transform.position, lamp.transform.position);

            // If too far away from lamp
            if (dist > 0.6f)
            {
                // Activate the lamp
                lampClass.ActivateObject(false);

                // Release input
                inputSystem.InputForceReleaseRoom();

                PlayToggleSound();
                
                // Clearing isHolding means one pull toggles the lamp only once, even if the cord
                // stays far away on later frames.
                isHolding = false;
            }
        }
    }

    public override void ActivateObject(bool clicked)
    {
        if (clicked)
        {
            ActivateFlash(false);
        }

        // Activate the lamp object
        lampClass.ActivateObject(false);

        lampToggleRigidbody.AddForce(UnityEngine.Random.Range(-5f, 5f), -10f, UnityEngine.Random.Range(-5f, 5f));

        PlayToggleSound();
    }

    public override void HoldRoomObject()
    {
        isHolding = true;
    }

    public override void HoldingRoomObject()
    {
        Vector3 roomInputPos = RoomInputPos();
        
        Vector3 forceDirection = roomInputPos - lampToggleRigidbody.position;

        // Velocity is the offset to the pointer times 15. A 0.1-unit gap moves the cord at 1.5
        // units per second, and the speed drops as the cord closes in.
        lampToggleRigidbody.velocity = forceDirection * 15f;
    }

    public override void ReleaseRoomObject()
    {
        isHolding = false;
    }

    private void PlayToggleSound()
    {
        if (!lampToggleAudioSource.isPlaying)
        {
            lampToggleAudioSource.Play();
        }
    }
}
