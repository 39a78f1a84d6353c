/*
 * Moves a music event through its parts as crocodiles are caught. One caught crocodile sets "Part
 * 2", both caught sets "Part 3", and "End" is set every frame while the final puzzle reports done.
 * The flags are never cleared, so each part fires only once per object lifetime.
 */
using UnityEngine;
using FMODUnity;

public class SwampFinalPuzzleMusic : MonoBehaviour
{
	public CrocCage cage1;
	public CrocCage cage2;

	public StudioEventEmitter eventEmitter;
	public SwampFinalPuzzle swampFinalPuzzle;

	private bool isDone1;
	private bool isDone2;

	void Update()
	{
		if (!isDone1)
		{
			if (cage1.IsCrocCaught() || cage2.IsCrocCaught())
			{
				isDone1 = true;
				eventEmitter.SetParameter("Part 2", 1f);
			}
		}
		else if (!isDone2)
		{
			if (cage1.IsCrocCaught() && cage2.IsCrocCaught())
			{
				isDone2 = true;
				eventEmitter.SetParameter("Part 3", 1f);
			}
		}

		if (swampFinalPuzzle.IsDone())
		{
			eventEmitter.SetParameter("End", 5f);
		}
	}

}
