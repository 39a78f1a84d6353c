/*
 * After the domino reports done, takes the first green-tagged drawn object back from Sam. It
 * untags it, plays the voiceline, removes one charge of type 1, has the creator stab, and sends an
 * ink projectile from the object to the pen before destroying it. Any remaining type 1 charges are
 * then drained, and the game is saved locally.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TempleGreenChargeAbsorb : MonoBehaviour
{
	public Domino domino;
	public SicknessEvent voiceline;

	void Start()
	{
		StartCoroutine(CheckDominos());
	}

	private IEnumerator CheckDominos()
	{
		while (!domino.IsDone())
		{
			yield return null;
		}
		// Only the first green object found is handled; the break after it ends the scan.
		for (int i = 0; i < DrawnObjects.drawnObjects.transform.childCount; i++)
		{
			if (ObjectsScript.IsGreen(DrawnObjects.drawnObjects.transform.GetChild(i).tag))
			{
				GameObject go = DrawnObjects.drawnObjects.transform.GetChild(i).gameObject;
				// The tag is cleared right away, before the one-second wait, so the object no
				// longer counts as green meanwhile.
				go.tag = "Untagged";
				yield return new WaitForSeconds(1f);
				voiceline.OnSwitch(null);
				ObjectsScript.objectsScript.RemoveCharge(1);
				CreatorArms.Stab();
				yield return new WaitForSeconds(0.6f);

				Vector3 inkStartPosition = CreatorArms.paperworldPenTransform.position;

				Vector3 raycastDirection = -CameraFollow.TowardsCamera(inkStartPosition);
				RaycastHit hit;
				if (Physics.Raycast(inkStartPosition, raycastDirection, out hit))
				{
					inkStartPosition = hit.point;
				}

				GameObject projectile = Instantiate(InkedPrefabs.inkedPrefabs.creationProjectilePrefab);
				// The projectile runs from the object to the pen, with the last argument set to 1.
				projectile.GetComponent<ObjectCreationProjectile>().Setup(go.transform.position, inkStartPosition, 0f, false, 1);
				Destroy(go);
				break;
			}
		}

		// Relies on RemoveCharge lowering ChargesMax(1); with no charges left, the loop body never
		// runs.
		while (ObjectsScript.objectsScript.ChargesMax(1) > 0)
		{
			ObjectsScript.objectsScript.RemoveCharge(1);
		}

		InkedSaveLoad.SaveLocal();
	}
}
