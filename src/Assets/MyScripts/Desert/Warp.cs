/*
 * Teleports Samuel when he enters the trigger, with a two-second cooldown between uses. The
 * coroutine takes away his control, plays the particles and warp sound, and pulls him toward the
 * warp's centre for 1.5 s. It then moves him to the offset point and gives control back.
 * Afterwards it plays the travel sound, triggers an optional voice line after a second, and
 * replays the particles at the destination a second later.
 */
using System.Collections;
using FMODUnity;
using UnityEngine;

public class Warp : MonoBehaviour
{
    [EventRef] public string soundClipWarp = "event:/Inked/Act 3/Static/Static level hop";
    [EventRef] public string soundClipTravel = "event:/Inked/Act 3/Static/Static level travel";
	public Vector3 teleportPosition;
	public SicknessEvent voiceline;
	float lastEnterTime;

	void OnTriggerEnter(Collider other)
	{
		// Entries less than 2 s after the last warp are ignored, for Samuel and any other
		// collider.
		if (Time.time - lastEnterTime < 2)
			return;

		if (other.gameObject.Equals(Samuel.samuel))
		{
			lastEnterTime = Time.time;
			StartCoroutine(WarpSam());
		}
	}

	IEnumerator WarpSam()
	{
		RuntimeManager.PlayOneShot(soundClipWarp, transform.position);

		Samuel.samuelController.CanControl(false);
		GetComponentInChildren<ParticleSystem>().Play();
		for (float i = 0; i < 1.5f; i += Time.deltaTime)
		{
			Vector3 targetPosition = transform.position;
			// His own height is kept, so the pull is horizontal only, at one unit per second.
			targetPosition.y = Samuel.samuelTran.position.y;
			Samuel.samuelTran.position = Vector3.MoveTowards(Samuel.samuelTran.position, targetPosition, Time.deltaTime);
			yield return null;
		}

		Samuel.samuelTran.position = transform.position + teleportPosition;
		Samuel.samuelController.CanControl(true);

		RuntimeManager.PlayOneShot(soundClipTravel, transform.position);

		yield return new WaitForSeconds(1);

		if (voiceline != null)
			voiceline.OnSwitch(null);

		yield return new WaitForSeconds(1);

		GetComponentInChildren<ParticleSystem>().transform.position = transform.position + teleportPosition;
		GetComponentInChildren<ParticleSystem>().Play();
	}
}
