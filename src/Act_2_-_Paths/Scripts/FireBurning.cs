/*
 * When fallDown is set, the fire eases at 2 units per second to yOffset above whatever a downward
 * ray hits, and stays put if that is tagged Fire. Otherwise it moves by each frame's change in
 * yOffset.
 */
using UnityEngine;

public class FireBurning : MonoBehaviour
{
	public bool canBurn;
	public bool fallDown = true;
	[HideInInspector]
	public float yOffset = 0.5f;

	float lastYOffset;

	// Use this for initialization
	void Start ()
	{
		lastYOffset = yOffset;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (fallDown) {
			RaycastHit hit;
			if (Physics.Raycast (transform.position, Vector3.down, out hit)) {
				if (!hit.collider.tag.Equals ("Fire")) {
					transform.position = Vector3.MoveTowards (transform.position, hit.point + yOffset * Vector3.up, 2 * Time.deltaTime);
				}
			}
		} else {
			// For example, yOffset going from 0.5 to 0.3 lowers the fire by 0.2.
			transform.Translate (Vector3.down * (lastYOffset - yOffset), Space.World);
		}
		lastYOffset = yOffset;
	}

	public void Extinguish ()
	{
	}
}
