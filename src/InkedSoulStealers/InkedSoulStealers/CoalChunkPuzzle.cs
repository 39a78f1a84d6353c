/*
 * Lets the player push a coal chunk once and runs the sequence that frees the mine cart. Update
 * shows the icon within 2 units and starts PushCoalChunk on interact. The chunk slides to an
 * offset over about a second. A block is then thrown by physics and the cart is nudged. Rail and
 * canyon objects are swapped, the player, mine pieces and camera are shifted together, and the
 * cart is unlocked.
 */
using UnityEngine;
using System.Collections;

public class CoalChunkPuzzle : MonoBehaviour {
	public Vector3 finalChunkPos;
	public Rigidbody blockRigidbody;
	public Transform coalChunkTransform;
	public SnapOnCart snapOnCart;
	public GameObject railBefore;
	public GameObject railAfter;
	public GameObject mineCanyonAfter;
	public Vector3 beforeAfterDirection;
	public GameObject mine;
	public GameObject mineOutdoor;

	private GameObject interactIconGO;
	private InteractIcon interactIcon;
	private bool isPushed;

	[FMODUnity.EventRef]
	public string soundClip1 = "event:/Inked/Act 2/Desert/Bridge/Bridge hit";
	[FMODUnity.EventRef]
	public string soundClip2 = "event:/Inked/Act 2/Desert/Cactus/Cactus hit";

	void Start () {
		interactIconGO = (GameObject)Object.Instantiate(InkedPrefabs.inkedPrefabs.interactIconPrefab, transform.position +  new Vector3 (0, 1, 0), InkedPrefabs.inkedPrefabs.interactIconPrefab.transform.rotation);
		interactIcon = interactIconGO.GetComponent<InteractIcon>();
		interactIcon.parentTran = transform;
	}

	void Update () {
		if (!isPushed) {
			if (Vector3.Distance (Samuel.samuelTran.position, transform.position) < 2) {
				interactIcon.EnableIcon (true);
				if (InkedInput.InteractButtonDown ()) {
					// The flag is set before the coroutine starts, so the push runs only once and
					// Update does nothing afterwards.
					isPushed = true;
					StartCoroutine (PushCoalChunk ());
					interactIcon.EnableIcon (false);
				}
			} else {
				interactIcon.EnableIcon(false);
			}
		}
	}

	IEnumerator PushCoalChunk(){
		FMODUnity.RuntimeManager.PlayOneShot(soundClip2, transform.position);
		Vector3 startCoalPos = coalChunkTransform.position;
		// A step of deltaTime makes each of these slides last about one second.
		for (float t = 0; t < 1; t += Time.deltaTime) {
			// The target is finalChunkPos relative to this object, not a world position.
			coalChunkTransform.position = Vector3.Lerp (startCoalPos, transform.position + finalChunkPos, t);
			yield return null;
		}
		FMODUnity.RuntimeManager.PlayOneShot(soundClip1, transform.position);
		blockRigidbody.isKinematic = false;
		// VelocityChange ignores mass, so the block leaves at 5 units/s right and 4 forward,
		// spinning 10 rad/s on each axis.
		blockRigidbody.AddForce (5 * Vector3.right + 4 * Vector3.forward, ForceMode.VelocityChange);
		blockRigidbody.AddTorque(10 * Vector3.one, ForceMode.VelocityChange);
		Vector3 startCartPos = snapOnCart.transform.position;
		for (float t = 0; t < 1; t += Time.deltaTime) {
			snapOnCart.transform.position = Vector3.Lerp (startCartPos, startCartPos + 0.5f * Vector3.right, t);
			yield return null;
		}
		railBefore.SetActive (false);
		railAfter.SetActive (true);
		mineCanyonAfter.SetActive (true);
		// The player, both mine objects and the camera move by the same vector, so their layout
		// relative to each other is unchanged.
		Samuel.samuelTran.position += beforeAfterDirection;
		mine.transform.position += beforeAfterDirection;
		mineOutdoor.transform.position += beforeAfterDirection;
		CameraFollow.cameraFollow.transform.position += beforeAfterDirection;
		// The cart is handed to physics and allowed to snap only at the end, and
		// RecalculateProgress runs after its move.
		snapOnCart.GetComponent<Rigidbody> ().isKinematic = false;
		snapOnCart.canSnapOn = true;
		snapOnCart.RecalculateProgress ();
	}
}
