/*
 * Builds a bridge once, after a switch fires. Start hides every renderer and collider under
 * bridgeParent and sets each material's _Level to 1. The first OnSwitch starts CreateBridge, which
 * also launches CreateNote. CreateBridge waits, triggers the creator arm, fires an ink projectile
 * toward the bridge, then reveals the pieces one by one. CreateNote dissolves the text 13 seconds
 * after the switch, while the pieces are still appearing.
 */
using System.Collections;
using UnityEngine;

public class PacingInPlacePuzzle : Switchable
{
    public GameObject bridgeParent;
    public Switchable textDissolve;

    Bounds triggerBounds;
    bool isDone;
    float lastEntryTime;

    // Use this for initialization
    void Start()
    {
        foreach (Renderer r in bridgeParent.GetComponentsInChildren<Renderer>())
        {
            r.material.SetFloat("_Level", 1f);
            r.enabled = false;
        }
        foreach (Collider c in bridgeParent.GetComponentsInChildren<Collider>())
        {
            c.enabled = false;
        }
    }

    public override void OnSwitch(Switch newSwitch)
    {
        // The flag makes the sequence run at most once, and later switches are ignored.
        if (!isDone)
        {
            isDone = true;
            StartCoroutine(CreateBridge());
        }
    }

    private IEnumerator CreateBridge()
    {
        StartCoroutine(CreateNote());

        yield return new WaitForSeconds(10f);

        CreatorArms.Stab();

        yield return new WaitForSeconds(0.6f);

        Vector3 inkStartPosition = CreatorArms.paperworldPenTransform.position;
        Vector3 inkEndPosition = bridgeParent.transform.GetChild(0).position + new Vector3(-2f, 0f, -2f);

        // Casting from the pen away from the camera moves the projectile's start onto the first
        // surface behind the pen; with no hit it starts at the pen itself.
        Vector3 raycastDirection = -CameraFollow.TowardsCamera(inkStartPosition);
        RaycastHit hit;

        if (Physics.Raycast(inkStartPosition, raycastDirection, out hit))
        {
            inkStartPosition = hit.point;
        }

        GameObject projectile = Instantiate(InkedPrefabs.inkedPrefabs.creationProjectilePrefab);
        projectile.GetComponent<ObjectCreationProjectile>().Setup(inkStartPosition, inkEndPosition, 0f, false, 0);

        yield return new WaitForSeconds(1f);

        foreach (Renderer r in bridgeParent.GetComponentsInChildren<Renderer>())
        {
            r.enabled = true;

            // Each piece fades _Level from 1 toward 0 by 2 × deltaTime per frame, which is about
            // half a second (roughly 30 frames at 60 fps). The collider is enabled only after the
            // fade, so each renderer's object needs a Collider.
            for (float i = 0; i < 1; i += 2 * Time.deltaTime)
            {
                r.material.SetFloat("_Level", 1f - i);
                yield return null;
            }
            r.GetComponent<Collider>().enabled = true;
            r.material.SetFloat("_Level", 0f);

            yield return new WaitForSeconds(0.2f);
        }

    }

    private IEnumerator CreateNote()
    {
        yield return new WaitForSeconds(13f);
        textDissolve.OnSwitch(null);
    }
}
