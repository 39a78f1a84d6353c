/*
 * Carries rigidbodies that rest on this object by shifting each one by the displacement the object
 * made since the previous physics step. Collision enter and exit keep the list through IsValid and
 * also tell Samuel which platform holds him. With changeSamuelParent set, Samuel is instead
 * parented to the platform and skipped by the manual shift.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlatformCarryObject : MonoBehaviour {

	private List<Rigidbody> rigidbodyList = new List<Rigidbody>();

	private Vector3 lastPosition;

    public bool changeSamuelParent;

	// Use this for initialization
	void Start () {
		lastPosition = transform.position;
	}

	void FixedUpdate() {
		Vector3 curPosition = transform.position;
		foreach (Rigidbody rigidbody in rigidbodyList) {
			// Entries whose objects were destroyed compare equal to null and are skipped.
			if (rigidbody != null) {
                if (rigidbody == Samuel.samuelRigid && changeSamuelParent)
                    continue;
				rigidbody.MovePosition(rigidbody.position + (curPosition - lastPosition));
			}
		}
		// The position is stored on every step, even with an empty list, so the next displacement
		// covers a single step's movement.
		lastPosition = curPosition;
	}

	void OnCollisionEnter(Collision collision) {
		if (IsValid(collision))
			rigidbodyList.Add(collision.rigidbody);
        if (collision.gameObject.Equals(Samuel.samuel)) {
            Samuel.PlatformCarry(this);
            if (changeSamuelParent)
                Samuel.samuelTran.parent = transform;
        }
	}

	void OnCollisionExit(Collision collision) {
		if (rigidbodyList.Contains(collision.rigidbody))
			rigidbodyList.Remove(collision.rigidbody);
        if (collision.gameObject.Equals(Samuel.samuel)) {
            Samuel.PlatformCarry(null);
            if (changeSamuelParent)
                Samuel.samuelTran.parent = null;
        }
	}

    /// <summary>
    /// Removing Samuel's rigidbody stops the platform from moving him after death.
    /// </summary>
    public void SamDie() {
        if (rigidbodyList.Contains(Samuel.samuelRigid))
            rigidbodyList.Remove(Samuel.samuelRigid);
    }

    /// <summary>
    /// Bodies without a rigidbody, plank-on-plank contact and turbines are rejected first. Samuel,
    /// BlueCube-tagged objects and any other drawn object are then accepted; everything else is
    /// rejected.
    /// </summary>
    bool IsValid(Collision collision) {
		if (collision.rigidbody == null)
			return false;
		if (GetComponent<DrawnObject>() != null) {
			if (GetComponent<DrawnObject>().drawnObjectType == Sketch.SketchType.Plank
			    && collision.gameObject.GetComponent<DrawnObject>() != null
			    && collision.gameObject.GetComponent<DrawnObject>().drawnObjectType == Sketch.SketchType.Plank)
				return false;
		}
		if (collision.gameObject.GetComponent<DrawnObject>() != null) {
			if (collision.gameObject.GetComponent<DrawnObject>().drawnObjectType == Sketch.SketchType.Turbine)
			    	return false;
		}
		if (collision.gameObject.Equals (Samuel.samuel))
			return true;
        if (collision.gameObject.tag.Equals("BlueCube"))
            return true;
        if (collision.gameObject.GetComponent<DrawnObject>() != null)
			return true;
		return false;
	}
}
