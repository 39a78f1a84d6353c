/*
 * Spawns a row of buses that drive toward Samuel once he enters a box offset from this object.
 * CheckTrigger waits for him, fires ink projectiles from the pen to each spawn point, and creates
 * a bus under each spawn transform. It then starts the buses one per second and marks the puzzle
 * done. ResetPuzzle stops that sequence, destroys any spawned buses and re-arms the trigger unless
 * told the puzzle is done.
 */
using UnityEngine;
using System.Collections;

public class GauntletBusPuzzle : MonoBehaviour {

    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;

    public Transform[] busesTransforms;

    private Bounds triggerBounds;
    private bool isDone;

    /// <summary>
    /// Holds one spawned bus per entry of busesTransforms, at the same index. An entry is null
    /// before its bus spawns and after a reset.
    /// </summary>
    private GameObject[] buses;

	void Start() {
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);

        buses = new GameObject[busesTransforms.Length];

        StartCoroutine(CheckTrigger());

    }

    IEnumerator CheckTrigger() {

        while (!triggerBounds.Contains(Samuel.samuelTran.position)) {
            yield return null;
        }

        CreatorArms.Stab();
        yield return new WaitForSeconds(0.6f);

        for (int i = 0; i < busesTransforms.Length; i++) {

            Vector3 inkStartPosition = CreatorArms.paperworldPenTransform.position;
            Vector3 inkEndPosition = busesTransforms[i].position + new Vector3(-2, 0, -2);

            // If a ray from the pen, pointing away from the camera, hits something, the projectile
            // starts at that surface instead of at the pen.
            Vector3 raycastDirection = -CameraFollow.TowardsCamera(inkStartPosition);
            RaycastHit hit;
            if (Physics.Raycast(inkStartPosition, raycastDirection, out hit)) {
                inkStartPosition = hit.point;
            }

            GameObject projectile = (GameObject)Instantiate(InkedPrefabs.inkedPrefabs.creationProjectilePrefab);
            projectile.GetComponent<ObjectCreationProjectile>().Setup(inkStartPosition, inkEndPosition, 0f, false, 0);

        }

        yield return new WaitForSeconds(0.4f);

        for (int i = 0; i < busesTransforms.Length; i++) {

            buses[i] = (GameObject)Instantiate(InkedPrefabs.inkedPrefabs.busPrefab, busesTransforms[i]);
            buses[i].transform.localPosition = Vector3.zero;
            buses[i].transform.localRotation = Quaternion.identity;

            // Moves each wheel halfway in along local x, so 1.2 becomes 0.6. All four named
            // children must exist, or Find returns null and this throws.
            Vector3 wheel1Pos = buses[i].transform.Find("wheel").localPosition;
            wheel1Pos.x *= 0.5f;
            buses[i].transform.Find("wheel").localPosition = wheel1Pos;

            Vector3 wheel2Pos = buses[i].transform.Find("wheel 2").localPosition;
            wheel2Pos.x *= 0.5f;
            buses[i].transform.Find("wheel 2").localPosition = wheel2Pos;

            Vector3 wheel3Pos = buses[i].transform.Find("wheel 3").localPosition;
            wheel3Pos.x *= 0.5f;
            buses[i].transform.Find("wheel 3").localPosition = wheel3Pos;

            Vector3 wheel4Pos = buses[i].transform.Find("wheel 4").localPosition;
            wheel4Pos.x *= 0.5f;
            buses[i].transform.Find("wheel 4").localPosition = wheel4Pos;


            InkedUtils.DissolveImmediate(buses[i], 1);
            StartCoroutine(InkedUtils.Dissolve(buses[i], 0, 0.5f));

        }

        for (int i = 0; i < busesTransforms.Length; i++) {

            // Each bus aims at a point 10 units along its own forward from where Samuel is now.
            // Because the buses start a second apart, later buses use his later positions.
            buses[i].GetComponent<Bus>().StartBus(Samuel.samuelTran.position + 10 * buses[i].transform.forward, false);

            yield return new WaitForSeconds(1);
        }

        isDone = true;

    }

    public bool IsDone() {
        return isDone;
    }

    public void ResetPuzzle(bool newIsDone) {
        // Also stops any dissolve coroutines still running for the buses.
        StopAllCoroutines();

        for (int i = 0; i < buses.Length; i++) {

            if (buses[i] != null) {
                Destroy(buses[i]);
                buses[i] = null;
            }

        }

        isDone = newIsDone;
        if (!isDone)
            StartCoroutine(CheckTrigger());
    }


}
