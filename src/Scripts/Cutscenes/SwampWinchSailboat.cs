/*
 * Links a winch to a floating box and to one stop of a sailboat route. When winch progress goes
 * above 0.9, the box floats higher with a larger collider and the stop gets its needed rotation.
 * When progress drops below 0.9, the box sinks, the collider shrinks and the stop's rotation is
 * set to -1. Each transition plays the same sound.
 */
using UnityEngine;
using FMODUnity;

public class SwampWinchSailboat : MonoBehaviour
{
	public SnapOnWinch snapOnWinch;
	public FloatingObject floatingBox;
	public SwampBoatSailboat swampBoatSailboat;
	public int sailboatStopIndex;
	public int sailboatStopNeededRotation;

	[EventRef]
	public string soundClip = "event:/Inked/Act 2/Swamp/Box/Box emerge from water";

	/// <summary>
	/// Starts true, so if the winch reads below 0.9 on the first Update, the closed state is
	/// applied at once, sound included.
	/// </summary>
	private bool isOpen = true;

	void Update()
	{
		// The threshold is strict on both sides, so a reading of exactly 0.9 changes nothing.
		if (!isOpen && snapOnWinch.WinchProgress() > 0.9f)
		{
			isOpen = true;

			floatingBox.floatingOffsetY = -0.2f;
			floatingBox.GetComponent<BoxCollider>().size = 1.5f * Vector3.one;

			RuntimeManager.PlayOneShot(soundClip, floatingBox.transform.position);

			swampBoatSailboat.sailboatStops[sailboatStopIndex].neededRotation = sailboatStopNeededRotation;
		}
		else if (isOpen && snapOnWinch.WinchProgress() < 0.9f)
		{
			isOpen = false;

			floatingBox.floatingOffsetY = -2f;
			floatingBox.GetComponent<BoxCollider>().size = 0.5f * Vector3.one;

			RuntimeManager.PlayOneShot(soundClip, floatingBox.transform.position);

			swampBoatSailboat.sailboatStops[sailboatStopIndex].neededRotation = -1;
		}
	}

}
