/*
 * Spins the object about its local forward axis at speed degrees per second.
 */
using UnityEngine;

public class MillScript : MonoBehaviour
{
    public float speed;

    void Update()
    {
        // Mill spin
        transform.Rotate(Vector3.forward * speed * Time.deltaTime);
    }
}
