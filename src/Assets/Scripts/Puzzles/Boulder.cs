using UnityEngine;

/// <summary>
/// A boulder rolling down at Samuel (UphillPuzzle): it kills him when it hits him rolling, and thuds on anything else.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class Boulder : MonoBehaviour
{
	[FMODUnity.EventRef] public string hitClip = "event:/Inked/Act 1/Boulder/Boulder hit";

	void OnCollisionEnter(Collision collision)
	{
		if (collision.relativeVelocity.magnitude < 1f)
		{
			return;
		}

		if (collision.gameObject.Equals(Samuel.samuel))
		{
			Samuel.SamDie(SamuelDeathType.HardKick);
		}
		else
		{
			FMODUnity.RuntimeManager.PlayOneShot(hitClip, transform.position);
		}
	}
}
