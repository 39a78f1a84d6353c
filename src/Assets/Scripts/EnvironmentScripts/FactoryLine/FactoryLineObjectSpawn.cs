/*
 * Spawns a copy of a prefab at this transform every spawnDelay seconds while working, and destroys
 * each copy after objectLifetime seconds. With the defaults of 5 and 30, about six copies exist at
 * once.
 */
using UnityEngine;

public class FactoryLineObjectSpawn : MonoBehaviour {

    public GameObject objectPrefab;
    private float spawnTime;

    public float spawnDelay = 5f;
    public float objectLifetime = 30f;
    private bool isWorking = true;

    void Start() {
        spawnTime = Time.time;
    }

    void Update() {
        if (isWorking && Time.time > spawnTime) {
            spawnTime = Time.time + spawnDelay;
            GameObject newObj = (GameObject)Instantiate(objectPrefab, transform.position, transform.rotation);
            Destroy(newObj, objectLifetime);
        }
    }

    public void ToggleWorking(bool newIsWorking) {
        isWorking = newIsWorking;
    }
}
