/*
 * Adds tumbleweed behaviour on top of its blowable and burnable components. Once burning, it slows
 * down, keeps the first fire object over its own X and Z, and can no longer be picked up. Once
 * burned out, it stops falling. While picked up, it keeps a separate collider active under Samuel
 * at its position, and it plays an impact sound on every collision.
 */
using UnityEngine;

[RequireComponent(typeof(BlowableObject), typeof(BurnableObject))]
public class Tumbleweed : MonoBehaviour {
	
	public Collider pickedCollider;
	[FMODUnity.EventRef]
	public string soundClip = "event:/Inked/Act 2/Desert/Tumbleweed/Tumbleweed impact";
	private BurnableObject bo;

	private Pickable pickable;
	
	void Start () {
		bo = GetComponent<BurnableObject>();
		pickable = GetComponent<Pickable>();
	}
	
	void Update () {

		if (bo.startedBurning && bo.fireGameObject[0] != null) {

			GetComponent<Rigidbody>().angularDrag = 1;
			GetComponent<Rigidbody>().drag = 1;
			// The fire keeps its own height but follows the tumbleweed horizontally.
			bo.fireGameObject[0].transform.position = new Vector3(transform.position.x, bo.fireGameObject[0].transform.position.y, transform.position.z);
			if (pickable != null) { 
				pickable.canPick = false;
				// Runs every frame while burning, so the tumbleweed is dropped again each time.
				pickable.DropPickable ();
			}
		}

		if (bo.doneBurning) {
			GetComponent<Rigidbody>().useGravity = false;
		}

		// The collider is parented to Samuel only on the frame it is activated; later frames just
		// move it.
		if (pickable != null && pickable.IsPicked () && !pickedCollider.gameObject.activeInHierarchy) {
			pickedCollider.gameObject.SetActive(true);
			pickedCollider.transform.parent = Samuel.samuelTran;
		} else if (pickable == null || (pickable != null && !pickable.IsPicked ())) {
			if (pickedCollider.gameObject.activeInHierarchy) {
				pickedCollider.gameObject.SetActive(false);
				pickedCollider.transform.parent = null;
			}
		}
		
		// Runs every frame, even while the collider is inactive.
		pickedCollider.transform.position = transform.position;

	}

	void OnCollisionEnter (Collision collision) {
		FMODUnity.RuntimeManager.PlayOneShot(soundClip, transform.position);
	}

}
