/*
 * Checks once a second whether Samuel.samuelTran is inside a box around this object. On the first
 * hit it triggers each dust spawner in turn, with short random gaps. It then hides Samuel.hat,
 * spawns a physics-enabled copy, and pushes and spins that copy for about ten seconds of physics
 * steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HatBlownCutscene : MonoBehaviour
{
    public SwitchableDustSpawn[] dust;
    public Vector3 dimensions = new Vector3(10,2,10);
    private Bounds bounds;

    // Use this for initialization
    void Start()
    {
        StartCoroutine(CheckDistance());
        bounds = new Bounds(transform.position, dimensions);
    }

    IEnumerator CheckDistance()
    {
        while(true)
        {
            if(bounds.Contains(Samuel.samuelTran.position))
            {
                StartCoroutine(DustStorm());
                break;
            }

            yield return new WaitForSeconds(1);
        }
    }

    IEnumerator DustStorm()
    {
        yield return null;

        foreach(SwitchableDustSpawn sds in dust)
        {
            sds.OnBlow(Vector3.zero, 3);
            yield return new WaitForSeconds(Random.Range(0.1f, 0.3f));
        }

        // The copy is the one that flies away; the original is only deactivated and stays
        // referenced by Samuel.hat.
        GameObject samHatClone = (GameObject)Instantiate(Samuel.hat);
        samHatClone.GetComponent<Collider>().enabled = true;
        samHatClone.GetComponent<Rigidbody>().isKinematic = false;
        samHatClone.transform.position = Samuel.hat.transform.position;
        Samuel.hat.SetActive(false);
        // The step count is 10 s divided by the fixed timestep, e.g. 500 at 0.02 s, with one push
        // per physics step.
        for (int i=0; i< 10 * (1/Time.fixedDeltaTime); i++)
        {
            samHatClone.GetComponent<Rigidbody>().AddForce(20 * Vector3.right, ForceMode.Acceleration);
            samHatClone.GetComponent<Rigidbody>().AddTorque(1000 * Vector3.back, ForceMode.Acceleration);
            yield return new WaitForFixedUpdate();
        }
    }
}
