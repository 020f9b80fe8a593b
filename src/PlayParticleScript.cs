/*
 * Plays one of two particle systems picked by the name passed in; any name other than the two
 * listed is ignored.
 */
using UnityEngine;

public class PlayParticleScript : MonoBehaviour
{
    public ParticleSystem particle01;
    public ParticleSystem particle02;

    public void PlayParticle(string particle)
    {
        switch (particle)
        {
            case "Particle01":
                particle01.Play();
                break;
            case "Particle02":
                particle02.Play();
                break;
            default:
                break;
        }
    }
}
