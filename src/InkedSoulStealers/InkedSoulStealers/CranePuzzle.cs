/*
 * Each frame, links or unlinks a rail junction from the crane's angle. Above 85 degrees, and while
 * IsUp is false, segment railSegmentIndex is joined both ways to newNext and the carts may snap
 * on. Otherwise both links are set to -1.
 */
using UnityEngine;

public class CranePuzzle : MonoBehaviour {

	public Rail rail;
	public int railSegmentIndex;
	public int newNext;
	public SnapOnCrane crane;
	public SnapOnCart[] carts;
  
	void Update () {
		if (crane.GetAngle () > 85 && !crane.IsUp()) {
			rail.railSegments [railSegmentIndex].next = newNext;
			rail.railSegments [newNext].previous = railSegmentIndex;
			foreach (SnapOnCart cart in carts) {
				cart.canSnapOn = true;
			}
		} else {
			rail.railSegments [railSegmentIndex].next = -1;
			rail.railSegments [newNext].previous = -1;
			foreach (SnapOnCart cart in carts) {
				if (cart.CurrentRailSegmentIndex () == newNext) {
					float distToStart = Vector3.Distance (cart.transform.position, rail.transform.position + rail.railSegments [newNext].start);
					float distToEnd = Vector3.Distance (cart.transform.position, rail.transform.position + rail.railSegments [newNext].end);
					// A cart on newNext that is closer to its start is reassigned to
					// railSegmentIndex; otherwise it goes to the segment after newNext.
					if (distToStart < distToEnd) {
						cart.startRailSegmentIndex = railSegmentIndex;
						cart.RecalculateProgress ();
						cart.RecalculateSpeed ();
					} else {
						cart.startRailSegmentIndex = rail.railSegments [newNext].next;
						cart.RecalculateProgress ();
						cart.RecalculateSpeed ();
					}
				}
			}
		}
	}
}
