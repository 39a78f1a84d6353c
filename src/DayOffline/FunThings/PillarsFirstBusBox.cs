/*
 * On its first collision with a Bus, turns off the bus portal if it is running and sets the sound
 * event's End parameter. It then pushes every box of this type in the scene outward.
 */
using UnityEngine;
using FMODUnity;

public class PillarsFirstBusBox : MonoBehaviour {

    public BusPortal busPortal;
    public StudioEventEmitter targetEvent;

    private bool isDone;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnCollisionEnter(Collision collision) {
        if (!isDone && collision.gameObject.GetComponent<Bus>() != null) {
            isDone = true;

            if (busPortal.IsWorking()) {
                busPortal.ToggleIsWorking(false);
                targetEvent.SetParameter("End", 1f);
            }

            PillarsFirstBusBox[] pillarBuses = FindObjectsOfType<PillarsFirstBusBox>();

            // Each box, this one included, gets mass 25 and a 20000 explosion force centred two
            // units right of this box, with radius 6. Boxes beyond that radius get no force.
            foreach (PillarsFirstBusBox pillarBus in pillarBuses) {
                pillarBus.GetComponent<Rigidbody>().mass = 25f;
                pillarBus.GetComponent<Rigidbody>().AddExplosionForce(20000, transform.position + 2f*Vector3.right, 6f, 1f);
            }
        }
    }
}
