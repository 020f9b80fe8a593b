/*
 * Starts the bandaid interaction on the Player-tagged dog and plays the sound of the item
 * component on this object or a parent.
 */
using UnityEngine;

public class BandaidOnScript : MonoBehaviour
{
    private ItemClass bandaidClass;
    private DogAnimation dogAnimation;

    void Start()
    {
        bandaidClass = gameObject.GetComponentInParent<ItemClass>();
        dogAnimation = GameObject.FindGameObjectWithTag("Player").GetComponent<DogAnimation>();
    }

    public void BandaidOn()
    {
        dogAnimation.InteractionBandaid();
        bandaidClass.PlayItemSound();
    }

}
