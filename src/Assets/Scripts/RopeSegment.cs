/*
 * Once enabled, checks after one frame and then every second. It tests a box rotated with the
 * object for any collider that has a Fire or FireBurning component. The first hit starts BurnDown,
 * which destroys the whole GameObject two seconds later. When segments are children of a rope
 * watched by RopeHeld, destroying them changes the child count it tracks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RopeSegment : MonoBehaviour, IBurnable
{
	public bool showBurnArea = true;
    public Vector3 burnAreaDimensions = Vector3.one;
    public Vector3 burnAreaPosition;
    public bool canDrawFireInsideObject = true;
    /// <summary>
    /// OnEnable starts a new check each time; once this flag is set, later checks never start a
    /// second burn.
    /// </summary>
    private bool startedBurning;

    private void OnEnable()
    {
        StartCoroutine(CheckForFires());
    }

    public IEnumerator CheckForFires()
    {
        yield return null;
        while(true)
        {
            // Unlike CoalChunk, this box turns with the object's rotation.
            Collider[] colliders = Physics.OverlapBox(transform.position + burnAreaPosition, burnAreaDimensions / 2, transform.rotation);
            if(!startedBurning)
            {
                foreach (Collider col in colliders)
                {
                    if (col.gameObject.GetComponent<FireBurning>() != null || col.gameObject.GetComponent<Fire>() != null)
                    {
                        startedBurning = true;
                        StartCoroutine(BurnDown());
                        yield break;
                    }
                }
            }
            yield return new WaitForSeconds(1);
        }
    }

    public IEnumerator StartFire(int index)
    {
        yield return null;
    }

    public IEnumerator ExtinguishFire(int index)
    {
        yield return null;
    }

    public IEnumerator BurnDown()
    {
        yield return new WaitForSeconds(2);
        Destroy(gameObject);
    }

    public void ExtinguishAllFires()
    {
    }

    public int FindNearestFirePosition(Vector3 pos)
    {
        return 0;
    }

    public bool CanDrawFireInsideObject()
    {
        return canDrawFireInsideObject;
    }
}
