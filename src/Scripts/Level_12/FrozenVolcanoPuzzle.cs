/*
 * Switches fountain emission off and deactivates the freezable objects at Start, then turns all of
 * them on at the first OnSwitch; later switches do nothing, because isOn is never cleared.
 */
using UnityEngine;

public class FrozenVolcanoPuzzle : Switchable
{
    public ParticleSystem[] fountains;
    public GameObject[] freezableObjects;
    bool isOn;

    void Start()
    {
        foreach (ParticleSystem p in fountains)
        {
            // EmissionModule is a struct that points at the particle system, so setting enabled on
            // this local copy changes the system itself.
            ParticleSystem.EmissionModule emission = p.emission;
            emission.enabled = false;
        }

        foreach (GameObject go in freezableObjects)
        {
            go.SetActive(false);
        }
    }

    public override void OnSwitch(Switch newSwitch)
    {
        if (!isOn)
        {
            isOn = true;

            foreach (ParticleSystem p in fountains)
            {
                ParticleSystem.EmissionModule emission = p.emission;
                emission.enabled = true;
            }

            foreach (GameObject go in freezableObjects)
            {
                go.SetActive(true);
            }
        }
    }
}
