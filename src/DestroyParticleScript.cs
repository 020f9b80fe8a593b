/*
 * Destroys its object once the particle system's duration has passed, counted from Start.
 */
using UnityEngine;

public class DestroyParticleScript : MonoBehaviour
{
    private ParticleSystem thisParticleSystem;

    private void Awake()
    {
        thisParticleSystem = gameObject.GetComponent<ParticleSystem>();
    }

    void Start()
    {
        Destroy(gameObject, thisParticleSystem.duration);
    }
}
