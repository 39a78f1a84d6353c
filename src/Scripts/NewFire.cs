/*
 * Drives a fire pickup that flickers by showing one random child from `fires` every 0.15 s. When
 * the player comes within 4 units, it activates object index 5 straight away. It then focuses the
 * camera on itself and blinks the UI wheel three times before returning the camera to the player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NewFire : MonoBehaviour
{
    bool isCollected;

    int index;
    public GameObject[] fires;
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(RefreshFire());
    }

    // Update is called once per frame
    void Update()
    {
        // The object is activated here, before the camera sequence, so the unlock does not depend
        // on OnPickup finishing.
        if (!isCollected && Vector3.Distance(Samuel.samuelTran.position, transform.position) < 4f)
        {
            isCollected = true;
            ObjectsScript.objectsScript.ActivateObject(5);
            StartCoroutine(OnPickup());
        }
    }

    IEnumerator OnPickup()
    {
        CameraFollow.cameraFollow.SetTarget(transform);
        CameraFollow.cameraFollow.SetCameraSize(9f);

        // Together with the next wait, the camera stays on the fire for two seconds before the
        // wheel blinks.
        yield return new WaitForSeconds(1f);

        yield return new WaitForSeconds(1f);

        InkedUIWheel.ToggleWheel(true);
        yield return new WaitForSeconds(0.5f);
        InkedUIWheel.ToggleWheel(false);
        yield return new WaitForSeconds(0.5f);
        InkedUIWheel.ToggleWheel(true);
        yield return new WaitForSeconds(0.5f);
        InkedUIWheel.ToggleWheel(false);
        yield return new WaitForSeconds(0.5f);
        InkedUIWheel.ToggleWheel(true);
        yield return new WaitForSeconds(0.5f);
        InkedUIWheel.ToggleWheel(false);

        CameraFollow.cameraFollow.SetTarget(Samuel.samuelTran);
        CameraFollow.cameraFollow.ResetCameraSize();
    }

    IEnumerator RefreshFire()
    {
        while (true)
        {
            // Range over ints excludes the upper bound, giving 0..Length-2; values at or above the
            // current index are shifted up by one. With three fires and index 1, newIndex 0 gives
            // 0 and newIndex 1 gives 2, so the same fire is never shown twice in a row.
            int newIndex = Random.Range(0, fires.Length - 1);
            if(index <= newIndex)
            {
                index = newIndex + 1;
            }
            else
            {
                index = newIndex;
            }
            for (int fireIndex = 0; fireIndex < fires.Length; fireIndex++)
            {
                fires[fireIndex].SetActive(false);
            }
            fires[index].SetActive(true);
            yield return new WaitForSeconds(0.15f);
        }
    }
}
