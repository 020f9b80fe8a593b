/*
 * A wall switch that turns the lamp's robot mode on and off, with matching sounds. A press takes
 * effect on release, and an item hitting the switch activates it too. Dragging more than 0.1 units
 * from where the hold began forces the input to release. Nothing happens while the dog is going to
 * bed.
 */
using UnityEngine;

public class RoomLightSwitch : RoomClass
{
    // Attached to light switch
    private Animator lightSwitchAnimator;
    // Lamp in the room
    private GameObject roomLamp;
    private RoomClass lampClass;

    private Vector3 oldMousePos;

    public bool robotOn;

    // Sound
    public AudioSource lightSwitchAudioSource;
    public AudioClip robotOnClip;
    public AudioClip robotOffClip;

    protected override void Awake()
    {
        base.Awake();

        lightSwitchAnimator = gameObject.GetComponent<Animator>();

        roomMaterial = gameObject.GetComponentInChildren<MeshRenderer>().material;
        roomMaterial.EnableKeyword("_EMISSION");

        // Found by object name, so a scene object named exactly Lamp must exist when Awake runs.
        roomLamp = GameObject.Find("Lamp");
        lampClass = roomLamp.GetComponent<RoomClass>();
    }

    public override void ActivateObject(bool clicked)
    {
        if (!dogMovement.isGoingToBed)
        {
            if (clicked)
            {
                ActivateFlash(false);
            }

            // The press animation is triggered only when the current state is not tagged Button,
            // so repeated presses do not queue extra triggers.
            if (!lightSwitchAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Button"))
            {
                lightSwitchAnimator.SetTrigger("ButtonPress");
            }
            
            // Robot button on/off on lamp 
            if (!robotOn)
            {
                robotOn = true;
                // Both branches call RobotButton, and each call flips the lamp's mode; robotOn
                // records the direction so the right clip is chosen.
                lampClass.RobotButton();

                lightSwitchAudioSource.clip = robotOnClip;
                lightSwitchAudioSource.Play();
            }
            else
            {
                robotOn = false;
                lampClass.RobotButton();

                lightSwitchAudioSource.clip = robotOffClip;
                lightSwitchAudioSource.Play();
            }
        }
    }

    public override void HoldRoomObject()
    {
        prevRoomInputPos = RoomInputPos();
    }

    public override void HoldingRoomObject()
    {
        // Detect dragging
        Vector3 roomInputPos = RoomInputPos();

        // Cancel the mouse down effect if the mouse is being dragged
        if (Vector3.Distance(roomInputPos, prevRoomInputPos) > 0.1f)
        {
            // prevRoomInputPos is set only when the hold begins, so the 0.1-unit distance is
            // measured from that point rather than from the previous frame.
            inputSystem.InputForceReleaseRoom();
        }
    }

    public override void ReleaseRoomObject()
    {
        ActivateObject(true);
    }

    private void OnCollisionEnter(Collision other)
    {
        if (other.collider.CompareTag("Item"))
        {
            ActivateObject(false);
        }
    }
}
