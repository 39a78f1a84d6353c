/*
 * Hides the bridge's renderer and enables its collider only on frames when snapCubeTransform's
 * position is inside the box.
 */
using UnityEngine;

public class SphereDownRampPuzzle : MonoBehaviour {

	public Transform snapCubeTransform;
	public Collider bridgeCollider;
	public Vector3 triggerPosition;
	public Vector3 triggerDimensions;
	private Bounds triggerBounds;

	void Start () {
		triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
		bridgeCollider.GetComponent<Renderer>().enabled = false;
	}
	
	void Update () {
		bridgeCollider.enabled = triggerBounds.Contains(snapCubeTransform.position);
	}
}
