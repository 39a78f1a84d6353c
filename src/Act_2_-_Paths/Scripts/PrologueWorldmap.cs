/*
 * Tilts and shifts a world-map piece against the camera position. Each frame it rebuilds local
 * rotation and position from the Start values. It then offsets them by maxRot and maxPos scaled by
 * the camera offset along two diagonals, clamped at 20 units.
 */
using UnityEngine;

public class PrologueWorldmap : MonoBehaviour
{
	public Vector3 maxRotX;
	public Vector3 maxRotZ;
	public Vector3 maxPosX;
	public Vector3 maxPosZ;

	private Vector3 startRot;
	private Vector3 startPos;
	private Transform cameraTran;

	private float maxDistance = 20;

	// Use this for initialization
	void Start ()
	{
		cameraTran = CameraFollow.cameraFollow.gameObject.transform;
		startRot = transform.localRotation.eulerAngles;
		startPos = transform.localPosition;
	}
	
	// Update is called once per frame
	void Update ()
	{
		Vector3 localEulerAngles = startRot;
		Vector3 localPosition = startPos;
		// posXdiff measures the object-minus-camera offset along the (1,0,1) diagonal, and
		// posZdiff along (1,0,-1). For example, the object at x 10, z 0 with the camera at the
		// origin gives 10 for both, so half of each max is subtracted.
		float posXdiff = transform.position.x - cameraTran.position.x + (transform.position.z - cameraTran.position.z);
		float posZdiff = transform.position.x - cameraTran.position.x - (transform.position.z - cameraTran.position.z);
		// Within ±20 the offset is linear, minus diff/20 times the max. Beyond that the full max
		// is subtracted on the positive side and added on the negative side, which matches the
		// linear value at the edge.
		if (posXdiff > 0.0f) {
			if (posXdiff < maxDistance) {
				localEulerAngles -= posXdiff / maxDistance * maxRotX;
				localPosition -= posXdiff / maxDistance * maxPosX;
			} else {
				localEulerAngles -= maxRotX;
				localPosition -= maxPosX;
			}
		} else if (posXdiff <= 0.0f) {
			if (posXdiff > -maxDistance) {
				localEulerAngles -= posXdiff / maxDistance * maxRotX;
				localPosition -= posXdiff / maxDistance * maxPosX;
			} else {
				localEulerAngles += maxRotX;
				localPosition += maxPosX;
			}
		}
		if (posZdiff > 0.0f) {
			if (posZdiff < maxDistance) {
				localEulerAngles -= posZdiff / maxDistance * maxRotZ;
				localPosition -= posZdiff / maxDistance * maxPosZ;
			} else {
				localEulerAngles -= maxRotZ;
				localPosition -= maxPosZ;
			}
		} else if (posZdiff <= 0.0f) {
			if (posZdiff > -maxDistance) {
				localEulerAngles -= posZdiff / maxDistance * maxRotZ;
				localPosition -= posZdiff / maxDistance * maxPosZ;
			} else {
				localEulerAngles += maxRotZ;
				localPosition += maxPosZ;
			}
		}
		transform.localRotation = Quaternion.Euler (localEulerAngles);
		transform.localPosition = localPosition;
	}
}
