using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pendant lamp on a spring joint; toggles its point light, spins from drags, and can run sleepy or
/// robot modes.
/// </summary>
public class RoomLamp : RoomClass
{
    //Non-dynamic positions for the device, so lamp snaps into place
    public Vector3 ipadPosition;
    public Vector3 iphonePosition;

    //Attached to the gameobject that has the lamp
    private Rigidbody lampRigidbody;
    public Animator lampAnimator;
    private SpringJoint lampSpringJoint;

    //Emission
    public MeshRenderer lampMeshRenderer;
    public Material lampMaterial;

    //Light
    public Light lampPointLight;
    public Color lampDefaultColor;
    public float lampDefaultIntensity;
    public float lampDefaultRange;

    // Sound
    public AudioSource lampAudioSource;

    //Lamp states
    public bool isLit;
    public bool sleepyTime;
    public float manualTorqueForce;
    public float sleepyTorqueForce;
    private bool isFlickering;

    //Bot button activated
    public bool robotButton;
    public float robotTorqueForce;
    public float robotColorChange;
    public Color robotColorA = Color.red;
    public Color robotColorB = Color.blue;
    public float robotLampIntensity;
    
    // Used for visualising the lamp toggle cord
    public LineRenderer lampToggleCord;
    public Transform lampTogglePivot;
    public Transform lampRingPivot;

    void Start()
    {
        // The soft shadows are too expensive for low-end mobile, so use hard shadows instead
        if (DeviceSystem.DS.qualitySetting == 3)
        {
            lampPointLight.renderMode = LightRenderMode.ForcePixel;
        }
        else
        {
            lampPointLight.renderMode = LightRenderMode.ForceVertex;
        }
        
        //Lamp emission material
        roomMaterial = gameObject.GetComponentInChildren<MeshRenderer>().material;

        //Lamp RigidBody
        lampRigidbody = gameObject.GetComponent<Rigidbody>();

        //Lamp SpringJoint
        lampSpringJoint = gameObject.GetComponent<SpringJoint>();

        // Setup lamp differently on ipad/iphone
        SetupLamp(gameSystem.ipadDevice);

        lampToggleCord.SetVertexCount(2);

        // Turn the light off shortly after start
        StartCoroutine("StartLamp");
    }

    void Update()
    {
        // Lamp toggle
        lampToggleCord.SetPosition(0, lampTogglePivot.position);
        lampToggleCord.SetPosition(1, lampRingPivot.position);

        // Using the lamp as an alarm
        if (sleepyTime && isLit)
        {
            //Adding a constant sleepy rotation to the lamp
            if (!robotButton)
            {
                lampRigidbody.AddTorque(Vector3.up * sleepyTorqueForce * Time.deltaTime);
            }
        }

        // Physics and emission effects for the bot button
        if (robotButton)
        {
            //Constantly add a different velocity (torque) to spin the lamp 
            lampRigidbody.AddTorque(Vector3.up * robotTorqueForce * Time.deltaTime);

            //Swapping between red and blue lights for the botbutton
            float emission = Mathf.PingPong(Time.time, robotColorChange) / robotColorChange;

            lampPointLight.color = Color.Lerp(robotColorA, robotColorB, emission);
        }
    }

