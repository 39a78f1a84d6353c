/*
 * Walks Buddy through the buffalo pen sequence as a chain of waits and moves in one coroutine. It
 * waits until burnableObject is fully burning, then walks Buddy through the first checkpoint
 * group. It holds him there until the buffalo has dropped below the second group and the bridge
 * has burned down. Then it walks him through the second group and holds him until buffaloPenPuzzle
 * reports done. Each group's child 0 is its start point and the remaining children are walked in
 * order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DesertBuddyBuffalo1 : MonoBehaviour
{
public BurnableObject burnableObject;
	public BuffaloBus buffaloBus;
	public RopeHeld bridgeScript;

	public Transform buddyCheckpoints1;
	public Transform buddyCheckpoints2;
	public BuffaloPenPuzzle buffaloPenPuzzle;

	void Start()
	{
		StartCoroutine(CheckTrigger());
	}

	private IEnumerator CheckTrigger()
	{
		yield return new WaitForSeconds(0.1f);

		// Sam burns buddy's path
		while (!burnableObject.IsAllBurning())
		{
			yield return null;
		}

		// Buddy moves through cleared way
		yield return new WaitForSeconds(5f);
		// Buddy is teleported to the start only if he is more than 1 unit away; otherwise he walks
		// from where he stands.
		if (Vector3.Distance(Buddy.buddyTran.position, buddyCheckpoints1.GetChild(0).position) > 1f)
		{
			Buddy.Teleport(buddyCheckpoints1.GetChild(0));
		}
		for (int i = 1; i < buddyCheckpoints1.childCount; i++)
		{
			// Yielding on the started coroutine makes each move finish before the next checkpoint
			// begins.
			yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints1.GetChild(i).position, 1f));
		}

		// Stops when the buffalo is destroyed or unassigned (Unity's bool check), or once it is 3
		// or more units below the second group's parent.
		while (buffaloBus && buddyCheckpoints2.position.y - buffaloBus.transform.position.y < 3f)
		{
			// Only X and Z are pinned to the last checkpoint; Buddy's own Y is kept, so vertical
			// motion still applies.
			Buddy.buddyTran.position = InkedUtils.Vector3XZ(buddyCheckpoints1.GetChild(buddyCheckpoints1.childCount - 1).position) + Buddy.buddyTran.position.y * Vector3.up;
			yield return null;
		}

		// Buddy waits for bridge to finish burning behind him
		while (!bridgeScript.IsBurnedDown())
		{
			Buddy.buddyTran.position = InkedUtils.Vector3XZ(buddyCheckpoints1.GetChild(buddyCheckpoints1.childCount - 1).position) + Buddy.buddyTran.position.y * Vector3.up;
			yield return null;
		}

		// Buddy pull the buffalo pen door
		yield return new WaitForSeconds(3f);
		if (Vector3.Distance(Buddy.buddyTran.position, buddyCheckpoints2.GetChild(0).position) > 1f)
		{
			Buddy.Teleport(buddyCheckpoints2.GetChild(0));
		}
		for (int i = 1; i < buddyCheckpoints2.childCount; i++)
		{
			yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints2.GetChild(i).position, 1f));
			// The forced jump happens after Buddy reaches child 4, the fifth point of the route.
			if (i == 4)
			{
				Buddy.buddyController.ForceJump();
			}
		}

		// Buddy stays there and holds the buffalos
		while (!buffaloPenPuzzle.IsDone())
		{
			Buddy.buddyTran.position = InkedUtils.Vector3XZ(buddyCheckpoints2.GetChild(buddyCheckpoints2.childCount - 1).position) + Buddy.buddyTran.position.y * Vector3.up;
			yield return null;
		}
	}
}
