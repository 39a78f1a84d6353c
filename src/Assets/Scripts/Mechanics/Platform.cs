/*
 * Moves the platform's local y at 1 unit per second toward a point percentY of the way from its
 * start height to finalY while isGoing, and otherwise back to its start position; e.g. a start of
 * 0, finalY 4 and percentY 0.5 target a height of 2.
 */
using UnityEngine;
using UnityEngine.UI;

public class Platform : MonoBehaviour {

	float pomak;
	Vector3 startPos;
	bool dir;
    public bool isGoing;
    public float finalY;
    public float percentY;

	// Use this for initialization
	void Start () {
		startPos = transform.localPosition;
	}

    void FixedUpdate() {
        if (isGoing) {
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, new Vector3(transform.localPosition.x, 
                startPos.y + (finalY - startPos.y) * percentY, transform.localPosition.z), Time.deltaTime);
        } else {
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, startPos, Time.deltaTime);
        }
    }
}
