/*
 * Broadcasts storm and calm states to each CloudScript found at Start on this object and its
 * children, so clouds added later are not reached.
 */
using UnityEngine;

public class CloudSystemScript : MonoBehaviour
{
    public CloudScript[] cloudScripts;

    void Start()
    {
        cloudScripts = gameObject.GetComponentsInChildren<CloudScript>();
    }

    void Update()
    {
    }

    public void StormClouds()
    {
        foreach (CloudScript cloudScript in cloudScripts)
        {
            cloudScript.StormCloud();
        }
    }

    public void NormalClouds()
    {
        foreach (CloudScript cloudScript in cloudScripts)
        {
            cloudScript.NormalCloud();
        }
    }
}
