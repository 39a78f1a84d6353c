/*
 * Each checkpoint checks every frame whether Samuel.samuelTran is inside its sphere or box. When
 * it is, that checkpoint becomes the shared lastCheckpoint, sets the respawn position to its
 * position plus respawnPosition, and saves locally. If no checkpoint has been reached yet, a
 * search one frame later picks the nearest one.
 */
using UnityEngine;
using System.Collections;

public class CheckPoint : MonoBehaviour 
{
	public CheckpointShape checkpointShape;
	public Vector3 respawnPosition = Vector3.zero;

	/// <summary>
	/// Built once in Start, so the box does not move if the checkpoint moves later. It is unused
	/// for the Sphere shape.
	/// </summary>
	private Bounds checkpointBounds;

	public float distance = 10f;

	public Vector3 dimensions = new Vector3 (10f, 2f, 10f);

	public static CheckPoint lastCheckpoint = null;

	void Start ()
	{
		StartCoroutine (CheckDistance ());

		if (checkpointShape == CheckpointShape.Box)
		{
			checkpointBounds = new Bounds (transform.position, dimensions);
		}

		StartCoroutine (FindNearestCheckpoint ());
	}

	private IEnumerator FindNearestCheckpoint()
	{
		yield return null;

		// Every checkpoint runs this, but only the first to run sees null and searches; the others
		// find it already set. A start value of 9999 means checkpoints farther than that are never
		// chosen.
		if (lastCheckpoint == null)
		{
			float minDistance = 9999;

			var cpoints = FindObjectsOfType<CheckPoint> ();

			foreach (var cp in cpoints)
			{
				if (Vector3.Distance (cp.transform.position, Samuel.samuelTran.position) < minDistance)
				{
					minDistance = Vector3.Distance (cp.transform.position, Samuel.samuelTran.position);

					lastCheckpoint = cp;
				}
			}

			if (lastCheckpoint != null)
			{
				Samuel.SetRespawnPosition (lastCheckpoint.transform.position + lastCheckpoint.respawnPosition);
				InkedSaveLoad.SaveLocal();
			}
		}
	}

	private IEnumerator CheckDistance()
	{
		yield return null;

		while (true)
		{
			// Skipping the current checkpoint avoids resetting and saving every frame while Samuel
			// stands inside it.
			if (lastCheckpoint != this)
			{
				if (CheckSphere() || CheckBox())
				{
					lastCheckpoint = this;
					Samuel.SetRespawnPosition (transform.position + respawnPosition);
				
					InkedSaveLoad.SaveLocal();
				}
			}
			yield return null;
		}
	}

	private bool CheckSphere()
	{
		if (checkpointShape == CheckpointShape.Sphere)
		{
			Vector3 samuelPos = Samuel.samuelTran.position;
			Vector3 checkpointPos = transform.position;

			if (Vector3.Distance (samuelPos, checkpointPos) < distance)
			{
				return true;
			}
		}

		return false;
	}

	private bool CheckBox()
	{
		if (checkpointShape == CheckpointShape.Box)
		{
			Vector3 samuelPos = Samuel.samuelTran.position;
			Vector3 checkpointPos = transform.position;

			if (checkpointBounds.Contains (samuelPos))
			{
				return true;
			}
		}

		return false;
	}
}
