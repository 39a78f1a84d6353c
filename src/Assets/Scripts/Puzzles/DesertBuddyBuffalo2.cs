/*
 * Drives Buddy after the buffalo pen: once buffaloPenPuzzle is done he walks the first checkpoint
 * route. Once buffaloHerdPuzzle is done and three more seconds have passed, he walks the second
 * route. He then hops through the third group's points and lands on the chase puzzle's cart,
 * becoming its child. The steps run in order inside one coroutine, each waiting on the previous
 * one or on the puzzle state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DesertBuddyBuffalo2 : MonoBehaviour
{
public BuffaloPenPuzzle buffaloPenPuzzle;
	public Transform buddyCheckpoints1;
	
	public BuffaloHerdPuzzle buffaloHerdPuzzle;

	public TheChasePuzzle theChasePuzzle;
	public Transform buddyCheckpoints2;
	public Transform buddyCheckpoints3;


	void Start()
	{
		StartCoroutine(CheckTrigger());
	}

	private IEnumerator CheckTrigger()
	{
		while (!buffaloPenPuzzle.IsDone())
		{
			yield return null;
		}
		
		// Buddy got through the buffalo pen after Sam
		if (Vector3.Distance(Buddy.buddyTran.position, buddyCheckpoints1.GetChild(0).position) > 1f)
		{
			Buddy.Teleport(buddyCheckpoints1.GetChild(0));
		}
		// Buddy gets the max-friction material for this route and is switched to
		// samuelPhysicsMaterial once it is finished.
		Buddy.buddyTran.GetComponent<Collider>().material = InkedPrefabs.inkedPrefabs.maxfrictionPhysicsMaterial;
		for (int i = 1; i < buddyCheckpoints1.childCount; i++)
		{
			yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints1.GetChild(i).position, 1f));
			// The forced jump follows arrival at child 3.
			if (i == 3)
			{
				Buddy.buddyController.ForceJump();
			}
		}
		Buddy.buddyTran.GetComponent<Collider>().material = InkedPrefabs.inkedPrefabs.samuelPhysicsMaterial;

		// Buddy waits for buffalo and sweeps him away
		while (!buffaloHerdPuzzle.IsDone())
		{
			yield return null;
		}

		yield return new WaitForSeconds(3f);
		if (Vector3.Distance(Buddy.buddyTran.position, buddyCheckpoints2.GetChild(0).position) > 1f)
		{
			Buddy.Teleport(buddyCheckpoints2.GetChild(0));
		}
		for (int i = 1; i < buddyCheckpoints2.childCount; i++)
		{
			yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints2.GetChild(i).position, 1f));
		}

		// Buddy waits and jumps onto the minecart
		for (int i = 0; i < buddyCheckpoints3.childCount; i++)
		{
			Vector3 startPos = Buddy.buddyTran.position;
			// 0.25 sec
			for (float timer = 0f; timer < 1f; timer += 4f * Time.deltaTime)
			{
				Buddy.buddyTran.position = Vector3.Lerp(startPos, buddyCheckpoints3.GetChild(i).position, timer);
				yield return null;
			}
		}

		Vector3 startPos2 = Buddy.buddyTran.position;
		Vector3 endPos = theChasePuzzle.transform.position + theChasePuzzle.buddyPositionOffset;
		// The final lerp to the cart takes about a third of a second.
		for (float timer = 0f; timer < 1f; timer += 3f * Time.deltaTime)
		{
			Buddy.buddyTran.position = Vector3.Lerp(startPos2, endPos, timer);
			yield return null;
		}
		// The lerp ends with the timer just under 1, so the teleport places Buddy exactly at the
		// offset. Parenting him to the cart then makes him ride along with it.
		Buddy.Teleport(theChasePuzzle.transform.position + theChasePuzzle.buddyPositionOffset);
		Buddy.SetParent(theChasePuzzle.cart.transform);
	}
}
