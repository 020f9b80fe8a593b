/*
 * Moves a fake sausage through a drop cycle. DropSausage lets it fall with a random spin, and
 * entering a FunnelSausage trigger freezes it back at resetPosition. Only a manual drop then calls
 * FunnelReload on sausageMachineClass.
 */
using UnityEngine;

public class RoomSausageFake : MonoBehaviour
{
    public RoomClass sausageMachineClass;

    Rigidbody itemRigidbody;

    public Vector3 resetPosition;
    bool manualDrop;

    private void Awake()
    {
        itemRigidbody = gameObject.GetComponent<Rigidbody>();
    }

    public void DropSausage(bool manual)
    {
        if (manual == true)
        {
            // Passing false leaves an earlier manual flag set until the sausage reaches the
            // funnel.
            manualDrop = true;
        }
        itemRigidbody.isKinematic = false;
        itemRigidbody.useGravity = true;
        // Each axis gets a random torque between -100 and 100.
        itemRigidbody.AddTorque(Random.Range(-100f, 100f), Random.Range(-100f, 100f), Random.Range(-100f, 100f));
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "FunnelSausage")
        {
            itemRigidbody.isKinematic = true;
            itemRigidbody.useGravity = false;
            gameObject.transform.position = resetPosition;

            // The flag is cleared after one reload, so later automatic drops do not reload the
            // machine.
            if (manualDrop == true)
            {
                manualDrop = false;
                sausageMachineClass.FunnelReload();
            }
        }
    }


}
