/*
 * Each OnSwitch spawns a copy of spawnObject and, two seconds later, calls ResetSwitch on the
 * switch that triggered it. The copy is carried kinematically from spawnPosition through
 * middlePosition to finalPosition, all offsets from the generator, while the lid opens to 60
 * degrees and closes again; then physics takes over with the optional startVelocity. A separate
 * coroutine removes the sphere after timeToLive, or earlier with deleteSphereIfStatic once it has
 * stopped, fading it out first when its material has a _Level property.
 */
using UnityEngine;
using System.Collections;

public class SwitchableBallgenerator : Switchable
{
    public Vector3 spawnPosition;
    public Vector3 middlePosition;
    public Vector3 finalPosition;
    public float timeToLive = 60f;
    public Vector3 startVelocity = Vector3.zero;

    public Transform lid;

    public GameObject spawnObject;

    public bool deleteSphereIfStatic;

    public override void OnSwitch(Switch newSwitch)
    {
        StartCoroutine(SpawnSphere());
        StartCoroutine(ResetSwitch(newSwitch));
    }

    IEnumerator ResetSwitch(Switch newSwitch)
    {
        yield return new WaitForSeconds(2f);

        // A null switch throws here, since OnSwitch passes it straight through.
        newSwitch.ResetSwitch();
    }

    IEnumerator SpawnSphere()
    {
        GameObject go = (GameObject)Instantiate(spawnObject, transform.position + spawnPosition, Quaternion.identity);
        // Kinematic so gravity and collisions do not disturb the scripted path.
        go.GetComponent<Rigidbody>().isKinematic = true;

        StartCoroutine(CheckSphereForDestroy(go));

        // First phase, one second: the sphere rises to middlePosition while the lid opens from 0
        // to 60 degrees around z.
        for (float i = 0; i < 1f; i += Time.deltaTime)
        {
            go.transform.position = transform.position + Vector3.Lerp(spawnPosition, middlePosition, i);
            lid.localRotation = Quaternion.Lerp(Quaternion.identity, Quaternion.Euler(0, 0, 60), i);

            yield return null;
        }

        // The second move is split at 0.8: the position follows one lerp from middle to final
        // across both loops, while the lid first lerps from 60 toward 35 degrees and then from 35
        // to closed, remapped by (i - param) / (1 - param), so i = 0.9 gives 0.5.
        float param = 0.8f;

        for (float i = 0; i < param; i += Time.deltaTime)
        {
            go.transform.position = transform.position + Vector3.Lerp(middlePosition, finalPosition, i);
            lid.localRotation = Quaternion.Lerp(Quaternion.Euler(0, 0, 60), Quaternion.Euler(0, 0, 35), i);

            yield return null;
        }

        for (float i = param; i < 1f; i += Time.deltaTime)
        {
            go.transform.position = transform.position + Vector3.Lerp(middlePosition, finalPosition, i);
            lid.localRotation = Quaternion.Lerp(Quaternion.Euler(0, 0, 35), Quaternion.identity, (i - param) / (1 - param));

            yield return null;
        }

        // Physics starts only at finalPosition; the static check ignores the sphere until then.
        go.GetComponent<Rigidbody>().isKinematic = false;

		if (startVelocity != Vector3.zero)
		{
			go.GetComponent<Rigidbody>().velocity = startVelocity;
		}
    }

    IEnumerator CheckSphereForDestroy(GameObject sphere)
    {
        // The timeToLive countdown starts three seconds after spawn, so a sphere lasts at least
        // three seconds and at most timeToLive plus three before removal begins.
        yield return new WaitForSeconds(3f);

        float startTime = Time.time;
        Rigidbody sphereRigid = sphere.GetComponent<Rigidbody>();

        while (Time.time - startTime < timeToLive)
        {
            if (deleteSphereIfStatic == true && sphereRigid.isKinematic == false)
            {
                // With deleteSphereIfStatic, a speed under 0.01 ends the wait early.
                if (sphereRigid.velocity.magnitude < 0.01f)
                {
                    break;
                }
            }

            yield return null;
        }

        // Materials with _Level fade out before destruction; others are destroyed at once.
        if (sphere.GetComponent<Renderer>().material.HasProperty("_Level") == true)
        {
            StartCoroutine(DestroySphere(sphere));
        }
        else
        {
            Destroy(sphere);
        }
    }

    IEnumerator DestroySphere(GameObject sphere)
    {
        Material mat = sphere.GetComponent<Renderer>().material;

        // Raises _Level from 0 toward 1 at half a unit per second, so the fade takes about two
        // seconds.
        for (float i = 0; i < 1f; i += 0.5f * Time.deltaTime)
        {
            mat.SetFloat("_Level", i);
            yield return null;
        }

        Destroy(sphere);
    }
}
