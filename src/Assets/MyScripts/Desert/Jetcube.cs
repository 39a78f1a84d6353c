/*
 * Moves a rigidbody cube with constant accelerations that switch plates turn on and off. It is
 * kept inside a trigger box fixed at start. switchPlates, directions and sprinklers are read with
 * the same index, so the last two need at least as many entries as the plates.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class Jetcube : Switchable
{
	public Vector3 triggerPosition, triggerDimensions;
	public Switch[] switchPlates;
	public Vector3[] directions;
	public GameObject[] sprinklers;
    Bounds triggerBounds;
    Vector3 originalPosition;
	Rigidbody myRigidbody;
	bool[] isSwitched;

	void Start()
    {
		originalPosition = transform.position;
		// The box is built once from the starting position and does not follow the cube.
		triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
		myRigidbody = GetComponent<Rigidbody>();
		
		for (int i = 0; i < switchPlates.Length; i++)
			sprinklers[i].SetActive(false);

		isSwitched = new bool[switchPlates.Length];
    }

    void FixedUpdate()
    {
		if (!triggerBounds.Contains(transform.position))
			transform.position = originalPosition;

		for (int i = 0; i < switchPlates.Length; i++)
			if (isSwitched[i])
				myRigidbody.AddForce(directions[i], ForceMode.Acceleration);
    }

	public override void OnSwitch(Switch newSwitch)
	{
		for (int i = 0; i < switchPlates.Length; i++)
			if (newSwitch.Equals(switchPlates[i]))
			{
				// Each matching switch event flips its plate's state, so a second press stops that
				// push and hides the sprinkler.
				isSwitched[i] = !isSwitched[i];
				sprinklers[i].SetActive(isSwitched[i]);
			}
	}
}
