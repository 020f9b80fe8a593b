/*
 * Simulates three physics balloons tied to one anchor, with a LineRenderer string from the anchor
 * to each balloon that is refreshed every frame. A click, a hint and any collision with an
 * Item-tagged collider all push the balloons with random forces and play a sound. Only a click
 * also flashes the balloon materials. Holding input on the balloons ends the hold once the input
 * drifts more than 0.1 units from where it began.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoomBalloons : RoomClass 
{
    public Rigidbody balloonLeftRigidbody;
    public Rigidbody balloonMiddleRigidbody;
    public Rigidbody balloonRightRigidbody;

    public Collider balloonLeftCollider;
    public Collider balloonMiddleCollider;
    public Collider balloonRightCollider;

    public Collider ignoreColliderA;
    public Collider ignoreColliderB;

    public Transform balloonStrings;

    public LineRenderer ballonLeftString;
    public LineRenderer ballonMiddleString;
    public LineRenderer ballonRightString;

    public AudioSource balloonAudioSource;

    public float force;

    public MeshRenderer[] balloonMeshRenderers;
    public Material[] balloonMaterials;

    protected override void Awake() 
    {
        base.Awake();
        Physics.IgnoreCollision(roomCollider, ignoreColliderA);
        Physics.IgnoreCollision(roomCollider, ignoreColliderB);
        // Each string is a two-point line: point 0 is the anchor, set in Start, and point 1
        // follows its balloon in Update.
        ballonLeftString.SetVertexCount(2);
        ballonMiddleString.SetVertexCount(2);
        ballonRightString.SetVertexCount(2);
        // The first three child MeshRenderers are taken as the balloons, so the object needs at
        // least three. Reading .material gives each renderer its own material instance, so the
        // flash tints only these balloons.
        balloonMeshRenderers = gameObject.GetComponentsInChildren<MeshRenderer>();
        balloonMaterials = new Material[] {balloonMeshRenderers[0].material, balloonMeshRenderers[1].material, balloonMeshRenderers[2].material};

    }

    private void Start() 
    {
        ballonLeftString.SetPosition(0, balloonStrings.position);
        ballonMiddleString.SetPosition(0, balloonStrings.position);
        ballonRightString.SetPosition(0, balloonStrings.position);
    }

    private void Update() 
    {
        ballonLeftString.SetPosition(1, balloonLeftRigidbody.transform.position);
        ballonMiddleString.SetPosition(1, balloonMiddleRigidbody.transform.position);
        ballonRightString.SetPosition(1, balloonRightRigidbody.transform.position);
    }

    public override void ActivateObject(bool clicked) 
    {
        if (clicked)
        {
            ActivateFlash(false);
        }
        // Each axis of a push is drawn from [-force, force] and scaled by the pressure factor.
        // With force 2 and a factor of 3, a component can reach ±6.
        float balloonForce = inputSystem.MyInputPressure(1f, 1f, 4f);
        balloonLeftRigidbody.AddForce(new Vector3(Random.Range(-force, force), Random.Range(-force, force), Random.Range(-force, force)) * balloonForce);
        balloonMiddleRigidbody.AddForce(new Vector3(Random.Range(-force, force), Random.Range(-force, force), Random.Range(-force, force)) * balloonForce);
        balloonRightRigidbody.AddForce(new Vector3(Random.Range(-force, force), Random.Range(-force, force), Random.Range(-force, force)) * balloonForce);
        PlayImpactSound();
    }

    public override void HoldRoomObject()
    {
        prevRoomInputPos = RoomInputPos();
    }

    public override void HoldingRoomObject()
    {
        Vector3 currentPos = RoomInputPos();
        // The hold ends once the input moves more than 0.1 units from where it started.
        if (Vector3.Distance(currentPos, prevRoomInputPos) > 0.1f) 
        {
            inputSystem.InputForceReleaseRoom();
        }
    }

    public override void ReleaseRoomObject()
    {
        ActivateObject(true);   
    }

    public override void PlayHint(bool flash)
    {
        ActivateObject(false);
    }

    public override void ActivateFlash(bool effect)
    {
        // isFlashing stops a second flash from starting while one runs; the coroutine clears it
        // when done.
        if (!isFlashing) 
        {
            isFlashing = true;
            StartCoroutine("BalloonActivationFlash");
        }
    }

    IEnumerator BalloonActivationFlash() 
    {
        float activateTimer = 0;
        // Runs for 0.3 seconds. PingPong with length 0.15 ramps emission 0→0.15→0 on top of the
        // 0.45 grey base, and that base is restored at the end.
        while (activateTimer - 0.3f < 0f) 
        {
            float emission = Mathf.PingPong(activateTimer, 0.15f);
            Color finalColor = activateColor * Mathf.LinearToGammaSpace(emission);
            foreach (Material material in balloonMaterials)
            {
                material.SetColor("_EmissionColor", finalColor + new Color(0.45f, 0.45f, 0.45f));
            }
            activateTimer += Time.deltaTime;
            yield return null;
        }
        yield return null;
        foreach (Material material in balloonMaterials)
        {
            material.SetColor("_EmissionColor", new Color(0.45f, 0.45f, 0.45f));
        }
        isFlashing = false;
    }

    private void PlayImpactSound()
    {
        // A sound that is already playing isn't restarted, so rapid pushes don't stack. Pitch is
        // 1.2, varied by up to 0.1 either way.
        if (!balloonAudioSource.isPlaying) 
        {
            balloonAudioSource.pitch = 1.2f;
            balloonAudioSource.pitch += Random.Range(-0.1f, 0.1f);
            balloonAudioSource.Play();
        }
    }

    private void OnCollisionEnter(Collision other) 
    {
        if (other.collider.CompareTag("Item")) 
        {
            ActivateObject(false);
        }
    }
}
