/*
 * While the cart is inside a box around this object, its rotation is blended from startRot to
 * endRot by a fraction that InkedUtils.InverseLerp takes from the cart's position between the two
 * offset points.
 */
using UnityEngine;

public class DesertRailCartRotation : MonoBehaviour
{
	public Vector3 triggerPosition;
	public Vector3 triggerDimensions = new Vector3(10, 2, 10);
	private Bounds triggerBounds;

	public Transform cartTransform;

	public Vector3 startOffset;
	public Vector3 endOffset;
	public Vector3 startRot;
	public Vector3 endRot;

	private void Start()
	{
		// Bounds takes the full size, and it is built once here, so moving this object later
		// leaves the trigger where it was.
		triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
	}

	private void Update()
	{
		if (triggerBounds.Contains(cartTransform.position))
		{
			float t = InkedUtils.InverseLerp(transform.position + startOffset, transform.position + endOffset, cartTransform.position);
			cartTransform.rotation = Quaternion.Lerp(Quaternion.Euler(startRot), Quaternion.Euler(endRot), t);
		}
	}
}
