/*
 * Hides this object's renderer at Start while leaving the object itself active.
 */
using UnityEngine;



public class SpawnCapsule : MonoBehaviour
{

    void Start()
    {
        GetComponent<Renderer>().enabled = false;
    }
}
