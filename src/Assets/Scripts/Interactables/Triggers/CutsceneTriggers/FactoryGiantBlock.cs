/*
 * Releases this block to physics by making its Rigidbody non-kinematic as soon as the linked
 * pillar reports any cubes.
 */
using UnityEngine;

public class FactoryGiantBlock : MonoBehaviour
{
    public Pillar pillar;

    void Update()
    {
        if (pillar.CubesNumber() != 0)
        {
            GetComponent<Rigidbody>().isKinematic = false;
        }
    }
}
