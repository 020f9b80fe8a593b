/*
 * Activating this object does nothing, because both ActivateObject and Start have empty bodies.
 */
using UnityEngine;

public class RoomThunderstorm : RoomClass
{
    private void Start()
    {

    }

    public override void ActivateObject(bool clicked)
    {

    }
}
