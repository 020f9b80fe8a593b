/*
 * Moves a cloud leftward without end, wrapping it back to the right, and switches it between a
 * calm state with a random speed and a storm state that grows it and sets a fixed speed. Scale
 * changes ease toward their target in a coroutine.
 */
using System.Collections;
using UnityEngine;

public class CloudScript : MonoBehaviour
{
    public float defaultSpeed;
    public float randomSpeedRange;
    public float speed;

    public Vector3 originalScale;
    public float stormScale;
    public float stormSpeed;
    public bool storming;
    private Coroutine cloudChange;

    void Start()
    {
        // Captured here so NormalCloud can restore it however many storms have scaled the cloud.
        originalScale = transform.localScale;

        NewRandomSpeed();
    }

    void Update()
    {
        // Cloud move
        transform.Translate(Vector3.left * Time.deltaTime * speed);

        // Once world x passes −10 the cloud jumps to x 20, keeping y and z; a storming cloud keeps
        // stormSpeed across the wrap.
        if (transform.position.x < -10)
        {
            transform.position = new Vector3(20, transform.position.y, transform.position.z);
            if (!storming)
            {
                NewRandomSpeed();
            }
        }
    }

    private void NewRandomSpeed()
    {
        // With defaultSpeed 2 and randomSpeedRange 0.5 the speed falls between 1.5 and 2.5.
        speed = defaultSpeed + Random.Range(-randomSpeedRange, randomSpeedRange);
    }

    public void StormCloud()
    {
        storming = true;
        // Scales from the current size, so calling it twice grows the cloud by stormScale twice.
        // A resize still running is stopped first, so that only one pulls the scale.
        if (cloudChange != null) StopCoroutine(cloudChange);
        cloudChange = StartCoroutine(ChangeCloud(transform.localScale * stormScale, 1));
        speed = stormSpeed;
    }

    public void NormalCloud()
    {
        storming = false;
        if (cloudChange != null) StopCoroutine(cloudChange);
        cloudChange = StartCoroutine(ChangeCloud(originalScale, 1));
        NewRandomSpeed();
    }

    IEnumerator ChangeCloud(Vector3 targetScale, float color)
    {
        // Each frame closes a Time.deltaTime share of the remaining gap, so the change eases out;
        // only x is tested, and within 0.01 the scale snaps to the target.
        while (Mathf.Abs(transform.localScale.x - targetScale.x) > 0.01f)
        {
            transform.localScale = Vector3.Lerp(transform.localScale, targetScale, Time.deltaTime);
            yield return null;
        }

        transform.localScale = targetScale;

        yield return null;
    }
}
