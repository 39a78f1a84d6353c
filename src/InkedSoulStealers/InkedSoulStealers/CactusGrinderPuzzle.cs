/*
 * Lets the player feed carried cacti into a grinding machine that, once enough of them are inside,
 * fills a water bucket and makes the barrel drinkable. Update offers the interact icon and drops a
 * held cactus above the machine. CheckGrinder counts cacti in a box once per second and, when
 * there are enough, sets isDone and starts Grind. Grind animates the platform, hides the cacti,
 * extends the pipe, raises the bucket and sets the barrel drinkable. CheckWindTrigger runs
 * alongside: it waits for the player to enter a second box, plays wind, blows two cacti and raises
 * the platform from its lowered start.
 */
using UnityEngine;
using System.Collections;

public class CactusGrinderPuzzle : MonoBehaviour {
	public Transform grinderPlatform;
	public Transform waterPipe;
	public Transform waterBucket;
	public Vector3 grinderDimensions = Vector3.one;
	public Vector3 grinderPosition;
	public WaterBarrel waterBarrel;
	public int neededNumberOfCactuses = 3;

	private Vector3 startScale;
	private GameObject interactIconGO;
	private InteractIcon interactIcon;
	private bool isDone;

	public Vector3 useDimensions = Vector3.one;
	public Vector3 usePosition;
	private Bounds useBounds;

	public Vector3 windTriggerPosition;
	public Vector3 windTriggerDimensions = Vector3.one;
	private Bounds windTriggerBounds;

	public Cactus cactus1;
	public Cactus cactus2;

	// SOUNDS
	[FMODUnity.EventRef]
	public string soundClip = "event:/Inked/Act 2/Desert/Cactus/Cactus machine moving";
	private FMOD.Studio.EventInstance soundEvent;

	[FMODUnity.EventRef]
	public string soundClipWorking = "event:/Inked/Act 2/Desert/Cactus/Cactus machine working";
	private FMOD.Studio.EventInstance soundEventWorking;

	public FMODUnity.StudioEventEmitter windEventEmitter;

	void Start () {
		// The bucket starts 0.4 units low, and Grind later raises it by exactly 0.4 to its placed
		// height.
		waterBucket.position += Vector3.down * 0.4f;
		startScale = waterPipe.localScale;
		// A z scale of zero flattens the pipe until Grind grows it back to the stored startScale.
		waterPipe.localScale = new Vector3 (waterPipe.localScale.x, waterPipe.localScale.y, 0);
		interactIconGO = (GameObject)Object.Instantiate(InkedPrefabs.inkedPrefabs.interactIconPrefab, transform.position + new Vector3(1, 1, 0), InkedPrefabs.inkedPrefabs.interactIconPrefab.transform.rotation);
		interactIcon = interactIconGO.GetComponent<InteractIcon>();
		interactIcon.parentTran = transform;
		// Both boxes are built once from the position at Start, so they do not follow the object
		// if it moves later.
		useBounds = new Bounds (transform.position + usePosition, useDimensions);
		windTriggerBounds = new Bounds (transform.position + windTriggerPosition, windTriggerDimensions);
		// This must be read before CheckWindTrigger starts, because that coroutine's first step
		// runs at once and lowers the platform by 1.5.
		grinderStartPos = grinderPlatform.position;
		StartCoroutine (CheckGrinder ());
		StartCoroutine (CheckWindTrigger ());
	}

	void Update () {
		// The icon shows only while the puzzle is unsolved, the player stands in the use box and
		// the held object's Pickable tag is "Cactus".
		if (!isDone && useBounds.Contains (Samuel.samuelTran.position) && Pickable.picked != null && Pickable.picked.GetComponent<Pickable>() != null && Pickable.picked.GetComponent<Pickable>().pickableTag.Equals("Cactus")) {
			interactIcon.EnableIcon (true);
			if (InkedInput.InteractButtonDown ()) {
				// The held object is kept in a local so it can still be moved after DropPickable
				// runs.
				GameObject cactus = Pickable.picked;
				Pickable.picked.GetComponent<Pickable> ().DropPickable ();
				// Placing it 2 units above the origin lets it land in the box that CheckGrinder
				// counts.
				cactus.transform.position = transform.position + Vector3.up * 2;
				interactIcon.EnableIcon (false);
			}
		} else {
			interactIcon.EnableIcon(false);
		}
	}

