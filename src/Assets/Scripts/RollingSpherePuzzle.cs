/*
 * Picks up a drawn sphere and, while it is inside the box, eases its speed toward 3 units per
 * second without changing its direction.
 */
using UnityEngine;

public class RollingSpherePuzzle : MonoBehaviour {

	public Vector3 triggerPosition;
	public Vector3 triggerDimensions;
	private Bounds triggerBounds;
	private Rigidbody sphereRigidbody;

	void Start () {
		triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
	}
	
	void Update () {
		if (sphereRigidbody == null) {
			if (DrawnObjects.drawnObjects.transform.childCount != 0) {
				// FindObjectOfType returns one DrawnObject; if it is not a sphere, the search
				// simply repeats next frame.
				if (FindObjectOfType<DrawnObject>().drawnObjectType == Sketch.SketchType.Sphere) {
					sphereRigidbody = FindObjectOfType<DrawnObject>().GetComponent<Rigidbody>();
				}
			}
		}

	}

	void FixedUpdate()
	{
		if (sphereRigidbody != null) {
			if (triggerBounds.Contains(sphereRigidbody.position)) {
				// The velocity changes by at most deltaTime per physics step, so a sphere at 5
				// units per second needs about 2 s inside to slow to 3.
				Vector3 targetVelocity = sphereRigidbody.velocity.normalized * 3.0f;
				sphereRigidbody.velocity = Vector3.MoveTowards(sphereRigidbody.velocity, targetVelocity, Time.deltaTime);
			}
		}
	}
}
