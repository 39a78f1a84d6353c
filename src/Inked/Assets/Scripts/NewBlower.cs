/*
 * A Switchable that, when switched, calls ActivateObject(4) and runs a pickup animation. It shows
 * blowerCube and, after 0.75 s, plays the blower's audio, puffs a cloud and presses the blower
 * down while its BoxCollider center follows. Start records the rest positions and scales and the
 * pressed targets that the animation lerps between. After the press it calls ActivateObject(4)
 * again and flashes the UI wheel on and off three times.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NewBlower : Switchable
{
    private Vector3 startTop, startPipe, startBody, startCloud;
    private Vector3 endTop, endPipe, endBody, endCloud;
    private Color startCloudColor, endCloudColor;
    public GameObject blowerCube, blower;
    public Transform body, top, pipe, cloud;

    // Start is called before the first frame update
    void Start()
    {
        startTop = top.localPosition;
        startPipe = pipe.localPosition;
        startBody = body.localScale;
        startCloud = cloud.localScale;

        // The top and body drop 0.5 units and the pipe drops 0.25; endCloud is an absolute scale,
        // not an offset from startCloud.
        endTop = startTop + new Vector3(0, -0.5f, 0);
        endPipe = startPipe + new Vector3(0, -0.25f, 0);
        endBody = startBody + new Vector3(0, -0.5f, 0);
        endCloud = new Vector3(1.3f, 1f, 1f);

        startCloudColor = Color.white;
        endCloudColor = new Color(1, 1, 1, 0);
    }

    public override void OnSwitch(Switch newSwitch) {
        ObjectsScript.objectsScript.ActivateObject(4);
        StartCoroutine(OnPickup());
    }

    private IEnumerator OnPickup() {
        blowerCube.SetActive(true);
        yield return new WaitForSeconds(0.75f);
        blower.GetComponent<AudioSource>().Play();
        StartCoroutine(BlowCloud());

        float i = 0;
        while (i < 1f) {
            top.localPosition = Vector3.Lerp(startTop, endTop, i);
            pipe.localPosition = Vector3.Lerp(startPipe, endPipe, i);
            body.localScale = Vector3.Lerp(startBody, endBody, i);
            // The collider center moves from zero down to y -0.5 in step with the top.
            blower.GetComponent<BoxCollider>().center = Vector3.Lerp(Vector3.zero, new Vector3(0, -0.5f, 0), i);

            // A step of 0.5 per second makes the press last about 2 s.
            i += 0.5f * Time.deltaTime;
            yield return new WaitForFixedUpdate();
        }

        ObjectsScript.objectsScript.ActivateObject(4);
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

        yield return null;
    }

    /// <summary>
    /// Stretches the cloud to endCloud in about 1 s, then keeps growing it by 1.3 units per second
    /// on each axis while both child meshes fade to transparent over about another second. The
    /// cloud must have at least two children that carry MeshRenderers.
    /// </summary>
    private IEnumerator BlowCloud() {
        cloud.GetChild(0).gameObject.GetComponent<MeshRenderer>().material.color = startCloudColor;
        cloud.GetChild(1).gameObject.GetComponent<MeshRenderer>().material.color = startCloudColor;

        float i = 0;
        while (i < 1f)
        {
            cloud.localScale = Vector3.Lerp(startCloud, endCloud, i);

            i += Time.deltaTime;
            yield return new WaitForFixedUpdate();
        }

        i = 0;
        while (i < 1f)
        {
            cloud.localScale += Vector3.one * 1.3f * Time.deltaTime;
            cloud.GetChild(0).gameObject.GetComponent<MeshRenderer>().material.color = Color.Lerp(startCloudColor, endCloudColor, i);
            cloud.GetChild(1).gameObject.GetComponent<MeshRenderer>().material.color = Color.Lerp(startCloudColor, endCloudColor, i);

            i += Time.deltaTime;
            yield return new WaitForFixedUpdate();
        }
    }
}