	IEnumerator CheckWindTrigger() {
		// Because StartCoroutine runs this step before the first yield, the platform starts 1.5
		// units below grinderStartPos.
		grinderPlatform.position += Vector3.down * 1.5f;
		while (!windTriggerBounds.Contains (Samuel.samuelTran.position)) {
			yield return null;
		}
		windEventEmitter.Play ();
		yield return new WaitForSeconds (3f);
		cactus1.OnBlow (cactus1.transform.position + Vector3.forward, 0);
		cactus2.OnBlow (cactus2.transform.position + Vector3.forward, 0);
		yield return new WaitForSeconds (3f);
		soundEventWorking = FMODUnity.RuntimeManager.CreateInstance (soundClipWorking);
		FMODUnity.RuntimeManager.AttachInstanceToGameObject(soundEventWorking, transform, GetComponent<Rigidbody>());
		soundEventWorking.start();
		float t = 0;
		// At 0.3 per second, the rise back to grinderStartPos takes about 3.3 seconds.
		while (t < 1) {
			grinderPlatform.position = Vector3.Lerp (grinderStartPos + Vector3.down * 1.5f, grinderStartPos, t);
			yield return null;
			t += 0.3f * Time.deltaTime;
		}
		soundEventWorking.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		soundEventWorking.release();
		soundEventWorking = null;
	}

	IEnumerator CheckGrinder() {
		while (true) {
			// OverlapBox takes half extents, so the dimensions are halved. Each collider that has
			// a Cactus component counts, so a cactus with two colliders counts twice.
			Collider[] colliders = Physics.OverlapBox (transform.position + grinderPosition, grinderDimensions / 2);
			int numberOfCactuses = 0;
			foreach (Collider c in colliders) {
				if (c.GetComponent<Cactus>() != null) {
					numberOfCactuses++;
				}
			}
			// isDone stops Update from offering more drops, and break ends the polling so Grind
			// starts only once.
			if (numberOfCactuses >= neededNumberOfCactuses) {
				isDone = true;
				DeathValley.OnPuzzleSolved(0.2f);
				StartCoroutine(Grind());
				break;
			}
			yield return new WaitForSeconds (1);
		}
	}

	private Vector3 grinderStartPos;
	IEnumerator Grind(){
		soundEvent = FMODUnity.RuntimeManager.CreateInstance (soundClip);
		FMODUnity.RuntimeManager.AttachInstanceToGameObject(soundEvent, transform, GetComponent<Rigidbody>());
		soundEvent.start();
		soundEventWorking = FMODUnity.RuntimeManager.CreateInstance (soundClipWorking);
		FMODUnity.RuntimeManager.AttachInstanceToGameObject(soundEventWorking, transform, GetComponent<Rigidbody>());
		soundEventWorking.start();
		// This collider array is reused later, so only the cacti found here are hidden.
		Collider[] colliders = Physics.OverlapBox (transform.position + grinderPosition, grinderDimensions / 2);
		foreach (Collider c in colliders) {
			if (c.GetComponent<Cactus>() != null) {
				// Trigger colliders no longer collide physically, so the cacti do not block the
				// sinking platform.
				c.isTrigger = true;
			}
		}
		// The platform sinks 1.2 units in about 3.3 s, then to 1.5 units down in 2 s, then rises
		// back in about 3.3 s.
		float t = 0;
		while (t < 1) {
			grinderPlatform.position = Vector3.Lerp (grinderStartPos, grinderStartPos + Vector3.down * 1.2f, t);
			yield return null;
			t += 0.3f * Time.deltaTime;
		}
		foreach (Collider c in colliders) {
			if (c.GetComponent<Cactus>() != null) {
				c.gameObject.SetActive(false);
			}
		}
		t = 0;
		while (t < 1) {
			grinderPlatform.position = Vector3.Lerp (grinderStartPos + Vector3.down * 1.2f, grinderStartPos + Vector3.down * 1.5f, t);
			yield return null;
			t += 0.5f * Time.deltaTime;
		}
		t = 0;
		while (t < 1) {
			grinderPlatform.position = Vector3.Lerp (grinderStartPos + Vector3.down * 1.5f, grinderStartPos, t);
			yield return null;
			t += 0.3f * Time.deltaTime;
		}
		soundEvent.stop (FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

		// currentScale is the flattened pipe. The pipe grows to full size in 2 s, the bucket rises
		// in 5 s, and then the pipe flattens again in 2 s.
		Vector3 currentScale = waterPipe.localScale;
		t = 0;
		while (t < 1) {
			waterPipe.localScale = Vector3.Lerp (currentScale, startScale, t);
			yield return null;
			t += 0.5f * Time.deltaTime;
		}
		Vector3 bucketStartPos = waterBucket.position;
		t = 0;
		while (t < 1) {
			waterBucket.position = Vector3.Lerp (bucketStartPos, bucketStartPos + Vector3.up * 0.4f, t);
			yield return null;
			t += 0.2f * Time.deltaTime;
		}
		// Drinking is allowed only once the bucket has fully risen.
		waterBarrel.canDrink = true;
		t = 0;
		while (t < 1) {
			waterPipe.localScale = Vector3.Lerp (startScale, currentScale, t);
			yield return null;
			t += 0.5f * Time.deltaTime;
		}
		soundEventWorking.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
	}

	/// <summary>
	/// Any sound instances still held are stopped immediately and released when the object is
	/// destroyed.
	/// </summary>
	void OnDestroy() {
		if (soundEvent != null) {
			soundEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
			soundEvent.release ();
		}
		if (soundEventWorking != null) {
			soundEventWorking.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
			soundEventWorking.release ();
		}
	}
}
