/*
 * Spawns clouds near Samuel on a loop. A coroutine started once in Start waits a random 30 to 90
 * seconds, then creates 2 to 4 random cloud prefabs around Samuel's current position, putting them
 * on a red shadow layer when cloudsColor is RED.
 */
using UnityEngine;
using System.Collections;

public class CloudsSpawn : MonoBehaviour {

    public GameObject[] cloudPrefab;
    public ChargeType cloudsColor;

    void Start() {
        StartCoroutine(SpawnLoop());
    }

    IEnumerator SpawnLoop() {
        while(true) {
            yield return new WaitForSeconds(Random.Range(30f, 90f));

            // The integer overload of Random.Range excludes its upper bound, so each wave has 2, 3
            // or 4 clouds.
            int randomClouds = Random.Range(2, 5);
            for(int i = 0; i < randomClouds; i++) {
                SpawnCloud();
            }
        }
    }

    private void SpawnCloud() {
        Vector3 offset = new Vector3(Random.Range(-15f, 15f), 10, Random.Range(-5f, 5f));

        int random = Random.Range(0, cloudPrefab.Length);
        // Spawn point: Samuel at the origin with jitter (5, 10, -2) gives (5, 10, -32), because of
        // the extra 30 units along Vector3.back. The prefab's own rotation is kept.
        GameObject go = (GameObject)Instantiate(cloudPrefab[random], Samuel.samuelTran.position + offset + Vector3.back * 30, cloudPrefab[random].transform.rotation);

        if(cloudsColor == ChargeType.RED) {
            go.layer = LayerMask.NameToLayer("PaperWorldShadowRed");
        }
    }
}
