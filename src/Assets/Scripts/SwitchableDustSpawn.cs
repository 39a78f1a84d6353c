/*
 * Spawns dust when switched or blown. A switch uses the dust particle at its prefab rotation, and
 * a blower uses the blower particle turned toward the blower. Either way an optional floor decal
 * fades out over 4 seconds.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Simple SwitchableDustSpawn script that only consits of spawning a specified particle
/// </summary>
[RequireComponent(typeof(Collider))]
public class SwitchableDustSpawn : Switchable, IBlowable
{
    public GameObject dustParticle;
    public GameObject dustBlowerParticle;

    public GameObject dustFloor;

    public override void OnSwitch(Switch newSwitch)
    {
        Instantiate(dustParticle, transform.position, dustParticle.transform.rotation);

        if (dustFloor != null)
        {
            StartCoroutine(fadeDustFloor());
        }
    }

    public void OnBlow(Vector3 blowerPos, int blowerRot)
    {
        GameObject go = (GameObject)Instantiate(dustBlowerParticle, transform.position, dustBlowerParticle.transform.rotation);
        // The blower's rotation counts quarter turns. For example, 2 turns the particle 180° about
        // y.
        go.transform.Rotate(blowerRot * new Vector3(0, 90, 0));

        if (dustFloor != null)
        {
            StartCoroutine(fadeDustFloor());
        }
    }


    IEnumerator fadeDustFloor()
    {
        float fadeState = 0;
        float fadeTime = 4f;
        Color dustFloorColor = dustFloor.GetComponent<MeshRenderer>().material.color;

        // Alpha falls linearly as (4 − t)/4. After 1 s it is 0.75, and it reaches 0 at 4 s. The
        // loop waits for fixed updates but advances by the frame time. Calling it again starts a
        // second coroutine that writes the floor's alpha alongside the first.
        while (fadeState < fadeTime)
        {
            fadeState += Time.deltaTime;
            dustFloorColor.a = (fadeTime - (fadeState)) / (fadeTime);
            dustFloor.GetComponent<MeshRenderer>().material.color = dustFloorColor;
            yield return new WaitForFixedUpdate();
        }
    }
}
