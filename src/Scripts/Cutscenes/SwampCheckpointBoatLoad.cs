/*
 * Puts the swamp boat back at a set spot when Samuel stands in a box-shaped area while the boat is
 * elsewhere. This handles a checkpoint reload that left the boat away from Samuel.
 */
using UnityEngine;

public class SwampCheckpointBoatLoad : MonoBehaviour
{
	public Vector3 triggerPosition;
	public Vector3 triggerDimensions = new Vector3(10f, 2f, 10f);
	public SwampBoatBase swampBoatBase;
	public Transform targetBoatTransform;
	public int targetBoatRotation;

	private Bounds triggerBounds;
	
	void Start()
	{
		triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
	}

	void Update()
	{
		// Rebuilt every frame, so the area follows this object if it moves.
		triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);

		// Once the boat sits within 5 units of the target, the distance test fails, and the load
		// does not repeat every frame.
		if (triggerBounds.Contains(Samuel.samuelTran.position) && Vector3.Distance(swampBoatBase.transform.position, targetBoatTransform.position) > 5f)
		{
			swampBoatBase.LoadSwampBoat(targetBoatTransform.position, targetBoatTransform.rotation, targetBoatRotation);
			Samuel.samuelRigid.isKinematic = false;

			// While the pause menu is open, control and drawing are not re-enabled here.
			if (!InkedUIMenu.IsPaused())
			{
				Samuel.samuelController.CanControl(true);
				Samuel.samuelController.CanDraw(true);
			}
		}
	}
}
