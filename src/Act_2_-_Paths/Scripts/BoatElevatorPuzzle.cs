/*
 * Runs a one-time elevator sequence when any switch fires. The back door rises one unit over about
 * a second. The elevator then slides by finalPositionOffset over about ten seconds while the boat
 * is pinned to its target, and finally both front doors drop.
 */
using UnityEngine;
using System.Collections;

public class BoatElevatorPuzzle : Switchable
{
	public Transform swampBoat;
	public Transform elevator;

	public Transform elevatorDoorBack;
	public Transform elevatorDoorFront;
	public Transform elevatorDoorFront2;

	public Transform swampBoatTarget;
	public Vector3 finalPositionOffset;

	private bool isDone;

	public override void OnSwitch (Switch newSwitch)
	{
		// isDone turns later switch events into no-ops, so the sequence cannot restart partway
		// through.
		if (!isDone) {
			isDone = true;
			StartCoroutine (StartElevator ());
		}
	}

	private IEnumerator StartElevator ()
	{
		Vector3 startPos = elevatorDoorBack.position;
		for (float i = 0.0f; i < 1.0f; i += Time.deltaTime) {
			elevatorDoorBack.position = Vector3.Lerp (startPos, startPos + Vector3.up, i);
			yield return null;
		}
		// Each loop stops just short of 1, so the end position is set outright to land exactly on
		// it.
		elevatorDoorBack.position = Vector3.Lerp (startPos, startPos + Vector3.up, 1.0f);

		startPos = elevator.position;
		// The step is 0.1 per second, so with i running from 0 to 1 the ride takes about ten
		// seconds.
		for (float i = 0.0f; i < 1.0f; i += 0.1f * Time.deltaTime) {
			elevator.position = Vector3.Lerp (startPos, startPos + finalPositionOffset, i);
			// This is set every frame, so the boat keeps following swampBoatTarget throughout the
			// ride.
			swampBoat.position = swampBoatTarget.position;
			yield return null;
		}
		elevator.position = Vector3.Lerp (startPos, startPos + finalPositionOffset, 1.0f);
		swampBoat.position = swampBoatTarget.position;

		startPos = elevatorDoorFront.position;
		Vector3 startPos2 = elevatorDoorFront2.position;
		for (float i = 0.0f; i < 1.0f; i += Time.deltaTime) {
			elevatorDoorFront.position = Vector3.Lerp (startPos, startPos + Vector3.down, i);
			elevatorDoorFront2.position = Vector3.Lerp (startPos2, startPos2 + Vector3.down, i);
			yield return null;
		}
		elevatorDoorFront.position = Vector3.Lerp (startPos, startPos + Vector3.down, 1.0f);
		elevatorDoorFront2.position = Vector3.Lerp (startPos2, startPos2 + 1.2f * Vector3.down, 1.0f);
	}
}
