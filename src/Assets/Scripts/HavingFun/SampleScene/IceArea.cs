/*
 * Counts in one static counter, shared by all IceArea instances, how many areas currently contain
 * Samuel's position. IsSamOnIce is true while he is inside at least one.
 */
using UnityEngine;

public class IceArea : MonoBehaviour {

	public Vector3 dimensions = new Vector3(10, 2, 10);
	private Bounds bounds;
	private static int iceCount;
	private bool isIn;

	// Use this for initialization
	void Start () {
		// The bounds are fixed at Start, so moving the object later does not move the area.
		// dimensions are full sizes centred on the position.
		bounds = new Bounds(transform.position, dimensions);
	}
	
	// Update is called once per frame
	void Update () {
		if (isIn == false && bounds.Contains(Samuel.samuelTran.position)) {
			isIn = true;
			iceCount += 1;
		} else if (isIn == true && !bounds.Contains(Samuel.samuelTran.position)) {
			isIn = false;
			iceCount -= 1;
		}
	}

    /// <summary>
    /// Takes this area's share back out of the shared count when the component is disabled.
    /// </summary>
    private void OnDisable() {
        if (isIn) {
            isIn = false;
            iceCount -= 1;
        }
    }

    public static bool IsSamOnIce() {
		return iceCount > 0;
	}
}
