/*
 * Hides itself unless exactly 20 penhens were collected, then records a blow that arrives on an
 * even rotation step.
 */
using UnityEngine;

public class FinalFightWhistle : MonoBehaviour, IBlowable
{
	private bool isWhistled;
	
	private void Start()
	{
		if (RememberGameState.CollectedPenhens() != 20)
		{
			gameObject.SetActive(false);
		}
	}
	
	#region IBlowable implementation
	public void OnBlow(Vector3 blowerPos, int blowerRot)
	{
		// Negative rotations are raised in steps of four, so -3 becomes 1 and is ignored.
		for ( ; blowerRot < 0; blowerRot += 4) {}
		blowerRot = blowerRot % 4;
		if (blowerRot == 0 || blowerRot == 2)
		{
			isWhistled = true;
		}
	}
	#endregion

	public bool IsWhistled()
	{
		return isWhistled;
	}
}
