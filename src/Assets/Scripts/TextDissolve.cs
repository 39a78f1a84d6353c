/*
 * Reveals this text once when switched. The creator arms stab and a sound plays. An ink projectile
 * then flies from the surface behind the pen to a point near the text, while the material's _Level
 * falls from 1 to 0 over duration seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TextDissolve : Switchable
{
    bool isWritten;
    public float duration = 1f;

    [FMODUnity.EventRef]
    public string handClip = "event:/Inked/General/Creator/Hands/Object paper moving";

    void Start()
    {
        GetComponent<Renderer>().material.SetFloat("_Level", 1f);
    }

    public override void OnSwitch(Switch newSwitch)
    {
        // isWritten makes every later switch do nothing.
        if (!isWritten)
        {
            isWritten = true;
            StartCoroutine(Appear());
        }
    }

    IEnumerator Appear()
    {
        CreatorArms.Stab();
        FMODUnity.RuntimeManager.PlayOneShot(handClip, this.transform.position);

        yield return new WaitForSeconds(0.6f);

        Vector3 inkStartPosition = CreatorArms.paperworldPenTransform.position;
        Vector3 inkEndPosition = this.transform.position + new Vector3(-2f, 0f, -2f);
        // Casts from the pen away from the camera so the ink starts on the surface it hits. If
        // nothing is hit, the ink starts at the pen itself.
        Vector3 raycastDirection = -CameraFollow.TowardsCamera(inkStartPosition);
        RaycastHit hit;
        if (Physics.Raycast(inkStartPosition, raycastDirection, out hit))
        {
            inkStartPosition = hit.point;
        }
        GameObject projectile = Instantiate(InkedPrefabs.inkedPrefabs.creationProjectilePrefab);
        projectile.GetComponent<ObjectCreationProjectile>().Setup(inkStartPosition, inkEndPosition, 0f, false, 0);

        Renderer myRenderer = GetComponent<Renderer>();
        Material myMat = myRenderer.material;
        float t = 0f;

        while (t < 1f)
        {
            myMat.SetFloat("_Level", 1f - t);
            yield return null;
            t += Time.deltaTime / duration;
        }

        // The loop ends with _Level still slightly above 0, so this sets it exactly. With duration
        // 2 at 60 frames per second, the fade takes about 120 frames.
        myMat.SetFloat("_Level", 0f);
    }
}