    public override void ActivateObject(bool clicked)
    {
        if (clicked)
        {
            // Tap hint is skipped while the hint state plays or the lamp spins at 1 rad/s or
            // faster.
            if (!lampAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Hint"))
            {
                // If not moving too fast.
                if (lampRigidbody.angularVelocity.magnitude < 1)
                {
                    lampAnimator.SetTrigger("LampHint");
                }
            }
        }
        
        //Toggle the lamp light when lamp is activated
        //Changes bool isLit
        if (isLit)
        {
            // Turning off while in robot mode first leaves robot mode, restoring default colour
            // and intensity.
            if (robotButton)
            {
                RobotButton();
            }

            lampPointLight.enabled = false;
            isLit = false;

            // Start the timer
            hintSystem.StartLampHintCheck();
        }
        else
        {
            lampPointLight.enabled = true;
            isLit = true;

            // Stop the timer
            hintSystem.StopLampHintCheck();
        }
    }

    public override void HoldRoomObject()
    {
        // Grabbing stops any spin so the drag starts from rest.
        lampRigidbody.angularVelocity = Vector3.zero;

        prevRoomInputPos = RoomInputPos();
    }

    public override void HoldingRoomObject()
    {
        Vector3 roomInputPos = RoomInputPos();

        //Add force to the lamp based on the positions of the pointer/finger
        float dif = prevRoomInputPos.x - roomInputPos.x;
        float newPressure = inputSystem.MyInputPressure(1f, 1f, 3);

        lampRigidbody.AddTorque(Vector3.up * dif * manualTorqueForce * newPressure * Time.deltaTime);

        prevRoomInputPos = roomInputPos;
    }

    public override void ReleaseRoomObject()
    {
    }

    /// <summary>
    /// Toggles robot mode; entering it also lights the lamp and stops the unlit hint timer.
    /// </summary>
    public override void RobotButton()
    {
        //If robotic button is activated
        if (!robotButton)
        {
            lampPointLight.intensity = robotLampIntensity;
            robotButton = true;

            //Bot button can pop the light back on if it's off.
            if (!isLit)
            {
                lampPointLight.enabled = true;
                isLit = true;

                hintSystem.StopLampHintCheck();
            }
        }
        else
        {
            //Deactivate bot button
            lampPointLight.color = lampDefaultColor;
            lampPointLight.intensity = lampDefaultIntensity;
            robotButton = false;
        }
    }

    // Lamp alarm
    public override void SleepyTime()
    {
        if (!sleepyTime)
        {
            sleepyTime = true;
        }
        else
        {
            sleepyTime = false;
        }
    }

    // Manipulating lamp intensity with the sun
    public override void SetLampIntensity(float intensity, float range)
    {
        lampDefaultIntensity = intensity;
        lampDefaultRange = range;
        
        if (Mathf.Abs(lampPointLight.intensity - lampDefaultIntensity) > 0.01f)
        {
            lampPointLight.intensity = Mathf.Lerp(lampPointLight.intensity, lampDefaultIntensity, 0.05f);
        }
        else
        {
            lampPointLight.intensity = lampDefaultIntensity;
        }
        
        if (Mathf.Abs(lampPointLight.range - lampDefaultRange) > 0.01f)
        {
            lampPointLight.range = Mathf.Lerp(lampPointLight.range, lampDefaultRange, 0.2f);
        }
        else
        {
            lampPointLight.range = lampDefaultRange;
        }
    }

    public override void PlayHint(bool flash)
    {
        if (!robotButton)
        {
            if (inputSystem.grabbedRoomRigidbody != lampRigidbody)
            {
                if (!lampAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Hint"))
                {
                    lampAnimator.SetTrigger("LampHint");
                }
            }
        }
    }
    public override void StopHint()
    {
        lampMaterial.SetColor("_EmissionColor", Color.black);
        StopCoroutine("HintFlash");
    }
    
    /// <summary>
    /// One second of grey pulses with period 0.5; cut short by StopHint.
    /// </summary>
    IEnumerator HintFlash()
    {
        hintTimer = 0;

        while (hintTimer - 1 < 0)
        {
            float emission = Mathf.PingPong(hintTimer, 0.25f);
            Color finalColor = Color.grey * Mathf.LinearToGammaSpace(emission);
            roomMaterial.SetColor("_EmissionColor", finalColor);

            hintTimer += Time.deltaTime;

            yield return null;
        }

        yield return null;

        roomMaterial.SetColor("_EmissionColor", Color.black);
    }
    
    public override void LightFlicker()
    {
        // No flicker when unlit, in robot mode or mid-flicker, so overlapping flickers never
        // occur.
        if (isLit)
        {
            if (!robotButton)
            {
                if (!isFlickering)
                {
                    StartCoroutine("LightFlickering");
                }
            }
        }
    }

    /// <summary>
    /// Off 0.1s, on 0.2s, off 0.1s, on, then a 1s lockout before another flicker. A lamp switched
    /// off meanwhile is not lit again.
    /// </summary>
    private IEnumerator LightFlickering()
    {
        isFlickering = true;
        lampPointLight.enabled = false;

        yield return new WaitForSeconds(0.1f);

        lampPointLight.enabled = isLit;

        yield return new WaitForSeconds(0.2f);

        lampPointLight.enabled = false;

        yield return new WaitForSeconds(0.1f);

        lampPointLight.enabled = isLit;

        yield return new WaitForSeconds(1f);

        isFlickering = false;

    }

    public override void SetupLamp(bool ipad)
    {
        if (ipad)
        {
            lampSpringJoint.connectedAnchor = ipadPosition;
            transform.position = ipadPosition;
        }
        else
        {
            lampSpringJoint.connectedAnchor = iphonePosition;
            transform.position = iphonePosition;
        }
    }

    /// <summary>
    /// Starts lit and switches off after 0.1 seconds.
    /// </summary>
    private IEnumerator StartLamp()
    {
        yield return new WaitForSeconds(0.1f);
        lampPointLight.enabled = false;
        isLit = false;
    }
    
    private void OnCollisionEnter(Collision other)
    {
        if (other.collider.CompareTag("Item"))
        {
            // Only item hits above 3 units/s flicker the light.
            if (other.relativeVelocity.magnitude > 3)
            {
                if (isLit)
                {
                    LightFlicker();

                    // Flicker sound
                    lampAudioSource.Play();
                }
            }
        }
    }
}
