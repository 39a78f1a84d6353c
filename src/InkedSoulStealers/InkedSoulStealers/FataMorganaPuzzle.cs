/*
 * Runs a mirage sequence in which the player sinks into quicksand until some thorns are burned.
 * Entering the trigger box starts StartMud, which shows hidden objects, hides the oasis, colours
 * the water, moves Love away and walks Buddy between checkpoint children. Meanwhile Update drags
 * the player toward the mud target. Update sets isBurned once the thorns are done, and StartMud
 * polls it to end the pacing and run the winch rescue. LoveRun separately moves Love once the
 * player enters its boxes.
 */
using UnityEngine;
using System.Collections;

public class FataMorganaPuzzle : MonoBehaviour {
	public Vector3 triggerPosition;
	public Vector3 triggerDimensions;
	public GameObject hiddenObjects;
	public GameObject oasisObject;
	public MeshRenderer water;
	public Projector waterProjector;
	public Color waterMudColor;
	public Transform samuelMudTarget;
	public Transform buddyCheckpoints;
	public BurnableObject thorns;
	public Transform chainTransform;
	public SnapOnWinch winch;
    public Vector3 loveSpawnTriggerPosition;
    public Vector3 loveSpawnTriggerDimensions;
    public Vector3 loveRunTriggerPosition;
    public Vector3 loveRunTriggerDimensions;
    public Transform loveSpawnTransform;
    public Transform loveMudTransform;
	public FMODUnity.StudioEventEmitter eventEmitterQuicksand;
	public FMODUnity.StudioEventEmitter eventEmitterMirageAmbient;
    public CheckPoint checkpoint;

    private bool triggerDone;
	private bool isBurned;
    private bool loveRunDone;
	
	private Bounds triggerBounds;
    private Bounds loveRunBounds;
    private Bounds loveSpawnBounds;
	
	void Start () {
        hiddenObjects.SetActive(false);
		triggerBounds = new Bounds (transform.position + triggerPosition, triggerDimensions);
        loveSpawnBounds = new Bounds (transform.position + loveSpawnTriggerPosition, loveSpawnTriggerDimensions);
        loveRunBounds = new Bounds (transform.position + loveRunTriggerPosition, loveRunTriggerDimensions);
        // The distance stays 0 while the puzzle runs and is set to 10 by StartMud once the player
        // regains control.
        checkpoint.distance = 0;
	}
	
	void Update () {
        // Each flag is set before its coroutine starts, so each trigger fires only once.
        if(!loveRunDone && loveSpawnBounds.Contains(Samuel.samuelTran.position)) {
            loveRunDone = true;
            StartCoroutine(LoveRun());
        }
		if(!triggerDone && triggerBounds.Contains(Samuel.samuelTran.position)) {
			triggerDone = true;
			StartCoroutine(StartMud());
		}
		if(triggerDone && !isBurned) {
			Samuel.samuelController.CanControl(false);
			// The player is pulled at 0.15 units per second toward the target's x and z, keeping
			// their own height.
			Samuel.samuelTran.position = Vector3.MoveTowards (Samuel.samuelTran.position, new Vector3 (samuelMudTarget.position.x, Samuel.samuelTran.position.y, samuelMudTarget.position.z), 0.15f * Time.deltaTime);
		}
		// isBurned is set only after the mud starts, so thorns burned before then do not end the
		// loop in StartMud.
		if(triggerDone && !isBurned && thorns.doneBurning) {
			isBurned = true;
		}
	}
	
	IEnumerator StartMud() {
		InkedUI.SetCanRestartCheckpoint (false);
		waterProjector.enabled = false;
		water.material.SetColor("_RefrColor", waterMudColor);
        Love.loveTran.position = Love.loveTran.position + 100 * Vector3.down;
        hiddenObjects.SetActive(true);
        oasisObject.SetActive(false);
        Samuel.samuelController.CanControl(false);
        // buddyCheckpoints needs at least five children, indexed 0 to 4 in this coroutine.
        Buddy.Teleport(buddyCheckpoints.GetChild(0).position);
		eventEmitterQuicksand.Play ();
		yield return new WaitForSeconds (1);
		yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(1).position, 1));
		// Buddy paces between children 2 and 1 with 3 s pauses, and the check after the first
		// pause lets him stop at child 2.
		while(!isBurned) {
			yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(2).position, 0.5f));
			yield return new WaitForSeconds (3);
			if (isBurned) {
				break;
			}
			yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(1).position, 0.5f));
			yield return new WaitForSeconds (3);
		}
		DeathValley.OnPuzzleSolved(0.2f);
		yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(3).position, 1));
		eventEmitterMirageAmbient.SetParameter("End", 1);
		eventEmitterQuicksand.SetParameter("End", 5);
		Vector3 startRopeScale = chainTransform.localScale;
		// This lasts 5 s at 0.2 per second. The chain shrinks with winch progress, not with i, and
		// the player stays pinned to the target's x and z.
		for (float i = 0; i < 1; i += 0.2f * Time.deltaTime) {
			chainTransform.localScale = (1 - winch.WinchProgress ()) * startRopeScale;
			winch.SimulateSpin (30);
			Samuel.samuelTran.position = new Vector3 (samuelMudTarget.position.x, Samuel.samuelTran.position.y, samuelMudTarget.position.z);
			yield return null;
		}
		InkedUI.SetCanRestartCheckpoint (true);
		Samuel.samuelController.CanControl(true);
		checkpoint.distance = 10;
		yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(4).position, 1));
		// After reaching its last checkpoint, Buddy is teleported 5000 units along x.
		Buddy.Teleport(5000 * Vector3.right);
	}

    IEnumerator LoveRun() {
        Love.Teleport(loveSpawnTransform);
		while (!loveRunBounds.Contains (Samuel.samuelTran.position)) {
			yield return null;
		}
        // Love walks to the mud transform, waits 1 s, and is then teleported onto it so its final
        // position and rotation match exactly.
        yield return StartCoroutine(Love.MoveToPosition(loveMudTransform.position, 1));
        yield return new WaitForSeconds (1);
        Love.Teleport(loveMudTransform);
    }
}
