/*
 * Drifts along world forward at speed units per second and destroys itself 60 seconds after Start.
 */
using UnityEngine;

public class MovingCloud : MonoBehaviour {
    public float speed = 2f;

    void Start() {
        Destroy(gameObject,60);
    }

    void Update () {
        transform.Translate(Vector3.forward * speed * Time.deltaTime, Space.World);
	}
}
