/*
 * A switchable whose switch sets its rigidbody free, blows it away from a point left of and two
 * units above it, and raises the linked door's snap distance from 0 to 2.
 */
using UnityEngine;

public class DesertScaffoldBird : Switchable
{
    public SnapOnDoor snapOnDoor;
    public float blowForce = 10000f;
    
    private void Start()
    {
        snapOnDoor.snapDistance = 0f;
    }

    public override void OnSwitch(Switch newSwitch)
    {
        GetComponent<Rigidbody>().isKinematic = false;
        GetComponent<Rigidbody>().AddExplosionForce(blowForce, transform.position + Vector3.left + 2f * Vector3.up, 5f);
        snapOnDoor.snapDistance = 2f;
    }
}
